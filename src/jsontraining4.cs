/*
 * Reads the local rotation of 28 finger joints on a rigged two-hand model, 32 angles in all, and
 * turns them into a line of whole numbers for an outside translation step. Start finds the joints
 * once by fixed child indices. On each sampling frame, Update folds every angle with Transeular2,
 * rounds it, logs a comma-joined copy and writes the unsigned values to a file under F:\nmt. A
 * worker thread then drives cmd.exe through Pro and calls sound, which starts a second program
 * with the newest translated line. Both use the shared psound object as their lock, so one run
 * finishes before the next begins.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Every 600th frame this samples 32 joint angles from both hands and writes them to the inference
/// input file. It then runs the translation step and hands the last output line to the speech
/// program. Both run on a thread of their own, so Update does not wait for them.
/// </summary>
public class jsontraining4 : MonoBehaviour
{
    public static string static_text;
    /// <summary>
    /// Name of the input file; Start joins it to the F:\nmt\tmp\sign13_infer folder to form path.
    /// </summary>
    private string filename = "sign_infer_in.si";
    string path;
    /// <summary>
    /// Update stamps it with the current date and time and appends one Quest to its quests list per
    /// sample.
    /// </summary>
    private GameData gameData = new GameData();
    /// <summary>
    /// Joint objects found in Start; each numbered joint of a finger is the child of the one before
    /// it.
    /// </summary>
    private GameObject RightHandThumb1;
    private GameObject RightHandThumb2;
    private GameObject RightHandIndex1;
    private GameObject RightHandIndex2;
    private GameObject RightHandIndex3;
    private GameObject RightHandMiddle1;
    private GameObject RightHandMiddle2;
    private GameObject RightHandMiddle3;
    private GameObject RightHandRing1;
    private GameObject RightHandRing2;
    private GameObject RightHandRing3;
    private GameObject RightHandPinky1;
    private GameObject RightHandPinky2;
    private GameObject RightHandPinky3;
    private GameObject LeftHandThumb1;
    private GameObject LeftHandThumb2;
    private GameObject LeftHandIndex1;
    private GameObject LeftHandIndex2;
    private GameObject LeftHandIndex3;
    private GameObject LeftHandMiddle1;
    private GameObject LeftHandMiddle2;
    private GameObject LeftHandMiddle3;
    private GameObject LeftHandRing1;
    private GameObject LeftHandRing2;
    private GameObject LeftHandRing3;
    private GameObject LeftHandPinky1;
    private GameObject LeftHandPinky2;
    private GameObject LeftHandPinky3;
    /// <summary>
    /// Replaced by a new Quest before every Add, so the instance created here is never put in the
    /// list.
    /// </summary>
    Quest q1 = new Quest();
    private GameObject RightHand;
    private GameObject LeftHand;
    /// <summary>
    /// Angles of the latest sample in degrees after Transeular2. Indices 0 to 15 are the right hand
    /// and 16 to 31 the left, and the two thumb joints of each hand take two slots each.
    /// </summary>
    double[] handss = new double[32];
    /// <summary>
    /// Rounded angles as text; here they only feed the comma-joined log line.
    /// </summary>
    string[] hands = new string[32];
    /// <summary>
    /// Built from hands with a comma after every value, then logged and emptied within the same
    /// sample.
    /// </summary>
    String hand = "";
    String hand2 = "";
    string sentence = "";
    /// <summary>
    /// Rounded angles with the sign removed; these are the values that go into the input file.
    /// </summary>
    string[] handsabs = new string[32];
    /// <summary>
    /// Frame counter; Update adds one on every frame and samples whenever it is a multiple of 600.
    /// </summary>
    int times;
    /// <summary>
    /// Id for each new Quest, starting at 0 and going up by one per sample.
    /// </summary>
    int sampleId;
    string pyexePath = @"C:\Users\DevUser\Desktop\Test_final\test2\dist\main.exe";
    /// <summary>
    /// Nothing ever clears it, so each write puts every sample line built so far into the file,
    /// with the newest last.
    /// </summary>
    string contents;
    string psoundPath = @"C:\Users\DevUser\Desktop\Demo\Debug\Demo.exe";
    /// <summary>
    /// Reused by every sound call, which sets it up and starts it again each time. The worker
    /// threads in Update also lock on it.
    /// </summary>
    Process psound = new Process();
    /// <summary>
    /// Starts cmd.exe with all three streams redirected, types a fixed list of commands into it and
    /// echoes the shell's output line by line. The final exit command ends the shell, which closes
    /// its output so the read loop can stop. Without it, ReadLine would keep waiting for more.
    /// </summary>
    void Pro()
    {
        Process p = new Process();

        p.StartInfo.UseShellExecute = false;
        p.StartInfo.CreateNoWindow = false;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardError = true;
        p.StartInfo.FileName = "cmd.exe";
        p.Start();
        // Standard error is read in the background so its pipe never fills.
        p.BeginErrorReadLine();
        // The lines go to the shell in this order: switch to drive F, enter nmt, send the two
        // further lines, then exit.
        p.StandardInput.WriteLine("F:");
        p.StandardInput.WriteLine(@"cd nmt");
        p.StandardInput.WriteLine("123");
        p.StandardInput.WriteLine("123");
        // Setting AutoFlush to true also flushes the lines written so far, so the shell receives
        // them at this point.
        p.StandardInput.AutoFlush = true;
        p.StandardInput.WriteLine("exit");
        StreamReader stdOutput = p.StandardOutput;
        string curLine = stdOutput.ReadLine();
        // Runs until the end of the output, so its last line is printed too.
        while (curLine != null)
        {
            if (!string.IsNullOrEmpty(curLine))
            {
                Console.WriteLine(curLine);
            }
            curLine = stdOutput.ReadLine();
        }
        stdOutput.Close();
        // The output has already ended here; WaitForExit lets the shell finish before Close
        // releases the process.
        p.WaitForExit();
        p.Close();
    }
    /// <summary>
    /// Reads the translation output file and starts the program at psoundPath, passing the last
    /// line as its arguments. The worker thread calls it right after Pro, so it sees the output of
    /// the run that just ended. A missing output file makes the StreamReader throw before the
    /// program starts.
    /// </summary>
    public void sound()
    {
        using (StreamReader sr = new StreamReader(@"F://nmt//tmp//sign13_infer//sign_infer_out.cn"))
        {
            String line;
            // Only the last line of the file survives in sentence. If the file is empty, sentence
            // keeps the one from the previous call.
            while ((line = sr.ReadLine()) != null)
            {
                UnityEngine.Debug.Log(line);
                sentence = line;
            }
        }
        psound.StartInfo.FileName = psoundPath;
        psound.StartInfo.UseShellExecute = false;
        psound.StartInfo.CreateNoWindow = true;
        // sentence becomes the whole argument string for the speech program.
        psound.StartInfo.Arguments = sentence;
        psound.Start();
        // Waits at most one second. Close then frees the process object but does not stop a
        // program that is still running.
        psound.WaitForExit(1000);
        psound.Close();
    }
    /// <summary>
    /// Finds the joints by fixed child indices, so the hierarchy under this object must keep this
    /// shape. Child 1 leads to the right hand and child 0 to the left, each two levels further
    /// down. Under a hand, child 0 is the thumb, with its joints directly below it. Children 1 to 4
    /// hold index, middle, ring and pinky, each one level deeper. A missing child makes GetChild
    /// throw, which ends Start early.
    /// </summary>
    void Start()
    {
        RightHand = this.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandThumb1 = RightHand.transform.GetChild(0).gameObject;
        RightHandThumb2 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandIndex1 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        RightHandIndex2 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandIndex3 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle1 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle2 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle3 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandRing1 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject;
        RightHandRing2 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandRing3 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky1 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky2 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky3 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHand = this.gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandThumb1 = LeftHand.transform.GetChild(0).gameObject;
        LeftHandThumb2 = LeftHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandIndex1 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        LeftHandIndex2 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandIndex3 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandMiddle1 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject;
        LeftHandMiddle2 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandMiddle3 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandRing1 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject;
        LeftHandRing2 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandRing3 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandPinky1 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject;
        LeftHandPinky2 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandPinky3 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        times = 0;
        sampleId = 0;
        // The same folder that sound reads its output file from.
        path = @"F:\nmt\tmp\sign13_infer\" + filename;
    }
    /// <summary>
    /// Folds an angle over 180 into its distance from 360 and drops the sign: 350 becomes 10, while
    /// 180 and below stay as they are.
    /// </summary>
    public static void Transeular(ref float x)
    {
        if (x > 180)
            x = System.Math.Abs(x - 360);
    }
    /// <summary>
    /// Takes a full turn off any angle over 180 and keeps the sign: 350 becomes -10, 90 stays 90.
    /// For input from 0 up to 360, the result lies above -180 and up to 180.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180)
            x = x - 360;
    }
    /// <summary>
    /// Counts frames and takes one sample on frames 600, 1200 and so on. It writes that sample to
    /// the input file and hands the translation and speech steps to a new worker thread.
    /// </summary>
    void Update()
    {
        times++;
        if(times%600==0)
        {
            // Overwritten on every sample, so these always hold the time of the latest one.
            gameData.date = DateTime.Now.ToShortDateString();
            gameData.time = DateTime.Now.ToShortTimeString();
            // Each sample is a new Quest, so every list entry keeps its own id.
            q1 = new Quest();
            q1.id = sampleId;
            gameData.quests.Add(q1);
            // Right hand first: both thumb joints give their z angle and then their y angle, and
            // every other joint gives only z. From index 16 the left hand repeats the same layout.
            handss[0] = RightHandThumb1.transform.localEulerAngles.z;
            Transeular2(ref handss[0]);
            handss[1] = RightHandThumb1.transform.localEulerAngles.y;
            Transeular2(ref handss[1]);
            handss[2] = RightHandThumb2.transform.localEulerAngles.z;
            Transeular2(ref handss[2]);
            handss[3] = RightHandThumb2.transform.localEulerAngles.y;
            Transeular2(ref handss[3]);
            handss[4] = RightHandIndex1.transform.localEulerAngles.z;
            Transeular2(ref handss[4]);
            handss[5] = RightHandIndex2.transform.localEulerAngles.z;
            Transeular2(ref handss[5]);
            handss[6] = RightHandIndex3.transform.localEulerAngles.z;
            Transeular2(ref handss[6]);
            handss[7] = RightHandMiddle1.transform.localEulerAngles.z;
            Transeular2(ref handss[7]);
            handss[8] = RightHandMiddle2.transform.localEulerAngles.z;
            Transeular2(ref handss[8]);
            handss[9] = RightHandMiddle3.transform.localEulerAngles.z;
            Transeular2(ref handss[9]);
            handss[10] = RightHandRing1.transform.localEulerAngles.z;
            Transeular2(ref handss[10]);
            handss[11] = RightHandRing2.transform.localEulerAngles.z;
            Transeular2(ref handss[11]);
            handss[12] = RightHandRing3.transform.localEulerAngles.z;
            Transeular2(ref handss[12]);
            handss[13] = RightHandPinky1.transform.localEulerAngles.z;
            Transeular2(ref handss[13]);
            handss[14] = RightHandPinky2.transform.localEulerAngles.z;
            Transeular2(ref handss[14]);
            handss[15] = RightHandPinky3.transform.localEulerAngles.z;
            Transeular2(ref handss[15]);
            handss[16] = LeftHandThumb1.transform.localEulerAngles.z;
            Transeular2(ref handss[16]);
            handss[17] = LeftHandThumb1.transform.localEulerAngles.y;
            Transeular2(ref handss[17]);
            handss[18] = LeftHandThumb2.transform.localEulerAngles.z;
            Transeular2(ref handss[18]);
            handss[19] = LeftHandThumb2.transform.localEulerAngles.y;
            Transeular2(ref handss[19]);
            handss[20] = LeftHandIndex1.transform.localEulerAngles.z;
            Transeular2(ref handss[20]);
            handss[21] = LeftHandIndex2.transform.localEulerAngles.z;
            Transeular2(ref handss[21]);
            handss[22] = LeftHandIndex3.transform.localEulerAngles.z;
            Transeular2(ref handss[22]);
            handss[23] = LeftHandMiddle1.transform.localEulerAngles.z;
            Transeular2(ref handss[23]);
            handss[24] = LeftHandMiddle2.transform.localEulerAngles.z;
            Transeular2(ref handss[24]);
            handss[25] = LeftHandMiddle3.transform.localEulerAngles.z;
            Transeular2(ref handss[25]);
            handss[26] = LeftHandRing1.transform.localEulerAngles.z;
            Transeular2(ref handss[26]);
            handss[27] = LeftHandRing2.transform.localEulerAngles.z;
            Transeular2(ref handss[27]);
            handss[28] = LeftHandRing3.transform.localEulerAngles.z;
            Transeular2(ref handss[28]);
            handss[29] = LeftHandPinky1.transform.localEulerAngles.z;
            Transeular2(ref handss[29]);
            handss[30] = LeftHandPinky2.transform.localEulerAngles.z;
            Transeular2(ref handss[30]);
            handss[31] = LeftHandPinky3.transform.localEulerAngles.z;
            Transeular2(ref handss[31]);
            for (int i = 0; i < 32; i++)
            {
                // Convert.ToInt32 rounds to the nearest whole number, with a half going to the
                // even neighbour: 12.6 gives 13, -10.5 gives -10, 2.5 gives 2.
                hands[i] = System.Convert.ToString(System.Convert.ToInt32(handss[i]));
            }
            for (int i = 0; i < 32; i++)
            {
                // Every value gets a comma after it, the last one too, giving a log line such as
                // 13,-10,2,...,7, for one sample.
                hand += hands[i] + ",";
            }
            UnityEngine.Debug.Log(hand);
            UnityEngine.Debug.Log("completeSave");
            UnityEngine.Debug.Log("writelinestart");
            hand = "";
            for (int i = 0; i < 32; i++)
            {
                // The sign is dropped here, so -10 and 10 are written as the same value.
                handsabs[i] = System.Convert.ToString(System.Math.Abs(System.Convert.ToInt32(handss[i])));
            }
            for (int i = 0; i < 32; i++)
            {
                // The last value ends with a period instead of a space, so one sample becomes a
                // line such as 13 10 2 ... 7. followed by the line break.
                if (i == 31)
                {
                    contents += handsabs[i] + ".";
                    break;
                }
                contents += handsabs[i] + " ";
            }
            UnityEngine.Debug.Log("writelineclose");
            // CRLF ends the line; after this, contents holds this sample's line following any
            // earlier ones.
            contents += "\r\n";
            UnityEngine.Debug.Log(contents);
            // WriteAllText replaces the whole file each time and creates it if needed, but its
            // folder must already exist.
            File.WriteAllText(path, contents);
            // This order matters: the input file must be written before the translation runs, and
            // sound reads the output that run produces. Both run on a thread of their own, one run
            // at a time, so this frame does not wait for them.
            new System.Threading.Thread(() =>
            {
                // A thread started for a later sample waits here until the one before has
                // finished. If a run takes longer than 600 frames, the next one starts late.
                lock (psound)
                {
                    // An error is logged, as the engine does with one thrown from Update.
                    try { Pro(); sound(); }
                    catch (Exception e) { UnityEngine.Debug.LogException(e); }
                }
            }).Start();
            // Advanced only after the thread has started; the thread itself never reads it.
            sampleId++;
        }
    }
}

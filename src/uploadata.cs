/*
 * Records both hands' joint rotations from a VR rig in 128-frame windows, writes each window to a
 * text file, and asks a separately running predictor process to classify it. The predictor's
 * answers are then turned into spoken words and phrases. Start launches the predictor through pro,
 * finds the hand and finger objects by child index, and sends an initial command. Update samples
 * 38 angles per frame while state is nonzero and, at every 128th sample, writes the file and sends
 * "temp" on the predictor's input. The predictor's output lines arrive on another thread, where
 * they drive a small state machine held in the static state and recongize_string, which Update
 * also changes under the same lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;
using Debug = UnityEngine.Debug;

public class uploadata : MonoBehaviour
{

    GameData gameData = new GameData();
    public static string static_text = "";

    Quest q1 = new Quest();

    private GameObject RightHandThumb1, RightHandThumb2;

    private GameObject RightHandIndex1, RightHandIndex2, RightHandIndex3;

    private GameObject RightHandMiddle1, RightHandMiddle2, RightHandMiddle3;

    private GameObject RightHandRing1, RightHandRing2, RightHandRing3;

    private GameObject RightHandPinky1, RightHandPinky2, RightHandPinky3;

    private GameObject LeftHandThumb1, LeftHandThumb2;

    private GameObject LeftHandIndex1, LeftHandIndex2, LeftHandIndex3;

    private GameObject LeftHandMiddle1, LeftHandMiddle2, LeftHandMiddle3;

    private GameObject LeftHandRing1, LeftHandRing2, LeftHandRing3;

    private GameObject LeftHandPinky1, LeftHandPinky2, LeftHandPinky3;

    private GameObject RightHand,LeftHand;

    /// <summary>
    /// Number of frames sampled into the current window, from 0 to 128; it is reset to 0 after each
    /// write.
    /// </summary>
    private int times;

    /// <summary>
    /// Recognition state shared with the output handler: 0 is paused or waiting for the predictor
    /// to load, 1 waits for a "-" answer, 2 is ready for words, and 3 is building a phrase. Any
    /// nonzero value lets Update sample.
    /// </summary>
    public static int state;

    /// <summary>
    /// One frame's 38 angles in the order Update fills them: 0 to 15 are right fingers, 16 to 31
    /// left fingers, 32 to 34 the right hand's x, y, z, and 35 to 37 the left hand's x, y, z.
    /// </summary>
    double[] handss = new double[38];

    /// <summary>
    /// One growing line per angle channel; after 128 frames each line holds 128 space-separated
    /// values.
    /// </summary>
    string[] hands = new string[38];
    bool use_txt;
    /// <summary>Set by the predictor's first line, which says it has loaded.</summary>
    bool loaded;

    string psoundPath = @"C:\Users\Alex Doe\Desktop\Demo\Debug\Demo.exe";
    Process psound = new Process();
    /// <summary>
    /// Runs the executable at psoundPath with str as its command-line arguments and no window,
    /// without waiting for it; Close only releases this object's handle to the started process.
    /// </summary>
    public void sound(string str)
    {
        psound.StartInfo.FileName = psoundPath;
        psound.StartInfo.UseShellExecute = false;
        psound.StartInfo.CreateNoWindow = true;
        psound.StartInfo.Arguments = str;
        psound.Start();
        psound.Close();
    }
    string pyexePath = @"C:\Users\Alex Doe\Desktop\1234\dist\predict_test.exe";
    /// <summary>
    /// Folder that holds temp.txt; it is joined to the file name by plain concatenation, so it must
    /// end with a separator.
    /// </summary>
    string path = @"F:\";

    
    /// <summary>
    /// Phrase built from recognised words since the last start gesture; it is written on the output
    /// thread and cleared by the S key in Update.
    /// </summary>
    public static string recongize_string="";
    public static int txt=0;

    /// <summary>
    /// Static, so every instance shares one predictor process and one lock object.
    /// </summary>
    public static Process p = new Process();
    /// <summary>
    /// Configures and launches the predictor with standard output and input both redirected, then
    /// starts asynchronous line reading; Start calls this before writing to the predictor's input.
    /// </summary>
    public void pro()
    {
        string word = "";
        p.StartInfo.FileName = pyexePath;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.CreateNoWindow = true;

        // Runs on a background thread once per output line. Each reply is matched exactly,
        // trailing space included, so "1 " maps to a word but "1" falls to the default. Any
        // unmatched line, including the null that marks the end of the stream, becomes "-".
        p.OutputDataReceived += new DataReceivedEventHandler((s, ea) =>
        {
            word = ea.Data;
            switch (word)
            {
                case "1 ":
                    word = "咖啡";
                    break;
                case "2 ":
                    word = "杯";
                    break;
                case "3 ":
                    word = "绿茶";
                    break;
                case "4 ":
                    word = "多少";
                    break;
                case "5 ":
                    word = "冰";
                    break;
                case "6 ":
                    word = "我";
                    break;
                case "7 ":
                    word = "钱";
                    break;
                case "8 ":
                    word = "一";
                    break;
                case "9 ":
                    word = "请";
                    break;
                case "10 ":
                    word = "要";
                    break;
                case "11 ":
                    word = "你";
                    break;
                case "12 ":
                    word = "-";
                    break;
                default:
                    word = "-";
                    break;
            }


            // Update's S and D change the state and phrase too, so each answer is handled under
            // the same lock.
            lock (p)
            {
                // A "-" answer acts as the start gesture: from state 1 or 2 it moves to 2, ready
                // for words.
                if (word == "-")
                {
                    if (state == 1 || state == 2)
                    {
                        state = 2;
                        Debug.Log("起始动作");
                    }
                }
            
                if (word != "-")
                {
                    // Words count only after a start gesture; in state 1 they are ignored.
                    if (state == 2 || state == 3)
                    {
                        sound(word);
                        // Skips a word equal to the end of the phrase, so a sign recognised in
                        // consecutive windows is added once. For example, answers "6 ", "6 ", "10
                        // " add two words, although each of the three is still spoken.
                        if (!recongize_string.EndsWith(word))
                        {
                            recongize_string += word;
                        }
                        state = 3;
                        Debug.Log(recongize_string);

                    }
                }

                // A "-" after at least one word ends the phrase: the whole phrase is spoken and
                // state returns to 1. The first "-" branch does not also fire, since it needs
                // state 1 or 2.
                if(word=="-"&&state==3)
                {
                    state = 1;

                    sound(recongize_string);
                
                    recongize_string = "";

                    Debug.Log("动作结束");
                }

                // The first non-empty line while in state 0 is taken as the predictor having finished
                // loading. This block runs last, so a "-" received in state 0 only sets state 1 and
                // does not also arm. A later answer in state 0 was pending when S paused, and leaves
                // the pause alone.
                if (word != "" && state == 0 && !loaded)
                {
                    loaded = true;
                    Debug.Log("已完成模组加载");
                    state = 1;
                }
            }
        });

        // The handler is attached before Start and BeginOutputReadLine, so reading begins with it
        // already in place.
        p.Start();
        p.BeginOutputReadLine();
        
    }

    /// <summary>
    /// pro runs first so the predictor's input stream is open when "total" is written at the end of
    /// this method.
    /// </summary>
    void Start()
    {
        pro();
        times = 0;
        state = 0;


        #region ReadVR
        // The right hand is expected at child 1, then child 0, then child 0 below this object,
        // with its fingers as children 0 to 4 in thumb, index, middle, ring, pinky order. The
        // thumb's first joint is the finger child itself, while every other finger's first joint
        // is that child's first child.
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
        #endregion

        #region ReadVR
        // Same layout for the left hand, found under child 0 instead of child 1.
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
        #endregion

        // Normally true here since state was just set to 0: "total" is sent to the predictor, and
        // any temp.txt left from an earlier run is removed, so the first window is appended to a
        // fresh file.
        if (state==0)
        {
            p.StandardInput.WriteLine("total");

            File.Delete(path + "temp.txt");
            times = 0;
        }
    }
    /// <summary>
    /// Maps an angle from Unity's 0 to 360 range to -180 to 180 by subtracting 360 above 180. For
    /// example, 350 becomes -10, while 180 and 10 stay as they are, so a small bend on either side
    /// of zero gives close numbers.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180)
        {
            x=x - 360;
        }
    }
    void Update()
    {
        // Keys are read under the predictor lock so a pause or resume cannot interleave with the
        // handler's state changes. S pauses sampling and drops the partial phrase; D resumes at
        // state 1, waiting for a start gesture.
        lock (p)
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                state = 0;
                recongize_string = "";
                Debug.Log("暂停");
            }
            if(Input.GetKeyDown(KeyCode.D))
            {
                state = 1;
                Debug.Log("开始");
            }
        }

        // Sampling runs only while state is nonzero. S stops it but keeps the partly filled window
        // and counter, which D then continues.
        if (times < 128 && state !=0)
        {
            if (times == 0)
            {
                Debug.Log("开始收集资料");
            }
            times++;

            // Thumb joints contribute their z and y angles, other finger joints only z, and each
            // hand all three, giving 4 + 12 values per hand plus 6, for 38 in total.
            handss[0] = RightHandThumb1.transform.localEulerAngles.z;

            handss[1] = RightHandThumb1.transform.localEulerAngles.y;

            handss[2] = RightHandThumb2.transform.localEulerAngles.z;

            handss[3] = RightHandThumb2.transform.localEulerAngles.y;

            handss[4] = RightHandIndex1.transform.localEulerAngles.z;

            handss[5] = RightHandIndex2.transform.localEulerAngles.z;

            handss[6] = RightHandIndex3.transform.localEulerAngles.z;

            handss[7] = RightHandMiddle1.transform.localEulerAngles.z;

            handss[8] = RightHandMiddle2.transform.localEulerAngles.z;

            handss[9] = RightHandMiddle3.transform.localEulerAngles.z;

            handss[10] = RightHandRing1.transform.localEulerAngles.z;

            handss[11] = RightHandRing2.transform.localEulerAngles.z;

            handss[12] = RightHandRing3.transform.localEulerAngles.z;

            handss[13] = RightHandPinky1.transform.localEulerAngles.z;

            handss[14] = RightHandPinky2.transform.localEulerAngles.z;

            handss[15] = RightHandPinky3.transform.localEulerAngles.z;

            handss[16] = LeftHandThumb1.transform.localEulerAngles.z;

            handss[17] = LeftHandThumb1.transform.localEulerAngles.y;

            handss[18] = LeftHandThumb2.transform.localEulerAngles.z;

            handss[19] = LeftHandThumb2.transform.localEulerAngles.y;

            handss[20] = LeftHandIndex1.transform.localEulerAngles.z;

            handss[21] = LeftHandIndex2.transform.localEulerAngles.z;

            handss[22] = LeftHandIndex3.transform.localEulerAngles.z;

            handss[23] = LeftHandMiddle1.transform.localEulerAngles.z;

            handss[24] = LeftHandMiddle2.transform.localEulerAngles.z;

            handss[25] = LeftHandMiddle3.transform.localEulerAngles.z;

            handss[26] = LeftHandRing1.transform.localEulerAngles.z;

            handss[27] = LeftHandRing2.transform.localEulerAngles.z;

            handss[28] = LeftHandRing3.transform.localEulerAngles.z;

            handss[29] = LeftHandPinky1.transform.localEulerAngles.z;

            handss[30] = LeftHandPinky2.transform.localEulerAngles.z;

            handss[31] = LeftHandPinky3.transform.localEulerAngles.z;

            handss[32] = RightHand.transform.localEulerAngles.x;

            handss[33] = RightHand.transform.localEulerAngles.y;

            handss[34] = RightHand.transform.localEulerAngles.z;

            handss[35] = LeftHand.transform.localEulerAngles.x;

            handss[36] = LeftHand.transform.localEulerAngles.y;

            handss[37] = LeftHand.transform.localEulerAngles.z;

            for(int a=0;a<38;a++)
            {
                Transeular2(ref handss[a]);
            }
            for (int a = 0; a < 38; a++)
            {
                // Appends each value to its channel's line. Convert.ToString uses the current
                // culture, so the decimal separator follows the machine's locale.
                hands[a] = hands[a] + Convert.ToString(handss[a]) + " ";
            }

            // At the 128th sample the window is complete: 38 lines, one per channel, are appended
            // to temp.txt, and then "temp" tells the predictor to read it. The file is flushed and
            // closed before the command is sent.
            if (times == 128)
            {


                for (int a = 0; a < 38; a++)
                {
                    StreamWriter sw = File.AppendText(path + "temp.txt");
                    sw.WriteLine(hands[a]);
                    sw.Flush();
                    sw.Close();
                }
                p.StandardInput.WriteLine("temp");

                use_txt = true;

                // Lines and counter are reset so the next window starts empty.
                for(int a=0;a<38;a++)
                {
                    hands[a] = "";
                }

                times = 0;
            }
            // Once 60 samples of the next window have been taken, the previous window's file is
            // deleted, so the append at sample 128 writes into an empty file rather than after old
            // lines.
            if (times==60)
            {
                File.Delete(path + "temp.txt");
            }
        }
    }
}

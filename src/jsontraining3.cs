/*
 * Samples the finger joints of a two-handed rig every 400 frames, turns their angles into a line
 * of 32 numbers and adds it to a text file that a Python translation model reads as input. Start
 * must run first, because it walks the object's child hierarchy to find the joints that Update
 * reads. Update builds the line, rewrites the input file with every line gathered so far, and
 * starts a thread that runs Pro and then sound. Pro runs the model through a hidden cmd shell and
 * returns when the shell exits. sound then reads the model's output file and passes its last line
 * to an external program.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public class jsontraining3 : MonoBehaviour
{
    public static string static_text;
    private string filename = "sign_infer_in.si";
    private string path;
    /// <summary>
    /// Starts null and is never cleared, so it grows by one line per sample. In C#, += on a null
    /// string treats it as empty, so the first sample works without setting this first.
    /// </summary>
    private string contents;
    private GameData gameData = new GameData();
    private Quest q1 = new Quest();
    /// <summary>
    /// Angles of the 32 sampled joint axes: slots 0-15 are the right hand and 16-31 the left. Each
    /// hand gives z and y for both thumb joints, then z for three joints of the index, middle, ring
    /// and pinky fingers in that order.
    /// </summary>
    private double[] handss = new double[32];
    /// <summary>
    /// Each angle rounded to a signed whole number and stored as text; it is used only for the
    /// comma-separated debug line built in hand.
    /// </summary>
    private string[] hands = new string[32];
    private string hand = "";
    private string hand2 = "";
    /// <summary>
    /// Numbers the samples from 0; it becomes the id of each Quest added to gameData.
    /// </summary>
    private int sampleId;
    private string sentence = "";
    /// <summary>
    /// Counts Update calls since Start and decides which frames take a sample.
    /// </summary>
    private int times;

    /// <summary>
    /// Absolute values of the rounded angles, as text; these are what the model input file
    /// receives.
    /// </summary>
    private string[] handsabs = new string[32];
    private string psoundPath = @"C:\Users\user\Desktop\nmt\Demo\Debug\Demo.exe";
    /// <summary>
    /// One Process object, reused on every sound call. It is also the lock that makes the
    /// background threads run one at a time.
    /// </summary>
    private Process psound = new Process();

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
    private GameObject RightHand;
    private GameObject LeftHand;

    void Pro()
    {
        // Pro returns only after cmd exits. cmd runs its piped commands in order, so the exit line
        // written below takes effect only after the python command has finished.
        Process prc = new Process();

        prc.StartInfo.UseShellExecute = false;
        prc.StartInfo.CreateNoWindow = true;
        prc.StartInfo.RedirectStandardInput = true;
        prc.StartInfo.RedirectStandardOutput = true;
        prc.StartInfo.RedirectStandardError = true;

        prc.StartInfo.FileName = "cmd.exe";
        prc.Start();
        // Standard error, where the model logs, is read in the background so its pipe never fills.
        prc.BeginErrorReadLine();

        // The model's folder must be the working directory so that python -m nmt.nmt and the
        // relative tmp paths in the next command resolve.
        prc.StandardInput.WriteLine(@"cd C:\Users\user\Desktop\nmt");
        prc.StandardInput.WriteLine("123");
        // The input path matches the file written in Update, and the output path the file sound
        // reads.
        prc.StandardInput.WriteLine(@"python -m nmt.nmt --out_dir=tmp/sign_model --inference_input_file=tmp/sign_infer/sign_infer_in.si --inference_output_file=tmp/sign_infer/sign_infer_out.cn");
        prc.StandardInput.WriteLine("123");

        prc.StandardInput.AutoFlush = true;
        prc.StandardInput.WriteLine("exit");

        // The loop drains standard output so the child cannot block on a full pipe.
        System.IO.StreamReader output = prc.StandardOutput;
        string line;
        line = output.ReadLine();
        // Runs until the end of the output, so its last line is printed too.
        while (line != null)
        {

            if (!string.IsNullOrEmpty(line))
            {
                System.Console.WriteLine(line);
            }

            line = output.ReadLine();

        }
        output.Close();


        // Reached only after standard output has ended, which happens when cmd closes it on exit,
        // so the wait here is short.
        prc.WaitForExit();
        prc.Close();


    }
    /// <summary>
    /// Only the last line of the output file is kept in sentence, so earlier translations are
    /// ignored; if the file is empty, sentence keeps the previous one.
    /// </summary>
    public void sound()
    {
        // Opening the file throws if the model has not written it. The exception goes to the catch
        // in Update's thread, and the external program is then not started.
        using (var fs = new StreamReader(@"C://Users//user//Desktop//nmt//tmp//sign_infer//sign_infer_out.cn"))
        {

            string line;
            while ((line = fs.ReadLine()) != null)
            {
                UnityEngine.Debug.Log(line);
                sentence = line;

            }


        }
        // StartInfo is set again on every call. Arguments receives the sentence text exactly as
        // read, without quoting.
        psound.StartInfo.FileName = psoundPath;
        psound.StartInfo.UseShellExecute = false;
        psound.StartInfo.CreateNoWindow = true;
        psound.StartInfo.Arguments = sentence;

        psound.Start();

        // Waits at most one second. Close only releases this Process object's resources; it does
        // not stop a program that is still running.
        psound.WaitForExit(1000);
        psound.Close();
    }
    void Start()
    {

        // The right hand is found as child 1, then its child 0, then that child's child 0; the
        // left hand follows the same path from child 0. Each hand's children 0 to 4 are taken as
        // thumb, index, middle, ring and pinky. A missing child index throws, so Start needs
        // exactly this nesting.
        RightHand = this.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        // Thumb joint 1 is the hand's child itself, while every other finger's joint 1 sits one
        // level below its child, so the thumb chain gives only two joints.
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
        // Starting from zero means the first sample is taken on the 400th Update.
        times = 0;
        sampleId = 0;
        // Must be the same file the python command in Pro reads through --inference_input_file.
        path = @"C:\Users\user\Desktop\nmt\tmp\sign_infer\sign_infer_in.si";
    }

    /// <summary>
    /// Folds angles above 180 onto their distance from 360, so 350 becomes 10 and 190 becomes 170.
    /// Values of 180 and below are left as they are, so the direction of the turn is lost.
    /// </summary>
    public static void Transeular(ref float x)
    {
        if (x > 180)
        {
            x = Math.Abs(x - 360);
        }
    }
    /// <summary>
    /// Moves Unity's 0 to 360 local Euler range into -180 to 180 by subtracting a full turn above
    /// 180: 350 becomes -10, 181 becomes -179, and 180 stays 180.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180)
        {
            x = x - 360;
        }
    }

    void Update()
    {
        times++;
        // Sampling is tied to frames, not time, so at 60 frames per second it happens about once
        // every 6.7 seconds.
        if (times % 400 == 0)
        {
            gameData.date = DateTime.Now.ToShortDateString();
            gameData.time = DateTime.Now.ToShortTimeString();
            // Each sample is a new Quest, so every list entry keeps its own id.
            q1 = new Quest();
            q1.id = sampleId;
            gameData.quests.Add(q1);
            // Each float angle is widened to double and then shifted in place into the signed
            // range through the ref argument.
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
            for (var i = 0; i < 32; i++)
            {
                // Convert.ToInt32 rounds to the nearest whole number, with ties going to the even
                // one. After the shift, an angle of 359.6 becomes -0.4 and then 0, and 2.5 becomes
                // 2.
                hands[i] = System.Convert.ToString(System.Convert.ToInt32(handss[i]));
            }
            for (var i = 0; i < 32; i++)
            {
                // Builds a debug line with a comma after every value, trailing comma included. It
                // is logged and then emptied below, so the next sample starts from an empty
                // string.
                hand += hands[i]+",";
            }

            UnityEngine.Debug.Log(hand);
            UnityEngine.Debug.Log("completeSave");
            UnityEngine.Debug.Log("writelinestart");
            hand = "";
            for (var i = 0; i < 32; i++)
            {

                // The file gets absolute values, so -10 and 10 are both written as 10.
                handsabs[i] = System.Convert.ToString(System.Math.Abs(System.Convert.ToInt32(handss[i])));
            }
            for (var i = 0; i < 32; i++)
            {
                // The last value ends with a period instead of a space, so each sample line is 32
                // space-separated numbers, a period, and CRLF.
                if (i == 31)
                {
                    contents += handsabs[i] + ".";
                    break;
                }
                contents += handsabs[i] + " ";
            }
            UnityEngine.Debug.Log("writelineclose");
            contents += "\r\n";

            UnityEngine.Debug.Log(contents);
            // WriteAllText replaces the file with the whole accumulated contents, so each model
            // run receives every sample line taken since start, not just the newest one.
            System.IO.File.WriteAllText(path, contents);
            // Pro waits for the child cmd to exit, so it and the speech run on a thread of their
            // own, one run at a time, and the frame that triggers a sample does not stall.
            new System.Threading.Thread(() =>
            {
                lock (psound)
                {
                    // An error is logged, as the engine does with one thrown from Update.
                    try { Pro(); sound(); }
                    catch (Exception e) { UnityEngine.Debug.LogException(e); }
                }
            }).Start();
            // Incremented right after the thread starts, without waiting for it, so the next Quest
            // id does not depend on the model having finished.
            sampleId++;

        }
    }
}

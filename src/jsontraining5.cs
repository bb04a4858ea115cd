/*
 * Records a fixed-length clip of finger angles on key presses and saves it as training data, one
 * text file per angle. Start finds the same 28 joints by fixed child indices. Pressing A starts a
 * run in which Update reads 32 angles on every third counted frame, folds them with Transeular2,
 * rounds them and appends each to its own string in hands. After 128 samples the run stops. S then
 * appends each string as one line to F:\data\0.txt through 31.txt, while D throws the clip away;
 * either key empties hands and lets A start the next run.
 */
using UnityEngine;
using System;

public class jsontraining5 : MonoBehaviour
{
    public static string static_text;
    /// <summary>
    /// Folder for the output files; the trailing backslash lets a name such as 5.txt be joined
    /// straight on, giving F:\data\5.txt.
    /// </summary>
    string path;
    /// <summary>
    /// True while a recording runs; A sets it and reaching frame 384 clears it.
    /// </summary>
    bool check;
    /// <summary>
    /// Frames counted in the current run, from 1 up to 384.
    /// </summary>
    int times;
    private GameData gameData = new GameData();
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
    Quest q1 = new Quest();
    private GameObject RightHand;
    private GameObject LeftHand;
    /// <summary>
    /// Angles of the latest sample: indices 0 to 15 are the right hand, 16 to 31 the left.
    /// </summary>
    double[] handss = new double[32];
    /// <summary>
    /// One growing string per angle index, holding that angle's rounded values for the run,
    /// separated by spaces. Entries start as null, which string concatenation treats as empty, and
    /// are set to the empty string after S or D.
    /// </summary>
    string[] hands = new string[32];
    /// <summary>
    /// Uses the same child paths as jsontraining4.Start, so the model needs the same hierarchy; a
    /// missing child makes GetChild throw.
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
        path = @"F:\data\";
    }
    /// <summary>
    /// An angle over 180 becomes its distance from 360 without a sign, e.g. 300 gives 60.
    /// </summary>
    public static void Transeular(ref float x)
    {
        if (x > 180)
            x = System.Math.Abs(x - 360);
    }
    /// <summary>
    /// An angle over 180 loses a full turn and keeps its sign, e.g. 300 gives -60; this is the one
    /// the sampler below uses.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180)
            x = x - 360;
    }
    /// <summary>
    /// times counts frames only while check is true. It sits at 384 once a recording is complete
    /// and goes back to 0 after S or D; until then A does not start another.
    /// </summary>
    void Update()
    {
        // A is ignored while a finished clip waits for S or D. Pressed during a run it changes
        // nothing, since check is already true.
        if(Input.GetKeyDown(KeyCode.A) && times != 384)
        {
            check = true;
        }
        if(check)
        {
            // The frame on which A is pressed already counts as frame 1, so the first sample falls
            // on frame 3.
            times++;
            // Every third frame up to 384 is sampled, giving 384 / 3 = 128 samples per run and 128
            // values in each entry of hands.
            if (times <= 384 && times % 3 == 0)
            {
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
                // Each value gets a trailing space, so after two samples an entry reads like 12 -3
                // with a space at the end; rounding follows Convert.ToInt32, so 2.5 gives 2.
                for(int i = 0; i < 32; i++)
                {
                    hands[i] = hands[i] + System.Convert.ToString(System.Convert.ToInt32(handss[i])) + " ";
                }
            }
            // The last sample and the stop happen on the same frame, because 384 is a multiple of
            // 3.
            if (times == 384)
            {
                check = false;
                UnityEngine.Debug.Log("gotData");
                UnityEngine.Debug.Log(times);
            }
        }
        // S does nothing unless a full clip is ready, so a run still under way cannot be saved.
        if(Input.GetKeyDown(KeyCode.S))
        {
            if(times == 384)
            {
                for (int i = 0; i < 32; i++)
                {
                    // AppendText creates the file if it is missing and writes at its end, so each
                    // saved clip adds one more line to every one of the 32 files. The F:\data
                    // folder must already exist.
                    System.IO.StreamWriter sw = System.IO.File.AppendText(path + string.Format("{0}.txt",i));
                    sw.WriteLine(hands[i]);
                    sw.Flush();
                    sw.Close();
                }
                // Entries are logged and then emptied, so the next run starts from empty strings.
                for (int i = 0; i < 32; i++)
                {
                    UnityEngine.Debug.Log(hands[i]);
                    hands[i] = "";
                }
                UnityEngine.Debug.Log("completeSave");
                // Resetting times lets A start a new run.
                times = 0;
            }
        }
        // D discards the finished clip without writing anything, under the same frame-384
        // condition as S.
        if (Input.GetKeyDown(KeyCode.D))
        {
            if(times == 384)
            {
                for (int i = 0; i < 32; i++)
                {
                    hands[i] = "";
                }
                UnityEngine.Debug.Log("completeDelete");
                times = 0;
            }
        }
    }
}

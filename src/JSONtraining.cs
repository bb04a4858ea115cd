/*
 * Samples the local rotations of both tracked hands' finger joints every 24th frame, folds each
 * angle into 0–180, and keeps every sample in a growing list. After each sample it rewrites the
 * whole list to a JSON file and publishes the same values as a formatted text block in a public
 * static string. Start must run first, since it finds the joint objects by fixed child positions
 * and builds the file path that the saves use. Pressing R logs the samples held in memory if the
 * file exists, and clears them if it does not.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;
using Valve.VR;


/// <summary>
/// 
/// 
/// 保存為JSON
/// 
/// 
/// </summary>
/// 2021.11.05



public class JSONtraining : MonoBehaviour
{ 

    /// <summary>
    /// Rebuilt on every sampled frame from the newest sample. It holds one line per finger, right
    /// hand first and then the left, each angle written with the "000.00" format.
    /// </summary>
    public static String static_text;
    private string filename = "unread.json";
    private string path;
    /// <summary>
    /// Accumulates every sample for the run. Its date and time are overwritten on each sample, so
    /// they always reflect the most recent one.
    /// </summary>
    GameData gameData = new GameData();
    private Quest q1 = new Quest();
    private int sampleId;
    private int times;
    GameObject RightHandThumb1;
    GameObject RightHandThumb2;
    GameObject RightHandIndex1;
    GameObject RightHandIndex2;
    GameObject RightHandIndex3;
    GameObject RightHandMiddle1;
    GameObject RightHandMiddle2;
    GameObject RightHandMiddle3;
    GameObject RightHandRing1;
    GameObject RightHandRing2;
    GameObject RightHandRing3;
    GameObject RightHandPinky1;
    GameObject RightHandPinky2;
    GameObject RightHandPinky3;
    GameObject LeftHandThumb1;
    GameObject LeftHandThumb2;
    GameObject LeftHandIndex1;
    GameObject LeftHandIndex2;
    GameObject LeftHandIndex3;
    GameObject LeftHandMiddle1;
    GameObject LeftHandMiddle2;
    GameObject LeftHandMiddle3;
    GameObject LeftHandRing1;
    GameObject LeftHandRing2;
    GameObject LeftHandRing3;
    GameObject LeftHandPinky1;
    GameObject LeftHandPinky2;
    GameObject LeftHandPinky3;
    GameObject RightHand;
    GameObject LeftHand;
    // Start is called before the first frame update
    void Start()
    {
        // The right hand is reached by taking child 1 of this object, then child 0 twice. The left
        // hand uses child 0 at the first step instead. If the hierarchy has fewer children than
        // these indices, GetChild throws and the rest of Start does not run.
        RightHand = transform.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        
        // The thumb's first joint is the hand's child 0 itself, and its second joint is one level
        // deeper. No third thumb joint is looked up.
        RightHandThumb1 = RightHand.transform.GetChild(0).gameObject;
        Debug.Log(RightHandThumb1.name);
        RightHandThumb2 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        Debug.Log(RightHandThumb2.name);
        // For hand children 1 to 4, the first joint is that child's own child 0. Each later joint
        // is the child 0 of the one before it, so joint 3 sits three levels below the hand's
        // child.
        RightHandIndex1 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        Debug.Log(RightHandIndex1.name);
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


        // Mirrors the right-hand lookups with the same child indices, so both hand hierarchies
        // must share one layout.
        LeftHand = transform.gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        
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



        // times counts frames for the sampling interval, and sampleId is the id for the next
        // sample. Both start at zero, so ids run 0, 1, 2 and so on.
        times = 0;
        // times is an int, so it would wrap to a negative value after about 2.1 billion frames.
        sampleId = 0;
        //創建存檔路徑「unread.json」，存放於「F:\」
        path = @"F:\" + filename;
    }

    /// <summary>
    /// Folds an angle above 180 into its distance from 360, while values of 180 or less pass
    /// through unchanged. For example, 350 becomes 10 and 190 becomes 170, so a joint bent 10
    /// degrees either way is stored as the same number.
    /// </summary>
    public static void Transeular(ref float x)
    {
        if (x > 180)
        {
            x = Math.Abs(x - 360);
        }

    }
    /// <summary>
    /// Does the same fold as Transeular, but on a double.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180)
        {
            x = Math.Abs(x - 360);
        }

    }
    // Update is called once per frame
    void Update()
    {
        // The frame counter drives both the sampling and the text update below, which share the
        // same modulo test.
        times++;
        // Only frames 24, 48, 72 and so on take a sample. At a steady 60 frames per second, that
        // is 2.5 samples each second.
        if (times % 24 == 0)
        {
            // Each sample is a new Quest, so the list keeps every sample with its own values and id.
            q1 = new Quest();
            // ToShortDateString and ToShortTimeString follow the current culture's format. Saved
            // files from machines with different culture settings can therefore differ in layout.
            gameData.date = DateTime.Now.ToShortDateString();
            gameData.time = DateTime.Now.ToShortTimeString();
            // localEulerAngles components lie in 0 to 360, so after Transeular every stored angle
            // is between 0 and 180. Only the thumb joints record a Y component as well. Every
            // other joint stores only Z.
            q1.RightHandThumb1 = RightHandThumb1.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandThumb1);
            q1.RightHandThumb1Y = RightHandThumb1.transform.localEulerAngles.y;
            Transeular(ref q1.RightHandThumb1Y);
            q1.RightHandThumb2 = RightHandThumb2.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandThumb2);
            q1.RightHandThumb2Y = RightHandThumb2.transform.localEulerAngles.y;
            Transeular(ref q1.RightHandThumb2Y);
            q1.RightHandIndex1 = RightHandIndex1.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandIndex1);
            q1.RightHandIndex2 = RightHandIndex2.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandIndex2);
            q1.RightHandIndex3 = RightHandIndex3.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandIndex3);
            q1.RightHandMiddle1 = RightHandMiddle1.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandMiddle1);
            q1.RightHandMiddle2 = RightHandMiddle2.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandMiddle2);
            q1.RightHandMiddle3 = RightHandMiddle3.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandMiddle3);
            q1.RightHandRing1 = RightHandRing1.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandRing1);
            q1.RightHandRing2 = RightHandRing2.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandRing2);
            q1.RightHandRing3 = RightHandRing3.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandRing3);
            q1.RightHandPinky1 = RightHandPinky1.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandPinky1);
            q1.RightHandPinky2 = RightHandPinky2.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandPinky2);
            q1.RightHandPinky3 = RightHandPinky3.transform.localEulerAngles.z;
            Transeular(ref q1.RightHandPinky3);


            q1.LeftHandThumb1 = LeftHandThumb1.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandThumb1);
            q1.LeftHandThumb1Y = LeftHandThumb1.transform.localEulerAngles.y;
            Transeular(ref q1.LeftHandThumb1Y);
            q1.LeftHandThumb2 = LeftHandThumb2.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandThumb2);
            q1.LeftHandThumb2Y = LeftHandThumb2.transform.localEulerAngles.y;
            Transeular(ref q1.LeftHandThumb2Y);
            q1.LeftHandIndex1 = LeftHandIndex1.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandIndex1);
            q1.LeftHandIndex2 = LeftHandIndex2.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandIndex2);
            q1.LeftHandIndex3 = LeftHandIndex3.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandIndex3);
            q1.LeftHandMiddle1 = LeftHandMiddle1.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandMiddle1);
            q1.LeftHandMiddle2 = LeftHandMiddle2.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandMiddle2);
            q1.LeftHandMiddle3 = LeftHandMiddle3.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandMiddle3);
            q1.LeftHandRing1 = LeftHandRing1.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandRing1);
            q1.LeftHandRing2 = LeftHandRing2.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandRing2);
            q1.LeftHandRing3 = LeftHandRing3.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandRing3);
            q1.LeftHandPinky1 = LeftHandPinky1.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandPinky1);
            q1.LeftHandPinky2 = LeftHandPinky2.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandPinky2);
            q1.LeftHandPinky3 = LeftHandPinky3.transform.localEulerAngles.z;
            Transeular(ref q1.LeftHandPinky3);
            // The id is assigned before sampleId is incremented, so the first sample gets id 0 and
            // each later one gets the next number.
            q1.id = sampleId;
            // The sample is added to the list before SaveData runs, so the file written in the
            // same frame already includes it.
            gameData.quests.Add(q1);
            // SaveData logs sampleId before the increment on the next line. The first save
            // therefore logs "SAVE: 0", matching the id just stored.
            SaveData();
            sampleId++;
        }
        // Runs on the same frames as the sampling block, after q1 has been filled. The text
        // therefore always shows the sample just taken.
        if (times % 24 == 0)
        {
            // The format "000.00" pads to three integer digits and two decimals. For example, 7.5
            // becomes "007.50" and 123.456 becomes "123.46".
            static_text =
                "\n右手拇指: 1: " + q1.RightHandThumb1.ToString("000.00") + "  Y: " + q1.RightHandThumb1Y.ToString("000.00") + "  2: " + q1.RightHandThumb2.ToString("000.00") + "  Y: " + q1.RightHandThumb2Y.ToString("000.00")+
                "\n右手食指: 1: " + q1.RightHandIndex1.ToString("000.00") + "  2: " + q1.RightHandIndex2.ToString("000.00") + "  3: " + q1.RightHandIndex3.ToString("000.00") +
                "\n右手中指: 1: " + q1.RightHandMiddle1.ToString("000.00") + "  2: " + q1.RightHandMiddle2.ToString("000.00") + "  3: " + q1.RightHandMiddle3.ToString("000.00") +
                "\n右手無名: 1: " + q1.RightHandRing1.ToString("000.00") + "  2: " + q1.RightHandRing2.ToString("000.00") + "  3: " + q1.RightHandRing3.ToString("000.00") +
                "\n右手小指: 1: " + q1.RightHandPinky1.ToString("000.00") + "  2: " + q1.RightHandPinky2.ToString("000.00") + "  3: " + q1.RightHandPinky3.ToString("000.00") +
                "\n\n左手拇指: 1: " + q1.LeftHandThumb1.ToString("000.00") + "  Y: " + q1.LeftHandThumb1Y.ToString("000.00") + "  2: " + q1.LeftHandThumb2.ToString("000.00") + "  Y: " + q1.LeftHandThumb2Y.ToString("000.00") +
                "\n左手食指: 1: " + q1.LeftHandIndex1.ToString("000.00") + "  2: " + q1.LeftHandIndex2.ToString("000.00") + "  3: " + q1.LeftHandIndex3.ToString("000.00") +
                "\n左手中指: 1: " + q1.LeftHandMiddle1.ToString("000.00") + "  2: " + q1.LeftHandMiddle2.ToString("000.00") + "  3: " + q1.LeftHandMiddle3.ToString("000.00") +
                "\n左手無名: 1: " + q1.LeftHandRing1.ToString("000.00") + "  2: " + q1.LeftHandRing2.ToString("000.00") + "  3: " + q1.LeftHandRing3.ToString("000.00") +
                "\n左手小指: 1: " + q1.LeftHandPinky1.ToString("000.00") + "  2: " + q1.LeftHandPinky2.ToString("000.00") + "  3: " + q1.LeftHandPinky3.ToString("000.00");
        }


        // GetKeyDown is true only in the frame the key goes down, so one press triggers one
        // ReadData call.
        if (Input.GetKeyDown(KeyCode.R))
        {
            ReadData();
        }

    }
    /// <summary>
    /// Wraps the accumulated data in a pack holding one GameData entry and serializes it with
    /// indented JSON. Because the whole list is written on every call, each save grows with the
    /// number of samples taken.
    /// </summary>
    void SaveData()
    {

        pack SP = new pack();
        // A fresh GameData receives the current date, time and list of samples. The written file
        // therefore always holds exactly one entry in the pack.
        GameData gamedata = new GameData();//創建可記錄的數據
        gamedata.date = gameData.date;
        gamedata.time = gameData.time;
        gamedata.quests = gameData.quests;
        SP.gameData.Add(gamedata);
        string SaveJsonData = JsonUtility.ToJson(SP, true);//true美化字符串，提升可讀性
        // WriteAllText replaces any existing file, so the file holds only the samples collected in
        // this run. A save that fails, for want of drive F, is logged and the frame goes on.
        try
        {
            File.WriteAllText(path, SaveJsonData);
            Debug.Log("SAVE: " + sampleId);
        }
        catch (Exception error)
        {
            Debug.Log(error.Message);
        }
    }
    /// <summary>
    /// The file is only checked for existence, and its contents are not loaded. The logged date,
    /// time and ids come from gameData in memory.
    /// </summary>
    void ReadData()//讀取JSON數據
    {
        try
        {
            if (File.Exists(path))//確定路徑中有相符名稱的JSON文件，有的話正常讀取
            {
                Debug.Log(gameData.date + "," + gameData.time);
                foreach (Quest i in gameData.quests)
                {
                    // Logs each stored sample's id followed by the fixed suffix, one line per
                    // sample. If no sample has been taken yet, nothing is logged.
                    Debug.Log(i.id + ":123");//可實現不同的操作
                }
            }
            else
            {
                Debug.Log("Unable to read the save data, file does not exist");
                // When the file is absent, the in-memory samples are discarded. The next save then
                // starts a new list, and sampleId keeps counting from where it was.
                gameData = new GameData();
            }
        }
        catch (Exception error)
        {
            // Any exception from the existence check or the logging is reported here, and the
            // frame carries on.
            Debug.Log(error.Message);
        }
    }
}

/*
 * Records hand poses for a list of gesture labels and appends them to text files. A frame-counted
 * countdown, which runs at launch or after G, leads into ten recording rounds. In each round the
 * 42 joint angles of both hand models are read every frame and, after a warm-up, appended as text
 * to one string per angle. Finished rounds go into a 10×42 table, and after the tenth the user is
 * asked Y/N: Y writes each angle's rows to its own file and moves to the next label, while N
 * discards them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;



/// <summary>
/// Marked Serializable so Unity can serialize its public fields; the list starts empty rather than
/// null.
/// </summary>
[Serializable]
public class GameData
{
    public string date = "";
    public string time = "";
    public List<Quest> quests = new List<Quest>();
}
public class collectdata : MonoBehaviour
{
    public AudioSource audio;
    public Slider slider;
    private GameData gameData = new GameData();
    private GameObject RightHandThumb1;
    private GameObject RightHandThumb2;
    private GameObject RightHandThumb3;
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
    private GameObject LeftHandThumb3;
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
    private GameObject TimeBarColor;
    private GameObject Sign;
    private GameObject Word;
    private GameObject Status;
    private GameObject Count;
    /// <summary>
    /// Frame counter inside one recording round: frames 1–59 are warm-up, 61–188 are sampled, and
    /// it returns to 0 when a round ends.
    /// </summary>
    private int times;
    /// <summary>
    /// True while the pre-recording countdown runs; it starts true, so a countdown begins as soon
    /// as the scene starts.
    /// </summary>
    private bool waitstart;
    private bool startagain;
    /// <summary>
    /// Set by Y at the save prompt and cleared again once the files are written.
    /// </summary>
    private bool store;
    /// <summary>
    /// The 42 angles read in the current frame, in degrees after Transeular2 maps them into (-180,
    /// 180].
    /// </summary>
    private double[] handss = new double[42];    
    private bool startcollect;
    /// <summary>
    /// One growing text line per angle channel for the round in progress.
    /// </summary>
    private string[] hands = new string[42];
    /// <summary>
    /// Finished rounds: row r holds round r+1's 42 text lines, kept until they are saved or
    /// discarded.
    /// </summary>
    private string[,] totaldata = new string[10, 42];
    private string hand = "";
    private string path;
    /// <summary>
    /// 1-based number of the round being recorded; 11 means all ten rows of totaldata are filled,
    /// and 0 means idle after a save.
    /// </summary>
    private int collecttimes;
    public static int state = 0;
    public static string recongize_string = "";
    /// <summary>
    /// Countdown frame counter, advanced only while waitstart is true.
    /// </summary>
    public static int seconds;
    private string filename = "";
    /// <summary>
    /// Start fills slots 0–60 with labels; the other slots stay null.
    /// </summary>
    private string[] guesture = new string[100];
    /// <summary>
    /// Index of the gesture being recorded; it starts at 55 and goes up by one after each save.
    /// </summary>
    private int guesture_start = 55;
    void Start()
    {
        
        guesture[0] = "加";
        guesture[1] = "账单";
        guesture[2] = "少";
        guesture[3] = "咖啡";
        guesture[4] = "杯";
        guesture[5] = "饮料";
        guesture[6] = "吃";
        guesture[7] = "给";
        guesture[8] = "好";
        guesture[9] = "绿茶";
        guesture[10] = "半";
        guesture[11] = "热";
        guesture[12] = "多少";
        guesture[13] = "冰";
        guesture[14] = "我";
        guesture[15] = "菜单";
        guesture[16] = "钱";
        guesture[17] = "不";
        guesture[18] = "一";
        guesture[19] = "吸管";
        guesture[20] = "糖";
        guesture[21] = "结束";
        guesture[22] = "谢谢";
        guesture[23] = "想";
        guesture[24] = "厕所";
        guesture[25] = "服务生";
        guesture[26] = "要";
        guesture[27] = "哪里";
        guesture[28] = "你";
        guesture[29] = "开始";
        guesture[30] = "零";
        guesture[31] = "二";
        guesture[32] = "三";
        guesture[33] = "四";
        guesture[34] = "五";
        guesture[35] = "六";
        guesture[36] = "七";
        guesture[37] = "八";
        guesture[38] = "九";
        guesture[39] = "十";
        guesture[40] = "二十";
        guesture[41] = "三十";
        guesture[42] = "四十";
        guesture[43] = "五十";
        guesture[44] = "六十";
        guesture[45] = "七十";
        guesture[46] = "八十";
        guesture[47] = "九十";
        guesture[48] = "一百";
        guesture[49] = "酒";
        guesture[50] = "葡萄酒";
        guesture[51] = "自来水";
        guesture[52] = "牛奶";
        guesture[53] = "热巧克力";
        guesture[54] = "果汁";
        guesture[55] = "啤酒";
        guesture[56] = "可口可乐";
        guesture[57] = "白茶";
        guesture[58] = "矿泉水";
        guesture[59] = "红酒";
        guesture[60] = "红茶";
        filename = "all";
        // CreateDirectory creates any missing parent folders and does nothing if the folder
        // exists, so files from earlier runs are kept and appended to.
        System.IO.Directory.CreateDirectory("C:\\GLOVE\\data_user_1229\\" + filename);        
        // Ends with a separator so the per-channel file names can be appended directly.
        path = "C:\\GLOVE\\data_user_1229\\" + filename + "\\";
        startcollect = false;
        waitstart = true;
        startagain = false;
        store = false;
        times = 0;      
        seconds = 0;
        collecttimes = 1;
        // The slider serves as a timer bar: full at 120, drained during sampling and refilled
        // during warm-up.
        slider.maxValue = 120;
        slider.value = 120;
        // UI and hand objects are found by fixed child positions, so reordering children breaks
        // these lookups. Child 2 holds the UI, child 1 the right hand and child 0 the left hand.
        TimeBarColor = transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        TimeBarColor.GetComponent<Image>().color = Color.green;
        Sign = transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(3).gameObject;
        Status = transform.GetChild(2).gameObject.transform.GetChild(1).gameObject;
        Word = transform.GetChild(2).gameObject.transform.GetChild(2).gameObject;
        Count = transform.GetChild(2).gameObject.transform.GetChild(3).gameObject;
        Sign.GetComponent<Text>().text = "开始";
        Sign.GetComponent<Text>().fontSize = 72;
        Sign.GetComponent<Text>().color = new Color(0, 255, 0, 1);
        Status.GetComponent<Text>().text = "准备";
        Status.GetComponent<Text>().fontSize = 72;
        Status.GetComponent<Text>().color = new Color(255, 255,0, 1);
        Word.GetComponent<Text>().text = "现在手势是: "+guesture[guesture_start];
        Word.GetComponent<Text>().fontSize = 72;
        Word.GetComponent<Text>().color = new Color(255,255,0 , 1);
        Count.GetComponent<Text>().text = "";
        Count.GetComponent<Text>().fontSize = 72;
        Count.GetComponent<Text>().color = new Color(255, 255, 0, 1);
        audio = gameObject.GetComponent<AudioSource>();
        RightHand = transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; 
        // The thumb's first joint is the hand's child 0 itself, while each other finger starts one
        // level below child n; every later joint is the first child of the joint before it.
        RightHandThumb1 = RightHand.transform.GetChild(0).gameObject;
        RightHandThumb2 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandThumb3 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandIndex1 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        RightHandIndex2 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandIndex3 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle1= RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle2= RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle3= RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandRing1 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject;
        RightHandRing2 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandRing3 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky1 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky2 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky3 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHand = transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandThumb1 = LeftHand.transform.GetChild(0).gameObject;
        LeftHandThumb2 = LeftHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandThumb3 = LeftHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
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
    }
    /// <summary>
    /// Maps an angle from the [0, 360) range of localEulerAngles into (-180, 180]: 350 becomes -10,
    /// while 180 and 30 stay as they are. Small bends on either side of zero thus stay close in
    /// value instead of jumping between 0 and 360.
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
        
        // Reached once the tenth round ends; recording stops and the save prompt is shown each
        // frame until Y or N is pressed.
        if(collecttimes==11)
        {
            
            startcollect = false;
            startagain = false;            
            Status.GetComponent<Text>().text = "是否要储存(Y/N)";
            // Y is read only while collecttimes is 11, so pressing it at other times does nothing.
            if (Input.GetKeyDown(KeyCode.Y))
            {               
                store = true;
            }               
            if (store==true)
            {
                for (int j = 0; j < 10; j++)
                {
                    for (int i = 0; i < 42; i++)
                    {
                        // Row j is appended as one line to file i, so a save adds ten lines to
                        // each of 0.txt through 41.txt. Each line holds one channel's samples from
                        // one round.
                        StreamWriter sr = File.AppendText(path + string.Format("{0}.txt",i));
                        sr.WriteLine(totaldata[j, i]);
                        sr.Flush();
                        sr.Close();
                        // Clearing each cell after writing leaves totaldata empty for the next
                        // gesture.
                        totaldata[j, i] = "";
                    }
                }
                guesture_start++;
                Word.GetComponent<Text>().text = " 下个手势是: " + guesture[guesture_start];
                Status.GetComponent<Text>().text = "成功储存";
                Count.GetComponent<Text>().text = "按G继续收集";
                
                // With the counter at 0 nothing is recorded until G and a full countdown, which
                // sets it back to 1.
                collecttimes = 0;
                store = false;
            }
        }
        
        // N is checked every frame, not only at the save prompt, so it discards every row recorded
        // so far and any partial round whenever it is pressed.
        if (Input.GetKeyDown(KeyCode.N))
        {
            startcollect = false;
            slider.value = 120;
            collecttimes = 1;
            for (int j = 0; j < 10; j++)
            {
                for (int i = 0; i < 42; i++)
                {
                    totaldata[j, i] = "";
                    hands[i] = "";
                }               
            }
            Status.GetComponent<Text>().text = "成功删除";
            Count.GetComponent<Text>().text = "按G继续收集";
        }

        // Clears the same buffers as N but leaves collecttimes unchanged; the next finished
        // countdown sets it to 1 anyway.
        if (Input.GetKeyDown(KeyCode.S))
        {
            startcollect = false;
            slider.value = 120;
            for (int j = 0; j < 10; j++)
            {
                for (int i = 0; i < 42; i++)
                {
                    totaldata[j, i] = "";
                    hands[i] = "";
                }
            }
            Status.GetComponent<Text>().text = "按G继续收集";
        }
        
        // G only switches the countdown on and does not clear seconds, so a press during a running
        // countdown continues it rather than restarting it.
        if (Input.GetKeyDown(KeyCode.G))
        {
            waitstart = true;            
            Status.GetComponent<Text>().text = "准备";
        }
        if(waitstart==true)
        {           
            // Counted in frames: 3, 2 and 1 appear at 60, 120 and 180, and recording starts at
            // 240, about four seconds at 60 frames per second.
            seconds++;
            if (seconds == 60)
            {
                Count.GetComponent<Text>().text = "3";
            }
            else if(seconds==120)
            {
                Count.GetComponent<Text>().text = "2";
            }
            else if(seconds ==180)
            {
                Count.GetComponent<Text>().text = "1";
            }
            else if(seconds==240)
            {
                // Every finished countdown starts again at round 1 with the frame counter cleared.
                collecttimes = 1;
                Count.GetComponent<Text>().text = "第" + collecttimes + "次";
                Status.GetComponent<Text>().text = "开始收集数据";
                startcollect = true;
                waitstart = false;
                seconds = 0;
                times = 0;
                Word.GetComponent<Text>().text = " 现在手势是: " + guesture[guesture_start];
            }
        }        
        
        // While recording, all 42 angles are read every frame, including warm-up frames whose
        // values are never stored.
        if (startcollect == true)
        {
            times++;
            // Channel layout used by the output files: 0–2 right hand x/y/z, 3–5 thumb base x/y/z,
            // 6–7 second thumb joint y/z, 8 thumb tip y. Channels 9–20 are the z angles of the
            // index, middle, ring and pinky joints, three per finger in that order. Channels 21–41
            // repeat this layout for the left hand.
            handss[0] = RightHand.transform.localEulerAngles.x;
            handss[1] = RightHand.transform.localEulerAngles.y;
            handss[2] = RightHand.transform.localEulerAngles.z;
            handss[3] = RightHandThumb1.transform.localEulerAngles.x;
            handss[4] = RightHandThumb1.transform.localEulerAngles.y;
            handss[5] = RightHandThumb1.transform.localEulerAngles.z;
            handss[6] = RightHandThumb2.transform.localEulerAngles.y;
            handss[7] = RightHandThumb2.transform.localEulerAngles.z;
            handss[8] = RightHandThumb3.transform.localEulerAngles.y;
            handss[9] = RightHandIndex1.transform.localEulerAngles.z;
            handss[10] = RightHandIndex2.transform.localEulerAngles.z;
            handss[11] = RightHandIndex3.transform.localEulerAngles.z;
            handss[12] = RightHandMiddle1.transform.localEulerAngles.z;
            handss[13] = RightHandMiddle2.transform.localEulerAngles.z;
            handss[14] = RightHandMiddle3.transform.localEulerAngles.z;
            handss[15] = RightHandRing1.transform.localEulerAngles.z;
            handss[16] = RightHandRing2.transform.localEulerAngles.z;
            handss[17] = RightHandRing3.transform.localEulerAngles.z;
            handss[18] = RightHandPinky1.transform.localEulerAngles.z;
            handss[19] = RightHandPinky2.transform.localEulerAngles.z;
            handss[20] = RightHandPinky3.transform.localEulerAngles.z;
            handss[21] = LeftHand.transform.localEulerAngles.x;
            handss[22] = LeftHand.transform.localEulerAngles.y;
            handss[23] = LeftHand.transform.localEulerAngles.z;
            handss[24] = LeftHandThumb1.transform.localEulerAngles.x;
            handss[25] = LeftHandThumb1.transform.localEulerAngles.y;
            handss[26] = LeftHandThumb1.transform.localEulerAngles.z;
            handss[27] = LeftHandThumb2.transform.localEulerAngles.y;
            handss[28] = LeftHandThumb2.transform.localEulerAngles.z;
            handss[29] = LeftHandThumb3.transform.localEulerAngles.y;
            handss[30] = LeftHandIndex1.transform.localEulerAngles.z;
            handss[31] = LeftHandIndex2.transform.localEulerAngles.z;
            handss[32] = LeftHandIndex3.transform.localEulerAngles.z;
            handss[33] = LeftHandMiddle1.transform.localEulerAngles.z;
            handss[34] = LeftHandMiddle2.transform.localEulerAngles.z;
            handss[35] = LeftHandMiddle3.transform.localEulerAngles.z;
            handss[36] = LeftHandRing1.transform.localEulerAngles.z;
            handss[37] = LeftHandRing2.transform.localEulerAngles.z;
            handss[38] = LeftHandRing3.transform.localEulerAngles.z;
            handss[39] = LeftHandPinky1.transform.localEulerAngles.z;
            handss[40] = LeftHandPinky2.transform.localEulerAngles.z;
            handss[41] = LeftHandPinky3.transform.localEulerAngles.z;
            for (int i = 0; i < 42; i++)
            {
                Transeular2(ref handss[i]);
            }
            // Warm-up: the bar shows red and rises by 3 per frame until it reaches 120, then turns
            // green. Starting from 0 it needs 40 frames to fill. Frame 60 falls in neither branch
            // and changes nothing.
            if (times < 60)
            {
                if (slider.value >= 120)
                {
                    TimeBarColor.GetComponent<Image>().color = Color.green;
                }
                else
                {
                    slider.value = slider.value + 3;
                    TimeBarColor.GetComponent<Image>().color = Color.red;
                    Sign.GetComponent<Text>().text = "准备";
                    Sign.GetComponent<Text>().color = new Color(255, 0, 0, 1);
                }
            }
            // Frame 61 is the first sampled frame and sets the sign back to its start state.
            if (times == 61)
            {
                Count.GetComponent<Text>().text = "第" + collecttimes + "次";
                Sign.GetComponent<Text>().text = "开始";
                Sign.GetComponent<Text>().color = new Color(0, 255, 0, 1);
            }
            // Frames 61–187 append a value followed by a space, and frame 188 appends the last
            // value without one. Each channel thus gets 128 space-separated numbers per round.
            // Convert.ToString uses the current culture, so the decimal separator follows the
            // machine's settings.
            if (times == 188)
            {
                for (int i = 0; i < 42; i++)
                {
                    hands[i] = hands[i]+ Convert.ToString(handss[i]);
                }                
            }
            else if(times >=61)
            {
                for (int i = 0; i < 42; i++)
                {
                    hands[i] = hands[i]+ Convert.ToString(handss[i]) +" ";
                }
                // One step per sampled frame, 127 steps in total over frames 61–187.
                slider.value = slider.value - 1;
            }
            // Ends the round: the round's row is copied from the text lines, which are then
            // cleared. Because times restarts at 0, the next round begins with a new warm-up and
            // no countdown. After round 10, collecttimes becomes 11, which triggers the save
            // prompt.
            if (times == 188)
            {                
                for(int i=0;i<42;i++)
                {
                    totaldata[collecttimes-1, i] = hands[i];
                }                                           
                for (int i = 0; i < 42; i++)
                {
                    hands[i] = "";
                }
                times = 0;
                collecttimes++;
            }            
        }
    }
}

/*
 * Records both hands' joint rotations from a rigged model every frame and uploads them to a server
 * as one text block, in cycles counted by frames. A second counter polls another endpoint and
 * shows, records and speaks any recognized word it returns. Start finds the UI texts, the slider's
 * fill image and the 32 joint objects by fixed child indices, and sets their first look. Update
 * runs each cycle as a slider refill phase, 128 sampling frames, then the upload and a reset of
 * the buffers. Each non-empty poll reply starts Playoutsound as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Text;
using System.Net;
using System.Collections.Specialized;
public class uploaddatasentense : MonoBehaviour
{
    private GameData gameData = new GameData();
    /// <summary>
    /// Latest sample of the 42 angle channels, overwritten each frame: indices 0–20 hold the right
    /// hand and 21–41 the left, in the same joint order.
    /// </summary>
    private double[] handss = new double[42];
    /// <summary>
    /// Per-channel text buffers that grow by one value per sampling frame; they start as null,
    /// which string concatenation treats as empty.
    /// </summary>
    private String[] hands= new String[42];
    /// <summary>
    /// Joined upload payload built from hands at the end of a window, and also the data sent when
    /// polling; it is emptied after every upload attempt.
    /// </summary>
    private String hand = "";
    /// <summary>
    /// Recognition history shown in Record, newest word first, one per line.
    /// </summary>
    private String record_word = "";
    public AudioSource audio;
    public static string recongize_string="";
    public Slider slider;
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
    private GameObject Record;
    private GameObject Record_Title;
    public static int state = 0;
    /// <summary>
    /// Frame counter that drives the refill, sample and upload cycle; it returns to 0 after each
    /// upload, so one cycle spans 188 frames.
    /// </summary>
    private int times;
    /// <summary>
    /// Separate frame counter for polling, which runs on every 60th frame whatever phase times is
    /// in.
    /// </summary>
    private int lookdata;
    public static int seconds;
    bool startcollect = false;
    /// <summary>
    /// Coroutine that fetches spoken audio for a word from a text-to-speech endpoint with a Chinese
    /// voice and plays it on audio. The word is URL-escaped so spaces and Chinese characters
    /// survive in the query.
    /// </summary>
    public IEnumerator Playoutsound(string word)
    {
        String url = "https://translate.google.com/translate_tts?ie=UTF-8&total=1&idx=0&textlen=32&client=tw-ob&q=" + Uri.EscapeDataString(word) + "&tl=zh-CN"; 
        using WWW www = new WWW(url);
        // Yielding the WWW suspends the coroutine until the download finishes, while frames keep
        // running.
        yield return www;
        // NAudio decodes the MP3 bytes into a clip because the download is MP3, not a format WWW
        // can turn into a clip directly. A failed request has nothing to decode and is not played.
        if (string.IsNullOrEmpty(www.error))
        {
            audio.clip = NAudioPlayer.FromMp3Data(www.bytes);
            audio.Play();
        }
        startcollect = true;
    }
    // Start is called before the first frame update
    void Start()
    {
        times = 0;
        seconds = 0;
        lookdata = 0;
        // The slider spans 0–120 and starts full, so the first cycle skips the refill and shows
        // green.
        slider.maxValue = 120;
        slider.value = 120;
        // Path 2/0/1/0 reaches the slider's fill image and 2/0/3 the large sign text; these
        // indices and all those below depend on the exact child order under this object.
        TimeBarColor = this.gameObject.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        TimeBarColor.GetComponent<Image>().color = Color.green;

        Sign = this.gameObject.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(3).gameObject;
        Sign.GetComponent<Text>().text = "开始";
        Sign.GetComponent<Text>().color = new Color(0, 255, 0, 1);
        Sign.GetComponent<Text>().fontSize = 72;

        Status = this.gameObject.transform.GetChild(2).gameObject.transform.GetChild(1).gameObject;
        Word = this.gameObject.transform.GetChild(2).gameObject.transform.GetChild(2).gameObject;
        Count = this.gameObject.transform.GetChild(2).gameObject.transform.GetChild(3).gameObject;
        Record = this.gameObject.transform.GetChild(2).gameObject.transform.GetChild(4).gameObject;
        Record_Title = this.gameObject.transform.GetChild(2).gameObject.transform.GetChild(5).gameObject;


        Status.GetComponent<Text>().text = "";
        Status.GetComponent<Text>().fontSize = 72;
        Word.GetComponent<Text>().text = "智慧手语手套";
        Word.GetComponent<Text>().color = new Color(255, 255, 0, 1);
        Word.GetComponent<Text>().fontSize = 72;
        Count.GetComponent<Text>().text = "辨识结果:";
        Count.GetComponent<Text>().color = new Color(255, 255, 0, 1);
        Count.GetComponent<Text>().fontSize = 72;
        record_word = "";
        Record.GetComponent<Text>().text = record_word;
        Record.GetComponent<Text>().color = new Color(255, 255, 0, 1);
        Record.GetComponent<Text>().fontSize = 48;
        Record_Title.GetComponent<Text>().text = "历史纪录:";
        Record_Title.GetComponent<Text>().color = new Color(255, 255, 0, 1);
        Record_Title.GetComponent<Text>().fontSize = 48;

        // The AudioSource found on this object replaces any one assigned in the Inspector.
        audio = this.gameObject.GetComponent<AudioSource>();
        // Child 1 holds the right hand rig and child 0 the left; each hand root sits two levels
        // further down.
        RightHand = this.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        // The thumb's first joint is the root's child 0 itself, while every other finger k (1–4)
        // starts one level deeper at child k's child 0; each later joint is the previous joint's
        // child 0.
        RightHandThumb1 = RightHand.transform.GetChild(0).gameObject;
        RightHandThumb2 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandThumb3 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;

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
    /// Maps an Euler angle from Unity's 0–360 range into -180..180 in place, so small bends on
    /// either side of zero stay small: 350 becomes -10 and 10 stays 10. 180 stays 180 because the
    /// test is strictly greater.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180) { x = x - 360; }
    }

    // Update is called once per frame
    void Update()
    {
        // Both counters advance once per frame, so every timing below is in frames, not seconds,
        // and its length varies with frame rate.
        lookdata = lookdata + 1;
        times = times + 1;
        // Polls the download endpoint with the current hand string and takes any non-empty reply
        // as a recognized word.
        if (lookdata==60)
        {
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                String responseString = "";
                client.Encoding = System.Text.Encoding.UTF8;
                System.Collections.Specialized.NameValueCollection parameters = new System.Collections.Specialized.NameValueCollection();
                parameters["data"] = hand;
                // UploadValues blocks the frame until the server answers. A failed request counts
                // as an empty reply, so polling and this frame's sampling go on.
                byte[] responsebytes = new byte[0];
                try { responsebytes = client.UploadValues("http://203.0.113.10/glove/download_data.php", parameters); }
                catch (WebException e) { Debug.Log(e.Message); }
                responseString = System.Text.Encoding.UTF8.GetString(responsebytes);
                if (responseString!="")
                {
                    print(responseString);
                    // Prepending keeps the newest result on top: after replies A and then B the
                    // history reads "B\nA\n".
                    record_word = responseString + "\n" + record_word;
                    Record.GetComponent<Text>().text = record_word;
                    Count.GetComponent<Text>().text = "辨识结果:" + responseString;
                    // Each reply starts its own speech coroutine; a newer reply's clip replaces
                    // whatever audio is still playing.
                    StartCoroutine(Playoutsound(responseString));
                }
                 
            }
            // Resetting here schedules the next poll 60 frames later.
            lookdata = 0;
        }
        // Right hand: root x/y/z, then thumb joints x/y/z, y/z and y, then the z angle of each of
        // the three joints of index, middle, ring and pinky, 21 values in all. The left hand fills
        // 21–41 the same way.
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
        // Normalized after capture so every channel value lies in -180..180 before it is written
        // to text.
        for (int i=0;i<42;i++)
        {
            Transeular2(ref handss[i]);
        }

        

        // Frames 1–59 refill the slider by 3 per frame until it reaches 120, which from 0 takes 40
        // frames; the next frame turns the fill green. The sign keeps "准备" until frame 61, and
        // frame 60 does nothing here.
        if (times<60)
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
        // Frame 61 opens the sampling window and restores the start sign.
        if(times == 61)
        {
            Debug.Log(" start: second: " + System.DateTime.Now.Second + "  ms: " + System.DateTime.Now.Millisecond);
            Sign.GetComponent<Text>().text = "开始";
            Sign.GetComponent<Text>().color = new Color(0, 255, 0, 1);
        }
        // Frame 188 (61+127) adds the last sample with no trailing space; frames 61–187 go to the
        // else branch, so each channel holds 127 space-ended values plus this one, 128 in all.
        if (times == 61+127)
        {
            for (int i = 0; i < 42; i++)
            {
                // Invariant culture keeps '.' as the decimal separator on any system locale, so
                // spaces and commas remain the only separators in the payload.
                hands[i] = hands[i] + System.Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture);
            }
            Debug.Log(" end: second: " + System.DateTime.Now.Second + "  ms: " + System.DateTime.Now.Millisecond);
        }
        else if (times >= 61)
        {
            for (int i = 0; i < 42; i++)
            {
                hands[i] = hands[i] + System.Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture)+" ";
            }
            // The slider drains by 1 per sampling frame; from 120 it reaches its 0 minimum after
            // 120 of the 127 frames and stays there.
            slider.value = slider.value - 1;
        }  
        // Joins the 42 channel strings with commas and no trailing comma; with two samples per
        // channel the payload would read "1 2,3 4,…", and in practice each channel carries 128
        // space-separated values.
        if (times == 61 + 127)
        {
            for (int i = 0; i < 42; i++)
            {
                if (i == 41)
                {
                    hand += hands[i];
                    break;
                }
                hand = hand + hands[i]+",";
            }

            try
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    client.Encoding = System.Text.Encoding.UTF8;
                    System.Collections.Specialized.NameValueCollection parameters = new System.Collections.Specialized.NameValueCollection();
                    parameters["data"] = hand;
                    Debug.Log("upload start: second: " + System.DateTime.Now.Second + "  ms: " + System.DateTime.Now.Millisecond);
                    // Blocks the frame until the server replies; an exception here is not caught,
                    // so it leaves Update once the finally block has run.
                    byte[] responsebytes = client.UploadValues("http://203.0.113.10/glove/upload_data.php", parameters);
                    string responsebody = System.Text.Encoding.UTF8.GetString(responsebytes);
                    Debug.Log(responsebody);
                }
            }
            finally
            {
                // Clearing every channel and hand here, after a failed upload too, keeps samples
                // from one window out of the next.
                for (int i = 0; i < 42; i++)
                {
                    hands[i] = "";
                }
                hand = "";
                // With times at 0 the next frame starts the refill phase of a new cycle.
                times = 0;
            }
        }
    }
}

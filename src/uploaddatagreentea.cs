/*
 * Samples finger and wrist joint angles from a two-hand rig, uploads them to a server in
 * fixed-size batches, and speaks the words the server sends back. Update does two jobs each frame.
 * Every 30th frame it polls a download endpoint and drives a three-value state machine from the
 * answer. While startcollect is on, it records 38 angle channels into per-channel text buffers.
 * Frames 31 to 158 of a run are kept, so each upload carries 128 values per channel. The poll, the
 * upload and the Playoutsound coroutine all switch sampling on or off through the shared
 * startcollect flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using HiveStudios.Plugins;
using Hi5;
using System.Collections.Specialized;
using Valve.VR;

/// <summary>
/// Expects to sit on a GameObject that has an AudioSource and whose children 0 and 1 lead to the
/// left and right hand rigs, as Start walks them.
/// </summary>
public class uploaddatagreentea : MonoBehaviour
{
    /// <summary>
    /// Start overwrites this with the AudioSource on the same GameObject, so a value set in the
    /// inspector does not last; every clip plays through this one source.
    /// </summary>
    public AudioSource audio;

    /// <summary>
    /// Bone references are resolved once in Start by fixed child indices; the 1, 2, 3 suffix is the
    /// depth of the bone under its finger.
    /// </summary>
    GameObject RightHandThumb1;
    GameObject RightHandThumb2;
    GameObject RightHandThumb3;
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
    GameObject LeftHandThumb3;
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
    /// <summary>
    /// Hand root bones; their local x, y and z angles fill channels 32 to 37.
    /// </summary>
    GameObject RightHand;
    GameObject LeftHand;


    private GameData gameData = new GameData();
    /// <summary>
    /// Wrapped angles of the current frame; only indices 0 to 37 are written and read, so the last
    /// four slots stay 0.
    /// </summary>
    private double[] handss = new double[42];
    /// <summary>
    /// One buffer per channel that collects the batch as space-separated numbers; entries start as
    /// null, which string concatenation treats as empty, so the first append needs no setup.
    /// </summary>
    private string[] hands = new string[42];
    /// <summary>
    /// The comma-joined batch is built only inside the upload step and emptied in its finally
    /// block, so at poll time it holds an empty string.
    /// </summary>
    private string hand = "";
    
    /// <summary>
    /// Words received since the last start signal, concatenated; static, so it is shared by every
    /// instance and readable from other classes.
    /// </summary>
    static public string recongize_string = "";

    /// <summary>
    /// 0 before any start signal, 1 after a start signal with no word yet, 2 once a word has
    /// arrived.
    /// </summary>
    static public int state = 0;

    /// <summary>
    /// Frames sampled in the current run, from 1 to 158; the upload step's finally block sets it
    /// back to 0 whether the upload worked or not.
    /// </summary>
    int times;
    /// <summary>
    /// Frames since the last poll; it reaches 30, triggers a poll and goes back to 0.
    /// </summary>
    int lookdata;

    /// <summary>
    /// Sampling gate: Start, Playoutsound and poll answers set it, and an upload that does not
    /// throw clears it.
    /// </summary>
    bool startcollect;

    /// <summary>
    /// Counts every sampled frame; only Start resets it.
    /// </summary>
    static public int seconds;

    /// <summary>
    /// Fetches spoken audio for the word from the translate text-to-speech endpoint and plays it.
    /// The word is URL-encoded into the query string; a failed request is not played.
    /// </summary>
    public IEnumerator Playoutsound(string word)
    {
        string url = "https://translate.google.com/translate_tts?ie=UTF-8&total=1&idx=0&textlen=32&client=tw-ob&q=" +
                     Uri.EscapeDataString(word) + "&tl=zh-CN";
        using WWW www = new WWW(url);
        // The coroutine pauses here across frames until the request ends, so Update keeps polling
        // and sampling meanwhile, and several playbacks can be pending at once.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // The downloaded MP3 bytes are decoded into a clip; a clip assigned while another is
            // playing takes over the single AudioSource.
            audio.clip = NAudioPlayer.FromMp3Data(www.bytes);
            audio.Play();
        }
        // This runs once the download has ended, successful or not, right after Play starts the
        // clip rather than when it finishes, so sampling resumes while the word is still being
        // spoken.
        startcollect = true;
    }

    /// <summary>
    /// If the rig hierarchy differs from these fixed index paths, a lookup fails or lands on the
    /// wrong bone, and every channel shifts.
    /// </summary>
    private void Start()
    {
        startcollect = true;
        times = 0;
        seconds = 0;
        lookdata = 0;
        audio = this.gameObject.GetComponent<AudioSource>();
        // Child 1, then child 0 twice, is the right hand root; the left hand takes child 0 at the
        // first step instead.
        RightHand = this.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject
            .transform.GetChild(0).gameObject;
        // The thumb chain starts one level higher than the other fingers: Thumb1 is child 0 of the
        // hand itself, while Index1 is child 0 of child 1.
        RightHandThumb1 = RightHand.transform.GetChild(0).gameObject;
        RightHandThumb2 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandThumb3 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        RightHandIndex1 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        RightHandIndex2 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        RightHandIndex3 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle1 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle2 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject
            .transform.GetChild(0).gameObject;
        RightHandMiddle3 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandRing1 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject;
        RightHandRing2 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        RightHandRing3 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky1 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky2 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        RightHandPinky3 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHand = this.gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        LeftHandThumb1 = LeftHand.transform.GetChild(0).gameObject;
        LeftHandThumb2 = LeftHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandThumb3 = LeftHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        LeftHandIndex1 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        LeftHandIndex2 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        LeftHandIndex3 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandMiddle1 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject;
        LeftHandMiddle2 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        LeftHandMiddle3 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandRing1 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject;
        LeftHandRing2 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        LeftHandRing3 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandPinky1 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject;
        LeftHandPinky2 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
        LeftHandPinky3 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject.transform.GetChild(0).gameObject;
    }

    /// <summary>
    /// Maps an angle from the 0 to 360 range Unity reports into -180 to 180: 350 becomes -10 and 90
    /// stays 90. 180 itself stays 180, since only values above it are shifted.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180)
        {
            x = x - 360;
        }
    }

    /// <summary>
    /// Polling runs before sampling, so a poll answer that sets startcollect takes effect in the
    /// same frame.
    /// </summary>
    void Update()
    {
        lookdata++;
        // The interval in seconds depends on frame rate, for example half a second at 60 frames
        // per second.
        if (lookdata == 30)
        {
            using (var wc = new System.Net.WebClient())
            {
                string str = "";
                wc.Encoding = System.Text.Encoding.UTF8;
                var col = new System.Collections.Specialized.NameValueCollection();
                col["data"] = hand;
                // A failed poll counts as an empty answer, so polling goes on.
                byte[] resp = new byte[0];
                try
                {
                    // UploadValues is synchronous, so the frame waits until the server answers or
                    // the request fails.
                    resp = wc.UploadValues(
                        "http://203.0.113.10/glove/download_data.php",
                        col);
                }
                catch (System.Net.WebException e)
                {
                    Debug.Log(e.Message);
                }
                // An empty byte array decodes to "", which every check below treats as no answer.
                str = System.Text.Encoding.UTF8.GetString(resp);
                if (str != "")
                {
                    // In state 0 any non-empty answer, not only start, turns sampling back on.
                    if (state == 0)
                    {
                        startcollect = true;
                    }

                    Debug.Log(str);
                }

                if (str == "start")
                {
                    // A start signal in state 0 or 1 arms collection and speaks a fixed phrase;
                    // state 2 is handled by the later start block.
                    if (state == 0 || state == 1)
                    {
                        state = 1;
                        Debug.Log("起始动作");
                        startcollect = true;
                        StartCoroutine(Playoutsound("開始"));
                    }
                }

                if (str != "start")
                {
                    // In state 0, words are only logged and never spoken or kept.
                    if (state == 1 || state == 2)
                    {
                        if (str != "")
                        {
                            StartCoroutine(Playoutsound(str));
                            // Consecutive repeats are skipped: "AB" plus "B" stays "AB", while
                            // "AB" plus "A" gives "ABA".
                            if (!recongize_string.EndsWith(str))
                            {
                                recongize_string += str;
                            }

                            state = 2;
                            Debug.Log(recongize_string);
                        }
                    }
                }

                // This must follow the first start block. In state 2 that block does nothing and
                // this one speaks the whole phrase, clears it and returns to 1. Placed first, it
                // would set 1 and the earlier block would then also fire and play the start
                // phrase.
                if (str == "start")
                {
                    if (state == 2)
                    {
                        state = 1;
                        StartCoroutine(Playoutsound(recongize_string));
                        recongize_string = "";
                        Debug.Log("动作结束");
                    }
                }

                // Reset whatever the answer, so empty and failed polls keep the 30-frame rhythm.
                lookdata = 0;
            }
        }

        if (startcollect == true)
        {
            times++;
            seconds++;
            // Channels 0 to 15 are the right hand: z and y of thumb joints 1 and 2, then z of
            // joints 1 to 3 of index, middle, ring and pinky. Channels 16 to 31 are the left hand
            // in the same order, and 32 to 37 are the two hand roots.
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
            for (int i = 0; i < 38; i++)
            {
                Transeular2(ref handss[i]);
            }

            // The first 30 frames of a run are dropped. Frames 31 to 157 append a value and a
            // space, and frame 158 appends the last value with none, so each channel holds 158 -
            // 31 + 1 = 128 values and no trailing space.
            if (times == 158)
            {
                for (int i = 0; i < 38; i++)
                {
                    // Invariant culture keeps a period as the decimal mark in every locale, so a
                    // comma never appears inside a number and is mistaken for the channel
                    // separator.
                    hands[i] = hands[i] + Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            else if (times >= 31)
            {
                for (int i = 0; i < 38; i++)
                {
                    hands[i] = hands[i] + Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture) + " ";
                }
            }

            // Joins the 38 buffers with commas and no trailing comma: channels "1 2" and "3 4"
            // give "1 2,3 4".
            if (times == 158)
            {
                for (int i = 0; i < 38; i++)
                {
                    if (i == 37)
                    {
                        hand = hand + hands[i];
                        break;
                    }

                    hand = hand + hands[i] + ",";
                }

                try
                {
                    using (var wc = new System.Net.WebClient())
                    {
                        wc.Encoding = System.Text.Encoding.UTF8;
                        var col = new System.Collections.Specialized.NameValueCollection();
                        col["data"] = hand;
                        wc.UploadValues(
                            "http://203.0.113.10/glove/upload_data.php",
                            col);
                    }
                }
                finally
                {
                    // Buffers must be cleared after upload, a failed one too, or the next batch
                    // would append onto this one.
                    for (int i = 0; i < 38; i++)
                    {
                        hands[i] = "";
                    }

                    hand = "";
                    // Back to 0, so the next run again drops 30 frames before recording.
                    times = 0;
                }
                // Stops sampling until a poll result or a finished playback turns it back on. A
                // failed upload skips this, so sampling goes on and the next batch is sent.
                startcollect = false;
            }
        }
    }
}

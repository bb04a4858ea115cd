/*
 * Samples 38 finger and wrist angle channels from a two-hand rig on every frame and uploads them
 * to a server in batches of 128 frames. Frames 60 and 120 of each batch also poll a download
 * endpoint. The poll's answer drives a three-value state machine kept in the static fields state
 * and recongize_string. Words are spoken by launching an external program through sound, which
 * wraps the text with QuoteArgument. Playoutsound offers a text-to-speech download that plays
 * through the AudioSource. Sampling never pauses and no frames are dropped.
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
/// Expects children 0 and 1 of its GameObject to lead to the left and right hand rigs, and an
/// AudioSource on the GameObject.
/// </summary>
public class uploaddataold : MonoBehaviour
{
    /// <summary>
    /// Start replaces this with the AudioSource on the same GameObject.
    /// </summary>
    public AudioSource audio;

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
    GameObject RightHand;
    GameObject LeftHand;


    private GameData gameData = new GameData();
    /// <summary>
    /// Wrapped angles of the current frame, one per channel.
    /// </summary>
    private double[] handss = new double[38];
    /// <summary>
    /// Per-channel buffers of space-separated samples; null entries concatenate as empty, so the
    /// first append needs no setup.
    /// </summary>
    private string[] hands = new string[38];
    /// <summary>
    /// Built and emptied within the upload step, so polls send an empty string under the data key.
    /// </summary>
    private string hand = "";
    /// <summary>
    /// Words received since the last start signal; static, so shared by every instance.
    /// </summary>
    static public string recongize_string = "";
    /// <summary>
    /// Program that sound launches to speak text.
    /// </summary>
    string psoundPath = @"C:\Users\user\Desktop\nmt\Demo\Debug\Demo.exe";
    /// <summary>
    /// One Process object reused by every sound call; its StartInfo is reassigned on each call.
    /// </summary>
    System.Diagnostics.Process psound = new System.Diagnostics.Process();

    /// <summary>
    /// 0 before a start signal, 1 after one, 2 once a non-start answer arrives in state 1 or 2.
    /// </summary>
    static public int state = 0;


    /// <summary>
    /// Frame count in the current batch, from 1 to 128; it also decides which frames poll.
    /// </summary>
    int times;

    /// <summary>
    /// Starts the speech program with the text as one quoted argument and returns without waiting.
    /// Close releases this object's hold on the child without ending it, so the same object can
    /// start again on the next call.
    /// </summary>
    public void sound(string str)
    {
        psound.StartInfo.FileName = psoundPath;
        psound.StartInfo.UseShellExecute = false;
        psound.StartInfo.CreateNoWindow = true;
        // Null is passed as an empty quoted argument, "".
        psound.StartInfo.Arguments = QuoteArgument(str ?? "");
        psound.Start();
        psound.Close();
    }

    /// <summary>
    /// Wraps one argument in double quotes so a Windows command-line parser reads it back
    /// unchanged. Backslashes stay literal unless they come before a quote or the closing quote,
    /// where they are doubled. For example a\"b becomes "a\\\"b", and c:\dir\ becomes "c:\dir\\".
    /// </summary>
    private static string QuoteArgument(string arg)
    {
        var sb = new StringBuilder("\"");
        int backslashes = 0;
        foreach (char c in arg)
        {
            // Backslashes are held back and counted, since how many get written depends on the
            // next character.
            if (c == '\\')
            {
                backslashes++;
                continue;
            }

            if (c == '"')
            {
                // Each pending backslash is doubled and one more escapes the quote: one backslash
                // followed by a quote gives three backslashes and the quote.
                sb.Append('\\', backslashes * 2 + 1);
            }
            else
            {
                // Before any other character the pending backslashes are written as they were.
                sb.Append('\\', backslashes);
            }

            sb.Append(c);
            backslashes = 0;
        }

        // Trailing backslashes are doubled so the closing quote is not escaped; with none pending,
        // nothing is added.
        sb.Append('\\', backslashes * 2);
        sb.Append('"');
        return sb.ToString();
    }

    public IEnumerator Playoutsound(string word)
    {
        // Fetches spoken audio for the word from the translate text-to-speech endpoint. The word
        // is URL-encoded, and a failed request is not played.
        string url = "https://translate.google.com/translate_tts?ie=UTF-8&total=1&idx=0&textlen=32&client=tw-ob&q=" +
                     Uri.EscapeDataString(word) + "&tl=zh-CN";
        using WWW www = new WWW(url);
        // Pauses the coroutine across frames until the download ends; Update keeps running
        // meanwhile.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            audio.clip = NAudioPlayer.FromMp3Data(www.bytes);
            audio.Play();
        }
    }

    /// <summary>
    /// Thumb1 is a direct child of the hand root, while each other finger's joint 1 is one level
    /// deeper. A rig with a different hierarchy makes these lookups fail or pick the wrong bones.
    /// </summary>
    private void Start()
    {
        times = 0;
        audio = this.gameObject.GetComponent<AudioSource>();
        RightHand = this.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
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
        RightHandMiddle2 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform
            .GetChild(0).gameObject;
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
    /// Wraps an angle from 0 to 360 into -180 to 180: 270 becomes -90, and 180 stays 180.
    /// </summary>
    public static void Transeular2(ref double x)
    {
        if (x > 180)
        {
            x = x - 360;
        }
    }

    /// <summary>
    /// Each frame samples all channels and appends them. Frames divisible by 60 poll, and frame 128
    /// uploads.
    /// </summary>
    void Update()
    {
        times++;
        // Channels 0 to 15 are the right hand: z and y of thumb joints 1 and 2, then z of joints 1
        // to 3 for the other fingers. Channels 16 to 31 are the left hand in the same order, and
        // 32 to 37 are the hand roots' x, y and z.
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

        // Frames 1 to 127 append a value and a space, and frame 128 appends one without, so each
        // channel holds 128 values with no trailing space. Invariant culture keeps a period as the
        // decimal mark, so commas only ever separate channels.
        if (times == 128)
        {
            for (int i = 0; i < 38; i++)
            {
                hands[i] = hands[i] + Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        else
        {
            for (int i = 0; i < 38; i++)
            {
                hands[i] = hands[i] + Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture) + " ";
            }
        }

        // Since times resets after 128, polls fall on frames 60 and 120 of each batch. Because 128
        // is not a multiple of 60, a poll never shares a frame with the upload.
        if (times % 60 == 0)
        {
            using (var wc = new System.Net.WebClient())
            {
                wc.Encoding = System.Text.Encoding.UTF8;
                var col = new System.Collections.Specialized.NameValueCollection();
                col["data"] = hand;
                // Synchronous with no catch: a failed poll throws out of Update on that frame,
                // after that frame's samples were already appended.
                byte[] resp = wc.UploadValues(
                    "http://203.0.113.10/glove/download_data.php",
                    col);
                var responsebody = System.Text.Encoding.UTF8.GetString(resp);
                if (responsebody != "")
                {
                    Debug.Log(responsebody);
                }

                // A start signal in state 0 or 1 sets state 1; state 2 is handled by the later
                // start block.
                if (responsebody == "start")
                {
                    if (state == 0 || state == 1)
                    {
                        state = 1;
                        Debug.Log("起始动作");
                    }
                }

                // In state 1 or 2, any answer other than start moves to state 2, an empty one
                // included. An empty answer is neither spoken nor appended, since every string
                // ends with "".
                if (responsebody != "start")
                {
                    if (state == 1 || state == 2)
                    {
                        if (responsebody != "")
                        {
                            sound(responsebody);
                        }

                        // Consecutive repeats are skipped: "AB" plus "B" stays "AB".
                        if (!recongize_string.EndsWith(responsebody))
                        {
                            recongize_string += responsebody;
                        }

                        state = 2;
                        Debug.Log(recongize_string);
                    }
                }

                // In state 2 a start signal speaks the collected phrase in one call, clears it and
                // returns to state 1 for the next phrase.
                if (responsebody == "start")
                {
                    if (state == 2)
                    {
                        state = 1;
                        if (responsebody != "")
                        {
                            sound(recongize_string);
                        }

                        recongize_string = "";
                        Debug.Log("动作结束");
                    }
                }
            }
        }


        // Joins the 38 buffers with commas and no trailing comma: channels "1 2" and "3 4" give "1
        // 2,3 4".
        if (times == 128)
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

            // Without a catch, an upload error leaves Update once the finally block has run; a
            // reply, when there is one, goes to console output.
            try
            {
                using (var wc = new System.Net.WebClient())
                {
                    wc.Encoding = System.Text.Encoding.UTF8;
                    var col = new System.Collections.Specialized.NameValueCollection();
                    col["data"] = hand;
                    byte[] resp = wc.UploadValues(
                        "http://203.0.113.10/glove/upload_data.php",
                        col);
                    var responsebody = System.Text.Encoding.UTF8.GetString(resp);
                    System.Console.WriteLine(responsebody);
                }
            }
            finally
            {
                // A failed upload clears the buffers too, so the next batch starts empty.
                for (int i = 0; i < 38; i++)
                {
                    hands[i] = "";
                }

                hand = "";
                // Back to 0, so the next frame starts a new 128-frame batch and the poll schedule
                // restarts at frame 60.
                times = 0;
            }
        }
    }
}

/*
 * Records hand-pose angles from a rigged hand hierarchy and saves them as text. After A is
 * pressed, Update reads 38 local Euler angles every fourth frame until 512 frames have passed.
 * Each channel's samples are appended to its own string, and the field times acts as the state
 * shared by the key handlers: 0 means idle, 1 to 511 means recording, and 512 means a finished
 * take waiting for S (save) or D (discard). NAudioPlayer separately turns MP3 bytes into a mono
 * AudioClip, and pack and Quest are plain data holders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

public class jsontraining6 : MonoBehaviour {

    public static string static_text;

    GameData gameData = new GameData();
    Quest q1 = new Quest();
    string path;
    /// <summary>
    /// Latest sample in degrees. The order is fixed by Update: 0 to 15 are right fingers, 16 to 31
    /// are left fingers, 32 to 34 are the right hand's x, y and z, and 35 to 37 are the left hand's
    /// x, y and z.
    /// </summary>
    private double[] handss = new double[38];
    /// <summary>
    /// One text line per channel of handss. Each sample appends the value and a space, so a
    /// finished take holds 128 space-separated numbers per entry.
    /// </summary>
    private string[] hands = new string[38];
    /// <summary>
    /// Frame counter that also holds the recording state. It stays at 512 after a take until S or D
    /// sets it back to 0.
    /// </summary>
    private int times;
    private GameObject RightHandThumb1, RightHandThumb2, RightHandIndex1, RightHandIndex2, RightHandIndex3, RightHandMiddle1, RightHandMiddle2, RightHandMiddle3, RightHandRing1, RightHandRing2, RightHandRing3, RightHandPinky1, RightHandPinky2, RightHandPinky3;
    private GameObject LeftHandThumb1, LeftHandThumb2, LeftHandIndex1, LeftHandIndex2, LeftHandIndex3, LeftHandMiddle1, LeftHandMiddle2, LeftHandMiddle3, LeftHandRing1, LeftHandRing2, LeftHandRing3, LeftHandPinky1, LeftHandPinky2, LeftHandPinky3;
    private GameObject RightHand, LeftHand;
    /// <summary>
    /// True only while frames are being counted. It is cleared on frame 512.
    /// </summary>
    bool check;

    void Start() {
        // The hierarchy must match exactly. The right hand is child 1, then child 0, then child 0
        // of this object. A different child order or depth makes GetChild fail here, and the
        // fields below are then never set.
        RightHand = base.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandThumb1 = RightHand.transform.GetChild(0).gameObject;
        RightHandThumb2 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        // The thumb joints sit directly under the hand, but every other finger's first joint is
        // one level deeper: child N of the hand, then its child 0.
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


        // The left hand uses the same layout as the right, reached through child 0 instead of
        // child 1.
        LeftHand = base.gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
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
        // File names are concatenated directly onto this value, so it has to end with a separator.
        path = "F:\\";
    }

    /*角度归一化*/
    public static void Transeular(ref float x) {
        // Folds angles above 180 onto their mirror below 180 as 360 minus x. For example, 350
        // becomes 10 and 200 becomes 160, so the direction of the offset is lost.
        if (x > 180) {
            x = Math.Abs(x - 360);
        }
    }

    /// <summary>
    /// Maps Unity's 0 to 360 Euler range onto -180 to 180. For example, 350 becomes -10 and 181
    /// becomes -179, while 180 itself stays 180.
    /// </summary>
    public static void Transeular2(ref double x) {
        if (x > 180) {
            x = x - 360;
        }
    }

    void Update() {
        // A recording waiting for S or D keeps times at 512, so A does not start another.
        if (Input.GetKeyDown(KeyCode.A) && times != 512) {
            check = true;
            /*延时1s*/
            System.Threading.Thread.Sleep(1000);
            Debug.Log("Begin!!!");
        }
        if (check == true) {
            times++;
            // Sampling on frames 4, 8, up to 512 gives 128 samples per channel. The real duration
            // depends on frame rate: at 60 fps that is about 8.5 seconds, at 15 samples per
            // second.
            if (times <= 512 && times % 4 == 0) {
                // Thumb joints store both z and y, while the other finger joints store only z. The
                // float angles are widened to double before being normalised.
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

                // The two hand roots contribute all three axes, filling indices 32 to 37.
                handss[32] = RightHand.transform.localEulerAngles.x;
                Transeular2(ref handss[32]);

                handss[33] = RightHand.transform.localEulerAngles.y;
                Transeular2(ref handss[33]);

                handss[34] = RightHand.transform.localEulerAngles.z;
                Transeular2(ref handss[34]);

                handss[35] = LeftHand.transform.localEulerAngles.x;
                Transeular2(ref handss[35]);

                handss[36] = LeftHand.transform.localEulerAngles.y;
                Transeular2(ref handss[36]);

                handss[37] = LeftHand.transform.localEulerAngles.z;
                Transeular2(ref handss[37]);

                // Each double is formatted with the current culture, so the decimal separator in
                // the saved file follows the system locale.
                for (int i = 0; i < 38; i++) {
                    // hands[i] starts as null, and string concatenation treats null as empty, so
                    // no initialisation is needed.
                    hands[i] += handss[i] + " ";
                }
            }
            // Reached on the frame of the last sample. Clearing check freezes times at 512, which
            // blocks A and enables S and D.
            if (times == 512) {
                check = false;
                Debug.Log("gotData");
                Debug.Log(times);
            }
        }
        if (Input.GetKeyDown(KeyCode.S) && times == 512) {
            // The name is taken once, so all 38 channels go to the same file.
            string file = path +
                    string.Format("predict_{0}_{1}.txt", DateTime.Now.Minute, DateTime.Now.Second);
            // Each pass opens the file in append mode, so channel i becomes line i+1. Because the
            // name uses only minute and second, it repeats every hour, and a matching existing
            // file gets the new 38 lines after its old content.
            for (int i = 0; i < 38; i++) {
                StreamWriter sw = File.AppendText(file);
                sw.WriteLine(hands[i]);
                sw.Flush();
                sw.Close();
            }
            // Emptying the strings makes the next take start from no samples instead of appending
            // to this one.
            for (int i = 0; i < 38; i++) {
                Debug.Log(hands[i]);
                hands[i] = "";
            }
            Debug.Log("completeSave");
            // Back to idle, so A can start a new take.
            times = 0;
        }
        // Discards the finished take without writing a file, then returns to idle just like a
        // save.
        if (Input.GetKeyDown(KeyCode.D) && times == 512) {
            for (int i = 0; i < 38; i++) {
                hands[i] = "";
            }
            Debug.Log("completeDelete");
            times = 0;
        }
    }
}

/// <summary>
/// Decodes MP3 bytes to an AudioClip. NLayer's frame decompressor feeds NAudio's Mp3FileReaderBase,
/// WaveFormatConversionStream turns that into PCM, AudioMemStream wraps the PCM in an in-memory WAV
/// file, and the resulting bytes are handed to WAV.
/// </summary>
public static class NAudioPlayer {
    public static AudioClip FromMp3Data(byte[] data) {
        WAV wav = new WAV(AudioMemStream(NAudio.Wave.WaveFormatConversionStream.CreatePcmStream(new NAudio.Wave.Mp3FileReaderBase(new MemoryStream(data), format => new NLayer.NAudioSupport.Mp3FrameDecompressor(format)))).ToArray());
        UnityEngine.Debug.Log(wav);
        // The clip is created with one channel, so only WAV.LeftChannel is loaded. Passing false
        // for stream means the samples are held in memory rather than streamed.
        AudioClip audioClip = AudioClip.Create("testSound", wav.SampleCount, 1, wav.Frequency, false);
        audioClip.SetData(wav.LeftChannel, 0);
        return audioClip;
    }

    /// <summary>
    /// Copies the whole wave stream into a single buffer and writes it through WaveFileWriter,
    /// which adds the WAV header in front of the PCM data.
    /// </summary>
    private static MemoryStream AudioMemStream(NAudio.Wave.WaveStream waveStream) {
        MemoryStream outputStream = new MemoryStream();
        using (NAudio.Wave.WaveFileWriter waveFileWriter = new NAudio.Wave.WaveFileWriter(outputStream, waveStream.WaveFormat)) {
            // The buffer is sized to the full stream length, so the entire decoded audio is held
            // in memory at once.
            byte[] bytes = new byte[waveStream.Length];
            waveStream.Position = 0;
            // Reading restarts from position 0. Convert.ToInt32 throws an OverflowException if the
            // length exceeds int range.
            waveStream.Read(bytes, 0, Convert.ToInt32(waveStream.Length));
            waveFileWriter.Write(bytes, 0, bytes.Length);
            waveFileWriter.Flush();
        }
        // MemoryStream.ToArray still works after the stream is closed, so the caller can read the
        // bytes even after the writer's using block has ended.
        return outputStream;
    }
}

public class pack {
    public List<GameData> gameData = new List<GameData>();
}

/// <summary>
/// Serializable record with one float per sampled finger channel, named after the joints, where the
/// Y fields correspond to the thumb y angles. It also carries an id and a success flag.
/// </summary>
[System.Serializable]
public class Quest {
    public float RightHandThumb1;
    public float RightHandThumb1Y;
    public float RightHandThumb2;
    public float RightHandThumb2Y;
    public float RightHandIndex1;
    public float RightHandIndex2;
    public float RightHandIndex3;

    public float RightHandMiddle1;
    public float RightHandMiddle2;
    public float RightHandMiddle3;

    public float RightHandRing1;
    public float RightHandRing2;
    public float RightHandRing3;

    public float RightHandPinky1;
    public float RightHandPinky2;
    public float RightHandPinky3;

    public float LeftHandThumb1;
    public float LeftHandThumb1Y;
    public float LeftHandThumb2;
    public float LeftHandThumb2Y;
    public float LeftHandIndex1;
    public float LeftHandIndex2;
    public float LeftHandIndex3;

    public float LeftHandMiddle1;
    public float LeftHandMiddle2;
    public float LeftHandMiddle3;

    public float LeftHandRing1;
    public float LeftHandRing2;
    public float LeftHandRing3;

    public float LeftHandPinky1;
    public float LeftHandPinky2;
    public float LeftHandPinky3;

    public int id;
    public bool success;
}

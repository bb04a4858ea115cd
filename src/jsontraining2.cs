/*
 * Samples the joint rotations of two hand rigs found under this object's children and keeps them
 * as a text file of comma-separated whole-degree values. Start runs once and walks fixed child
 * indices to cache the wrist and three joints per finger for each hand, then builds the output
 * path. Update counts frames, and on every thirtieth it reads the local Euler angles into handss
 * and folds each into a signed range with Transeular2. It then rounds the values and appends one
 * line to contents. Start must run before Update, because Update uses the cached joints and the
 * path. contents is never cleared, so each write puts every line collected so far back into the
 * file.
 */
using System;
using System.IO;
using UnityEngine;

public class jsontraining2 : MonoBehaviour
{
    public static string static_text;

    private string path;
    /// <summary>
    /// Holds every line written so far. It starts as null, which string concatenation treats as
    /// empty, and grows by one line per sample.
    /// </summary>
    private string contents;
    /// <summary>
    /// Name of the output file; Start joins it to a fixed folder on drive C to build path.
    /// </summary>
    private string filename = @"huai_z2.si";
    private GameData gameData = new GameData();
    private Quest q1 = new Quest();
    /// <summary>
    /// One sample of 42 angles. Indices 0 to 20 hold the right hand and 21 to 41 the left, each in
    /// this order: wrist x, y, z, then six thumb values, then the z angle of three joints for each
    /// of the other four fingers.
    /// </summary>
    private double[] handss = new double[42];
    private double[] test = new double[20];
    /// <summary>
    /// Signed, rounded angles as text, for the first 32 entries of handss.
    /// </summary>
    private string[] hands = new string[32];
    private string hand   = "";
    private string hand2   = "";

    /// <summary>
    /// The same first 32 angles as text but with the sign dropped; these are the values written to
    /// the file.
    /// </summary>
    private string[] handsabs = new string[32];

    /// <summary>
    /// Counts samples written; Start resets it to zero.
    /// </summary>
    private int sampleId;
    /// <summary>
    /// Frame counter that Update uses to act only on every thirtieth frame.
    /// </summary>
    private int times;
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

    GameObject RightHand, LeftHand;

    void Start()
    {
        // The right hand root is the first child of the first child of this object's second child.
        // Changing the child order in the scene picks a different object, or fails when an index
        // is out of range.
        RightHand = base.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;

        // The thumb's first joint is child 0 of the hand itself. Each other finger below has one
        // more level: its first joint is child 0 of the hand's child 1 to 4.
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











        // The left hand mirrors the right, but starts from this object's first child instead of
        // its second.
        LeftHand = base.gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;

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

        times = 0;
        sampleId = 0;

        // The full path is logged once so the output location can be checked in the console.
        path = @"C:\glove_data\" + filename;
        Debug.Log(path);
    }

    /// <summary>
    /// Folds an angle above 180 into its unsigned distance from 360, so 350 becomes 10 and 190
    /// becomes 170. Values at or below 180, negatives included, are left unchanged.
    /// </summary>
    public static void Transeular(ref float x){

        if(x > 180){
            x=Math.Abs(x -360);
        }
    }
    /// <summary>
    /// Maps Unity's 0 to 360 Euler range onto the range above -180 up to 180 while keeping the
    /// sign: 350 becomes -10 and 180 stays 180. Update applies it to every sampled angle.
    /// </summary>
    public static void Transeular2(ref double x){

        if(x > 180){
            x=x -360;

        }
    }



    void Update(){

        // Incremented every frame, so at 60 frames per second a sample is taken twice a second.
        times++;

        if (times%30==0) {
            // Stamps gameData with the current local date and time in short format.
            gameData.date = DateTime.Now.ToShortDateString();
            gameData.time= DateTime.Now.ToShortTimeString();

            // Each read is followed at once by Transeular2 on the same slot, so after each pair of
            // lines the slot no longer holds the raw 0 to 360 value.
            handss[0] = RightHand.transform.localEulerAngles.x;
            Transeular2(ref handss[0]);
            handss[1] = RightHand.transform.localEulerAngles.y;
                        Transeular2(ref handss[1]);
            handss[2] = RightHand.transform.localEulerAngles.z;
                        Transeular2(ref handss[2]);

            handss[3] = RightHandThumb1.transform.localEulerAngles.x;
                        Transeular2(ref handss[3]);
            handss[4] = RightHandThumb1.transform.localEulerAngles.y;
                        Transeular2(ref handss[4]);
            handss[5] = RightHandThumb1.transform.localEulerAngles.z;
                        Transeular2(ref handss[5]);
            // For the second thumb joint only y and z are kept, and for the third only y, which
            // brings the thumb to six values.
            handss[6] = RightHandThumb2.transform.localEulerAngles.y;
                        Transeular2(ref handss[6]);
            handss[7] = RightHandThumb2.transform.localEulerAngles.z;
                        Transeular2(ref handss[7]);
            handss[8] = RightHandThumb3.transform.localEulerAngles.y;
                        Transeular2(ref handss[8]);

            // For the other fingers only the z angle of each joint is recorded.
            handss[9] = RightHandIndex1.transform.localEulerAngles.z;
                        Transeular2(ref handss[9]);
            handss[10] = RightHandIndex2.transform.localEulerAngles.z;
                        Transeular2(ref handss[10]);
            handss[11] = RightHandIndex3.transform.localEulerAngles.z;
                        Transeular2(ref handss[11]);

            handss[12] = RightHandMiddle1.transform.localEulerAngles.z;
                        Transeular2(ref handss[12]);
            handss[13] = RightHandMiddle2.transform.localEulerAngles.z;
                        Transeular2(ref handss[13]);
            handss[14] = RightHandMiddle3.transform.localEulerAngles.z;
                        Transeular2(ref handss[14]);

            handss[15] = RightHandRing1.transform.localEulerAngles.z;
                        Transeular2(ref handss[15]);
            handss[16] = RightHandRing2.transform.localEulerAngles.z;
                        Transeular2(ref handss[16]);
            handss[17] = RightHandRing3.transform.localEulerAngles.z;
                        Transeular2(ref handss[17]);

            handss[18] = RightHandPinky1.transform.localEulerAngles.z;
                        Transeular2(ref handss[18]);
            handss[19] = RightHandPinky2.transform.localEulerAngles.z;
                        Transeular2(ref handss[19]);
            handss[20] = RightHandPinky3.transform.localEulerAngles.z;
                        Transeular2(ref handss[20]);
//left hand

            handss[21] = LeftHand.transform.localEulerAngles.x;
                        // Left hand slots 21 to 41 follow the same order as the right hand's 0 to
                        // 20.
                        Transeular2(ref handss[21]);
            handss[22] = LeftHand.transform.localEulerAngles.y;
                        Transeular2(ref handss[22]);
            handss[23] = LeftHand.transform.localEulerAngles.z;
                        Transeular2(ref handss[23]);

            handss[24] = LeftHandThumb1.transform.localEulerAngles.x;
                        Transeular2(ref handss[24]);
            handss[25] = LeftHandThumb1.transform.localEulerAngles.y;
                        Transeular2(ref handss[25]);
            handss[26] = LeftHandThumb1.transform.localEulerAngles.z;
                        Transeular2(ref handss[26]);
            handss[27] = LeftHandThumb2.transform.localEulerAngles.y;
                        Transeular2(ref handss[27]);
            handss[28] = LeftHandThumb2.transform.localEulerAngles.z;
                        Transeular2(ref handss[28]);
            handss[29] = LeftHandThumb3.transform.localEulerAngles.y;
                        Transeular2(ref handss[29]);

            handss[30] = LeftHandIndex1.transform.localEulerAngles.z;
                        Transeular2(ref handss[30]);
            handss[31] = LeftHandIndex2.transform.localEulerAngles.z;
                        Transeular2(ref handss[31]);
            handss[32] = LeftHandIndex3.transform.localEulerAngles.z;
                        Transeular2(ref handss[32]);

            handss[33] = LeftHandMiddle1.transform.localEulerAngles.z;
                        Transeular2(ref handss[33]);
            handss[34] = LeftHandMiddle2.transform.localEulerAngles.z;
                         Transeular2(ref handss[34]);
            handss[35] = LeftHandMiddle3.transform.localEulerAngles.z;
                        Transeular2(ref handss[35]);

             handss[36] = LeftHandRing1.transform.localEulerAngles.z;
                        Transeular2(ref handss[36]);
            handss[37] = LeftHandRing2.transform.localEulerAngles.z;
                        Transeular2(ref handss[37]);
            handss[38] = LeftHandRing3.transform.localEulerAngles.z;
                        Transeular2(ref handss[38]);

           handss[39] = LeftHandPinky1.transform.localEulerAngles.z;
                        Transeular2(ref handss[39]);
            handss[40] = LeftHandPinky2.transform.localEulerAngles.z;
                        Transeular2(ref handss[40]);
            handss[41] = LeftHandPinky3.transform.localEulerAngles.z;
                        Transeular2(ref handss[41]);


            // Convert.ToInt32 rounds to the nearest integer and sends exact halves to the even
            // one, so -10.5 gives -10 and 11.5 gives 12. Only indices 0 to 31 are converted, which
            // covers the whole right hand, the left wrist and thumb, and the first two left index
            // joints.
            for(int i=0;i<32;i++){
            hands[i]= System.Convert.ToString(System.Convert.ToInt32(handss[i]));

            }




        // hand is concatenated here and then emptied straight after, so it carries nothing from
        // one sample to the next.
        for(int i=0;i<32;i++){
            hand=hand+hands[i]+",";
        }
            hand="";

        for(int i=0;i<32;i++){
            // Math.Abs on the rounded value drops the sign that Transeular2 produced, so -10 and
            // 10 both print as 10.
            handsabs[i]= System.Convert.ToString(Math.Abs(System.Convert.ToInt32(handss[i])));

        }


        // Values are joined by commas and the 32nd value ends with a period instead, giving lines
        // such as 12,0,…,7.
        for(int i=0;i<32;i++){
            if(i==31)
            {contents=contents+handsabs[i]+".";break;}
               contents=contents+handsabs[i]+",";
        }

       // Each line ends with a carriage return and line feed whatever the platform.
       contents=contents+ "\r\n";


       // WriteAllText replaces the file each time with all of contents, so the file holds every
       // sample and the text written grows with each one. If the folder does not exist, the call
       // throws and this sample's sampleId increment is skipped.
       System.IO.File.WriteAllText(path, contents);
            // Advanced only after a successful write.
            sampleId++;

        }





    }
}

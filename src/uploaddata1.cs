/*
 * Samples the finger and wrist joint angles of two hand rigs every collecting frame, turns each
 * window of 188 frames into one comma-separated text record and posts it to an upload script.
 * Every 30th Update call, a download script is polled. Its replies drive a small state machine in
 * the static `state` field, collect recognized words into `recongize_string`, and start the
 * `Playoutsound` coroutine to speak them. The `startcollect` flag is shared by the poll, the
 * coroutine and the upload step: each of them can turn collection on or off. The bone references
 * cached in Start must exist before Update runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;                                                                                     
using System;
using System.Net;
using System.Collections.Specialized;
using System.Text;
using UnityEngine.UI;
public class uploaddata1: MonoBehaviour {
	
	/// <summary>
	/// Whatever is assigned in the inspector is replaced in Start by the AudioSource on this same
	/// GameObject.
	/// </summary>
	public AudioSource audio;
	/// <summary>
	/// Used unguarded from Start on, so it must be assigned before Start runs.
	/// </summary>
	public Slider slider;
	
	GameData gameData = new GameData();
	/// <summary>
	/// One frame of 42 angles. Indices 0–20 hold the right hand and 21–41 the left. Each hand has 3
	/// wrist values, thumb joint 1 xyz, thumb joint 2 yz, thumb joint 3 y, then the z angle of
	/// joints 1–3 for index, middle, ring and pinky (3+3+2+1+12 = 21).
	/// </summary>
	private double[] handss = new double[42];
	/// <summary>
	/// Per-channel text that grows across a window: index i holds every stored sample of handss[i].
	/// </summary>
	private string[] hands = new string[42];
	/// <summary>
	/// The joined record for one window. It is built and cleared in the same frame, so the poll
	/// always posts it empty.
	/// </summary>
	private string hand = "";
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
    /// <summary>
    /// Frames collected in the current window. It runs 1..188 and goes back to 0 after each upload.
    /// </summary>
    private int times;
    /// <summary>
    /// Counts unanswered polls. Six in a row force collection back on.
    /// </summary>
    private int timeout;
    /// <summary>
    /// Counts Update calls between polls.
    /// </summary>
    private int lookdata;
     private bool startcollect;
    public static int seconds;
    /// <summary>
    /// The recognized words so far, spoken and cleared when a "start" reply arrives in state 2.
    /// </summary>
    public static string recongize_string="";
    /// <summary>
    /// 0 means idle, 1 means a "start" was heard, 2 means at least one word was recognized since
    /// then.
    /// </summary>
    public static int state=0;
    // start from frame 60
    // collect data frame th is 188 
    
	
	
	public IEnumerator Playoutsound(string word)
	{
       // EscapeDataString percent-encodes the word, so spaces and non-ASCII characters stay inside
       // the q parameter.
       string url;
		url = "https://translate.google.com/translate_tts?ie=UTF-8&total=1&idx=0&textlen=32&client=tw-ob&q="+ Uri.EscapeDataString(word) +"&tl=zh-CN";
       
        using WWW track = new WWW(url);
        // The coroutine pauses here over later frames until the download completes or fails.
        yield return track;



        // The service returns MP3, which is decoded through NAudio because AudioSource cannot play
        // it directly. A failed request has nothing to decode and is not played.
        if (string.IsNullOrEmpty(track.error))
        {
            audio.clip = NAudioPlayer.FromMp3Data(track.bytes);
            audio.Play();
        }
		
		// Runs whether the request failed or not, and as soon as playback starts rather than when
		// it ends.
		startcollect=true;

    }
	 
    void Start()
    {   
		
		startcollect=true;
        times = 0;//for recode 188 frames
        timeout = 0;//for connect event


    	seconds = 0;
    	lookdata = 0;//for connect event
        slider.maxValue = 64f;
        slider.value = 120f;
        // If this GameObject has no AudioSource, audio is null and Playoutsound fails when it
        // assigns the clip.
        audio = gameObject.GetComponent<AudioSource>();
        
        // The right-hand root is found by child index (child 1, then 0, then 0). Any change to the
        // rig's hierarchy order makes GetChild throw or pick a different bone.
        RightHand = transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        // The thumb's first joint is the hand's child 0 itself. Joints 2 and 3 are each the first
        // child of the joint before.
        RightHandThumb1 = RightHand.transform.GetChild(0).gameObject; RightHandThumb2 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; RightHandThumb3 = RightHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        // The other fingers have an extra level: joint 1 is child 0 of the finger's slot, so it
        // sits one level deeper than the thumb's joint 1.
        RightHandIndex1 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject; RightHandIndex2 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; RightHandIndex3 = RightHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandMiddle1 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject; RightHandMiddle2 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; RightHandMiddle3 = RightHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandRing1 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject; RightHandRing2 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; RightHandRing3 = RightHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        RightHandPinky1 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject; RightHandPinky2 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; RightHandPinky3 = RightHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;

        // The left hand follows the same layout under child 0.
        LeftHand = transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandThumb1 = LeftHand.transform.GetChild(0).gameObject; LeftHandThumb2 = LeftHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; LeftHandThumb3 = LeftHand.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandIndex1 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject; LeftHandIndex2 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; LeftHandIndex3 = LeftHand.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandMiddle1 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject; LeftHandMiddle2 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; LeftHandMiddle3 = LeftHand.transform.GetChild(2).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandRing1 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject; LeftHandRing2 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; LeftHandRing3 = LeftHand.transform.GetChild(3).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        LeftHandPinky1 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject; LeftHandPinky2 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject; LeftHandPinky3 = LeftHand.transform.GetChild(4).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;


    }
    /// <summary>
    /// Moves an angle from localEulerAngles' 0..360 range into -180..180. For example 350 becomes
    /// -10, while 180 and 90 stay as they are.
    /// </summary>
    public static void Transeular2(ref double x) {
            if (x > 180)
            {
                 x = x - 360;
         }
         
    }
   
     
    void Update()
    {
    	lookdata++;
    	// The poll runs every 30th Update call. UploadValues is synchronous, so this frame waits
    	// for the reply.
    	if(lookdata==30){
	   using (WebClient client = new WebClient())  {

        string recv = "";

        client.Encoding = System.Text.Encoding.UTF8;
        NameValueCollection data = new NameValueCollection();
        data["data"] = hand;
        // A failed poll counts as an empty reply, so polling goes on.
        byte[] response = new byte[0];
        try { response = client.UploadValues("http://203.0.113.10/glove/download_data.php", data); }
        catch (WebException e) { Debug.Log(e.Message); }
        recv = System.Text.Encoding.UTF8.GetString(response);
        // Each empty reply raises timeout and each non-empty reply lowers it by one. After six net
        // empty polls, for example six in a row spanning 180 Update calls, collection restarts.
        if(recv == "")
        	timeout++;
        if(recv!=""){
        	// While idle, any non-empty reply turns collection on, even if it is ignored below.
        	if(state==0){
        	startcollect=true;
        		}
        	if(timeout>0)
        		timeout--;
        	Debug.Log(recv);
        }
        if(timeout==6){
        		startcollect=true;
        		timeout=0;
        	}
        
        
        // "start" from state 0 or 1 lands in state 1. From state 2 it is handled by the last block
        // instead.
        if(recv=="start"){
        	
        	if(state==0||state==1){
        		state=1;
        		
        	Debug.Log("起始动作");
        	startcollect = true;
        	StartCoroutine(Playoutsound("開始"));
        	}
        }
        
        if(recv!="start")
        {
        	if(state==1||state==2){
        	

	        	// From here on the reply counts as a recognized word, so it is spoken and state
	        	// becomes 2.
	        	if(recv!=""){
	        		StartCoroutine(Playoutsound(recv));
	        		// Skips a word the string already ends with. Repeating "A" keeps "A", and "B"
	        		// is not added to "AB".
	        		if(!recongize_string.EndsWith(recv))
						recongize_string +=recv;
						// Runs for every non-empty word, whether or not it was appended.
						state=2;
						Debug.Log(recongize_string);
					}
        		
			}
		}
		// This check must stay after the first "start" block. Otherwise state 1 would be set
		// first, and that block would also fire and play its own cue.
		if(recv=="start"&&state==2){
        	
    			state=1;
    			StartCoroutine(Playoutsound(recongize_string));
    			recongize_string ="";
	        	Debug.Log("动作结束");
			}
        lookdata=0;
    	}
    }
    	

		// Frames 1–60 of a window are sampled but not stored. Frames 61–188 are stored, which
		// gives 128 samples per channel.
		if(startcollect){
    		times++;
    		seconds++;
	    	// localEulerAngles is converted from Unity's float to double.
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
	        

	        
	    	// Left Hand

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
	        

	        // Normalizing before formatting keeps signed angles in the record, so 355 is written
	        // as -5.
	        for (int i = 0; i < 42; i++) {

	             Transeular2(ref handss[i]);
	           }   


    	
	        // The last sample of a window is written without a trailing space, so each channel
	        // reads as 128 space-separated numbers.
	        if (times == 188)
	        {
	            for (int i=0; i<42; i++)
	            {
	                hands[i] = hands[i] + Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture);
	            }
	            // Slider.value is clamped to its range, so 120 shows as the maximum of 64.
	            slider.value=120f;
	        }
	        else if (times >=61)
	        {
	            for (int i = 0; i<42; i++)
	            {
	                // InvariantCulture keeps '.' as the decimal mark, whatever the device locale,
	                // so the commas stay unique as channel separators.
	                hands[i] = hands[i] + Convert.ToString(handss[i], System.Globalization.CultureInfo.InvariantCulture) + " ";
	            }
	            // Counts down once per stored frame and stops at the slider's minimum.
	            slider.value=slider.value-1;
	        }

	        // This runs after the append above, so the join includes the final sample.
	        if (times == 188)
	        {
	            for(int i=0;i<42;i++)
	            {
	                // The last channel is appended without a comma, so the record has 41 commas
	                // between 42 channels.
	                if (i == 41)
	                {
	                    hand = hand + hands[i];
	                    break;
	                }
	                hand = hand + hands[i] + ",";
	            }
	            try {
	            using (WebClient client = new WebClient())  {


			        client.Encoding = System.Text.Encoding.UTF8;
			        NameValueCollection data = new NameValueCollection();
			        data["data"] = hand;
			        // The reply is ignored. A WebException is not caught here, so it leaves Update
			        // after the finally block runs.
			        client.UploadValues("http://203.0.113.10/glove/upload_data.php", data);
			        
			        
			        
			    }
	            } finally {
	             
                // The buffers and counter are reset here, after a failed upload too, so the next
                // window starts empty from frame 1.
                for (int i = 0; i < 42; i++)
                {
                    hands[i] = "";
                }
                hand = "";
                times = 0;
	            }
                // Collection then stays off until a poll reply or Playoutsound turns it on again.
                // A failed upload skips this, so collection goes on and the next window is sent.
                startcollect=false;
        }
    }
   }
}

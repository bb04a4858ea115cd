/*
 * Singleton behaviour that, on waking, lets the app keep running in the background and, each
 * frame, loads one of two scenes when key 1 or key 2 (top row or keypad) goes down.
 */
using Hi5_Interaction_Core;
using Hi5_Interaction_Interface;
using UnityEngine.SceneManagement;
using UnityEngine;


public class Hi5InteractionSceneManager :  SingletonBehaviour<Hi5InteractionSceneManager> {

	void Awake ()
	{
		DontDestroy ();
		Application.runInBackground = true;
	}
		
	// Update is called once per frame
	void Update () 
	{

		if(Input.GetKeyDown(KeyCode.Alpha1)||Input.GetKeyDown(KeyCode.Keypad1))//Table
		{   
			SceneManager.LoadScene("TableScene");
		}


		if(Input.GetKeyDown(KeyCode.Alpha2)||Input.GetKeyDown(KeyCode.Keypad2))//校准
		{   
			SceneManager.LoadScene("Calibration");
		}


	}
}

using UnityEngine;

/// <summary>
/// Empty component; it does nothing per frame and only exists to be attached in the scene.
/// </summary>
public class Hi5_Glove_Collider_Finger_ : MonoBehaviour {
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

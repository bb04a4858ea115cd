/*
 * At start, reaches the object two first-child steps below this one, stores it as RightHandThumb1
 * and logs its name. This shows which object sits at that position in the hierarchy.
 */
using UnityEngine;

public class handindextest : MonoBehaviour {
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
    // Use this for initialization
    void Start () {
        // GetChild throws when the index is out of range, so both this object and its first child
        // need at least one child.
        RightHandThumb1 = gameObject.transform.GetChild(0).gameObject.transform.GetChild(0).gameObject;
        Debug.Log(RightHandThumb1.name);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}

using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class test2 : MonoBehaviour {

    public Text text;
    private double endTime;
    private int times;
    // Start is called before the first frame update
    void Start() {
        text.GetComponent<Text>().text = "123";
        endTime = 2;
        times = 0;     
    }

    // Update is called once per frame
    void Update() {
        times++;
        if (times == 60) {
            // endTime is the time the countdown ends; once it is reached the countdown starts over.
            if (endTime <= Time.time) {
                // Time.time does not change within a frame, so after this reset 3 seconds are left.
                endTime = Time.time + 3;
                print("a -0:" + Time.time);
                print("a -1:" + endTime);
            }
            print("a:" + Time.time);
            // The Text shows the seconds left.
            text.GetComponent<Text>().text = Convert.ToString(endTime - Time.time);
            times = 0;
        }
    }
}

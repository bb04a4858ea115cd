using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class test2 : MonoBehaviour {

    public Text text;
    private double a;
    private int times;
    // Start is called before the first frame update
    void Start() {
        text.GetComponent<Text>().text = "123";
        a = 2;
        times = 0;     
    }

    // Update is called once per frame
    void Update() {
        times++;
        if (times == 60) {
            if (a <= 0) {
                // Time.time does not change within a frame, so after this reset a is exactly 3.
                a = Time.time + 3;
                print("a -0:" + Time.time);
                print("a -1:" + a);
            }
            // Subtracts absolute time, not the frame delta. At a time of 10 s, a value of 1
            // becomes -9.
            a -= Time.time;
            print("a:" + Time.time);
            text.GetComponent<Text>().text = Convert.ToString(a);
            times = 0;
        }
    }
}

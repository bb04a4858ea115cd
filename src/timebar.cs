/*
 * Drives a countdown slider by frame count. The bar drains from 64 to 0 by 1 per frame, showing
 * label "2" in green and then "1" in yellow from 32. It then refills by 2 per frame showing
 * "ready", and starts over once full. The fill image and the label are found by fixed child
 * indices, so the hierarchy order must match.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class timebar : MonoBehaviour
{
    public Slider TimeBar;
    private GameObject TimeBarColor;
    private GameObject Number;
    private int mode;
    private int second;
    private int millsecond;
    // Start is called before the first frame update
    void Start()
    {
        TimeBar.maxValue=64;
        TimeBar.value=64;
        TimeBarColor = this.gameObject.transform.GetChild(1).gameObject.transform.GetChild(0).gameObject;
        Number = this.gameObject.transform.GetChild(3).gameObject;
        Debug.Log(Number.name);
        Debug.Log(TimeBarColor.name);
        TimeBarColor.GetComponent<Image>().color = Color.green;
        Number.GetComponent<Text>().text = "2";
        Number.GetComponent<Text>().fontSize = 25;
        mode = 0;
        second = System.DateTime.Now.Second;
        millsecond = System.DateTime.Now.Millisecond/100;
    }

    // Update is called once per frame
    void Update()
    {
        if (mode==0)
        {
            // A full drain takes 64 frames and a refill 32, however long those frames last.
            TimeBar.value = TimeBar.value - 1;
            Debug.Log("upload start: second: " + System.DateTime.Now.Second + "  ms: " + System.DateTime.Now.Millisecond);
        }
        if(mode==1)
        {
            TimeBar.value = TimeBar.value + 2;
            Number.GetComponent<Text>().text = "ready";
        }
        // Exact comparisons work because steps of 1 and 2 starting from 64 land exactly on 0, 32
        // and 64.
        if(TimeBar.value==0)
        {
            mode = 1;
            TimeBarColor.GetComponent<Image>().color = Color.yellow;
        }
        // The mode check keeps the refill, which also passes 32, from relabelling the bar "1".
        if(TimeBar.value==32&&mode==0)
        {
            Number.GetComponent<Text>().text = "1";
            TimeBarColor.GetComponent<Image>().color = Color.yellow;
        }
        if(TimeBar.value==64)
        {
            mode = 0;
            Number.GetComponent<Text>().text = "2";
            TimeBarColor.GetComponent<Image>().color = Color.green;
        }   
    }
}

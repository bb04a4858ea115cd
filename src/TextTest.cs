/*
 * Each frame replaces the text of the Text component on this GameObject with the current local
 * date and time, followed by JSONtraining.static_text on a second line.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TextTest : MonoBehaviour {
    public Text m_Text;
    private void Start() {
        m_Text = GetComponent<Text>();
    }
    private void Update() {
        DateTime dt = DateTime.Now;
        m_Text.text =  dt.ToString() + "\n" + JSONtraining.static_text;
    }
}

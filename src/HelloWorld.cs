/*
 * Plays one fixed phrase as speech, over and over. Start takes this object's AudioSource and runs
 * the playback coroutine once. Update runs the coroutine again each time its frame counter reaches
 * 120, then resets the counter.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class HelloWorld : MonoBehaviour
{
    public AudioSource audio;
    public int times = 0;
    private string phrase = "一杯冰紅茶";
    public IEnumerator Playoutsound(string word)
    {
        string url = "https://translate.google.com/translate_tts?ie=UTF-8&total=1&idx=0&textlen=32&client=tw-ob&q=" + word + "&tl=zh-TW";

        using WWW www = new WWW(url);
        yield return www;        
        // The response is decoded as MP3 bytes; a failed request has nothing to decode and is not
        // played.
        if (string.IsNullOrEmpty(www.error))
        {
            audio.clip = NAudioPlayer.FromMp3Data(www.bytes);
            audio.Play();
        }
    }
    [System.Obsolete]
    void Start()
    {
        audio = gameObject.GetComponent<AudioSource>();        
        StartCoroutine(Playoutsound(phrase));
    }

    void Update()
    {
        times++;
        // The count is in frames, so the interval follows the frame rate: at 60 frames per second
        // a new request starts every two seconds.
        if(times==120)
        {
            StartCoroutine(Playoutsound(phrase));
            times = 0;
        }
        
    }
    void OnDestroy()
    {
        
    }
}

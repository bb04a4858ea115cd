/*
 * Runs the HelloWorld program for 120 frames against test servers and checks its log. The first
 * test compares the playback line against an MP3 fetched directly from the same speech URL, and
 * the second checks that a failed request adds no exception to the log.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using NAudio.Wave;
using Xunit;

public class SpeechTests
{
    [Fact]
    public void HelloWorldPlaysThePhraseFromTheSpeechServiceAtStartAndEvery120Frames()
    {
        Host.Folder();
        using OutsideServers servers = Host.Servers("");
        string log = Host.Run("HelloWorld", "--frames", "120");

        byte[] mp3;
        using (HttpClient client = new HttpClient())
            mp3 = client.GetByteArrayAsync("http://translate.google.com/translate_tts?q=一杯冰紅茶&tl=zh-TW").Result;
        MemoryStream stream = new MemoryStream(mp3);
        int samples = 0, frequency = 0;
        // The update clause runs after each body, so frequency ends as the last frame's sample
        // rate while samples totals every frame.
        for (Mp3Frame frame; (frame = Mp3Frame.LoadFromStream(stream)) != null; frequency = frame.SampleRate)
            samples += frame.SampleCount;
        // Two matching lines are expected, one for start and one for frame 120.
        Assert.Equal(2, log.Split(Environment.NewLine).Count(l => l == "spoke 一杯冰紅茶"));
        // NAudio's reader reports the decoded length one sample short of the frames' total.
        Assert.Contains($"AudioSource Gloves: {samples - 1} samples, {frequency} Hz, playing", log);
    }

    [Fact]
    public void HelloWorldPlaysNothingFromAFailedRequest()
    {
        Host.Folder();
        // The request at start fails; the one at frame 120 plays.
        using OutsideServers servers = Host.Servers("", 1);
        string log = Host.Run("HelloWorld", "--frames", "120");
        Assert.DoesNotContain("Exception", log);
        Assert.Contains(" Hz, playing", log);
    }
}

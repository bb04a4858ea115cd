/*
 * Checks the scene scripts by the log they print and the screen dump that follows it, mostly
 * through Host.Run; for rotation_test the scene is built with Example.Build and stepped with
 * Engine.RunFrame instead. Timing assertions count sixty frames to a second, as the test names and
 * comments do. Two tests also inspect the objects a run leaves behind, through Engine.Objects and
 * FindObjectOfType.
 */
using System;
using System.Linq;
using Hi5_Interaction_Core;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void HandindextestLogsTheObjectTwoLevelsBelow()
    {
        Host.Folder();
        string log = Host.Run("handindextest");
        Assert.StartsWith("LeftHandModel" + Environment.NewLine, log);
    }

    [Fact]
    public void RotationTestLogsPositionsAndTheRotationZEachFrame()
    {
        Engine.Reset();
        // Built directly instead of through Host.Run so the root's rotation can be set before the
        // first frame runs.
        GameObject root = Example.Build(new[] { "rotation_test" });
        root.transform.localEulerAngles = new Vector3(0, 0, 90);
        string log = Host.Capture(() =>
        {
            // Two frames run, so the rotation line is expected twice, while the positions are read
            // from the first two lines only.
            Engine.RunFrame(new KeyCode[0]);
            Engine.RunFrame(new KeyCode[0]);
        });
        string[] lines = log.Split(Environment.NewLine);
        Assert.Equal("世界坐标为：(0.00, 0.00, 0.00)", lines[0]);
        Assert.Equal("本地坐标为：(0.00, 0.00, 0.00)", lines[1]);
        Assert.Equal(2, lines.Count(l => l == "旋转角度为：90"));
    }

    [Fact]
    public void Test2CountsDownEverySixtyFrames()
    {
        Host.Folder();
        // The log is compared only up to the "--- screen ---" line where the screen dump begins.
        string log = Host.Run("test2", "--frames", "180");
        // 1 s left, then the end at 2 s starts it over with 3 s to go (until 5 s).
        Assert.Equal(new[] { "a:1", "a -0:2", "a -1:5", "a:2", "a:3" }, log.Split(Environment.NewLine).TakeWhile(l => l != "--- screen ---"));
        Assert.Contains("Text Gloves: 2" + Environment.NewLine, log);
        // At 59 frames the first second has not yet passed, so the text still shows 123.
        Assert.Contains("Text Gloves: 123" + Environment.NewLine, Host.Run("test2", "--frames", "59"));
    }

    /// <summary>
    /// The data trace a bar that drains by 1 a frame from 64 (63, then 32 at frame 32, then 0 at
    /// frame 64) and then refills by 2 a frame (2 at frame 65, 64 at frame 96), green at frames 1
    /// and 96 and yellow at frames 32, 64 and 65.
    /// </summary>
    [Theory]
    [InlineData(1, 63, "2", "RGBA(0.000, 1.000, 0.000, 1.000)")]
    [InlineData(32, 32, "1", "RGBA(1.000, 0.922, 0.016, 1.000)")]
    [InlineData(64, 0, "1", "RGBA(1.000, 0.922, 0.016, 1.000)")]
    [InlineData(65, 2, "ready", "RGBA(1.000, 0.922, 0.016, 1.000)")]
    [InlineData(96, 64, "2", "RGBA(0.000, 1.000, 0.000, 1.000)")]
    public void TimebarDrainsTurnsYellowAndRefills(int frames, int value, string label, string colour)
    {
        Host.Folder();
        string screen = Host.Run("timebar", "--frames", frames.ToString());
        Assert.Contains("Slider TimeBar: " + value + Environment.NewLine, screen);
        Assert.Contains("Text Label: " + label + Environment.NewLine, screen);
        Assert.Contains("Image Fill: " + colour + Environment.NewLine, screen);
    }

    [Fact]
    public void TextTestShowsTheTimeAndTheLatestAngles()
    {
        Host.Folder();
        // Left-hand indices get 350, which folds to -10 and shows as 010.00; right-hand index 53
        // gets 73.
        string pose = Host.Pose(1, (f, i) => i < 48 ? 350 : 20 + i);
        string screen = Host.Run("TextTest,JSONtraining", "--frames", "25", "--pose", pose);
        Assert.Contains("Text Gloves: " + DateTime.Now.ToShortDateString(), screen);
        Assert.Contains("右手拇指: 1: 073.00  Y: 072.00  2: 076.00  Y: 075.00", screen);
        Assert.Contains("左手拇指: 1: 010.00  Y: 010.00  2: 010.00  Y: 010.00", screen);
    }

    [Fact]
    public void SceneManagerIsKeptAloneAndLoadsScenesByKey()
    {
        Host.Folder();
        // The manager is listed twice, yet only one copy should remain; Alpha1 at frame 2 and then
        // Keypad2 at frame 3 leave Calibration as the last scene.
        string screen = Host.Run("Hi5InteractionSceneManager,Hi5InteractionSceneManager", "--frames", "4", "--key", "2:Alpha1", "--key", "3:Keypad2");
        Assert.EndsWith("Scene: Calibration" + Environment.NewLine, screen);
        Assert.Single(Engine.Objects().SelectMany(o => o.GetComponents<Hi5InteractionSceneManager>()));
        Assert.True(Application.runInBackground);
        Assert.EndsWith("Scene: TableScene" + Environment.NewLine, Host.Run("Hi5InteractionSceneManager", "--frames", "2", "--key", "1:Keypad1"));
        // With no key pressed, the run ends on Main.
        Assert.EndsWith("Scene: Main" + Environment.NewLine, Host.Run("Hi5InteractionSceneManager", "--frames", "2"));
    }

    [Fact]
    public void ResetButtonDispensesOneResetACooldownAndChangesColour()
    {
        Host.Folder();
        string log = Host.Run("Hi5_Reset_Button", "--frames", "120", "--event", "1:EClap", "--event", "47:EClap", "--event", "50:EClap", "--event", "75:EClap", "--event", "85:EClap", "--event", "110:EPoke");
        // The first cooldown is 0.8 s (48 frames), the next 0.5 s (30 frames).
        Assert.Equal(3, log.Split(Environment.NewLine).Count(l => l == "message: messageObjectReset"));
        Assert.Contains("Item Gloves: RGBA(1.000, 0.000, 0.000, 1.000)", log);

        Hi5_Glove_Interaction_Item item = UnityEngine.Object.FindObjectOfType<Hi5_Glove_Interaction_Item>();
        // An event carrying another object's id must leave this item's colour as it was.
        Hi5_Interaction_Message.GetInstance().DispenseMessage(Hi5_Glove_Interaction_Message.Hi5_MessageMessageKey.messageObjectEvent,
            new Hi5_Glove_Interaction_Object_Event_Data { mObjectId = item.idObject + 1, mEventType = EEventObjectType.EClap }, null, null, null);
        Assert.Equal(Color.red, item.color);
    }
}

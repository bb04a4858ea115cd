/*
 * Checks the recording scripts by running each through Host.Run in a fresh folder with a pose file
 * and timed keys, then comparing the files and screen text they leave with values recomputed from
 * the same Angle and Fold formulas. The expected text is built from pose indices, from Fingers or
 * a local index list, so a change in which joints a script saves shows up as a mismatch. Each test
 * calls Host.Folder first, because the scripts write to relative and drive-like paths under the
 * current folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

public class RecordingTests
{
    /// <summary>
    /// Moves an angle above 180 into the negative half: 336 becomes -24, while 180 and anything
    /// below stay as they are.
    /// </summary>
    static double Fold(double x) => x > 180 ? x - 360 : x;
    /// <summary>
    /// Depends on both frame and joint, so reading the wrong frame or index gives a different
    /// value; frame 1, index 53 gives (100 + 371) % 360 = 111.
    /// </summary>
    static double Angle(int frame, int i) => (frame * 100 + i * 7) % 360;
    // Pose index of each value: the right hand's joints are 48 + 3 * joint + axis, the left's 3 * joint + axis
    // (joint 0 wrist, 1-3 thumb, 4-6 index, 7-9 middle, 10-12 ring, 13-15 pinky; axis 0 x, 1 y, 2 z).
    static readonly int[] Fingers = { 53, 52, 56, 55, 62, 65, 68, 71, 74, 77, 80, 83, 86, 89, 92, 95 };

    [Fact]
    public void JSONtrainingSavesEverySampleAsItsOwnQuest()
    {
        Host.Folder();
        string log = Host.Run("JSONtraining", "--frames", "72", "--pose", Host.Pose(5, Angle), "--key", "60:R");
        JsonElement data = JsonDocument.Parse(File.ReadAllText(@"F:\unread.json")).RootElement.GetProperty("gameData")[0];
        Assert.Equal(DateTime.Now.ToShortDateString(), data.GetProperty("date").GetString());
        JsonElement[] quests = data.GetProperty("quests").EnumerateArray().ToArray();
        Assert.Equal(new[] { 0, 1, 2 }, quests.Select(q => q.GetProperty("id").GetInt32()));
        for (int n = 0; n < 3; n++)
        {
            // The samples are the 24th, 48th and 72nd frames (0-based 23, 47 and 71), and the
            // five-frame pose repeats, so they come from pose frames 3, 2 and 1.
            int frame = (24 * (n + 1) - 1) % 5;
            Assert.Equal(Math.Abs(Fold(Angle(frame, 53))), quests[n].GetProperty("RightHandThumb1").GetSingle(), 3);
            Assert.Equal(Math.Abs(Fold(Angle(frame, 4))), quests[n].GetProperty("LeftHandThumb1Y").GetSingle(), 3);
        }
        // These log lines must appear together and in this order, each on its own line.
        Assert.Contains(Environment.NewLine + "0:123" + Environment.NewLine + "1:123" + Environment.NewLine + "SAVE: 2", log);
    }

    [Fact]
    public void JSONtrainingDropsTheSamplesWhenTheFileIsMissing()
    {
        Host.Folder();
        string log = Host.Run("JSONtraining", "--frames", "24", "--key", "5:R");
        Assert.Contains("Unable to read the save data, file does not exist", log);
        // Even with no save file to read, a file is still written, with a fresh quest list
        // starting at id 0.
        Assert.Contains("\"id\": 0", File.ReadAllText(@"F:\unread.json"));
    }

    [Fact]
    public void JSONtrainingShowsTheAnglesWhenTheSaveFails()
    {
        Host.Folder();
        // A folder where the file should be makes the save fail, as a missing drive F would.
        Directory.CreateDirectory(@"F:\unread.json");
        // Both script names share one run, so TextTest's screen can show the angles JSONtraining
        // read; an angle of 33 prints padded to three digits with two decimals.
        string screen = Host.Run("TextTest,JSONtraining", "--frames", "25", "--pose", Host.Pose(1, (f, i) => 33));
        Assert.Contains("右手拇指: 1: 033.00", screen);
    }

    [Fact]
    public void Jsontraining2RewritesTheFileWithALineEveryThirtyFrames()
    {
        Host.Folder();
        Host.Run("jsontraining2", "--frames", "60", "--pose", Host.Pose(7, Angle));
        int[] index = { 48, 49, 50, 51, 52, 53, 55, 56, 58, 62, 65, 68, 71, 74, 77, 80, 83, 86, 89, 92, 95, 0, 1, 2, 3, 4, 5, 7, 8, 10, 14, 17 };
        string Line(int frame) => string.Join(",", index.Select(i => Math.Abs(Fold(Angle(frame, i))))) + ".\r\n";
        // A line is written at the 30th and 60th frames (0-based 29 and 59), which the seven-frame
        // pose maps to pose frames 1 and 3, and the file holds both lines in order.
        Assert.Equal(Line(29 % 7) + Line(59 % 7), File.ReadAllText(@"C:\glove_data\huai_z2.si"));
    }

    [Fact]
    public void Jsontraining5SavesOnlyAFullRecording()
    {
        Host.Folder();
        // S before the recording is full and D after it do nothing to the files; the second recording is saved, and A
        // while it waits (full at frame 774) does not start another.
        Host.Run("jsontraining5", "--frames", "780", "--pose", Host.Pose(1, Angle), "--key", "1:A", "--key", "200:S", "--key", "390:D", "--key", "391:A", "--key", "776:A", "--key", "780:S");
        for (int i = 0; i < 32; i++)
        {
            // Files 0 to 15 hold the Fingers joints and files 16 to 31 the same joints 48 lower,
            // and the cast to int truncates; index 53 at frame 0 gives 371 % 360 = 11, so 0.txt is
            // "11 " written 128 times.
            int value = (int)Fold(Angle(0, Fingers[i % 16] - (i < 16 ? 0 : 48)));
            Assert.Equal(string.Concat(Enumerable.Repeat(value + " ", 128)) + "\n", File.ReadAllText($@"F:\data\{i}.txt"));
        }
    }

    [Fact]
    public void Jsontraining6SavesThirtyEightRowsAfterAFullRecording()
    {
        Host.Folder();
        // A while the second recording waits (full at frame 1027) does not start another.
        Host.Run("jsontraining6", "--frames", "1030", "--pose", Host.Pose(1, Angle), "--key", "1:A", "--key", "515:D", "--key", "516:A", "--key", "1028:A", "--key", "1030:S");
        // Single fails unless exactly one file matches the pattern.
        string[] rows = File.ReadAllLines(Directory.GetFiles(".", @"F:\predict_*.txt").Single());
        // Gives 38 rows: the 16 finger indices, the same 16 moved 48 lower, then indices 48 to 50
        // and 0 to 2; index 48 gives 336, which folds to -24.
        int[] index = Fingers.Concat(Fingers.Select(i => i - 48)).Concat(new[] { 48, 49, 50, 0, 1, 2 }).ToArray();
        Assert.Equal(index.Select(i => string.Concat(Enumerable.Repeat(Fold(Angle(0, i)) + " ", 128))), rows);
    }

    [Fact]
    public void CollectdataStoresTenTakesInFortyTwoFiles()
    {
        Host.Folder();
        string start = Host.Run("collectdata");
        // Carriage returns are removed so the check holds whatever line ending the screen text
        // uses.
        Assert.Contains("Text Label: 开始\nText Status: 准备\nText Word: 现在手势是: 啤酒\n", start.Replace("\r", ""));
        Assert.Contains("Slider TimeBar: 120", start);
        string screen = Host.Run("collectdata", "--frames", "2125", "--pose", Host.Pose(1, Angle), "--key", "2122:Y");
        Assert.Contains("Text Status: 成功储存", screen);
        Assert.Contains("Text Word:  下个手势是: 可口可乐", screen);
        Assert.Contains("Text Count: 按G继续收集", screen);
        int[] index = { 48, 49, 50, 51, 52, 53, 55, 56, 58, 62, 65, 68, 71, 74, 77, 80, 83, 86, 89, 92, 95 };
        for (int i = 0; i < 42; i++)
        {
            // The first 21 files take their index from the list and the next 21 the same index
            // minus 48, so file 21 gets index 0 and the value 0.
            double value = Fold(Angle(0, index[i % 21] - (i < 21 ? 0 : 48)));
            string take = string.Join(" ", Enumerable.Repeat(value, 128));
            // Each file holds ten identical takes, one line of 128 values each.
            Assert.Equal(Enumerable.Repeat(take, 10), File.ReadAllLines($@"C:\GLOVE\data_user_1229\all\{i}.txt"));
        }
    }

    [Fact]
    public void CollectdataDropsTakesOnNAndRestartsOnG()
    {
        Host.Folder();
        string dropped = Host.Run("collectdata", "--frames", "2125", "--key", "2122:N");
        Assert.Contains("Text Status: 成功删除", dropped);
        Assert.Contains("Text Count: 按G继续收集", dropped);
        // After N, nothing has been written to the first file.
        Assert.False(File.Exists(@"C:\GLOVE\data_user_1229\all\0.txt"));
        string stopped = Host.Run("collectdata", "--frames", "705", "--key", "700:S");
        Assert.Contains("Text Status: 按G继续收集", stopped);
        // With S pressed at frame 700, the count shows the third take.
        Assert.Contains("Text Count: 第3次", stopped);
        // G starts the countdown over, and then the takes from the first.
        string again = Host.Run("collectdata", "--frames", "1000", "--key", "700:S", "--key", "710:G");
        Assert.Contains("Text Status: 开始收集数据", again);
        Assert.Contains("Text Count: 第1次", again);
    }
}

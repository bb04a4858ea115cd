using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class LocalProgramTests
{
    // The 32 values of a line: right then left thumb z, y, z, y and the z of index, middle, ring and pinky 1-3, from the
    // StillPose (i * 7 % 360), folded into -180..180, written without sign.
    static readonly int[] Joints = { 53, 52, 56, 55, 62, 65, 68, 71, 74, 77, 80, 83, 86, 89, 92, 95 };
    static readonly string Line = string.Join(" ", Joints.Concat(Joints.Select(i => i - 48)).Select(i => i * 7 % 360).Select(a => a > 180 ? 360 - a : a)) + ".\r\n";

    [Fact]
    public void UploadataSpeaksWhatThePredictorAnswers()
    {
        Host.Folder();
        Host.Setup();
        // 1 before the start sign is ignored; 12 arms, words follow (a repeat is not appended), 12 speaks the sentence;
        // S drops the sentence begun with 3, D goes back to waiting for the start sign.
        Environment.SetEnvironmentVariable("PREDICT_ANSWERS", "1 12 1 1 2 12 12 3 12 2 12");
        string log = Host.Run("uploadata", "--frames", "1450", "--pose", Host.StillPose(), "--key", "1050:S", "--key", "1060:D", "--realtime");
        Assert.Equal(new[] { "咖啡", "咖啡", "杯", "咖啡杯", "绿茶", "杯", "杯" }, Host.Spoken(7));
        Assert.Contains("暂停", log);
    }

    [Fact]
    public void UploadataStaysPausedWhenAPendingAnswerArrives()
    {
        Host.Folder();
        Host.Setup();
        // The predictor takes a second over each batch, so S at frame 160 comes between the first batch (about frame
        // 130) and its answer.
        Host.Wrap(@"C:\Users\Alex Doe\Desktop\1234\dist\predict_test.exe",
            standIn => "while IFS= read -r l; do [ \"${l%$'\\r'}\" = temp ] && sleep 1; echo \"$l\"; done | '" + standIn + "'");
        Environment.SetEnvironmentVariable("PREDICT_ANSWERS", "1");
        string log = Host.Start("uploadata", "--frames", "300", "--pose", Host.StillPose(), "--key", "160:S", "--realtime");
        Assert.Contains("暂停", log);
        Assert.Single(log.Split(Environment.NewLine), l => l == "已完成模组加载");
    }

    [Fact]
    public void Jsontraining3SpeaksTheLastTranslatedLine()
    {
        Host.Folder();
        Host.Setup();
        Host.SlowShell();
        Environment.SetEnvironmentVariable("NMT_ANSWERS", "你好 谢谢");
        Host.Run("jsontraining3", "--frames", "800", "--pose", Host.StillPose(), "--realtime");
        Assert.Equal(Line + Line, File.ReadAllText("C:/Users/user/Desktop/nmt/tmp/sign_infer/sign_infer_in.si"));
        // The frames end without waiting for the second run, which is still starting its shell.
        Assert.Single(File.ReadAllLines("spoken.txt"));
        Assert.Equal(new[] { "你好", "谢谢" }, Host.Spoken(2));
    }

    [Fact]
    public void Jsontraining4EndsTheShellAndSpeaksTheLastLine()
    {
        Host.Folder();
        Host.Setup();
        Host.SlowShell();
        File.WriteAllText("F:/nmt/tmp/sign13_infer/sign_infer_out.cn", "你好\n一杯咖啡\n");
        string dir = Directory.GetCurrentDirectory();
        Task run = Task.Run(() => Host.Run("jsontraining4", "--frames", "600", "--pose", Path.Combine(dir, Host.StillPose())));
        Assert.True(run.Wait(TimeSpan.FromSeconds(60)), "cmd never ended");
        Assert.Equal(Line, File.ReadAllText("F:/nmt/tmp/sign13_infer/sign_infer_in.si"));
        // The frames end without waiting for the shell.
        Assert.False(File.Exists("spoken.txt"));
        Assert.Equal(new[] { "一杯咖啡" }, Host.Spoken(1));
    }
}

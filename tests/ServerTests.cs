/*
 * Checks the upload scripts against the OutsideServers instance from Host.Servers, which is given
 * the listed answers and whose received uploads the tests read back from the uploads folder. The
 * spoken words come either from log lines beginning "spoke " or from spoken.txt when Host.Setup
 * installs the speech program. Uploads are checked for their count, their number of series and
 * their first series. The failure cases pass request numbers to Host.Servers, whose relay answers
 * those requests with 503, and expect the script to keep working on the later requests.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class ServerTests
{
    /// <summary>
    /// Keeps only the lines starting with "spoke " and strips those six characters.
    /// </summary>
    static string[] Said(string log) => log.Split(Environment.NewLine).Where(l => l.StartsWith("spoke ")).Select(l => l.Substring(6)).ToArray();

    /// <summary>Each upload: the given number of series of 128 values, the first from the pose, folded:
    /// with 42 series the right wrist's x (7 * 48 = 336, -24), with 38 the right thumb's z (7 * 53 % 360 = 11).</summary>
    static void AssertUploads(int uploads, int series, string first = null)
    {
        // When no first value is given, it follows from the series count, as worked out in the
        // summary.
        first ??= series == 42 ? "-24" : "11";
        string[] files = Directory.GetFiles("uploads");
        Assert.Equal(uploads, files.Length);
        foreach (string file in files)
        {
            // Series are separated by commas, and the values within a series by spaces.
            string[] data = File.ReadAllText(file).Split(',');
            Assert.Equal(series, data.Length);
            Assert.All(data, d => Assert.Equal(128, d.Split(' ').Length));
            Assert.Equal(string.Join(" ", Enumerable.Repeat(first, 128)), data[0]);
        }
    }

    [Fact]
    public void Uploaddata1BuildsAndSpeaksTheSentence()
    {
        Host.Folder();
        using OutsideServers servers = Host.Servers("start 咖啡 咖啡 杯 start");
        // The answers come back in the order listed, and 1200 frames allow five uploads.
        string log = Host.Run("uploaddata1", "--frames", "1200", "--pose", Host.StillPose());
        // A repeated word is spoken but not appended; start closes the sentence and speaks it whole.
        Assert.Equal(new[] { "開始", "咖啡", "咖啡", "杯", "咖啡杯" }, Said(log));
        Assert.Contains("动作结束", log);
        AssertUploads(5, 42);
    }

    [Fact]
    public void Uploaddata1RestartsCollectionAfterSixEmptyAnswers()
    {
        Host.Folder();
        using OutsideServers servers = Host.Servers("");
        Host.Run("uploaddata1", "--frames", "600", "--pose", Host.StillPose());
        // With no words answered, 600 frames still produce two uploads.
        AssertUploads(2, 42);
    }

    [Fact]
    public void UploaddatagreenteaIgnoresWordsBeforeStart()
    {
        Host.Folder();
        using OutsideServers servers = Host.Servers("咖啡 start 绿茶 start");
        string log = Host.Run("uploaddatagreentea", "--frames", "900", "--pose", Host.StillPose());
        // The word answered before the first start is never spoken.
        Assert.Equal(new[] { "開始", "绿茶", "绿茶" }, Said(log));
        Assert.Contains("动作结束", log);
        AssertUploads(5, 38);
    }

    [Fact]
    public void UploaddataoldSpeaksThroughTheSpeechProgram()
    {
        Host.Folder();
        Host.Setup();
        using OutsideServers servers = Host.Servers("start 咖啡 start");
        string log = Host.Run("uploaddataold", "--frames", "450", "--pose", Host.StillPose());
        Assert.Equal(new[] { "咖啡", "咖啡" }, Host.Spoken(2));
        Assert.Contains("动作结束", log);
        // A wave file that is empty or holds only a header would fail this size check.
        Assert.True(new FileInfo("spoken.wav").Length > 1000);
        AssertUploads(3, 38);
    }

    [Fact]
    public void UploaddatasentenseShowsTheResultAndTheHistory()
    {
        Host.Folder();
        using OutsideServers servers = Host.Servers("咖啡 杯");
        string log = Host.Run("uploaddatasentense", "--frames", "430", "--pose", Host.StillPose());
        Assert.Equal(new[] { "咖啡", "杯" }, Said(log));
        Assert.Contains("Text Count: 辨识结果:杯" + Environment.NewLine, log);
        Assert.Contains("Text Record: 杯\n咖啡\n" + Environment.NewLine, log);
        AssertUploads(2, 42);
    }

    /// <summary>The first poll (frame 30) and the first upload fail: uploaddata1's, at frame 188, is the seventh
    /// request; greentea's, at frame 158, the sixth.</summary>
    [Theory]
    [InlineData("uploaddata1", 7, 5, 42)]
    [InlineData("uploaddatagreentea", 6, 4, 38)]
    public void Uploaddata1AndGreenteaGoOnAfterAFailedPollAndAFailedUpload(string script, int upload, int uploads, int series)
    {
        Host.Folder();
        using OutsideServers servers = Host.Servers("start 咖啡 start", 1, upload);
        string log = Host.Run(script, "--frames", "1500", "--pose", Host.StillPose());
        Assert.Equal(new[] { "開始", "咖啡", "咖啡" }, Said(log));
        // A request the relay fails never reaches the server, so the failed upload is not among
        // the stored files.
        AssertUploads(uploads, series);
    }

    [Fact]
    public void UploaddataoldGoesOnAfterAFailedUploadAndWritesPointDecimals()
    {
        Host.Folder();
        Host.Setup();
        // The first upload (frame 128, after the polls at 60 and 120) fails.
        using OutsideServers servers = Host.Servers("", 3);
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // German formatting writes a decimal comma, which would collide with the commas between
        // series, so the upload must still read 11.5.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            // The first series is index 53, so its value is 11 + 0.5 = 11.5.
            Host.Run("uploaddataold", "--frames", "400", "--pose", Host.Pose(1, (f, i) => i * 7 % 360 + 0.5));
        }
        finally
        {
            // Restored in finally so that a failed run cannot leave later tests formatting numbers
            // the German way.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
        AssertUploads(2, 38, "11.5");
    }

    [Fact]
    public void UploaddatasentenseGoesOnAfterAFailedPollAndAFailedUpload()
    {
        Host.Folder();
        // The first poll (frame 60) and the first upload (frame 188, the fourth request) fail.
        using OutsideServers servers = Host.Servers("咖啡", 1, 4);
        string log = Host.Run("uploaddatasentense", "--frames", "430", "--pose", Host.StillPose());
        Assert.Equal(new[] { "咖啡" }, Said(log));
        // The failed upload is not stored, which leaves one of the two uploads the passing run
        // makes.
        AssertUploads(1, 42);
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example as its command would, in a fresh folder, and returns what it printed.</summary>
static class Host
{
    /// <summary>No request leaves this machine: the default proxy is a closed loopback port until a test starts a server.</summary>
    [ModuleInitializer]
    internal static void Init() => Proxy(1);

    public static void Proxy(int port)
    {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        WebRequest.DefaultWebProxy = HttpClient.DefaultProxy;
    }

    /// <summary>The outside-servers stand-in on a free loopback port, with the proxy pointed at it.</summary>
    public static OutsideServers Servers(string answers)
    {
        OutsideServers servers = new OutsideServers(0, answers.Split(' ', StringSplitOptions.RemoveEmptyEntries), "uploads");
        Proxy(servers.Port);
        return servers;
    }

    /// <summary>Runs stubs/setup in the current folder.</summary>
    public static void Setup()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "glove.slnx")))
            dir = Path.GetDirectoryName(dir);
        System.Diagnostics.Process.Start("bash", Path.Combine(dir, "stubs", "setup")).WaitForExit();
    }

    /// <summary>The lines of spoken.txt once the speech program, which runs on its own, has written the count expected.</summary>
    public static string[] Spoken(int count)
    {
        for (int i = 0; i < 100 && (!File.Exists("spoken.txt") || File.ReadAllLines("spoken.txt").Length < count); i++)
            System.Threading.Thread.Sleep(100);
        System.Threading.Thread.Sleep(200);
        return File.ReadAllLines("spoken.txt");
    }

    public static string Folder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "glove-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Directory.SetCurrentDirectory(dir);
        return dir;
    }

    public static string Run(params string[] args) => Capture(() => Assert.Equal(0, Example.Main(args)));

    /// <summary>What the action printed.</summary>
    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>A glove recording whose every joint of every frame is given by angle(frame, index).</summary>
    /// <summary>One frame, every angle distinct, held for the whole run.</summary>
    public static string StillPose() => Pose(1, (f, i) => i * 7 % 360);

    public static string Pose(int frames, Func<int, int, double> angle)
    {
        string[] lines = new string[frames];
        for (int f = 0; f < frames; f++)
        {
            string[] v = new string[96];
            for (int i = 0; i < 96; i++)
                v[i] = angle(f, i).ToString(System.Globalization.CultureInfo.InvariantCulture);
            lines[f] = string.Join(" ", v);
        }
        File.WriteAllLines("pose.txt", lines);
        return "pose.txt";
    }
}

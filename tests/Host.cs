using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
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

    /// <summary>The outside-servers stand-in on a free loopback port, with the proxy pointed at a relay in front of it
    /// that answers the requests numbered in fail (the first is 1) with 503 Service Unavailable, as a failing server
    /// would, and passes the others on.</summary>
    public static OutsideServers Servers(string answers, params int[] fail)
    {
        OutsideServers servers = new OutsideServers(0, answers.Split(' ', StringSplitOptions.RemoveEmptyEntries), "uploads");
        TcpListener relay = new TcpListener(IPAddress.Loopback, 0);
        relay.Start();
        Task.Run(async () =>
        {
            for (int n = 1; ; n++)
            {
                TcpClient client = await relay.AcceptTcpClientAsync();
                NetworkStream stream = client.GetStream();
                if (fail.Contains(n))
                {
                    _ = Task.Run(() =>
                    {
                        // The request's head, up to its blank line, then the answer.
                        for (int last = 0, b; last != 0x0D0A0D0A && (b = stream.ReadByte()) >= 0; last = last << 8 | b) { }
                        stream.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 503 Service Unavailable\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                        client.Client.Shutdown(SocketShutdown.Send);
                        stream.CopyTo(Stream.Null);
                        client.Close();
                    });
                    continue;
                }
                TcpClient server = new TcpClient("127.0.0.1", servers.Port);
                _ = stream.CopyToAsync(server.GetStream());
                _ = server.GetStream().CopyToAsync(stream).ContinueWith(t => { client.Close(); server.Close(); });
            }
        });
        Proxy(((IPEndPoint)relay.LocalEndpoint).Port);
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

    /// <summary>Puts a script of the test's own in place of the stand-in that Setup linked under name; script gets
    /// the stand-in's path.</summary>
    public static void Wrap(string name, Func<string, string> script)
    {
        string standIn = File.ResolveLinkTarget(name, false).FullName;
        File.Delete(name);
        File.WriteAllText(name, "#!/usr/bin/env bash\n" + script(standIn) + "\n");
        File.SetUnixFileMode(name, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    /// <summary>The cmd.exe stand-in, a second slower to start, as a shell loading a model would be.</summary>
    public static void SlowShell() => Wrap("cmd.exe", standIn => "sleep 1; exec '" + standIn + "'");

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

    /// <summary>Runs the example as a program of its own, for scripts whose statics hold one run a program.</summary>
    public static string Start(params string[] args)
    {
        System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        info.ArgumentList.Add(typeof(Example).Assembly.Location);
        foreach (string arg in args)
            info.ArgumentList.Add(arg);
        using System.Diagnostics.Process example = System.Diagnostics.Process.Start(info);
        string output = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        return output;
    }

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

// Stand-in for the outside servers the scripts reach, served on one loopback port that the
// setting http_proxy=http://127.0.0.1:PORT points them at (requests arrive in proxy form):
// - the glove recognition server (plain, its model can't be had): /glove/upload_data.php stores
//   each uploaded batch in a file and queues the next answer from the list it was started with;
//   /glove/download_data.php answers the oldest queued answer, else an empty body.
// - the online speech service (a real replacement): /translate_tts speaks q with espeak-ng's
//   Mandarin voice and answers the MP3 that lame makes of it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class OutsideServers : IDisposable
{
    private readonly TcpListener listener;
    private readonly Queue<string> answers, queued = new Queue<string>();
    private readonly string uploads;
    private int uploadCount;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public OutsideServers(int port, IEnumerable<string> answers, string uploads)
    {
        this.answers = new Queue<string>(answers);
        this.uploads = uploads;
        Directory.CreateDirectory(uploads);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        Dictionary<string, string> options = new Dictionary<string, string> { ["--port"] = "8080", ["--answers"] = "", ["--uploads"] = "uploads" };
        for (int i = 0; i + 1 < args.Length; i += 2)
            options[args[i]] = args[i + 1];
        using OutsideServers servers = new OutsideServers(int.Parse(options["--port"]), options["--answers"].Split(' ', StringSplitOptions.RemoveEmptyEntries), options["--uploads"]);
        Console.WriteLine("listening on 127.0.0.1:" + servers.Port);
        Thread.Sleep(Timeout.Infinite);
    }

    public void Dispose() => listener.Stop();

    private void Accept()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                // Stopped.
                return;
            }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            List<byte> head = new List<byte>();
            while (head.Count < 4 || head[^1] != '\n' || head[^3] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0)
                    return;
                head.Add((byte)b);
            }
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
            string[] request = lines[0].Split(' ');
            Dictionary<string, string> headers = lines.Skip(1).Where(l => l.Contains(':'))
                .ToDictionary(l => l.Substring(0, l.IndexOf(':')).Trim().ToLowerInvariant(), l => l.Substring(l.IndexOf(':') + 1).Trim());
            if (headers.TryGetValue("expect", out string expect) && expect.ToLowerInvariant() == "100-continue")
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            // Only a Content-Length body is read, so a chunked request body is not; an HTTP/1.1
            // server must accept chunked bodies.
            byte[] body = new byte[headers.TryGetValue("content-length", out string length) ? int.Parse(length) : 0];
            stream.ReadExactly(body);

            Uri target = new Uri(new Uri("http://localhost"), request[1]);
            string status = "200 OK", type = "text/plain; charset=utf-8";
            byte[] answer;
            lock (queued)
                switch (target.AbsolutePath)
                {
                    case "/glove/upload_data.php":
                        string file = Path.Combine(uploads, "upload-" + ++uploadCount + ".txt");
                        File.WriteAllText(file, Form(Encoding.UTF8.GetString(body)).GetValueOrDefault("data", ""));
                        if (answers.Count > 0)
                            queued.Enqueue(answers.Dequeue());
                        Console.WriteLine("upload stored in " + file);
                        answer = new byte[0];
                        break;
                    case "/glove/download_data.php":
                        answer = Encoding.UTF8.GetBytes(queued.Count > 0 ? queued.Dequeue() : "");
                        break;
                    case "/translate_tts":
                        answer = Speak(Form(target.Query.TrimStart('?')).GetValueOrDefault("q", ""));
                        type = "audio/mpeg";
                        break;
                    default:
                        status = "404 Not Found";
                        answer = new byte[0];
                        break;
                }
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {answer.Length}\r\nConnection: close\r\n\r\n"));
            stream.Write(answer);
        }
    }

    private static Dictionary<string, string> Form(string text)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            fields[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return fields;
    }

    /// <summary>espeak-ng's Mandarin voice into a WAV file, lame from that to MP3.</summary>
    private static byte[] Speak(string text)
    {
        string wav = Path.GetTempFileName(), mp3 = wav + ".mp3";
        try
        {
            Run("espeak-ng", "-v", "cmn", "-w", wav, text);
            Run("lame", "--quiet", wav, mp3);
            Console.WriteLine("spoke " + text);
            return File.ReadAllBytes(mp3);
        }
        finally
        {
            File.Delete(wav);
            File.Delete(mp3);
        }
    }

    private static void Run(string program, params string[] args)
    {
        using Process p = Process.Start(new ProcessStartInfo(program, args) { UseShellExecute = false });
        p.WaitForExit();
    }
}

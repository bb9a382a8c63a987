/*
 * Tests DownLoadManager and NetWorkManager against LoopServer, a loopback TCP listener that speaks
 * just enough HTTP/1.1. The server accepts on one background thread and serves each connection on
 * its own thread. Each request is recorded in Seen and answered according to how its target ends.
 * Each test starts a request and then drives the program's frames with Player.RunUntil until its
 * callbacks fire. It then checks the bytes received, the progress reports, the temp files left on
 * disk and the headers and bodies the server saw. Downloads are checked whole, resumed, failed and
 * aborted; messages are checked as form, multipart and JSON, on failure and through a proxy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BestHTTP;
using Xunit;

/// <summary>
/// A loopback HTTP server that records each request. A target ending in 404 or 500 gets that code and "boom",
/// "slow.bin" only the first 131,072 bytes of Data and then waits, ".bin" Data, any other "ok " and the target; "Range: bytes=N-" gives 206 and the rest.
/// </summary>
class LoopServer : IDisposable
{
    /// <summary>
    /// Headers are looked up case-insensitively, and the body is decoded as UTF-8.
    /// </summary>
    public record Req(string Line, Dictionary<string, string> Headers, string Body);
    /// <summary>
    /// Port 0 lets the OS pick a free port; Url reads the real one from LocalEndpoint after Start.
    /// </summary>
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// A concurrent queue because handler threads enqueue while the test thread reads.
    /// </summary>
    public readonly ConcurrentQueue<Req> Seen = new ConcurrentQueue<Req>();
    /// <summary>
    /// 200,000 bytes whose cast keeps only the low 8 bits of i * 7 (i = 37 gives 259, stored as 3),
    /// so the content varies and wrong offsets show.
    /// </summary>
    public readonly byte[] Data = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
    public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";

    public LoopServer()
    {
        listener.Start();
        // Background threads don't keep the test process alive; after Dispose stops the listener,
        // AcceptTcpClient throws and the empty catch ends the loop.
        new Thread(() => { try { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } } catch { } }) { IsBackground = true }.Start();
    }

    void Serve(TcpClient client)
    {
        using var s = client.GetStream();
        var head = new List<byte>();
        // Reads one byte at a time until CR LF CR LF, so no body bytes end up in the header
        // buffer; end of stream abandons the connection.
        while (!head.TakeLast(4).SequenceEqual(new byte[] { 13, 10, 13, 10 }))
        {
            int b = s.ReadByte();
            if (b < 0) return;
            head.Add((byte)b);
        }
        var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        // Splitting at the first ": " keeps colons inside values; a repeated header name would
        // make ToDictionary throw.
        var headers = lines.Skip(1).Select(l => l.Split(": ", 2)).ToDictionary(p => p[0], p => p[1], StringComparer.OrdinalIgnoreCase);
        // Without Content-Length the body is empty; ReadExactly blocks until all declared bytes
        // arrive.
        var body = new byte[headers.TryGetValue("Content-Length", out var n) ? int.Parse(n) : 0];
        s.ReadExactly(body);
        // The second token of the request line; a request sent through a proxy carries the
        // absolute URL here, which the "ok" answer echoes.
        var target = lines[0].Split(' ')[1];
        Seen.Enqueue(new Req(lines[0], headers, Encoding.UTF8.GetString(body)));
        int code = target.EndsWith("404") ? 404 : target.EndsWith("500") ? 500 : 200;
        var data = target.EndsWith(".bin") ? Data : Encoding.UTF8.GetBytes(code == 200 ? "ok " + target : "boom");
        if (headers.TryGetValue("Range", out var range))
        {
            // "bytes=70000-" minus the first six characters and the trailing dash gives 70000;
            // only this open-ended form is parsed.
            data = data[int.Parse(range[6..^1])..];
            code = 206;
        }
        // Connection: close, so each connection carries one request.
        s.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {code} X\r\nContent-Length: {data.Length}\r\nConnection: close\r\n\r\n"));
        // Without a Range, slow.bin sends 131,072 of its 200,000 bytes and then blocks in
        // ReadByte, leaving the download stuck half way until the client gives up; a ranged
        // request gets the whole rest.
        if (target.EndsWith("slow.bin") && range == null) { s.Write(data[..131072]); s.ReadByte(); return; }
        s.Write(data);
    }

    /// <summary>
    /// Seen is in arrival order, so this is the most recent request whose line contains the target.
    /// </summary>
    public Req Last(string target) => Seen.Last(r => r.Line.Contains(target));

    public void Dispose() => listener.Stop();
}

public class HttpTests
{
    [Fact]
    public void DownloadStreamsTheWholeFileAndRemovesTheTempFile()
    {
        Player.Start();
        using var server = new LoopServer();
        string url = server.Url + "whole.bin";
        byte[] got = null;
        var progress = new List<(long, long)>();
        // Arguments are url, success, failure, progress(downloaded, total) and an md5 string.
        DownLoadManager.Singleton.HttpDownLoad(url, (u, b) => got = b, null, (d, l) => progress.Add((d, l)), "md5");
        Player.RunUntil(() => got != null);
        Assert.Equal(server.Data, got);
        // Progress comes in 65,536-byte steps, and the last report is the 3,392-byte remainder
        // that reaches 200,000.
        Assert.Equal(new long[] { 65536, 131072, 196608, 200000 }, progress.Select(p => p.Item1));
        Assert.All(progress, p => Assert.Equal(200000, p.Item2));
        // The temp file is removed once the download succeeds.
        Assert.False(File.Exists(Path.Combine(PathUtils.TempPath, "whole.bin")));
    }

    [Theory]
    [InlineData("ABC", true)]
    [InlineData("OTHER", false)]
    public void ResumedDownloadAsksForTheRestWhenTheStoredMd5Matches(string storedMd5, bool resumes)
    {
        Player.Start();
        using var server = new LoopServer();
        // Seeds a half download: 70,000 bytes, the count in the DownloadedLen file, and the md5
        // and total on two lines in the TottleLen file.
        string tmp = Path.Combine(PathUtils.TempPath, "part.bin");
        File.WriteAllBytes(tmp, server.Data[..70000]);
        File.WriteAllText(tmp + "DownloadedLen", "70000");
        File.WriteAllText(tmp + "TottleLen", storedMd5 + "\n200000");
        byte[] got = null;
        string stored = null;
        var progress = new List<(long, long)>();
        DownLoadManager.Singleton.HttpDownLoad(server.Url + "part.bin", (u, b) => got = b, null, (d, l) =>
        {
            progress.Add((d, l));
            // The TottleLen file is copied while it still exists, because a finished download
            // deletes it.
            if (File.Exists(tmp + "TottleLen")) stored = File.ReadAllText(tmp + "TottleLen");
        }, "abc", true);
        Player.RunUntil(() => got != null);
        var headers = server.Last("part.bin").Headers;
        Assert.Equal(resumes, headers.TryGetValue("Range", out var range));
        if (resumes) Assert.Equal("bytes=70000-", range);
        // The first report already lies past the resume point, or past zero on a fresh start.
        Assert.True(progress.First().Item1 > (resumes ? 70000 : 0));
        Assert.Equal((200000L, 200000L), progress.Last());
        // A resumed download keeps the stored md5 text, and a restart rewrites it with the
        // requested one.
        Assert.Equal((resumes ? storedMd5 : "abc") + "\n200000", stored);
        Assert.Equal(server.Data, got);
        Assert.False(File.Exists(tmp) || File.Exists(tmp + "DownloadedLen") || File.Exists(tmp + "TottleLen"));
    }

    [Fact]
    public void FailedAndAbortedDownloadsCallOnFiled()
    {
        Player.Start();
        using var server = new LoopServer();
        string failed = null;
        // A 404 passes the URL to the failure callback; a null success callback is allowed.
        DownLoadManager.Singleton.HttpDownLoad(server.Url + "404", null, u => failed = u, null, "");
        Player.RunUntil(() => failed != null);
        Assert.Equal(server.Url + "404", failed);

        string url = server.Url + "slow.bin", tmp = Path.Combine(PathUtils.TempPath, "slow.bin");
        byte[] got = null;
        int failures = 0;
        long reported = 0;
        // Resume is on, so the partial bytes stay on disk after the abort.
        var req = DownLoadManager.Singleton.HttpDownLoad(url, (u, b) => got = b, u => failures++, (d, l) => reported = d, "", true);
        // Waits until the server has stalled after its first 131,072 bytes.
        Player.RunUntil(() => reported == 131072);
        Assert.True(DownLoadManager.Singleton.AbortDownLoad(url));
        // The first abort finds the request; the second returns false because the request is no
        // longer tracked.
        Assert.False(DownLoadManager.Singleton.AbortDownLoad(url));
        Player.RunUntil(() => failures == 1);
        // Extra frames confirm that no late success and no second failure follows the abort.
        Player.Frames(5);
        Assert.Equal((HTTPRequestStates.Aborted, 1, null), (req.State, failures, got));
        string kept = File.ReadAllText(tmp + "DownloadedLen");
        // The recorded length matches the bytes on disk, so a resume can continue from it.
        Assert.Equal(long.Parse(kept), new FileInfo(tmp).Length);

        DownLoadManager.Singleton.HttpDownLoad(url, (u, b) => got = b, null, null, "", true);
        Player.RunUntil(() => got != null);
        // The second download asks for the rest from the kept length, and the joined result equals
        // the full data.
        Assert.Equal("bytes=" + kept + "-", server.Last("slow.bin").Headers["Range"]);
        Assert.Equal(server.Data, got);
    }

    [Fact]
    public void SendMessageSendsFormMultipartAndJson()
    {
        Player.Start();
        using var server = new LoopServer();
        var net = MethodManager.Singleton.GetNetWrokManager();
        var answers = new List<string>();
        // A string dictionary is sent form-urlencoded, and the space in "x y" becomes "+".
        net.SendMessage(HTTPMethods.Post, server.Url + "form", new Dictionary<string, string> { ["a"] = "1", ["b"] = "x y" }, answers.Add, null);
        // Adding a file dictionary switches to multipart; each file entry holds its bytes and its
        // file name.
        net.SendMessage(HTTPMethods.Post, server.Url + "multi", new Dictionary<string, string> { ["a"] = "1" },
            new Dictionary<string, KeyValuePair<byte[], string>> { ["f"] = new KeyValuePair<byte[], string>(Encoding.UTF8.GetBytes("PIXELS"), "f.png") }, answers.Add, null);
        // A plain string body is sent as JSON.
        net.SendMessage(HTTPMethods.Put, server.Url + "json", "{\"k\":1}", answers.Add, null);
        Player.RunUntil(() => answers.Count == 3);
        // The three requests run concurrently, so the answers are sorted before comparing.
        Assert.Equal(new[] { "ok /form", "ok /json", "ok /multi" }, answers.OrderBy(a => a));

        var form = server.Last("form");
        Assert.StartsWith("POST", form.Line);
        Assert.Equal("application/x-www-form-urlencoded", form.Headers["Content-Type"]);
        Assert.Equal("a=1&b=x+y", form.Body);
        Assert.Equal("close", form.Headers["Connection"]);
        var multi = server.Last("multi");
        Assert.StartsWith("multipart/form-data", multi.Headers["Content-Type"]);
        Assert.Contains("name=f; filename=f.png", multi.Body);
        Assert.Contains("PIXELS", multi.Body);
        Assert.Contains("name=a", multi.Body);
        var json = server.Last("json");
        Assert.StartsWith("PUT", json.Line);
        Assert.Equal("application/json", json.Headers["Content-Type"]);
        Assert.Equal("{\"k\":1}", json.Body);
    }

    [Fact]
    public void FailedMessagesCallTheFailureActions()
    {
        Player.Start();
        using var server = new LoopServer();
        string error = null;
        bool failed = false;
        // The named null picks the overload with a parameter dictionary; the error text carries
        // the status code first and the response body last.
        MethodManager.Singleton.GetNetWrokManager().SendMessage(HTTPMethods.Get, server.Url + "500", param: null, null, m => error = m);
        // CreateMessage takes a callback without arguments for failure, and nothing is sent until
        // Send.
        NetWorkManager.CreateMessage(HTTPMethods.Get, server.Url + "404", null, () => failed = true).Send();
        Player.RunUntil(() => error != null && failed);
        Assert.StartsWith("Req Error, StatusCode : 500", error);
        Assert.EndsWith("boom", error);
    }

    [Fact]
    public void ProxyRoutesRequestsUntilCleared()
    {
        Player.Start();
        using var server = new LoopServer();
        var net = MethodManager.Singleton.GetNetWrokManager();
        string answer = null;
        net.SetProxy(server.Url);
        // A .invalid host never resolves, so an answer proves the request went through the proxy,
        // which echoes the absolute target.
        net.SendMessage(HTTPMethods.Get, "http://lesson.invalid/via", param: null, a => answer = a, null);
        Player.RunUntil(() => answer != null);
        Assert.Equal("ok http://lesson.invalid/via", answer);
        // An empty proxy string clears HTTPManager.Proxy.
        net.SetProxy("");
        Assert.Null(HTTPManager.Proxy);

        net.SetProxy(server.Url);
        // The system proxy comes from the device's connection setting, which is empty on this
        // machine, so no proxy stays set.
        net.SetSystemProxy();
        Assert.Equal("", Client.NativePlugins.device.GetURLConnection());
        Assert.Null(HTTPManager.Proxy);
    }
}

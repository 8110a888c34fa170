/*
 * Serves HTTP on a loopback port chosen by FreePort. A background loop accepts each request and
 * answers it on its own task. Every request path is queued before the answer, so Served lists
 * requests in the order they arrived, including slow ones still waiting. Requests for "slow" wait
 * on a semaphore until Release, and Dispose releases them before it closes the listener. Bundle
 * and Crc build the zip bundles and CRC-32 values that the tests put into file lists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

// a CDN / web server on 127.0.0.1 for the tests: serves Files by path, "echo" answers the method, query and body,
// "slow" answers when Release() is called
public sealed class TestServer : IDisposable
{
    readonly HttpListener m_Listener = new HttpListener();
    /// <summary>
    /// Starts at zero, so every "slow" request waits until Release adds counts.
    /// </summary>
    readonly SemaphoreSlim m_Slow = new SemaphoreSlim(0);
    public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
    public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
    public string Url { get; private set; }

    public TestServer()
    {
        // HttpListener prefixes must end with '/'.
        Url = "http://127.0.0.1:" + FreePort() + "/";
        m_Listener.Prefixes.Add(Url);
        m_Listener.Start();
        // The accept loop runs on the thread pool, so the constructor returns once the listener
        // has started.
        Task.Run(Loop);
    }

    public static int FreePort()
    {
        // Port 0 lets the operating system choose a free loopback port, which is read back from
        // LocalEndpoint.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    async Task Loop()
    {
        while (m_Listener.IsListening)
        {
            HttpListenerContext ctx;
            // GetContextAsync throws once Dispose closes the listener, and returning here ends the
            // loop.
            try { ctx = await m_Listener.GetContextAsync(); }
            catch (Exception) { return; }
            // Each request gets its own task, so a held "slow" request doesn't block the requests
            // after it.
            _ = Task.Run(() => Serve(ctx));
        }
    }

    async Task Serve(HttpListenerContext ctx)
    {
        // The path drops the leading slash and the query, so "/echo?x=1" becomes "echo" and
        // "/cdn2/base.ab" matches the Files key "cdn2/base.ab".
        string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
        // The body is read before answering. Echo replies with the method, query and body
        // separated by spaces, so a GET of "echo?x=1" gives "GET ?x=1 ".
        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
        // Queued before the slow wait, so a held request already shows in Served.
        Requests.Enqueue(path);
        byte[] data;
        // The "slow" and "echo" paths are handled before Files is searched, so a file stored under
        // either name is never served. Unknown paths get 404 with an empty body.
        if (path == "slow") { await m_Slow.WaitAsync(); data = Encoding.UTF8.GetBytes("slow"); }
        else if (path == "echo") data = Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + " " + ctx.Request.Url.Query + " " + body);
        else if (!Files.TryGetValue(path, out data)) { ctx.Response.StatusCode = 404; data = new byte[0]; }
        // Write or close errors are ignored, for example when the client cancelled or timed out
        // before the answer.
        try
        {
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Adds 100 counts, enough to let out every slow request a test makes, including ones that
    /// arrive later.
    /// </summary>
    public void Release() { m_Slow.Release(100); }

    /// <summary>
    /// Returns a snapshot copy, so tests can index into it while new requests keep arriving.
    /// </summary>
    public List<string> Served() { return new List<string>(Requests); }

    public void Dispose()
    {
        Release();
        m_Listener.Close();
    }

    // an asset bundle in the stand-in's format: a zip whose entries are the assets
    public static byte[] Bundle(params string[] nameAndText)
    {
        // The zip is created with leaveOpen true, because disposing the archive writes its central
        // directory and the stream must still be readable afterwards for ToArray.
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            // Arguments come in name, text pairs, each pair becoming one entry.
            for (int i = 0; i < nameAndText.Length; i += 2)
            {
                using (var w = new StreamWriter(zip.CreateEntry(nameAndText[i]).Open())) w.Write(nameAndText[i + 1]);
            }
        }
        return ms.ToArray();
    }

    public static long Crc(byte[] data)
    {
        // Uses SharpZipLib's standard CRC-32, returned as its unsigned value in a long.
        var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
        crc.Update(data);
        return crc.Value;
    }
}

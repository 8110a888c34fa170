/*
 * Tests the resource update path end to end. Add puts a bundle on the TestServer and records its
 * size and CRC in an entry list. Start publishes that list as the server's file list, boots the
 * game and has it download the manifest. Group runs a group download and steps frames until its
 * completion callback, returning the error, group and svn as strings. The tests then check saved
 * files, the order of server requests, version.json and the status queries. Dispose restores the
 * static download settings the tests change, because those statics outlive each test instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Common;
using Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityCommon;
using UnityEngine;
using UpdateSystem;
using Xunit;

public class UpdateTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own server and port.
    /// </summary>
    readonly TestServer m_Server = new TestServer();
    /// <summary>
    /// Entries stay mutable after Add: a test can change crc or fileSize before Start serializes
    /// the list, or after Start and then republish it.
    /// </summary>
    readonly List<AssetBundleInfo> m_List = new List<AssetBundleInfo>();
    string m_Writable;

    public void Dispose()
    {
        m_Server.Dispose();
        // The statics restored below are changed by individual tests and would otherwise leak into
        // later tests.
        FileWriteThread.s_UseThread = false;
        UpdateManager.IsCheckCRC = true;
        UpdateDefines.groupDownloadProgress = null;
        UpdateDefines.totalGroupDownloaded.Clear();
        UpdateDefines.useBestHTTP = false;
        UpdateDefines.webRequestTimeout = 30;
    }

    AssetBundleInfo Add(string name, int group, int svn = 1, string text = null)
    {
        // The default content is "data of " plus the name, which gives a known length. For a file
        // named "slow" the server's wait answers before Files is read.
        byte[] data = Encoding.UTF8.GetBytes(text ?? "data of " + name);
        m_Server.Files[name] = data;
        // Size and CRC come from the served bytes, so the download passes its checks unless a test
        // changes them.
        var info = new AssetBundleInfo { filePath = name, version = 1, group = group, svn = svn, fileSize = data.Length, crc = TestServer.Crc(data) };
        m_List.Add(info);
        return info;
    }

    AssetBundleInfo m_Base;

    string ServerList(int svn)
    {
        // prefix_res points the game at this server, and baseAb stays null unless a test sets
        // m_Base.
        return JsonConvert.SerializeObject(new AssetBundleInfoList { svn_version = svn, prefix_res = m_Server.Url, baseAb = m_Base, list = m_List });
    }

    // boots the game, then installs the server's file list as the game does
    void Start(string appConfig = null)
    {
        // The first published list has svn 3, and later republished lists use 4.
        m_Server.Files[UpdateDefines.server_filename] = Encoding.UTF8.GetBytes(ServerList(3));
        m_Writable = TestGame.Reset();
        if (appConfig != null) File.WriteAllText(Path.Combine(m_Writable, "AppConfig.txt"), appConfig);
        TestGame.Boot(m_Writable);
        string error = "none";
        // Success reports a null error, so the wait starts from "none" and ends on any callback.
        ResourceHelper.DownloadFileListManifest(m_Server.Url, (e, svn) => error = e);
        Assert.True(TestGame.StepUntil(() => error != "none"));
        Assert.Null(error);
    }

    string[] Group(int group, int max = 4, List<string> progress = null)
    {
        string[] result = null;
        // The progress callback is optional, and the completion callback fills result, which ends
        // the wait.
        ResourceHelper.DownloadGroup(group, false, max, (p, file, speed) => progress?.Add(p + " " + file),
            (error, g, svn) => result = new[] { error, g.ToString(), svn.ToString() });
        Assert.True(TestGame.StepUntil(() => result != null));
        return result;
    }

    /// <summary>
    /// The path where the game keeps downloaded bundles in the writable folder.
    /// </summary>
    string Saved(string name) { return Path.Combine(GamePath.WritableAssetBundlePath, name); }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void DownloadGroupFetchesItsFilesAndRecordsThem(bool useThread, bool bestHttp)
    {
        // Group 1 holds three files with svn 5, 7 and 6, and other.ab is in group 2.
        Add("a.ab", 1, 5); Add("b.ab", 1, 7); Add("c.ab", 1, 6); Add("other.ab", 2);
        Start();
        ResourceHelper.FileWriteThread_UseThread(useThread);
        ResourceHelper.SetUseBestHTTP(bestHttp);
        var progress = new List<string>();
        // The reported svn, 7, matches the highest svn of the group's files. Progress is reported
        // once per file, and the third report starts at 1.
        Assert.Equal(new[] { null, "1", "7" }, Group(1, 4, progress));
        Assert.Equal(3, progress.Count);
        Assert.StartsWith("1 ", progress[2]);
        foreach (var name in new[] { "a.ab", "b.ab", "c.ab" }) Assert.Equal("data of " + name, File.ReadAllText(Saved(name)));
        Assert.False(File.Exists(Saved("other.ab")));
        // After the group completes, version.json stores its svn under the key "g1".
        Assert.Equal(7, (int)JObject.Parse(File.ReadAllText(Path.Combine(m_Writable, "version.json")))["g1"]);

        // the local file list survives a restart: nothing is left to download
        TestGame.Boot(m_Writable);
        // 0 means nothing in group 1 is left to download, and a negative value means group 2 was
        // never fetched.
        Assert.Equal(0f, ResourceHelper.UpdateManager_CheckDownloadInGroup(1));
        Assert.True(ResourceHelper.UpdateManager_CheckDownloadInGroup(2) < 0);
    }

    [Fact]
    public void DownloadGroupErrorsEndTheGroupAndTheFailedFileIsTriedLast()
    {
        // d.ab gets a wrong CRC, and f.ab a size of 3 instead of its real length.
        Add("d.ab", 2).crc = 12345;
        Add("e.ab", 2);
        Add("f.ab", 2).fileSize = 3;
        Start();
        // A limit of one fetches files one at a time, and the first bad file, d.ab, ends the group
        // with an error naming it.
        string[] first = Group(2, 1);
        Assert.Contains("d.ab", first[0]);
        Assert.Contains("crc error", first[0]);

        int before = m_Server.Served().Count;
        string[] second = Group(2, 1);
        Assert.Contains("wrong filesize", second[0]);
        // The retry fetches e.ab then f.ab first, so the failed d.ab is put last, and f.ab's wrong
        // size ends this run before d.ab is tried again.
        Assert.Equal(new[] { "e.ab", "f.ab" }, m_Server.Served().GetRange(before, 2));
        Assert.True(File.Exists(Saved("e.ab")));

        // with the update CRC check off the bad CRC is accepted
        ResourceHelper.SetDownloadCRCOptions(false, true, true);
        // Fixes f.ab's size, adds g.ab in group 5, and republishes the list with svn 4 so that the
        // game loads the corrected entries.
        m_List.Find(i => i.filePath == "f.ab").fileSize = m_Server.Files["f.ab"].Length;
        Add("g.ab", 5);
        m_Server.Files[UpdateDefines.server_filename] = Encoding.UTF8.GetBytes(ServerList(4));
        string error = "none";
        ResourceHelper.DownloadFileListManifest(m_Server.Url, (e, svn) => error = e);
        Assert.True(TestGame.StepUntil(() => error != "none"));
        Assert.Null(Group(2, 1)[0]);

        // a downloaded file that can't be written is the group's error (BestHTTP)
        ResourceHelper.SetUseBestHTTP(true);
        // A directory sitting at g.ab's path makes writing the downloaded file fail.
        Directory.CreateDirectory(Saved("g.ab"));
        Assert.Contains("g.ab", Group(5, 1)[0]);
    }

    [Fact]
    public void QueuedGroupsRunOneAfterAnotherAndStopCancels()
    {
        Add("a.ab", 1); Add("b.ab", 1); Add("c.ab", 2);
        Start();
        var done = new List<int>();
        // Returns false while no group is queued.
        Assert.False(ResourceHelper.StartDownloadGroup(2));
        // SetDownloadGroup returns the bytes to fetch for group 1, the sizes of a.ab and b.ab
        // together. The file-count variant returns 1 for group 2's single file.
        Assert.Equal(m_Server.Files["a.ab"].Length + m_Server.Files["b.ab"].Length, ResourceHelper.SetDownloadGroup(1, false, null, (e, g, s) => done.Add(g)));
        Assert.Equal(1f, ResourceHelper.SetDownloadGroupForFileCount(2, false, null, (e, g, s) => done.Add(g)));
        // Starting runs the queued groups in the order they were set, so done becomes 1 then 2.
        Assert.True(ResourceHelper.StartDownloadGroup(2));
        Assert.True(TestGame.StepUntil(() => done.Count == 2));
        Assert.Equal(new[] { 1, 2 }, done);

        Add("x.ab", 3);
        Add("y.ab", 4);
        Add("z.ab", 5);
        // Republishes the list with x, y and z in groups 3, 4 and 5.
        m_Server.Files[UpdateDefines.server_filename] = Encoding.UTF8.GetBytes(ServerList(4));
        string error = "none";
        ResourceHelper.DownloadFileListManifest(m_Server.Url, (e, svn) => error = e);
        Assert.True(TestGame.StepUntil(() => error != "none"));
        // a group with nothing left to download goes on to the next one
        done.Clear();
        // Group 1 is already complete, so it reports at once and the queue moves on to group 3.
        ResourceHelper.SetDownloadGroup(1, false, null, (e, g, s) => done.Add(g));
        ResourceHelper.SetDownloadGroup(3, false, null, (e, g, s) => done.Add(g));
        Assert.True(ResourceHelper.StartDownloadGroup(2));
        Assert.True(TestGame.StepUntil(() => done.Count == 2));
        Assert.Equal(new[] { 1, 3 }, done);

        done.Clear();
        ResourceHelper.SetDownloadGroup(4, false, null, (e, g, s) => done.Add(g));
        ResourceHelper.SetDownloadGroup(5, false, null, (e, g, s) => done.Add(g));
        // Stopping right after starting leaves no callbacks and no y.ab after 200 frames, and the
        // queue cannot be started again.
        ResourceHelper.StartDownloadGroup(1);
        ResourceHelper.StopDownloadGroup(1);
        TestGame.Steps(200);
        Assert.Empty(done);
        Assert.False(File.Exists(Saved("y.ab")));
        Assert.False(ResourceHelper.StartDownloadGroup(1));
    }

    [Fact]
    public void FileListManifestCdnUrlAndBaseLua()
    {
        // The base bundle is in group 0 with svn 10 and is also published as baseAb.
        m_Base = Add("base.ab", 0, 10);
        Start();
        // Before the base bundle is downloaded, 9 needs a download and 10 does not. After group 0
        // is fetched, 9 no longer needs one.
        Assert.True(ResourceHelper.CheckVersionDownloadBaseLua(9));
        Assert.False(ResourceHelper.CheckVersionDownloadBaseLua(10));
        Assert.True(File.Exists(Saved(UpdateDefines.server_filename)));

        m_Server.Files["cdn2/base.ab"] = m_Server.Files["base.ab"];
        // Later group downloads go to the new CDN base, which is why the file is copied under
        // cdn2/.
        ResourceHelper.SetCDNBaseURL(m_Server.Url + "cdn2/");
        Assert.Null(Group(0)[0]);
        Assert.Contains("cdn2/base.ab", m_Server.Served());
        Assert.False(ResourceHelper.CheckVersionDownloadBaseLua(9));

        string err = "none";
        int svn = -1;
        // Waits on svn rather than err, because a failed manifest reports svn 0 and an error text
        // containing the 404.
        ResourceHelper.DownloadFileListManifest(m_Server.Url + "missing/", (e, s) => { err = e; svn = s; });
        Assert.True(TestGame.StepUntil(() => svn == 0));
        Assert.Contains("404", err);
    }

    [Fact]
    public void GroupAndPackStatus()
    {
        Add("a.ab", 1); Add("b.ab", 1); Add("c.ab", 2); Add("dep.ab", 3); Add("main.ab", 3);
        // Pack 7, written below as groups 1 and 2, is loaded by ReLoadConfigBundle and
        // InitPackInfo, and only group 1 goes into the group list.
        Start("data_from_bundle:false\n");
        Directory.CreateDirectory(Path.Combine(m_Writable, "config"));
        File.WriteAllText(Path.Combine(m_Writable, "config", "PackInfo.json"), "{\"7\": [1, 2]}");
        ResourceHelper.ReLoadConfigBundle();
        ResourceHelper.UpdateManager_InitPackInfo();
        ResourceHelper.UpdateManager_InitGroupList(new[] { 1 });
        long a = m_Server.Files["a.ab"].Length, b = m_Server.Files["b.ab"].Length, c = m_Server.Files["c.ab"].Length;

        // Worked values: group 1 not yet downloaded gives -(a+b) while its size is a+b. Pack 7
        // needs a+b+c, it needs groups 1 and 2, and its file count is 0 of 3.
        Assert.Equal(-(a + b), ResourceHelper.UpdateManager_CheckDownloadInGroup(1));
        Assert.Equal(a + b, ResourceHelper.UpdateManager_GetGroupSize(1));
        Assert.Equal(a + b + c, ResourceHelper.UpdateManager_GetPackSize(7));
        Assert.Equal(a + b + c, ResourceHelper.UpdateManager_CheckDownloadInPack(7));
        Assert.Equal(new[] { 1, 2 }, ResourceHelper.UpdateManager_GetNeedDownloadGroupInPack(7));
        Assert.Equal(new[] { 0, 3 }, ResourceHelper.UpdateManager_GetPackFileCount(7));
        Assert.False(ResourceHelper.UpdateManager_CheckDownloadedAll());
        // main.ab's size includes its dependency dep.ab.
        ResourceHelper.AssetBundleCacheManager_SetDependencies("main.ab", new[] { "dep.ab" });
        Assert.Equal(m_Server.Files["main.ab"].Length + m_Server.Files["dep.ab"].Length, ResourceHelper.UpdateManager_GetFileSize("main.ab"));

        float during = 0;
        ResourceHelper.DownloadGroup(1, false, 4, (p, f, s) => { }, (e, g, s) => { });
        // Read before any frame runs, so the value is positive while the download is in progress,
        // unlike the negative value before and 0 after.
        during = ResourceHelper.UpdateManager_CheckDownloadInGroup(1);
        Assert.True(during > 0);
        Assert.True(TestGame.StepUntil(() => ResourceHelper.UpdateManager_CheckDownloadInGroup(1) == 0));
        Assert.True(ResourceHelper.UpdateManager_CheckDownloadedAll());
        // After group 1 is done, the pack needs only c, only group 2, and has 2 of 3 files.
        Assert.Equal(c, ResourceHelper.UpdateManager_CheckDownloadInPack(7));
        Assert.Equal(new[] { 2 }, ResourceHelper.UpdateManager_GetNeedDownloadGroupInPack(7));
        Assert.Equal(new[] { 2, 3 }, ResourceHelper.UpdateManager_GetPackFileCount(7));
    }

    [Fact]
    public void DeleteGroupDeleteAllAndReInstall()
    {
        Add("a.ab", 1); Add("b.ab", 1); Add("c.ab", 2);
        Start();
        Group(1); Group(2);
        bool deleted = false;
        // Deleting group 1 removes its files, makes it count as not downloaded again and resets
        // "g1" to 0, while group 2 stays.
        ResourceHelper.UpdateManager_DeleteGroup(1, 1, () => deleted = true);
        Assert.True(TestGame.StepUntil(() => deleted));
        Assert.False(File.Exists(Saved("a.ab")));
        Assert.True(File.Exists(Saved("c.ab")));
        Assert.True(ResourceHelper.UpdateManager_CheckDownloadInGroup(1) < 0);
        Assert.Equal(0, AppDataModel.GetVersionJsonByKey("g1"));

        deleted = false;
        // DeleteAll also removes c.ab and marks group 2 as not downloaded.
        ResourceHelper.UpdateManager_DeleteAll(0, () => deleted = true);
        Assert.True(TestGame.StepUntil(() => deleted));
        Assert.False(File.Exists(Saved("c.ab")));
        Assert.True(ResourceHelper.UpdateManager_CheckDownloadInGroup(2) < 0);

        Group(2);
        deleted = false;
        // After ReInstall the files are gone, and the next boot logs that it enters the install
        // state.
        ResourceHelper.UpdateManager_ReInstall(1, () => deleted = true);
        Assert.True(TestGame.StepUntil(() => deleted));
        Assert.False(File.Exists(Saved("c.ab")));
        TestGame.Boot(m_Writable);
        Assert.True(TestGame.Logged("ChangeState eInstall"));
    }

    [Fact]
    public void FetchCacheDownloadsInTheBackgroundAndPauses()
    {
        Add("a.ab", 1); Add("b.ab", 1);
        // The "slow" file keeps group 2's download open until Release.
        var slow = Add("slow", 2, 1, "slow");
        Start();
        ResourceHelper.StartFetchCache(new[] { "a.ab", "b.ab" });
        // While paused, 200 frames pass with no cache file requested.
        ResourceHelper.PauseFetchCache(true);
        TestGame.Steps(200);
        Assert.DoesNotContain("a.ab", m_Server.Served());

        // a group download holds the cache back
        ResourceHelper.DownloadGroup(2, false, 4, null, (e, g, s) => { });
        // Unpaused, the cache still waits behind the open group 2 download.
        ResourceHelper.PauseFetchCache(false);
        TestGame.Steps(200);
        Assert.DoesNotContain("a.ab", m_Server.Served());
        // Once the slow file is released, the group finishes and the cache fetches a.ab and b.ab,
        // so group 1 reads as complete.
        m_Server.Release();
        Assert.True(TestGame.StepUntil(() => ResourceHelper.UpdateManager_CheckDownloadInGroup(1) == 0));
        Assert.True(File.Exists(Saved("a.ab")) && File.Exists(Saved("b.ab")));
    }

    [Fact]
    public void SingleFileDownloadsCheckSizeAndCrc()
    {
        Start();
        byte[] data = Encoding.UTF8.GetBytes("single file");
        m_Server.Files["one.ab"] = data;
        var results = new List<string>();
        Action<string, string> cb = (path, error) => results.Add(path + "|" + error);

        // Each callback gives the path and the error, and the error is empty on success.
        // DownloadBundle saves to the bundle folder, and DownloadFile saves to the given path.
        ResourceHelper.DownloadBundle(m_Server.Url + "one.ab", "one.ab", data.Length, TestServer.Crc(data), cb);
        string other = Path.Combine(m_Writable, "files", "one.txt");
        ResourceHelper.DownloadFile(m_Server.Url + "one.ab", "one.txt", other, 0, 0, cb);
        // Expecting 3 bytes fails the size check, and expecting CRC 42 fails the CRC check, and
        // the file with the bad CRC is not kept.
        ResourceHelper.DownloadFile(m_Server.Url + "one.ab", "size", other + ".size", 3, 0, cb);
        ResourceHelper.DownloadFile(m_Server.Url + "one.ab", "crc", other + ".crc", 0, 42, cb);
        Assert.True(TestGame.StepUntil(() => results.Count == 4));
        Assert.Contains("one.ab|", results);
        Assert.Contains("one.txt|", results);
        Assert.Contains(results, r => r.StartsWith("size|wrong filesize"));
        Assert.Contains(results, r => r.StartsWith("crc|wrong crc"));
        Assert.Equal(data, File.ReadAllBytes(Saved("one.ab")));
        Assert.Equal(data, File.ReadAllBytes(other));
        Assert.False(File.Exists(other + ".crc"));

        var codes = new List<string>();
        ResourceHelper.OnDownloadCallback done = (code, len, id, error) => codes.Add(code + " " + id);
        // A callback code of 0 means the large download succeeded, and 1 comes from the small
        // download of a missing path.
        ResourceHelper.DownloadLarge(m_Server.Url + "one.ab", "large.ab", "bundle", done, null, data.Length);
        ResourceHelper.DownloadSmall(m_Server.Url + "missing", other + ".small", "file", done);
        Assert.True(TestGame.StepUntil(() => codes.Count == 2));
        Assert.Contains("0 large.ab", codes);
        Assert.Contains("1 " + other + ".small", codes);
        Assert.True(File.Exists(Saved("large.ab")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HttpRequestsGetPostBiAndCancel(bool bestHttp)
    {
        Start();
        ResourceHelper.SetUseBestHTTP(bestHttp);
        var got = new Dictionary<string, string>();
        // Echo answers show the method, query and body. The POST pairs are sent as "a=1&b=2".
        ResourceHelper.HttpGetRequest(m_Server.Url + "echo?x=1", (t, e) => got["get"] = t);
        ResourceHelper.HttpPostRequest(m_Server.Url + "echo", new[] { "a", "1", "b", "2" }, (t, e) => got["post"] = t);
        ResourceHelper.HttpPostBI(m_Server.Url + "bi", new[] { "ev", "login" });
        // A freshly chosen port has no listener, so the callback gets empty text and a non-null
        // error.
        ResourceHelper.HttpGetRequest("http://127.0.0.1:" + TestServer.FreePort() + "/", (t, e) => got["refused"] = t + "|" + (e != null));
        int slow = ResourceHelper.HttpGetRequest(m_Server.Url + "slow", (t, e) => got["slow"] = t);
        // The cancelled slow request must never call back, so got waits at three entries plus the
        // bi request reaching the server.
        ResourceHelper.CancelHttpRequest(slow);
        Assert.True(TestGame.StepUntil(() => got.Count == 3 && m_Server.Served().Contains("bi")));
        Assert.Equal("GET ?x=1 ", got["get"]);
        Assert.Equal("POST  a=1&b=2", got["post"]);
        Assert.Equal("|True", got["refused"]);

        // CancelAllHttpRequest also drops a request the server answers later, so no callback
        // arrives in 100 frames.
        ResourceHelper.HttpGetRequest(m_Server.Url + "slow", (t, e) => got["slow"] = t);
        ResourceHelper.CancelAllHttpRequest();
        m_Server.Release();
        TestGame.Steps(100);
        Assert.False(got.ContainsKey("slow"));
    }

    [Fact]
    public void BestHttpTextRequestsGiveStatusAndBody()
    {
        Start();
        var got = new List<string>();
        ResourceHelper.OnHttpReceivedCallback cb = (state, response, code, message) => got.Add(state + " " + response + " " + code + " " + message);
        // Each result reads state, response flag, status and message. A 200 gives "0 True 200"
        // plus the echo, a 404 gives state 1 with True, and a refused connection gives "1 False
        // 0".
        ResourceHelper.HttpRequest(m_Server.Url + "echo?q=2", 0, true, true, cb);
        Assert.True(TestGame.StepUntil(() => got.Count == 1));
        // Method value 2 sends a POST with the JSON text as its body.
        ResourceHelper.HttpRequestWithArgs(m_Server.Url + "echo", 2, "{\"a\":1}", true, false, false, true, cb);
        Assert.True(TestGame.StepUntil(() => got.Count == 2));
        ResourceHelper.HttpRequest(m_Server.Url + "nothing", 0, true, true, cb);
        ResourceHelper.HttpRequest("http://127.0.0.1:" + TestServer.FreePort() + "/", 0, true, true, cb);
        Assert.True(TestGame.StepUntil(() => got.Count == 4));
        Assert.Equal("0 True 200 GET ?q=2 ", got[0]);
        Assert.Equal("0 True 200 POST  {\"a\":1}", got[1]);
        Assert.Contains(got, g => g.StartsWith("1 True 404 "));
        Assert.Contains(got, g => g.StartsWith("1 False 0 "));
    }

    [Fact]
    public void UnzipAndFileCrcCallBackOnTheMainThread()
    {
        Start();
        byte[] zip = TestServer.Bundle("dir/a.txt", "alpha", "b.txt", "beta");
        string zipFile = Path.Combine(m_Writable, "pack.zip");
        File.WriteAllBytes(zipFile, zip);
        // The expected CRC is passed as a decimal string.
        string crc = TestServer.Crc(zip).ToString();
        int mainThread = Environment.CurrentManagedThreadId;
        var codes = new Dictionary<string, int>();
        // Every callback asserts that it runs on the test thread, which is the thread stepping the
        // frames.
        Action<int> Cb(string key) { return code => { Assert.Equal(mainThread, Environment.CurrentManagedThreadId); codes[key] = code; }; }

        ResourceHelper.Unzip(zipFile, Path.Combine(m_Writable, "out1"), crc, Cb("file"));
        ResourceHelper.Unzip(null, zip, Path.Combine(m_Writable, "out2"), "", Cb("bytes"));
        ResourceHelper.Unzip(zipFile, Path.Combine(m_Writable, "out3"), "1", Cb("badcrc"));
        ResourceHelper.FileCRC(zipFile, null, crc, Cb("crc"));
        ResourceHelper.FileCRC(zipFile + ".missing", null, "", Cb("missing"));
        Assert.True(TestGame.StepUntil(() => codes.Count == 5));
        // Codes: 0 for success, including the byte-array unzip with an empty CRC. A CRC mismatch
        // gives 2 and creates no out3, and a missing file gives 1.
        Assert.Equal(new Dictionary<string, int> { { "file", 0 }, { "bytes", 0 }, { "badcrc", 2 }, { "crc", 0 }, { "missing", 1 } }, codes);
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(m_Writable, "out1", "dir", "a.txt")));
        Assert.Equal("beta", File.ReadAllText(Path.Combine(m_Writable, "out2", "b.txt")));
        Assert.False(Directory.Exists(Path.Combine(m_Writable, "out3")));
    }

    [Fact]
    public void WwwLogGroupReportsBytesAndTheVisibleLogShowsDownloads()
    {
        Add("a.ab", 1); Add("b.ab", 1);
        Start("visibleLog.enable:true\nvisibleLog.log:true\nvisibleLog.www:true\n");
        var reported = new List<string>();
        // Each report carries Time.time, so two loaders reporting the same total at the same
        // moment would collide in the set check below.
        UpdateDefines.groupDownloadProgress = (g, bytes) => reported.Add(g + " " + bytes + " at " + Time.time);
        ResourceHelper.StartWWWLogGroup(1, true);
        Group(1);
        // The final report for group 1 carries the sum of both file sizes.
        string total = "1 " + (m_Server.Files["a.ab"].Length + m_Server.Files["b.ab"].Length) + " at";
        Assert.True(TestGame.StepUntil(() => reported.Exists(r => r.StartsWith(total))));
        // once per interval, from the one loader that UpdateScript made
        Assert.Equal(reported.Count, new HashSet<string>(reported).Count);
        Assert.Null(GameObject.Find("WWWLoader"));
        ResourceHelper.StartWWWLogGroup(1, false);
        // Turning the log off clears the running totals.
        Assert.Empty(UpdateDefines.totalGroupDownloaded);
        // With the visible log on, log messages such as "Lua started" appear as GUI labels.
        Assert.True(GUI.s_Labels.Exists(l => l.Contains("Lua started")));

        // the WWW log alone
        Add("slow", 2, 1, "slow");
        // A second Start reboots with only the WWW log on. m_List[2] is the slow entry, shown as a
        // label with a tab before its name.
        Start("visibleLog.enable:true\nvisibleLog.www:true\n");
        WWWLoader.Instance.StartDownload(m_List[2], 0, false);
        Assert.True(TestGame.StepUntil(() => GUI.s_Labels.Exists(l => l.Contains("\tslow"))));
    }

    [Fact]
    public void SettingsCallsTakeEffect()
    {
        Start();
        // Sets the check interval to 0.1 seconds and the parallel download limit to 2.
        ResourceHelper.SetDownloadParam(0.1f, 2);
        Assert.Equal(2, WWWLoader.Instance.m_downloadingMax);
        Assert.Equal(0.1f, WWWLoader.Instance.m_downloadTimeCheckInterval);
        ResourceHelper.SetUpdateParam(5);
        Assert.Equal(5, UpdateManager.GCInteval);
        Assert.Equal((int)Application.internetReachability, ResourceHelper.GetNetworkReachability());

        // The slow request is never released here, so it must fail with a timeout inside 5 seconds
        // of real time.
        ResourceHelper.UpdateDefine_SetTimeout(60, 1);
        string error = null;
        ResourceHelper.HttpGetRequest(m_Server.Url + "slow", (t, e) => error = e);
        Assert.True(TestGame.StepUntil(() => error != null, 5));
        Assert.Contains("timeout", error);
    }
}

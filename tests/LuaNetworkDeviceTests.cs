/*
 * Exercises the bridges between the game and Lua timers and tables, the socket layer, ping, device
 * events, native SDK callbacks, crash reporting and a few platform helpers. Fake objects play the
 * Java classes: AndroidJavaObject.Register files them under Java class names. Code running with
 * Application.platform set to Android then reaches their methods, which record calls or return
 * fixed values. Each test boots or resets the game first. Dispose, which xUnit calls after every
 * test, puts back the platform, the web request timeout and the device callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Assets.Scripts.Frame.Helpers;
using Helpers;
using Lua;
using LuaInterface;
using NetWorkUnit;
using UnityEngine;
using UpdateSystem;
using Xunit;

// the "Java side" of the Android bridge
public class FakeActivity
{
    /// <summary>
    /// Function names passed to ExecCmd, in call order; Initialize is expected to leave exactly one
    /// entry here.
    /// </summary>
    public readonly List<string> Calls = new List<string>();
    public object Proxy;
    public void SetProxy(object proxy) { Proxy = proxy; }
    /// <summary>
    /// Echoes both arguments so a test can see they arrived unchanged: ExecCmd("Vibrate", "{}")
    /// returns "done:Vibrate{}".
    /// </summary>
    public string ExecCmd(string func, string json) { Calls.Add(func); return "done:" + func + json; }
}

public class FakeUnityPlayer
{
    public FakeActivity currentActivity = new FakeActivity();
}

public class FakeJava
{
    public readonly List<string> Calls = new List<string>();
    /// <summary>
    /// Formats the call as cls.func(args), so the arguments cls, fn and 1 give "cls.fn(1)", which
    /// shows their order.
    /// </summary>
    public string callStatic(string cls, string func, string args) { return cls + "." + func + "(" + args + ")"; }
    public void SetVersion(string version) { Calls.Add("version " + version); }
    /// <summary>
    /// The four sizes all differ (64, 32, 8, 4), so a test can tell which getter produced each
    /// value.
    /// </summary>
    public long GetROMTotalSpace() { return 64; }
    public long GetROMFreeSpace() { return 32; }
    public long GetRAMTotalSpace() { return 8; }
    public long GetRAMFreeSpace() { return 4; }
    public string GetIMEI() { return "3579"; }
    public FakeJava GetStance() { return this; }
    public void doRestart(int delay) { Calls.Add("restart " + delay); }
}

public class FakeSoundTouch
{
    public void setTempo(float tempo) { }
    public void setPitchSemiTones(float pitch) { }
    /// <summary>
    /// Copies the input unchanged and returns 0 while ignoring tempo and pitch, so any change in
    /// length or bytes comes from the helper's own processing.
    /// </summary>
    public int processFile(string source, string output) { File.Copy(source, output); return 0; }
}

public class LuaNetworkDeviceTests : IDisposable
{
    /// <summary>
    /// The values reset here are static, so without this a test that switched to Android or
    /// shortened the timeout would affect the next one.
    /// </summary>
    public void Dispose()
    {
        Application.platform = RuntimePlatform.LinuxPlayer;
        UpdateDefines.webRequestTimeout = 30;
        DeviceHelper.SetCallbacks(null, null);
    }

    static FakeUnityPlayer RegisterAndroid()
    {
        var player = new FakeUnityPlayer();
        AndroidJavaObject.Register("com.unity3d.player.UnityPlayer", player);
        AndroidJavaObject.Register("com.solrizo.game.ReflectionHelper", new FakeJava());
        return player;
    }

    [Fact]
    public void LuaTimersRunPauseStopAndDieOnQuit()
    {
        TestGame.BootInstalled("enableLuaLooper:true\n");
        // Ticks returns a positive number when enableLuaLooper is set in the boot config.
        Assert.True(System.Convert.ToInt32(LuaManager.Singleton.CallFunction("Ticks")[0]) > 0);
        // A Lua function that fails yields null instead of throwing, and its error text reaches
        // the log.
        Assert.Null(LuaManager.Singleton.CallFunction("Fail"));
        Assert.True(TestGame.Logged("bad thing"));
        // the game's Lua starts, pauses and stops its timers with a Lua function as the callback
        uint Start(int type, float time, int count, bool ignore) { return System.Convert.ToUInt32(LuaManager.Singleton.CallFunction("StartTimer", type, time, count, ignore)[0]); }
        // Three timers: type 1 every 0.1 s for 3 calls; type 0 every 0.02 s with count 0, which
        // the test expects to keep running; type 2 once after 0.05 s.
        uint counted = Start(1, 0.1f, 3, true);
        uint forever = Start(0, 0.02f, 0, true);
        uint late = Start(2, 0.05f, 1, true);
        // Thirty frames are enough for the counted and the one-shot timer to finish, leaving only
        // the unbounded one.
        TestGame.Steps(30);
        Assert.True(TimerHelper.IsDead(counted) && TimerHelper.IsDead(late));
        Assert.Equal(new[] { forever }, TimerHelper.GetRunningID());
        string calls = TestGame.LuaCalls();
        Assert.Contains("timer 3;", calls);
        Assert.Contains("timer 2;", calls);
        Assert.True(calls.Split(';').Length > 20);

        LuaManager.Singleton.CallFunction("PauseTimer", forever, true);
        // Pausing is judged by log length: no growth over five frames while paused, and growth one
        // frame after resuming.
        int before = TestGame.LuaCalls().Length;
        TestGame.Steps(5);
        Assert.Equal(before, TestGame.LuaCalls().Length);
        LuaManager.Singleton.CallFunction("PauseTimer", forever, false);
        TestGame.Steps(1);
        Assert.NotEqual(before, TestGame.LuaCalls().Length);
        LuaManager.Singleton.CallFunction("StopTimer", forever);
        TestGame.Steps(1);
        Assert.True(TimerHelper.IsDead(forever));

        // a timer shorter than a frame: ignoreIfPass keeps its rhythm, without it the missed calls catch up
        int Fires(bool ignore)
        {
            // Counts log entries added while a 0.03 s timer runs for 20 frames; the stop and the
            // extra frame make sure it is dead before the next measurement.
            int start = TestGame.LuaCalls().Split(';').Length;
            uint id = Start(1, 0.03f, 0, ignore);
            TestGame.Steps(20);
            TimerHelper.StopTimer(id);
            TestGame.Steps(1);
            return TestGame.LuaCalls().Split(';').Length - start;
        }
        // Fires(false) runs first, so its timer is already stopped when the second one starts.
        Assert.True(Fires(false) > Fires(true));

        Start(1, 1f, 5, true);
        Start(1, 1f, 5, true);
        // StopAllTimer and quitting both empty the running list; quitting also sets the frame's
        // quit flag.
        TimerHelper.StopAllTimer();
        Assert.Empty(TimerHelper.GetRunningID());
        Start(1, 1f, 5, true);
        Application.Quit();
        Assert.Empty(TimerHelper.GetRunningID());
        Assert.True(Common.GameFrame.IsQuitted);

        var debugger = new GameObject("Debugger").AddComponent<LuaMonoDebugger>();
        LuaManager.Singleton.CallFunction("SetTable", debugger);
        // Lua stores a table on the debugger in the private _luaRefTable field, which is read
        // through reflection to check that PlayVoice was put in it.
        var table = (LuaTable)typeof(LuaMonoDebugger).GetField("_luaRefTable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(debugger);
        Assert.NotNull(table.GetLuaFunction("PlayVoice"));
    }

    [Fact]
    public void LuaTablesReachArrayParameters()
    {
        TestGame.BootInstalled();
        using (var server = new TestServer())
        {
            // The corners entry appears at once, while the web answer comes later; StepUntil steps
            // frames until the cdn entry appears, with the space in its query value encoded as
            // %20.
            LuaManager.Singleton.CallFunction("CdnData", server.Url + "echo");
            Assert.Contains("corners 1.0 6.0", TestGame.LuaCalls());
            Assert.True(TestGame.StepUntil(() => TestGame.LuaCalls().Contains("cdn GET ?k=v%201 ")));
        }
    }

    [Fact]
    public void NetworkConnectsReceivesPacketsAndReportsErrorsAndTimeouts()
    {
        string writable = TestGame.BootInstalled();
        string proto = Path.Combine(writable, "proto.txt");
        // Each line maps a packet id to a name as id:name; ids missing from it are logged and
        // dropped.
        File.WriteAllText(proto, "1001:Login\n1002:Chat\n");
        NetworkHelper.InitNetWorkProtocolParser(proto);
        int mainThread = Environment.CurrentManagedThreadId;
        var events = new List<string>();
        NetworkHelper.SetOnSocketCommunicateDelegate(() =>
        {
            // Every callback must run on the test's own thread, the one that steps the frames.
            Assert.Equal(mainThread, Environment.CurrentManagedThreadId);
            // The delegate gets no arguments, so the packet's id, name and body are read from
            // NetworkManager.Instance while it runs.
            var m = NetworkManager.Instance;
            events.Add(m.PacketId + " " + m.PacketName + " " + System.Text.Encoding.UTF8.GetString(m.PacketBody));
        });
        NetworkHelper.SetOnSocketErrorEventDelegate((which, error) => events.Add("error " + which));
        NetworkHelper.SetOnSocketTimeoutDelegate(which => events.Add("timeout " + which));

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        NetworkHelper.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 0);
        using (var server = listener.AcceptTcpClient())
        {
            var w = new BinaryWriter(server.GetStream());
            foreach (var packet in new[] { Tuple.Create(1001, "hi"), Tuple.Create(9999, "??"), Tuple.Create(1002, "yo") })
            {
                byte[] body = System.Text.Encoding.UTF8.GetBytes(packet.Item2);
                // BinaryWriter writes little-endian values, so each packet is a 4-byte body
                // length, a 4-byte id, then the body: "hi" with id 1001 is 2, 1001, 'h', 'i', 10
                // bytes in all.
                w.Write(body.Length); w.Write(packet.Item1); w.Write(body);
            }
            w.Flush();
            // Only two events arrive, because id 9999 is not in the protocol file.
            Assert.True(TestGame.StepUntil(() => events.Count == 2));
            Assert.Equal(new[] { "1001 Login hi", "1002 Chat yo" }, events);
            Assert.True(TestGame.Logged("unknown protocol id 9999"));
            // After Disconnect the server side reads 0 bytes, the end of the stream, within its 5
            // s receive timeout.
            NetworkHelper.Disconnect(0);
            server.ReceiveTimeout = 5000;
            Assert.Equal(0, server.GetStream().Read(new byte[1], 0, 1));
        }
        listener.Stop();
        TestGame.Steps(5);
        Assert.Equal(2, events.Count);

        // Connecting to a port with no listener ends in one error event; this error and the later
        // timeout both report 0, the number passed as the last argument.
        NetworkHelper.Connect("127.0.0.1", TestServer.FreePort(), 0);
        Assert.True(TestGame.StepUntil(() => events.Count == 3));
        Assert.Equal("error 0", events[2]);

        // a listener whose queue is full never completes the connect
        var full = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        full.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        // Backlog 1, then four pending connects and a short sleep, so the listener's queue is full
        // before the game connects.
        full.Listen(1);
        var fillers = new List<Socket>();
        for (int i = 0; i < 4; i++)
        {
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.ConnectAsync(full.LocalEndPoint);
            fillers.Add(s);
        }
        System.Threading.Thread.Sleep(200);
        // With the timeout cut to 1, the connect that never completes ends in a timeout event.
        UpdateDefines.webRequestTimeout = 1;
        NetworkHelper.Connect("127.0.0.1", ((IPEndPoint)full.LocalEndPoint).Port, 0);
        Assert.True(TestGame.StepUntil(() => events.Count == 4, 5));
        Assert.Equal("timeout 0", events[3]);
        foreach (var s in fillers) s.Dispose();
        full.Dispose();
    }

    [Fact]
    public void PingReportsAnAddressAndTimeOuts()
    {
        TestGame.BootInstalled();
        var results = new List<string>();
        // A reply reports the address as its result with a non-negative time; with the other
        // arguments changed, the same address reports "timeout".
        NetworkHelper.Ping("127.0.0.1", 0, 5, (address, result, time) => results.Add(result + " " + (time >= 0)));
        Assert.True(TestGame.StepUntil(() => results.Count == 1));
        Assert.Equal("127.0.0.1 True", results[0]);
        NetworkHelper.Ping("127.0.0.1", 0.1f, -1, (address, result, time) => results.Add(result));
        Assert.True(TestGame.StepUntil(() => results.Count == 2));
        Assert.Equal("timeout", results[1]);
    }

    [Fact]
    public void DeviceEventsKeysAndCommandsOnBothPlatforms()
    {
        TestGame.BootInstalled();
        Assert.NotNull(GameObject.Find("DeviceComponent"));
        var events = new List<string>();
        DeviceHelper.SetCallbacks((f, j) => events.Add(f + " " + j), key => events.Add("key " + key));
        // Two events queued in one frame come out one per frame: the battery event after the first
        // step, and the net event with the Escape key after the second.
        DeviceHelper.OnDeviceEvent("battery", "80");
        DeviceHelper.OnDeviceEvent("net", "wifi");
        TestGame.Steps(1);
        Assert.Equal(new[] { "battery 80" }, events);
        Engine.PressKey(KeyCode.Escape);
        TestGame.Steps(1);
        Assert.Equal(new[] { "battery 80", "net wifi", "key Escape" }, events);
        Assert.Null(DeviceHelper.ExecCmd("Vibrate", "{}"));
        Assert.Null(DeviceHelper.ExecuteReflection("callStatic", "a", "b", "c"));

        Application.platform = RuntimePlatform.Android;
        var player = RegisterAndroid();
        // On Android, Initialize sends HideCustomSplash to the activity and hands it a proxy;
        // commands and reflection calls then reach the fakes, and an unknown reflection method
        // name gives null.
        DeviceHelper.Initialize();
        Assert.Equal(new[] { "HideCustomSplash" }, player.currentActivity.Calls);
        Assert.Equal("done:Vibrate{}", DeviceHelper.ExecCmd("Vibrate", "{}"));
        Assert.Equal("cls.fn(1)", DeviceHelper.ExecuteReflection("callStatic", "cls", "fn", "1"));
        Assert.Null(DeviceHelper.ExecuteReflection("missing", "cls", "fn", "1"));
        var proxy = (AndroidDeviceProxy.SDKProxy)player.currentActivity.Proxy;
        Assert.Equal("com.solrizo.game.CSharpProxy", proxy.javaInterface);
        // Callbacks pushed through the proxy are queued and appear in order after the three
        // earlier events once frames are stepped.
        proxy.OnDeviceEvent("login", "ok");
        proxy.Proxy("pay", "done");
        TestGame.Steps(2);
        Assert.Equal(new[] { "login ok", "pay done" }, events.GetRange(3, 2));
    }

    [Fact]
    public void PhoneInfoOnBothPlatforms()
    {
        TestGame.Reset();
        var phone = PhoneNativeHelperManager.Instance;
        // On the default platform all four sizes are 0, and the IMEI is the default helper's.
        Assert.Equal(new long[] { 0, 0, 0, 0 }, new[] { phone.GetROMTotalSpace(), phone.GetROMFreeSpace(), phone.GetRAMTotalSpace(), phone.GetRAMFreeSpace() });
        Assert.Equal(new PhoneNativeHelperDefault().GetIMEI(), phone.GetIMEI());
        AndroidJavaObject.Register("com.solrizo.game.ToolActivity", new FakeJava());
        var android = new PhoneNativeHelperAndroid();
        Assert.Equal(new long[] { 64, 32, 8, 4 }, new[] { android.GetROMTotalSpace(), android.GetROMFreeSpace(), android.GetRAMTotalSpace(), android.GetRAMFreeSpace() });
        Assert.Equal("3579", android.GetIMEI());
    }

    [Fact]
    public void IosSdkCallbacksComeThroughTheObserver()
    {
        TestGame.Reset();
        var got = new List<string>();
        // InitSDK creates the IOSObserver object. Native replies arrive as SendMessage calls on it
        // by method name, and each is passed to the callback registered for it, the logout one
        // even with a null message.
        IOSSDKHelper.InitSDK("appstore", s => got.Add("init " + s));
        var observer = GameObject.Find("IOSObserver");
        Assert.NotNull(observer.GetComponent<IOSObserver>());
        IOSSDKHelper.Login(s => got.Add("login " + s), s => got.Add("loginfail " + s));
        IOSSDKHelper.Logout(s => got.Add("logout"));
        IOSSDKHelper.Pay("{}", s => got.Add("paid " + s), s => got.Add("payfail " + s));
        observer.SendMessage("OnSDKInit", "ok");
        observer.SendMessage("OnSDKLoginSuccess", "u1");
        observer.SendMessage("OnSDKLoginFailed", "bad");
        observer.SendMessage("OnSDKLogout", null);
        observer.SendMessage("OnSDKPaySuccess", "o1");
        observer.SendMessage("OnSDKPayFailed", "o2");
        Assert.Equal(new[] { "init ok", "login u1", "loginfail bad", "logout", "paid o1", "payfail o2" }, got);
    }

    [Fact]
    public void AndroidSdkPlatformExecutesAndQueuesJavaEvents()
    {
        TestGame.BootInstalled();
        Assert.Null(SDKPlatform.Instance.ExecCmd("Login", "{}"));
        Assert.Equal("SDKPlatform is Not Initialized", GameObject.Find("GUI_ROOT").transform.Find("Toast").GetComponent<UnityEngine.UI.Text>().text);

        // without the Java side it stays uninitialised, and the frames go on without errors
        Assert.Null(SDKPlatform.CreateSDKPlatformInstance((f, j) => { }));
        // Logs are cleared first so only the following frame's output is checked.
        TestGame.Logs.Clear();
        TestGame.Steps(1);
        Assert.False(TestGame.Logged("Exception"));

        var player = RegisterAndroid();
        var events = new List<string>();
        Assert.NotNull(SDKPlatform.CreateSDKPlatformInstance((f, j) => events.Add(f + " " + j)));
        Assert.Equal("done:Login{}", SDKPlatform.Instance.ExecCmd("Login", "{}"));
        // Proxy calls from Java are queued: nothing is delivered until the next frame, which
        // delivers both in order.
        var proxy = (SDKProxy)player.currentActivity.Proxy;
        proxy.Proxy("OnLogin", "u1");
        proxy.Proxy("OnPay", "o1");
        Assert.Empty(events);
        TestGame.Steps(1);
        Assert.Equal(new[] { "OnLogin u1", "OnPay o1" }, events);
    }

    [Fact]
    public void CrashReportingInitOnBothPlatforms()
    {
        TestGame.BootInstalled();
        Assert.Equal("1.build23", ((BuglyForDefault)TencentBugly.Instance).AppVersion);

        string writable = TestGame.Reset();
        Application.platform = RuntimePlatform.Android;
        RegisterAndroid();
        var bugly = new FakeJava();
        AndroidJavaObject.Register("com.tencent.bugly.Helper", bugly);
        // AppConfig.txt names the Java class to use; after booting again the exception handler is
        // on and the version has reached that class.
        File.WriteAllText(Path.Combine(writable, "AppConfig.txt"), "bugly.class:com.tencent.bugly.Helper\n");
        TestGame.Boot(writable);
        Assert.True(BuglyAgent.IsExceptionHandlerEnabled);
        Assert.Equal(new[] { "version 1.build23" }, bugly.Calls);
    }

    [Fact]
    public void RebootVoicePitchAndHexColour()
    {
        string writable = TestGame.BootInstalled();
        // Off Android a reboot only shows a toast, and Ponticello returns the same array instance.
        RebootHelper.Reboot();
        Assert.Equal("Reboot只对Android有效", GameObject.Find("GUI_ROOT").transform.Find("Toast").GetComponent<UnityEngine.UI.Text>().text);
        byte[] wav = new byte[60];
        for (int i = 0; i < wav.Length; i++) wav[i] = (byte)i;
        Assert.Same(wav, PonticelloHelper.Ponticello(wav, 1, 2));

        Application.platform = RuntimePlatform.Android;
        var java = new FakeJava();
        AndroidJavaObject.Register("j1.JF9", java);
        AndroidJavaObject.Register("net.surina.soundtouch.SoundTouch", typeof(FakeSoundTouch));
        RebootHelper.Reboot();
        // The restart goes to the class registered as j1.JF9, with 2000 as its delay.
        Assert.Equal(new[] { "restart 2000" }, java.Calls);
        // The 60-byte input comes back as a new 48-byte array, and no ponticeOut.wav is left in
        // the writable folder.
        byte[] changed = PonticelloHelper.Ponticello(wav, 1, 2);
        Assert.Equal(48, changed.Length);
        Assert.Equal(35, changed[35]);
        Assert.Equal(48, changed[36]);
        Assert.False(File.Exists(Path.Combine(writable, "ponticeOut.wav")));

        // Each channel takes two hex digits: ff is 255, giving 1, and 80 is 128, giving 128/255; a
        // string without the leading # gives black.
        Assert.Equal(new Color(1, 128 / 255f, 0), ColorHelper.HexToColor("#ff8000"));
        Assert.Equal(Color.black, ColorHelper.HexToColor("ff8000"));
    }
}

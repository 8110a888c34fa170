/*
 * Gives the tests one way to put the engine in a known state, boot the game and drive frames until
 * something happens. Reset clears the engine, the platform, the Android registry and the captured
 * log, then points the host at a fresh temporary writable folder. Boot and BootInstalled build on
 * Reset and step until the log reports the loading script. Logged and IndexOf search messages
 * gathered by a log handler hooked once per process, and StepUntil polls a condition between
 * frames. The Lua script packed into the lua bundle records what reaches it, and LuaCalls reads
 * that record back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// the engine and the game's statics are one per process: each test starts from a reset engine
public static class TestGame
{
    /// <summary>
    /// Holds only the message text of each log entry. Reads and writes take a lock so that a
    /// message logged from another thread can't change the list during a search.
    /// </summary>
    public static readonly List<string> Logs = new List<string>();
    /// <summary>
    /// Set by the first Reset so that later Resets don't add a second handler to the log event.
    /// </summary>
    static bool s_Hooked;

    public static string NewFolder()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each call gets its own folder and
        // no test sees another test's files.
        string dir = Path.Combine(Path.GetTempPath(), "ProgramTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Reset()
    {
        Engine.Reset();
        // Pinned on every Reset, before Host.Setup, so each test boots as the same player
        // platform.
        Application.platform = RuntimePlatform.LinuxPlayer;
        AndroidJavaObject.ClearRegistered();
        // Cleared because this flag is static and a quit from an earlier test would otherwise
        // carry into the next one.
        Common.GameFrame.IsQuitted = false;
        Logs.Clear();
        if (!s_Hooked)
        {
            s_Hooked = true;
            Application.logMessageReceived += (c, s, t) => { lock (Logs) Logs.Add(c); };
        }
        // Returned so that a caller can seed files such as version.json or AppConfig.txt before it
        // boots.
        string writable = NewFolder();
        Host.Setup(writable);
        return writable;
    }

    public static bool Logged(string part)
    {
        // Substring match over every captured message, so Logged("LoadingScript enabled") matches
        // any longer line that contains it.
        lock (Logs) return Logs.Exists(l => l.Contains(part));
    }

    public static int IndexOf(string part)
    {
        // Returns -1 when no message matches, which lets a test compare the order of two log
        // lines.
        lock (Logs) return Logs.FindIndex(l => l.Contains(part));
    }

    // steps frames until the condition holds (false after the real-time limit)
    public static bool StepUntil(Func<bool> condition, double seconds = 10)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // The condition is checked before each frame, so a condition that already holds returns
        // true without stepping. The one-millisecond sleep gives real time to the server and any
        // background threads.
        while (!condition())
        {
            // Returns false rather than throwing, so callers wrap the call in Assert.True.
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Step();
            Thread.Sleep(1);
        }
        return true;
    }

    public static void Steps(int frames)
    {
        // Steps a fixed count with no sleep, for tests that check that something does not happen.
        for (int i = 0; i < frames; i++) Engine.Step();
    }

    // the game's Lua as the tests use it: records what reaches it
    public const string MainLua = @"
import('Program', 'Lua')
import('Program', 'Helpers')
import('Program', 'AStarPathFinder')
import('Stubs', 'UnityEngine')
calls = {}
function Record(s) calls[#calls + 1] = s end
function Calls() return table.concat(calls, ';') end
ChatInterface = {}
function ChatInterface.OnActorClickEvent(data) Record('click ' .. data.actorInfo.actorName) end
function ChatInterface.PlayVoice(name, id) Record('voice ' .. name .. ' ' .. id) end
PlayerInput = {}
function PlayerInput.OnAreaEvent(t, id, i) Record('area ' .. t .. ' ' .. id .. ' ' .. i) end
ChatWin = {}
function ChatWin:ExtenOpen2(roledata, pos, sid) Record('open ' .. roledata .. ' ' .. sid .. ' ' .. tostring(self == ChatWin)) end
function OnTimer(id, time, count) Record('timer ' .. count) end
function Main() Record('main ' .. tostring(ScriptEventInterface ~= nil)) end
function Fail() error('bad thing') end
ticks = 0
function Update() ticks = ticks + 1 end
function Ticks() return ticks end
function StartTimer(type, time, count, ignore) return TimerHelper.StartTimer(type, time, count, ignore, OnTimer) end
function PauseTimer(id, flag) TimerHelper.PauseTimer(id, flag) end
function StopTimer(id) TimerHelper.StopTimer(id) end
function SetTable(debugger) debugger:SetTable(ChatInterface) end
function CdnData(url)
    local path = NavMeshPathEx()
    MapHelper.FindPath(Vector3(1, 0, 2), Vector3(4, 0, 6), path)
    local corners = path.Path.corners
    Record('corners ' .. corners[0].x .. ' ' .. corners[corners.Length - 1].z)
    ResourceHelper.DownloadCDNData(url, {'k', 'v 1'}, function(text, err) Record('cdn ' .. text) end) end
";

    public static string LuaCalls()
    {
        // Casts the first return value of the Lua Calls function. After Main and one click it
        // would read "main true;click name".
        return (string)Lua.LuaManager.Singleton.CallFunction("Calls")[0];
    }

    public static string BundleFolder(string writable) { return Path.Combine(writable, "StandaloneLinux64"); }

    // a started install (no first-install clean-up) holding the lua bundle
    public static string BootInstalled(string appConfig = null)
    {
        string writable = Reset();
        // Written before boot so the game finds an existing install with these version fields and
        // an app-open count of 1.
        File.WriteAllText(Path.Combine(writable, "version.json"), "{\"resourceVersion\":1,\"UnityEngine.version\":2017,\"openAppCount\":1}");
        if (appConfig != null) File.WriteAllText(Path.Combine(writable, "AppConfig.txt"), appConfig);
        Directory.CreateDirectory(BundleFolder(writable));
        // The bundle is a zip with a single entry, Main.lua.bytes, holding MainLua.
        File.WriteAllBytes(Path.Combine(BundleFolder(writable), "lua"), TestServer.Bundle("Main.lua.bytes", MainLua));
        return Boot(writable);
    }

    // the first scene and MainEntry, run until the loading script takes over
    public static string Boot(string writable = null)
    {
        // With a folder given, only the engine and the log are reset and the host is pointed at
        // the same folder. Files from an earlier boot therefore survive, which is how the tests
        // simulate a restart.
        if (writable == null) writable = Reset();
        else { Engine.Reset(); Logs.Clear(); Host.Setup(writable); }
        Host.CreateScene();
        // The default StepUntil limit of 10 seconds applies, and the message names the failure if
        // the log line never appears.
        Assert.True(StepUntil(() => Logged("LoadingScript enabled")), "boot did not reach the loading script");
        return writable;
    }
}

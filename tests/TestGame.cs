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
    public static readonly List<string> Logs = new List<string>();
    static bool s_Hooked;

    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ProgramTests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Reset()
    {
        Engine.Reset();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Logs.Clear();
        if (!s_Hooked)
        {
            s_Hooked = true;
            Application.logMessageReceived += (c, s, t) => { lock (Logs) Logs.Add(c); };
        }
        string writable = NewFolder();
        Host.Setup(writable);
        return writable;
    }

    public static bool Logged(string part)
    {
        lock (Logs) return Logs.Exists(l => l.Contains(part));
    }

    public static int IndexOf(string part)
    {
        lock (Logs) return Logs.FindIndex(l => l.Contains(part));
    }

    // steps frames until the condition holds (false after the real-time limit)
    public static bool StepUntil(Func<bool> condition, double seconds = 10)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Engine.Step();
            Thread.Sleep(1);
        }
        return true;
    }

    public static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step();
    }

    // the first scene and MainEntry, run until the loading script takes over
    public static string Boot(string writable = null)
    {
        if (writable == null) writable = Reset();
        else { Engine.Reset(); Logs.Clear(); Host.Setup(writable); }
        Host.CreateScene();
        Assert.True(StepUntil(() => Logged("LoadingScript enabled")), "boot did not reach the loading script");
        return writable;
    }
}

// The host's part of the start (what Unity does before the game's scripts run): it sets the engine's paths,
// creates the first scene's objects that the game looks up by name, adds MainEntry and steps frames.
using System;
using System.IO;
using System.Threading;
using Lua;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    // src/Assets, found upward from the program's folder
    public static string FindAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string assets = Path.Combine(dir.FullName, "src", "Assets");
            if (Directory.Exists(Path.Combine(assets, "StreamingAssets"))) return assets;
        }
        throw new DirectoryNotFoundException("src/Assets not found above " + AppContext.BaseDirectory);
    }

    public static void Setup(string writablePath)
    {
        Application.dataPath = FindAssets();
        Application.persistentDataPath = writablePath;
        Directory.CreateDirectory(writablePath);
    }

    // the first scene: GUI_ROOT with the loading window on canvas 0, SoundRoot, and MainEntry
    public static void CreateScene()
    {
        var guiRoot = new GameObject("GUI_ROOT");
        var canvas = new GameObject("Canvas");
        canvas.transform.SetParent(guiRoot.transform, false);

        var loading = new GameObject("UIApplicationLoading");
        loading.transform.SetParent(canvas.transform, false);
        var window = loading.AddComponent<CSGUIWindowLua>();
        window.ChildTransformArray = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            var child = new GameObject("Child" + i);
            child.transform.SetParent(loading.transform, false);
            if (i == 0 || i == 5) child.AddComponent<Text>();
            if (i == 1) child.AddComponent<Slider>();
            window.ChildTransformArray[i] = child.transform;
        }
        loading.AddComponent<UIApplicationStartup>();

        new GameObject("SoundRoot");
        new GameObject("MainEntry").AddComponent<MainEntry>();
    }

    // steps frames in real time until Application.Quit() or the seconds have passed
    public static void Run(double seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!Engine.quitRequested && clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.Step();
            Thread.Sleep(Math.Max(0, (int)(Engine.frameCount * Time.deltaTime * 1000 - clock.ElapsedMilliseconds)));
        }
    }
}

using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstStartInstallsThenLoadsAndSecondStartCountsTheOpen()
    {
        // The returned folder is reused below, so the second boot finds what the first one
        // installed.
        string writable = TestGame.Boot();
        int start = TestGame.IndexOf("Start Initialize");
        int install = TestGame.IndexOf("ChangeState eInstall");
        int loading = TestGame.IndexOf("ChangeState eLoading");
        int lua = TestGame.IndexOf("Lua started");
        int initUI = TestGame.IndexOf("APPLICATION_EVT_UPDATE_INITUI");
        // Every marker must be logged and in this order; start >= 0 together with the strict chain
        // means no marker may be missing (-1).
        Assert.True(start >= 0 && start < install && install < loading && loading < lua && lua < initUI);
        Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(Path.Combine(writable, "version.json")))["openAppCount"]);

        // Second boot on the same folder skips the install state and raises openAppCount from 1 to
        // 2.
        TestGame.Boot(writable);
        Assert.False(TestGame.Logged("ChangeState eInstall"));
        Assert.True(TestGame.Logged("ChangeState eLoading"));
        Assert.Equal(2, (int)JObject.Parse(File.ReadAllText(Path.Combine(writable, "version.json")))["openAppCount"]);
    }

    [Fact]
    public void WritableAppConfigOverridesTheShippedOne()
    {
        string writable = TestGame.Reset();
        File.WriteAllText(Path.Combine(writable, "AppConfig.txt"), "strict_mode:true\n");
        TestGame.Boot(writable);
        try
        {
            Assert.Equal(1, AppDataModel.GetAppResourceVersion());
            Debug.LogError("boom");
            Assert.Contains(GameObject.Find("GUI_ROOT").GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "boom");
        }
        finally
        {
            // Switched off in finally so the error box stays off for later tests even when an
            // assertion above fails.
            CSGUI.CSGUIManager.Instance.RegisterShowErrorBox(false);
        }
    }

    [Fact]
    public void MissingAppConfigStopsTheStart()
    {
        TestGame.Reset();
        // An empty data folder leaves no AppConfig anywhere, so the start must stop before any
        // state change.
        Application.dataPath = TestGame.NewFolder();
        Host.CreateScene();
        Assert.True(TestGame.StepUntil(() => TestGame.Logged("unable to load any AppConfig anywhere")));
        // More frames show the start stays stopped instead of reaching a state later.
        TestGame.Steps(10);
        Assert.False(TestGame.Logged("ChangeState"));
    }

    [Fact]
    public void SceneLayersComeFromTheTagManager()
    {
        TestGame.Reset();
        // Zeroed first so the asserted values can only come from Initialize.
        SceneDefault.LAYER_WALL = SceneDefault.LAYER_NAV = 0;
        SceneDefault.Initialize();
        Assert.Equal(new[] { 8, 9, 10, 11, 14, 15, 20, 21, 23, 24, 25 }, new[]
        {
            SceneDefault.LAYER_TOUCH_GROUND, SceneDefault.LAYER_NAV, SceneDefault.LAYER_ACTOR, SceneDefault.LAYER_PLAYER,
            SceneDefault.LAYER_SHADOWCAST, SceneDefault.LAYER_SHADOWRECEIVE, SceneDefault.LAYER_3DGUI, SceneDefault.LAYER_OUTUI,
            SceneDefault.LAYER_WALL, SceneDefault.LAYER_SCENE_VISIBLE, SceneDefault.LAYER_SCENE_INVISIBLE
        });
        // Touch ground, nav and actor layers: bits 8, 9 and 10, i.e. 256 + 512 + 1024 = 1792.
        Assert.Equal((1 << 8) | (1 << 9) | (1 << 10), SceneDefault.TOUCHMASK);
    }
}

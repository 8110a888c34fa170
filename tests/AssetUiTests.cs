/*
 * Drives the game's asset and UI helpers through whole flows: bundle loading with dependencies
 * fetched from a local test server, device layouts applied to windows, asset pools, config table
 * reloads, the loading screen, toasts and the error box, HUD float text, the book, buttons, star
 * labels, effects and small controllers. Most tests start from TestGame.BootInstalled, whose
 * returned writable folder is where PutBundle drops bundles, or from TestGame.Reset. Frame-driven
 * behavior is advanced with TestGame.Steps or StepUntil. Static state such as the current device
 * layout name and Debug.isDebugBuild is set before use and put back afterwards, so one test's
 * settings do not leak into the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using ConfigData;
using CSGUI;
using Framework;
using GameCore;
using Helpers;
using Lua;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UpdateSystem;
using Xunit;

public class AssetUiTests
{
    /// <summary>
    /// Entries are name and content pairs packed by TestServer.Bundle; writing into the installed
    /// bundle folder makes the bundle load locally, without a download.
    /// </summary>
    static void PutBundle(string writable, string name, params string[] entries)
    {
        File.WriteAllBytes(Path.Combine(TestGame.BundleFolder(writable), name), TestServer.Bundle(entries));
    }

    /// <summary>
    /// SetParent with false keeps the new object's local position, rotation and scale instead of
    /// preserving its world placement.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void LoadGameObjectFromBundleFetchesNeededDependenciesFirst()
    {
        using (var server = new TestServer())
        {
            // dep.ab exists only on the server, and the manifest gives its exact size and CRC so
            // that the download's checks pass.
            byte[] dep = TestServer.Bundle("shared.png", "");
            server.Files["dep.ab"] = dep;
            server.Files[UpdateDefines.server_filename] = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new AssetBundleInfoList
            {
                prefix_res = server.Url,
                list = { new AssetBundleInfo { filePath = "dep.ab", version = 1, group = 9, fileSize = dep.Length, crc = TestServer.Crc(dep) } }
            }));
            string writable = TestGame.BootInstalled();
            PutBundle(writable, "ui.ab", "Panel.prefab", "");
            string error = "none";
            // The callback's first argument is the error; "none" is a marker that any result
            // replaces, including null on success, so the wait ends either way.
            ResourceHelper.DownloadFileListManifest(server.Url, (e, s) => error = e);
            Assert.True(TestGame.StepUntil(() => error != "none"));

            // ui.ab is local but depends on dep.ab; the asserts below expect the load to fetch
            // dep.ab from the server and store it in the bundle folder before the panel appears.
            ResourceHelper.AssetBundleCacheManager_SetDependencies("ui.ab", new[] { "dep.ab" });
            GameObject loaded = null;
            ResourceHelper.UpdateScript_LoadGameObjectFromBundle("ui.ab", "Panel", go => loaded = go);
            Assert.True(TestGame.StepUntil(() => loaded != null));
            // The "(Clone)" suffix shows an instantiated copy was delivered, not the prefab asset
            // itself.
            Assert.Equal("Panel(Clone)", loaded.name);
            Assert.True(loaded.activeInHierarchy);
            Assert.Contains("dep.ab", server.Served());
            Assert.True(File.Exists(Path.Combine(TestGame.BundleFolder(writable), "dep.ab")));

            // two bundles that depend on each other load both
            PutBundle(writable, "p1", "One.prefab", "");
            PutBundle(writable, "p2", "Two.prefab", "");
            ResourceHelper.AssetBundleCacheManager_SetDependencies("p1", new[] { "p2" });
            ResourceHelper.AssetBundleCacheManager_SetDependencies("p2", new[] { "p1" });
            loaded = null;
            ResourceHelper.UpdateScript_LoadGameObjectFromBundle("p1", "One", go => loaded = go);
            Assert.True(TestGame.StepUntil(() => loaded != null));
            // Loading a bundle that is already loaded gives null, so null here shows p2 was loaded
            // along with p1.
            Assert.Null(AssetBundle.LoadFromFile(Path.Combine(TestGame.BundleFolder(writable), "p2")));

            bool called = false;
            // An asset missing from the bundle still ends in the callback, with null.
            ResourceHelper.UpdateScript_LoadGameObjectFromBundle("ui.ab", "Missing", go => { called = true; Assert.Null(go); });
            Assert.True(TestGame.StepUntil(() => called));
        }
    }

    [Fact]
    public void WindowsGetTheDeviceLayoutAndPoolsKeepInstances()
    {
        string writable = TestGame.BootInstalled();
        // Single quotes keep the JSON readable here and are turned into double quotes when the
        // bundle is written; "notch" lays out ui/bag and its Panel/Close child.
        var layout = "{'ui/bag': {'resolutions': {'notch': {'resolutionInfo': {'isDislodgeAction': true, 'anchoredPosition': {'x': 10, 'y': 5}, " +
            "'sizeDelta': {'x': 300, 'y': 200}, 'localScale': {'x': 1, 'y': 1, 'z': 1}, 'direction': 1, 'offsetForBang': {'x': 30, 'y': 0}}, " +
            "'childsResolution': {'Panel/Close': {'anchoredPosition': {'x': -4, 'y': -4}, 'sizeDelta': {'x': 20, 'y': 20}, 'localScale': {'x': 2, 'y': 2, 'z': 1}}}}}}}";
        PutBundle(writable, "layout", "DeviceLayout.json", layout.Replace('\'', '"'));
        // Cleared so a layout name left by an earlier test cannot decide what LoadConfig does.
        CSGUIDeviceAutoFit.s_CurrentDeviceLayoutName = null;
        CSGUIDeviceAutoFit.LoadConfig("layout", "DeviceLayout");
        // The layout is loaded over frames, so two steps pass before a resolution is chosen.
        TestGame.Steps(2);
        CSGUIDeviceAutoFit.SetCurrentResolution("notch");
        int changes = 0;
        System.Action<object[]> onChange = args => changes++;
        MsgDispatcher.AddEventListener(GlobalEventType.LANDSPACE_FACTOR_CHANGE, onChange);
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        // Exactly one LANDSPACE_FACTOR_CHANGE event is expected from this call; the listener is
        // removed right after so later calls do not count.
        CSGUIDeviceAutoFit.SetLandscapeFactor(1, -1);
        MsgDispatcher.RemoveEventListener(GlobalEventType.LANDSPACE_FACTOR_CHANGE, onChange);
        Assert.Equal(1, changes);

        var prefab = new GameObject("Bag");
        prefab.AddComponent<Image>();
        var transition = Child(Child(prefab, "Panel"), "Close").AddComponent<UIMotion.UITransition>();
        transition.gameObject.AddComponent<Image>();
        var window = ResourceHelper.UpdateScript_CreateWindow(prefab, 0, "ui/bag");
        window.Show();
        Assert.Equal(GameObject.Find("GUI_ROOT").transform.GetChild(0), window.transform.parent);
        var rt = (RectTransform)window.transform;
        // (40, 5) is the layout's (10, 5) plus its offsetForBang x of 30 in LandscapeLeft; after
        // turning to LandscapeRight below, the same window gets (10, 5) with no offset.
        Assert.Equal(new Vector2(40, 5), rt.anchoredPosition);
        Assert.Equal(new Vector2(300, 200), rt.sizeDelta);
        var close = (RectTransform)window.transform.Find("Panel/Close");
        Assert.Equal(new Vector3(2, 2, 1), close.localScale);
        // The test expects the fitted child's UITransition to be switched off once the layout is
        // applied.
        Assert.False(close.GetComponent<UIMotion.UITransition>().enabled);
        // The getters return the layout's raw values, without the notch offset; a window the
        // layout does not name gives zero.
        Assert.Equal(new Vector3(10, 5, 0), CSGUIDeviceAutoFit.GetWindowResolutionAnchoredPosition("ui/bag"));
        Assert.Equal(new Vector2(20, 20), CSGUIDeviceAutoFit.GetWindowChildResolutionSizeDelta("ui/bag", "Panel/Close"));
        Assert.Equal(Vector3.zero, CSGUIDeviceAutoFit.GetWindowChildResolutionAnchoredPosition("ui/other", "Panel/Close"));

        Screen.orientation = ScreenOrientation.LandscapeRight;
        CSGUIDeviceAutoFit.SetLandscapeFactor(1, -1);
        CSGUIDeviceAutoFit.ApplyResolution("ui/bag", window.gameObject);
        Assert.Equal(new Vector2(10, 5), rt.anchoredPosition);
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        CSGUIDeviceAutoFit.SetLandscapeFactor(1, -1);
        // A null prefab gives no window rather than an exception.
        Assert.Null(UIManager.CreateWindow(null, 0, "ui/none"));

        // "keep" is marked static before pooling; the last asserts check it stays loaded while fx
        // is unloaded.
        PutBundle(writable, "fx", "Hit.prefab", "");
        PutBundle(writable, "keep", "Star.prefab", "");
        ResourceHelper.AssetbundleProperty_MarkAssetBundleStatic("keep");
        ResourceHelper.AssetPoolLoader_Preload("battle", "fx", "Hit");
        ResourceHelper.AssetPoolLoader_SetCache("battle", "keep", "Star", true);
        ResourceHelper.AssetPoolLoader_SetCache("ui", "fx", "Hit", true);
        TestGame.Steps(1);
        var pool = GameObject.Find("#AssetPool").transform;
        // Preload plus two SetCache calls give three inactive instances under #AssetPool, one each
        // for battle/fx, battle/keep and ui/fx.
        Assert.Equal(3, pool.childCount);
        Assert.False(pool.GetChild(0).gameObject.activeSelf);
        // Turning off battle's fx cache removes only that instance, 3 to 2; clearing battle
        // removes Star, 2 to 1; ClearCache(null) clears the ui pool too, 1 to 0.
        ResourceHelper.AssetPoolLoader_SetCache("battle", "fx", "Hit", false);
        TestGame.Steps(1);
        Assert.Equal(2, pool.childCount);
        ResourceHelper.AssetPoolLoader_ClearCache("battle");
        TestGame.Steps(1);
        Assert.Equal(1, pool.childCount);
        ResourceHelper.AssetPoolLoader_ClearCache(null);
        TestGame.Steps(1);
        Assert.Equal(0, pool.childCount);
        // the pools' bundles are unloaded but "keep", which is static
        Assert.Null(AssetBundle.LoadFromFile(Path.Combine(TestGame.BundleFolder(writable), "keep")));
        Assert.NotNull(AssetBundle.LoadFromFile(Path.Combine(TestGame.BundleFolder(writable), "fx")));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ConfigTablesReloadFromFilesOrBundles(bool fromBundle)
    {
        // The settings line turns off data_from_bundle, so tables are read as loose files under
        // writable/config or writable/binary; otherwise they come from bundles with those names.
        string writable = TestGame.BootInstalled(fromBundle ? null : "data_from_bundle:false\n");
        void Write(string source, string table, string text)
        {
            if (fromBundle) PutBundle(writable, source, table + ".json", text);
            else
            {
                Directory.CreateDirectory(Path.Combine(writable, source));
                File.WriteAllText(Path.Combine(writable, source, table + ".json"), text);
            }
        }
        Write("config", "Items", "[1]");
        Write("binary", "Skills", "[2]");
        // Both reloads fill the one RawDataConfig.s_RawDataDictAll, config tables and binary
        // tables alike.
        ResourceHelper.ReLoadConfigBundle();
        ResourceHelper.ReLoadBinaryBundle();
        Assert.Equal("[1]", RawDataConfig.s_RawDataDictAll["Items"].text);
        Assert.Equal("[2]", RawDataConfig.s_RawDataDictAll["Skills"].text);

        Write("config", "Items", "[3]");
        // Reloading one table by name picks up its rewritten source; ReloadAllRawData below
        // rereads both sources at once.
        ResourceHelper.ReloadRawData("Items");
        Assert.Equal("[3]", RawDataConfig.s_RawDataDictAll["Items"].text);
        Write("binary", "Skills", "[4]");
        Write("config", "Items", "[5]");
        ResourceHelper.ReloadAllRawData();
        Assert.Equal("[4]", RawDataConfig.s_RawDataDictAll["Skills"].text);
        Assert.Equal("[5]", RawDataConfig.s_RawDataDictAll["Items"].text);
    }

    [Fact]
    public void LoadingUiShowsBindsAndCloses()
    {
        TestGame.BootInstalled();
        // Boot leaves the loading window shown; binding hands three of its children to
        // LoadingScript.
        var window = GameObject.Find("UIApplicationLoading").GetComponent<CSGUIWindowLua>();
        Assert.True(window.gameObject.activeSelf);
        ResourceHelper.UpdateScript_BindUILoading(window);
        var loading = GameDLL.UpdateScript.Instance.GetComponent<GameDLL.LoadingScript>();
        // ChildTransformArray indices 0, 1 and 5 are expected to hold the status text, the
        // progress slider and the percentage text.
        Assert.Same(window.ChildTransformArray[0].GetComponent<Text>(), loading.m_LoadingText);
        Assert.Same(window.ChildTransformArray[1].GetComponent<Slider>(), loading.m_LoadingProgress);
        Assert.Same(window.ChildTransformArray[5].GetComponent<Text>(), loading.m_ProgressValueText);
        ResourceHelper.UpdateScript_CloseUILoading();
        Assert.False(window.gameObject.activeSelf);
    }

    [Fact]
    public void ToastsErrorBoxAndPlayerNotify()
    {
        TestGame.BootInstalled();
        var root = GameObject.Find("GUI_ROOT");
        GameInterface.SendPlayerNotify("hello");
        // While the error box is registered, errors appear as text under GUI_ROOT but warnings do
        // not; after unregistering, errors are no longer shown.
        CSGUIManager.Instance.RegisterShowErrorBox(true);
        Debug.LogError("broken");
        Debug.LogWarning("not shown");
        CSGUIManager.Instance.RegisterShowErrorBox(false);
        Debug.LogError("after");
        var texts = new List<string>();
        foreach (var t in root.GetComponentsInChildren<Text>()) texts.Add(t.text);
        Assert.Contains("hello", texts);
        Assert.Contains("broken", texts);
        Assert.DoesNotContain("not shown", texts);
        Assert.DoesNotContain("after", texts);
        // After 200 frames the toast has timed out and been removed.
        TestGame.Steps(200);
        Assert.Null(root.transform.Find("Toast"));
    }

    [Fact]
    public void HudFloatTextSpawnsMovesAndGoes()
    {
        TestGame.Reset();
        var canvas = new GameObject("HUD");
        canvas.AddComponent<CSGUIHUDTextCanvas>();
        // Float texts are expected under a child named Layer0 of the object holding
        // CSGUIHUDTextCanvas, named HUDText_ plus their id.
        var layer = Child(canvas, "Layer0");
        var actor = new GameObject("Actor");
        actor.transform.position = new Vector3(1, 0, 2);
        var creature = actor.AddComponent<GameLogic.Creature>();
        OptionInterface.FloatTextYOffset = 0.5f;
        HUDHelpers.SimpleFloatTextEntity(3, creature, "-12", new Vector3(0, 1, 0));
        var text = layer.transform.Find("HUDText_3");
        Assert.Equal("-12", text.GetComponent<Text>().text);
        // The test expects (1, 2.5, 2) from the actor at (1, 0, 2), the given offset (0, 1, 0) and
        // a FloatTextYOffset of 0.5.
        Assert.Equal(new Vector3(1, 2.5f, 2), text.localPosition);
        TestGame.Steps(10);
        // The text rises over frames; after 70 frames in all, it and the later "miss" text are
        // both gone.
        Assert.True(text.localPosition.y > 2.5f);
        HUDHelpers.SimpleFloatTextGridUint(4, Vector3.zero, "miss", Vector3.zero);
        TestGame.Steps(60);
        Assert.Null(layer.transform.Find("HUDText_3"));
        Assert.Null(layer.transform.Find("HUDText_4"));

        var tester = actor.AddComponent<HUDHelpersTester>();
        tester.which = 7;
        // Test is private, so it is called through reflection; with which set to 7 it is expected
        // to spawn HUDText_7, still present after 55 frames.
        typeof(HUDHelpersTester).GetMethod("Test", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tester, null);
        TestGame.Steps(55);
        Assert.NotNull(layer.transform.Find("HUDText_7"));
    }

    [Fact]
    public void BookPagesFlipBothWaysAndAHalfFlipGoesBack()
    {
        TestGame.Reset();
        var go = new GameObject("Book");
        // The object stays inactive while its fields are set, so components' activation callbacks
        // run only once the pages and images are in place.
        go.SetActive(false);
        var book = go.AddComponent<CSGUIBook>();
        book.Left = Child(go, "Left").AddComponent<Image>();
        book.Right = Child(go, "Right").AddComponent<Image>();
        book.LeftNext = Child(go, "LeftNext").AddComponent<Image>();
        book.RightNext = Child(go, "RightNext").AddComponent<Image>();
        book.PageContainer = Child(go, "Pages").transform;
        for (int i = 0; i < 6; i++) book.PageItems.Add(Child(book.PageContainer.gameObject, "P" + i).transform);
        go.SetActive(true);
        book.currentPage = 2;

        // Turning right to left from page 2 puts pages 2 and 3 on Left and Right and page 4 on
        // RightNext; a completed turn moves currentPage to 4, page 3 onto LeftNext and page 2 back
        // into the container.
        book.StartFlip(FlipMode.RightToLeft);
        Assert.Equal(book.Left.transform, book.PageItems[2].parent);
        Assert.Equal(book.Right.transform, book.PageItems[3].parent);
        Assert.Equal(book.RightNext.transform, book.PageItems[4].parent);
        book.EndFlip(true);
        Assert.Equal(4, book.currentPage);
        Assert.Equal(book.LeftNext.transform, book.PageItems[3].parent);
        Assert.Equal(book.PageContainer, book.PageItems[2].parent);

        // Turning back from page 4 shows page 2 on Left and page 1 on LeftNext; EndFlip(false)
        // cancels it, so currentPage stays 4 and the pages return where the completed turn left
        // them.
        book.StartFlip(FlipMode.LeftToRight);
        Assert.Equal(FlipMode.LeftToRight, book.FileMode);
        Assert.Equal(book.Left.transform, book.PageItems[2].parent);
        Assert.Equal(book.LeftNext.transform, book.PageItems[1].parent);
        book.EndFlip(false);
        Assert.Equal(4, book.currentPage);
        Assert.Equal(book.PageContainer, book.PageItems[2].parent);
        Assert.Equal(book.LeftNext.transform, book.PageItems[3].parent);
    }

    [Fact]
    public void ButtonsPressAndHoldAndFlipCard()
    {
        TestGame.Reset();
        var go = new GameObject("Tab");
        var button = go.AddComponent<CSGUIButton>();
        button.btnImage = go.AddComponent<Image>();
        button.selecteSprite = Sprite.Create(null, new Rect(0, 0, 4, 4), Vector2.zero);
        button.UnSelecteSprite = Sprite.Create(null, new Rect(0, 0, 4, 4), Vector2.zero);
        // Selecting swaps the image's override sprite between the selected and unselected sprites.
        button.SetOnSelected(true);
        Assert.Same(button.selecteSprite, button.btnImage.overrideSprite);
        button.SetOnSelected(false);
        Assert.Same(button.UnSelecteSprite, button.btnImage.overrideSprite);

        var press = go.AddComponent<CSGUIButtonPressEventHandler>();
        var counts = new List<int>();
        press.OnPressingCallback.AddListener(n => counts.Add(n));
        press.OnPointerDown(null);
        // Held for 110 frames, the callback gets counts starting at 1 and passing 10 and 20,
        // between 18 and 24 calls in all, and none after release.
        TestGame.Steps(110);
        press.OnPointerUp(null);
        TestGame.Steps(20);
        Assert.Equal(1, counts[0]);
        Assert.Contains(10, counts);
        Assert.Contains(20, counts);
        int held = counts.Count;
        Assert.InRange(held, 18, 24);
        // Leaving the button ends the hold, so only the first call, with count 1, is added.
        press.OnPointerDown(null);
        press.OnPointerExit(null);
        TestGame.Steps(20);
        Assert.Equal(held + 1, counts.Count);
        Assert.Equal(1, counts[held]);

        var card = new GameObject("Card").AddComponent<CSGUIFlipCard>();
        card.positive = Child(card.gameObject, "Front");
        card.reverse = Child(card.gameObject, "Back");
        // Facing front the card shows its reverse; turned 180 degrees about y it shows the
        // positive side.
        TestGame.Steps(1);
        Assert.True(card.reverse.activeSelf && !card.positive.activeSelf);
        card.transform.eulerAngles = new Vector3(0, 180, 0);
        TestGame.Steps(1);
        Assert.True(card.positive.activeSelf && !card.reverse.activeSelf);
    }

    [Fact]
    public void StarLabelAnimatesUpAndDownToTheTarget()
    {
        TestGame.Reset();
        var go = new GameObject("Stars");
        go.SetActive(false);
        var stars = go.AddComponent<CSGUIStarLabel>();
        var star = Sprite.Create(null, new Rect(0, 0, 20, 20), Vector2.zero);
        stars._starFrame = Child(go, "Frame").AddComponent<Image>();
        stars._starSolid = Child(go, "Solid").AddComponent<Image>();
        var effect = Child(go, "Effect").AddComponent<Image>();
        stars._starFrame.sprite = stars._starSolid.sprite = effect.sprite = star;
        stars._EffectStar = effect.rectTransform;
        stars._unitWidth = stars._unitHeight = 10;
        go.SetActive(true);

        // Five stars give a 100-wide frame; one solid star gives 20, so each star is 20 wide and 3
        // stars give 60.
        stars.InitStar(5, 1);
        Assert.Equal(new Vector2(100, 20), stars._starFrame.rectTransform.sizeDelta);
        Assert.Equal(new Vector2(20, 20), stars._starSolid.rectTransform.sizeDelta);
        stars.SetStarNum(3);
        // Setting a new count starts the effect, which is expected to hide within 5 frames once
        // the count is reached.
        Assert.True(effect.gameObject.activeSelf);
        Assert.True(TestGame.StepUntil(() => !effect.gameObject.activeSelf, 5));
        Assert.Equal(3, stars._starSolidNum);
        Assert.Equal(new Vector2(60, 20), stars._starSolid.rectTransform.sizeDelta);
        // Going down from 3 to 1 passes through 2 with the effect shown, and a 4-star frame is 80
        // wide.
        stars.SetStarLabel(4, 1);
        Assert.Equal(2, stars._starSolidNum);
        Assert.True(TestGame.StepUntil(() => !effect.gameObject.activeSelf, 5));
        Assert.Equal(1, stars._starSolidNum);
        Assert.Equal(new Vector2(80, 20), stars._starFrame.rectTransform.sizeDelta);
        stars.SetStarActive(false);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void EffectsHideAndShowAllOrChosenIds()
    {
        string writable = TestGame.BootInstalled();
        // Three effect ids are loaded through the config bundle into GameEffectMgr's
        // EffectInfoDict.
        PutBundle(writable, "config", "EffectInfo.json", "[{\"id\": 1}, {\"id\": 2}, {\"id\": 3}]");
        ResourceHelper.ReLoadConfigBundle();
        var manager = new GameObject("Effects").AddComponent<ActorCloneEffectManager>();
        var data = UnityCommon.SharedSingletonBehaviour<GameEffects.GameEffectMgr>.Instance.EffectInfoDict.Data;
        ActorCloneEffectManager.Instance.ShowOrHideAllEffect(true);
        Assert.Equal(3, data.Count);
        // Hiding by id removes 1 and 3 and ignores 9, which is not loaded; showing 3 puts back
        // only that one.
        manager.ShowOrHideTargetEffect(false, new[] { 1, 3, 9 });
        Assert.Equal(new[] { 2 }, new List<int>(data.Keys));
        manager.ShowOrHideTargetEffect(true, new[] { 3 });
        Assert.True(data.ContainsKey(3) && !data.ContainsKey(1));
        manager.ShowOrHideAllEffect(false);
        Assert.Empty(data);
    }

    [Fact]
    public void ChildActiveNameTableReleaseDebugAndSkillSlot()
    {
        TestGame.Reset();
        var root = new GameObject("Root");
        Child(root, "A");
        Child(root, "B").SetActive(false);
        var twin = Child(root, "A");
        twin.SetActive(false);
        var controller = new GameObjectChildActiveController(root);
        // Activating shows every child, including the inactive B and the second A; RestoreChild
        // puts back each child's earlier state, telling the two children named A apart.
        controller.ActiveChild(true);
        Assert.True(root.transform.Find("B").gameObject.activeSelf && twin.activeSelf);
        controller.RestoreChild();
        Assert.True(root.transform.Find("A").gameObject.activeSelf);
        Assert.False(root.transform.Find("B").gameObject.activeSelf || twin.activeSelf);

        NameTableHelper.Clear();
        var named = new GameObject("Named").AddComponent<NameTableHelper>();
        // Adding the component registers its GameObject under its name.
        Assert.Same(named.gameObject, NameTableHelper.RawDict["Named"]);

        foreach (bool debug in new[] { true, false })
        {
            // The debug list is shown only in a debug build; the flag is set back to true after
            // the loop for later tests.
            Debug.isDebugBuild = debug;
            var ctrl = new GameObject("Ctrl").AddComponent<ReleaseDebugUICtrl>();
            var panel = Child(root, "Debug");
            ctrl.UIList.Add(panel.transform);
            TestGame.Steps(1);
            Assert.Equal(debug, panel.activeSelf);
        }
        Debug.isDebugBuild = true;

        var slot = new GameObject("Slot").AddComponent<SkillSlotCollector>();
        // Adding SkillSlotCollector is expected to bring a CSUISkillSlot with it.
        Assert.NotNull(slot.GetComponent<CSUISkillSlot>());
    }
}

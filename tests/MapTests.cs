/*
 * Checks the map helpers against small hand-made tables and scene objects. Start boots the
 * installed game, writes a config bundle with the given JSON tables, reloads it and clears the
 * global grid data and height-map flag. Grid tests query a 7 by 3 scene named town, and the
 * navmesh test uses the ground of the booted game. The teleport and area-trigger tests build a Map
 * object with a MapManager and a player avatar, then move the avatar, step frames and compare the
 * Lua call log.
 */
using System.IO;
using ActionSystem;
using AreaTriggers;
using AStarPathFinder;
using GameLogic;
using GameState;
using Helpers;
using SceneMap;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests
{
    // the game with config tables (table name + ".json", text) in its config bundle
    static string Start(params string[] tableAndJson)
    {
        string writable = TestGame.BootInstalled();
        File.WriteAllBytes(Path.Combine(TestGame.BundleFolder(writable), "config"), TestServer.Bundle(tableAndJson));
        ResourceHelper.ReLoadConfigBundle();
        // Grid data and the height-map flag are global, so they are cleared in case an earlier
        // test left them set.
        MapHelper.ClearSceneGridData();
        MapHelper.UsingHeightMap(false);
        return writable;
    }

    // 7 x 3 cells, walls at x = 2 and x = 4: three areas
    const string Grid = "{'originX': 0, 'originZ': 0, 'cellSize': 1, 'width': 7, 'height': 3, " +
        "'cells': [1,1,0,1,0,1,1, 1,1,0,1,0,1,1, 1,1,0,1,0,1,1], 'heights': [0,1,0,2,0,3,3, 0,1,0,2,0,3,3, 0,1,0,2,0,3,3]}";

    [Fact]
    public void GridQueriesFindAreasHeightsAndWalls()
    {
        // Single quotes become JSON quotes; the text after SceneGrid_ in the table name is the
        // scene name.
        Start("SceneGrid_town.json", Grid.Replace('\'', '"'));
        GridMap.Instance.CurrentScene = "town";
        // (1.5, 2.5) is cell (1, 2), which is walkable; (2.5, 0.5) lies in the x = 2 wall; x = 7.5
        // is past the 7 columns; an unknown scene is not walkable.
        Assert.True(MapHelper.CanMove("town", new Vector3(1.5f, 0, 2.5f)));
        Assert.False(MapHelper.CanMove("town", new Vector3(2.5f, 0, 0.5f)));
        Assert.False(MapHelper.CanMove("town", new Vector3(7.5f, 0, 0.5f)));
        Assert.False(MapHelper.CanMove("nowhere", new Vector3(1, 0, 1)));
        Assert.True(MapHelper.CanMoveByGridMap(3, 1));
        Assert.False(MapHelper.CanMoveByGridMap(4, 1));
        // Areas are numbered 1 to 3 from left to right, and a wall cell gives 0.
        Assert.Equal(new[] { 1, 2, 3, 0 }, new[] { MapHelper.GetAreaId(new Vector3(0.5f, 0, 0.5f)), MapHelper.GetAreaId(new Vector3(3.5f, 0, 2.5f)),
            MapHelper.GetAreaIDWithIndex(6, 1), MapHelper.GetAreaIDWithIndex(2, 1) });
        Assert.Equal(new Vector2(5, 2), MapHelper.GetIndexPosByPos(new Vector3(5.7f, 0, 2.2f)));
        Assert.True(MapHelper.CheckSameArea(new Vector3(5.5f, 0, 0.5f), new Vector3(6.5f, 0, 2.5f)));
        Assert.False(MapHelper.CheckSameArea(new Vector3(0.5f, 0, 0.5f), new Vector3(3.5f, 0, 0.5f)));

        // The result changes from -0.5 to 0.5 once the height map is in use; the terrain height in
        // column 5 is that column's heights entry, 3.
        Assert.Equal(-0.5f, MapHelper.DifferHeight(1.5f, 0.5f, 3.5f, 0.5f, 0.5f));
        MapHelper.UsingHeightMap(true);
        Assert.Equal(0.5f, MapHelper.DifferHeight(1.5f, 0.5f, 3.5f, 0.5f, 0.5f));
        Assert.Equal(3f, Common.PhysicsUtil.GetTerrainPosition(new Vector3(5.5f, 9, 0.5f)).y);
        MapHelper.UsingHeightMap(false);

        Vector3 result;
        Assert.True(MapHelper.GridPathOnDirection(new Vector3(0.5f, 0, 0.5f), new Vector3(0, 0, 1), 2, out result));
        Assert.Equal(new Vector3(0.5f, 0, 2.5f), result);
        // Moving 5 along +x runs into the wall at x = 2, so the call fails and leaves the result
        // between 1.5 and 2.
        Assert.False(MapHelper.GridPathOnDirection(new Vector3(0.5f, 0, 1.5f), new Vector3(1, 0, 0), 5, out result));
        Assert.InRange(result.x, 1.5f, 2f);
        // Pushing 3 toward x = 9 from x = 6.5 would leave the 7-wide grid; the call fails, and the
        // result stays between 5 and 5.5, inside the last area.
        Assert.False(MapHelper.PushOrPullPosition(new Vector3(6.5f, 0, 1.5f), new Vector3(9, 0, 1.5f), 3, true, out result));
        Assert.InRange(result.x, 5f, 5.5f);
        Assert.False(MapHelper.PushOrPullPosition(new Vector3(6.5f, 0, 1.5f), new Vector3(9, 0, 1.5f), 1, false, out result));

        MapHelper.ClearSceneGridData();
        // An empty config bundle plus a full raw-data reload leaves town without grid data.
        File.WriteAllBytes(Path.Combine(TestGame.BundleFolder(Common.GamePath.WritablePath), "config"), TestServer.Bundle());
        ResourceHelper.ReloadAllRawData();
        Assert.False(MapHelper.CanMove("town", new Vector3(1.5f, 0, 2.5f)));
    }

    [Fact]
    public void NavmeshQueriesOnTheGround()
    {
        Start();
        // A point 0.2 above the ground counts as on it and a point 1 above does not; SampleCanMove
        // drops (1, 0.5, 2) onto y = 0 but fails from y = 5.
        Assert.True(MapHelper.CanMove(new Vector3(3, 0.2f, 4)));
        Assert.False(MapHelper.CanMove(new Vector3(3, 1, 4)));
        Assert.True(MapHelper.CanMove(3f, 4f));
        var p = new Vector3(1, 0.5f, 2);
        Assert.True(MapHelper.SampleCanMove(ref p));
        Assert.Equal(new Vector3(1, 0, 2), p);
        p.y = 5;
        Assert.False(MapHelper.SampleCanMove(ref p));
        Assert.True(MapHelper.HasPath(Vector3.zero, new Vector3(3, 0, 4)));
        Assert.False(MapHelper.HasPath(Vector3.zero, new Vector3(3, 50, 4)));
        Assert.True(MapHelper.HasPath2D(0, 0, 3, 4));
        // A 3-4-5 triangle: the straight path from the origin to (3, 0, 4) is 5 long.
        Assert.Equal(5f, MapHelper.GetPathWithLength(Vector3.zero, new Vector3(3, 0, 4)));
        // CurrentCorner starts at 1 to show that FindPath sets it back to 0; corner 1 of the found
        // path is the target.
        var path = new NavMeshPathEx { CurrentCorner = 1 };
        Assert.True(MapHelper.FindPath(Vector3.zero, new Vector3(3, 0, 4), path));
        Assert.Equal(0, path.CurrentCorner);
        Assert.Equal(new Vector3(3, 0, 4), path.Path.corners[1]);
    }

    /// <summary>
    /// Each teleport is a scene, a position and a target scene: 1 at (5,1) to 2, 2 at (3,3) to 3, 3
    /// at (8,8) to 1, and 4 in scene 1 at (9,9) to 4.
    /// </summary>
    const string Teleports = "[{'id': 1, 'sceneId': 1, 'x': 5, 'y': 1, 'targetSceneId': 2}, {'id': 2, 'sceneId': 2, 'x': 3, 'y': 3, 'targetSceneId': 3}," +
        " {'id': 3, 'sceneId': 3, 'x': 8, 'y': 8, 'targetSceneId': 1}, {'id': 4, 'sceneId': 1, 'x': 9, 'y': 9, 'targetSceneId': 4}]";

    static MapManager NewMap()
    {
        // MapManager is expected to find the MapCamera, Ground and Obstacle_1_2 children by name;
        // the obstacle starts hidden.
        var map = new GameObject("Map");
        foreach (var name in new[] { "MapCamera", "Ground" }) new GameObject(name).transform.SetParent(map.transform, false);
        var obstacle = new GameObject("Obstacle_1_2");
        obstacle.transform.SetParent(map.transform, false);
        obstacle.SetActive(false);
        return map.AddComponent<MapManager>();
    }

    static Creature NewPlayer()
    {
        var player = new GameObject("Player").AddComponent<Creature>();
        // Placed far from every trigger so that none starts with the player inside.
        player.transform.position = new Vector3(100, 0, 100);
        PlayerAvatarControl.PlayerAvatar = player;
        return player;
    }

    [Fact]
    public void TeleportRoutesAndTeleportTriggers()
    {
        Start("Teleport.json", Teleports.Replace('\'', '"'));
        // From scene 1 to 3 the first hop is (5, 1); from 2 to 4 the route 2, 3, 1, 4 starts at
        // (3, 3); within scene 2 the given (7, 7) comes back; nothing leaves scene 4, so the
        // result is empty.
        Assert.Equal(new[] { 5, 1 }, MapHelper.FindTeleport(1, 3, 7, 7));
        Assert.Equal(new[] { 3, 3 }, MapHelper.FindTeleport(2, 4, 7, 7));
        Assert.Equal(new[] { 7, 7 }, MapHelper.FindTeleport(2, 2, 7, 7));
        Assert.Empty(MapHelper.FindTeleport(4, 1, 7, 7));

        var map = NewMap();
        var player = NewPlayer();
        // Only scene 1's teleports, ids 1 and 4, get trigger objects under Teleports_1.
        MapHelper.InitTeleports(1);
        Assert.NotNull(map.transform.Find("Teleports_1/Teleport_4"));
        Assert.Null(map.transform.Find("Teleports_1/Teleport_2"));
        MapHelper.DisactiveEventTrigger(1);
        player.transform.position = new Vector3(5, 0, 1);
        TestGame.Steps(2);
        MapHelper.ActiveEventTrigger(1);
        TestGame.Steps(2);
        player.transform.position = new Vector3(9, 0, 9);
        TestGame.Steps(2);
        // Teleport 1, disabled while the player stood on it, reports once it is enabled again and
        // again on leaving; teleport 4 then reports on entry. The second number is the trigger's
        // id, as 42 is below.
        Assert.Equal("main true;area 2 1 0;area 4 1 0;area 2 4 1", TestGame.LuaCalls());
        PlayerAvatarControl.PlayerAvatar = null;
    }

    [Fact]
    public void MapControlLoadsScenesAndSwitchesParts()
    {
        string writable = Start();
        File.WriteAllBytes(Path.Combine(TestGame.BundleFolder(writable), "town.ab"), TestServer.Bundle("town.unity", ""));
        var map = NewMap();
        // Loading is asynchronous: the scene is not ready right after the call, and once it is,
        // town is loaded, active and the grid's current scene.
        MapHelper.LoadScenceAndAddtion("town.ab", "town", true);
        Assert.False(map.IsSceneAllReady);
        Assert.True(TestGame.StepUntil(() => map.IsSceneAllReady));
        Assert.True(SceneManager.GetSceneByName("town").isLoaded);
        Assert.Equal("town", SceneManager.GetActiveScene().name);
        Assert.Equal("town", GridMap.Instance.CurrentScene);
        MapHelper.UnLoadScene("town");
        Assert.False(SceneManager.GetSceneByName("town").isLoaded);

        var camera = map.transform.Find("MapCamera").gameObject;
        // SetRealWorldActive switches the camera, Ground and the height map together and leaves
        // the obstacle hidden; SetSceneSleep(false) keeps the camera on and turns Ground off.
        MapHelper.SetRealWorldActive(false);
        Assert.False(camera.activeSelf || map.transform.Find("Ground").gameObject.activeSelf || GridMap.Instance.UsingHeightMap);
        MapHelper.SetRealWorldActive(true);
        Assert.True(camera.activeSelf && map.transform.Find("Ground").gameObject.activeSelf && GridMap.Instance.UsingHeightMap);
        Assert.False(map.transform.Find("Obstacle_1_2").gameObject.activeSelf);
        map.SetSceneSleep(false);
        Assert.True(camera.activeSelf);
        Assert.False(map.transform.Find("Ground").gameObject.activeSelf);
        MapHelper.EnableMapCamera(false);
        Assert.False(camera.activeSelf);
        MapHelper.ShowSelectiveObstacle(1, 2);
        Assert.True(map.transform.Find("Obstacle_1_2").gameObject.activeSelf);
        MapHelper.HideSelectiveObstacle(1, 2);
        Assert.False(map.transform.Find("Obstacle_1_2").gameObject.activeSelf);
        MapHelper.UsingHeightMap(false);
    }

    [Fact]
    public void AreaTriggersEnterLeaveCountEventsActionsAndBehaviours()
    {
        // Only action ids 5 and 6 exist, so the exit action id 7 set below does not run.
        Start("ActionSystem.json", "[{\"id\": 5}, {\"id\": 6}]");
        var map = NewMap();
        var manager = map.gameObject.AddComponent<AreaTriggerManager>();
        var player = NewPlayer();

        // Built inactive so the trigger's setup finds every field set when it is activated; the
        // group 0 behaviour runs on enter and the group 1 behaviour on leave.
        var local = new GameObject("T0");
        local.SetActive(false);
        local.transform.SetParent(map.transform, false);
        local.transform.position = new Vector3(1, 0, 1);
        var enterBehaviour = local.AddComponent<BehaviorTreeProxy>();
        var leaveBehaviour = local.AddComponent<BehaviorTreeProxy>();
        leaveBehaviour.Group = 1;
        enterBehaviour.enabled = leaveBehaviour.enabled = false;
        var trigger = local.AddComponent<AreaTrigger>();
        trigger._totalUseCount = 2;
        trigger._enterActionId = 5;
        trigger._exitActionId = 7;
        var door = new GameObject("Door");
        door.SetActive(false);
        trigger._dynamicObj = door.AddComponent<DynamicObjBase>();
        local.SetActive(true);
        // Two ActionManager components are present after activation, though the test added none;
        // index 0 runs the enter action and index 1 the exit action.
        var actions = local.GetComponents<ActionManager>();

        var lua = new GameObject("T1");
        lua.transform.SetParent(map.transform, false);
        lua.transform.position = new Vector3(10, 0, 1);
        var luaTrigger = lua.AddComponent<AreaTrigger>();
        luaTrigger._needSendEventToLua = true;
        luaTrigger._eventID = 42;
        // a trigger inactive in the scene is not registered: activated later, it stays silent
        var hidden = new GameObject("T2");
        hidden.SetActive(false);
        hidden.transform.SetParent(map.transform, false);
        hidden.transform.position = new Vector3(20, 0, 1);
        var hiddenTrigger = hidden.AddComponent<AreaTrigger>();
        hiddenTrigger._needSendEventToLua = true;
        hiddenTrigger._eventID = 43;
        manager.Init();
        hidden.SetActive(true);

        // Each move is followed by one frame, which lets the trigger advance between states.
        void WalkTo(float x) { player.transform.position = new Vector3(x, 0, 1); TestGame.Steps(1); }
        WalkTo(50);
        Assert.Equal(TriggerState.OutSide, trigger._triggerState);
        WalkTo(1.5f);
        Assert.Equal(TriggerState.Enter, trigger._triggerState);
        Assert.True(door.activeSelf && enterBehaviour.enabled && !leaveBehaviour.enabled);
        Assert.True(actions[0].enabled);
        Assert.Equal(5, actions[0].ActionId);
        WalkTo(1.2f);
        Assert.Equal(TriggerState.Inside, trigger._triggerState);
        WalkTo(5);
        Assert.Equal(TriggerState.Leave, trigger._triggerState);
        Assert.True(leaveBehaviour.enabled);
        Assert.False(actions[1].enabled);
        WalkTo(5);
        Assert.Equal(TriggerState.OutSide, trigger._triggerState);
        // A second pass of enter, inside and leave uses the second of the two allowed uses, after
        // which the trigger is Dead.
        WalkTo(1);
        WalkTo(1);
        WalkTo(5);
        Assert.Equal(TriggerState.Dead, trigger._triggerState);
        Assert.Equal(2, trigger._curUseCount);

        // T1 reports once on entering and once on leaving; walking to T2 adds nothing.
        WalkTo(10);
        WalkTo(10);
        WalkTo(20);
        manager.OnLeaveScene();
        Assert.Equal("main true;area 2 42 1;area 4 42 1", TestGame.LuaCalls());

        // Manager calls take a trigger index: DisableBehavior turns off both groups,
        // EnableBehavior(0, 1) turns on only group 1, and DoExitAction uses the exit id as it is
        // now, 6.
        manager.DisableBehavior(0);
        Assert.False(enterBehaviour.enabled || leaveBehaviour.enabled);
        manager.EnableBehavior(0, 1);
        Assert.True(leaveBehaviour.enabled && !enterBehaviour.enabled);
        trigger._exitActionId = 6;
        manager.DoExitAction(0);
        Assert.True(actions[1].enabled);
        Assert.Equal(6, actions[1].ActionId);
        actions[0].enabled = false;
        manager.DoEnterAction(0);
        Assert.True(actions[0].enabled);

        var extra = new GameObject("Extra");
        extra.AddComponent<AreaTrigger>();
        manager.AddTrigger(extra);
        // T0 and T1 hold indexes 0 and 1, so the added trigger gets 2 and is moved under the
        // manager.
        Assert.Equal(2, extra.GetComponent<AreaTrigger>()._index);
        Assert.Same(manager.transform, extra.transform.parent);
        manager.ClearTrigger();
        // ClearTrigger destroys the trigger objects; a destroyed Unity object compares equal to
        // null, and T1 no longer reports.
        Assert.True(extra == null);
        WalkTo(10);
        Assert.Equal("main true;area 2 42 1;area 4 42 1", TestGame.LuaCalls());
        PlayerAvatarControl.PlayerAvatar = null;
    }
}

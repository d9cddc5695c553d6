using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;
using Xunit;

namespace Taldatia.Tests;

public class WorldTests
{
    private static TaldatiaPluginPlayer Player => TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance.Player;

    [Fact]
    public void WalkToWalksThePlayerOverTheGroundAndCallsBackOnArrival()
    {
        using var game = new TestGame();
        game.StartNewGame();
        // The game's ground is on its own named layer; the walk stands the body only on Ground or Step.
        LayerMask.SetLayerName(9, "Ground");
        var ground = new GameObject("Ground") { layer = 9 };
        // A box 40 by 40 centred half a unit down puts its top face at y = 0, the height of the
        // target.
        ground.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        bool arrived = false;
        Player.WalkTo(new Vector3(3, 0, 2), () => arrived = true);
        game.Step(200);
        Assert.True(arrived);
        // The arrival callback ran and the player ends within 0.3 units of the target.
        Assert.True(Vector3.Distance(new Vector3(3, 0, 2), MainGame.PlayerController.MovablePosition) < 0.3f);
    }

    /// <summary>
    /// Static because the Harmony prefix is static. The test clears it before each use.
    /// </summary>
    private static readonly List<(Bounds Area, Bounds[] StandIns)> GraphUpdates = [];

    /// <summary>Notes each graph update the pathfinding is asked for, with the navmesh stand-ins in its area then.</summary>
    private static void UpdateGraphsAsked(Pathfinding.GraphUpdateObject ob)
    {
        // Harmony passes the patched call's argument to a prefix by parameter name, so ob must
        // keep that name. A void prefix also lets the original update run. The bounds field is
        // private, so it is read through Traverse.
        var area = Traverse.Create(ob).Field<Bounds>("bounds").Value;
        GraphUpdates.Add((area, Physics.OverlapBox(area.center, area.extents, Quaternion.identity)
            .Where(collider => collider.name.EndsWith("navmesh stand in")).Select(collider => collider.bounds).ToArray()));
    }

    [Fact]
    public void APlacedObjectHasItsNavmeshAreaBakedAndRemovingItRebuildsIt()
    {
        using var game = new TestGame();
        game.StartNewGame();
        var harmony = new Harmony("Taldatia.Tests.GraphUpdates");
        // Adds UpdateGraphsAsked as a prefix, so every graph update request is recorded.
        harmony.Patch(AccessTools.Method(typeof(AstarPath), nameof(AstarPath.UpdateGraphs)), new HarmonyMethod(typeof(WorldTests), nameof(UpdateGraphsAsked)));
        GraphUpdates.Clear();
        GameBalance.Me.wgoDefs.Add(new WGODef { id = "tombstone" });
        MainGame.WorldData.AddWgoData("tombstone", new Vector3(2, 0, 2), TaldatiaPlayer.SceneId, null, out WgoData stone, true);
        var solid = GameObject.Find("tombstone").AddComponent<BoxCollider>();
        solid.center = new Vector3(0, 0.5f, 0);
        Bounds placed = solid.bounds;
        // True when the area contains the collider. For example, an area from (0,0,0) to (4,1,4)
        // and a collider from (1.5,0,1.5) to (2.5,1,2.5) give Min and Max equal to the area's own
        // corners.
        bool Covers(Bounds area) => Vector3.Min(area.min, placed.min) == area.min && Vector3.Max(area.max, placed.max) == area.max;
        // The bakes share a time budget per frame, so the first may wait a frame or two.
        game.Step(3);
        var (area, standIns) = Assert.Single(GraphUpdates);
        Assert.True(Covers(area));
        Assert.Equal([placed], standIns);

        GraphUpdates.Clear();
        MainGame.WorldData.RemoveWgoDataFromGameScene(stone, true);
        game.Step(3);
        harmony.UnpatchAll(harmony.Id);
        (area, standIns) = Assert.Single(GraphUpdates);
        Assert.True(Covers(area));
        Assert.Empty(standIns);
    }

    [Fact]
    public void TakeControlHoldsTheControlsUntilTheLastHoldIsDisposed()
    {
        using var game = new TestGame();
        game.StartNewGame();
        // Two holds are taken, and controls come back only after both are disposed.
        IDisposable first = Player.TakeControl(), second = Player.TakeControl();
        game.Step();
        Assert.False(MainGame.PlayerController.IsControlsEnabled);

        first.Dispose();
        Assert.False(MainGame.PlayerController.IsControlsEnabled);
        second.Dispose();
        Assert.True(MainGame.PlayerController.IsControlsEnabled);
    }

    [Fact]
    public void AnExclusiveOverheadItemLocksTheHandsAndItsPutDownRunsWhenTheGameDropsIt()
    {
        using var game = new TestGame();
        game.StartNewGame();
        var body = new Item("body_corpse", 1);
        bool putDown = false;
        Player.AddOverheadItem(body, () => putDown = true, TaldatiaOverheadRule.Exclusive);

        // The exclusive rule keeps the body overhead, so the log given to the player is dropped
        // into the player's scene instead.
        MainGame.PlayerData.AddOverheadItem(new Item("log", 1));
        Assert.Same(body, MainGame.PlayerData.overheadItem);
        Assert.Equal(["log"], MainGame.WorldData.GetGameSceneDataById(TaldatiaPlayer.SceneId).droppedItems.Select(drop => drop.Id));

        MainGame.PlayerData.DropOverheadItem(body);
        game.Step();
        // The put-down callback runs within a frame once the game itself drops the body.
        Assert.True(putDown);
    }

    [Fact]
    public void WorldClockItemsAndZombiesAnswerFromTheSave()
    {
        using var game = new TestGame();
        game.StartNewGame();
        GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "dish", price = 12 });
        var world = MainGame.WorldData;
        var scene = world.GetGameSceneDataById(TaldatiaPlayer.SceneId);
        // A tagged point, two graves in one zone with only the first holding a body, a zombie tied
        // to a station through its private field, and stormy weather give each query below
        // something to find.
        world.gdPointsData.scenePoints.Add(new GDPointData { Id = "pew_1", Tags = ["pew"], GameSceneDataId = scene.id });
        world.AddWgoData("grave_top_wd_1", new Vector3(1, 0, 1), scene.id, null, out WgoData grave, false);
        world.AddWgoData("grave_top_wd_2", new Vector3(5, 0, 5), scene.id, null, out WgoData empty, false);
        grave.inventory = Inventory.Create(1, false, null, grave.id, null);
        grave.inventory.AddItemToInventory(new Item("body_corpse", 1), null);
        scene.worldZones.Add(new WorldZoneData { id = "graveyard", wgoDataList = [grave.UniqueId, empty.UniqueId] });
        world.AddWgoData("stand", Vector3.zero, scene.id, null, out WgoData station, false);
        var zombie = new ZombieWgoData("zombie", Vector3.zero, scene.id);
        scene.wgoDataList.Add(zombie);
        AccessTools.Field(typeof(ZombieWgoData), "attachedWgoDataUniqueId").SetValue(zombie, station.UniqueId);
        MainGame.Instance.GameSave.environmentData.weather = "Storm";

        Assert.Equal("pew_1", TaldatiaWorld.Point("pew_1").Id);
        Assert.Equal(["pew_1"], TaldatiaWorld.PointsWithTag("pew").Select(point => point.Id));
        Assert.Equal([grave], TaldatiaWorld.GravesWithBodies());
        Assert.Equal(2, TaldatiaWorld.FindAll("grave_top_wd_1").Count + TaldatiaWorld.FindAll("grave_top_wd_2").Count);
        Assert.True(TaldatiaWorld.IsRaining);
        // The bounds span the zone's graves in x and z, so graves at (1, 0, 1) and (5, 0, 5) give
        // the rect from (1, 1) to (5, 5).
        Assert.Equal(Rect.MinMaxRect(1, 1, 5, 5), TaldatiaWorld.GraveyardBounds);
        Assert.Equal(["graveyard"], TaldatiaWorld.ZonesAt(new Vector3(2, 0, 3)));
        Assert.Same(zombie, TaldatiaZombies.AtStation(station));
        Assert.Null(TaldatiaZombies.AtStation(grave));
        Assert.Equal(12, TaldatiaItems.SalePrice("dish"));
        // An item with no definition sells for 0.
        Assert.Equal(0, TaldatiaItems.SalePrice("stone"));

        TaldatiaItems.GiveToPlayer(new Item("dish", 2));
        Assert.Contains(MainGame.PlayerData.Inventory.Data.Inventory, item => item.id == "dish");
        MainGame.PlayerData.AddRes("money", 5);
        // Asking for 8 with only 5 held takes all 5 and returns the amount taken, leaving no
        // money.
        Assert.Equal(5, TaldatiaPlayer.TakeMoney(8));
        Assert.Equal(0, MainGame.PlayerData.GetRes("money"));
        MainGame.Instance.GameSave.environmentData.Day = 8;
        Assert.Equal(MainGame.Instance.GameSave.environmentData.Day, TaldatiaClock.Day);
        // The game's clock is set through its engine and runs a game minute a second from there, but not while frozen.
        Assert.True(TaldatiaClock.SetTime(1.5f));
        game.Step(60);
        // The frozen sixty frames add no time, so the shown time counts only the unfrozen steps
        // after SetTime.
        using (TaldatiaCorePlugin.Instance.Clock.Freeze()) game.Step(60);
        Assert.Equal("12:01", TaldatiaClock.TimeText);
    }
}

/*
 * Tests the core plug-in's NPC facade against a started test game: walking, speaking, facing,
 * teleporting and claiming points, spawning and adding NPCs across a save, day schedules, runs of
 * steps, and holding still while the player talks. Each test builds its world through
 * StartWithNpcs, so every test starts from the same three linked points and NPC objects placed at
 * point a. Time advances only through game.Step, so each assertion reads state after a fixed
 * number of steps.
 */
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;
using Xunit;

namespace Taldatia.Tests;

public class NpcTests
{
    /// <summary>
    /// Reached through the core plug-in's static instance, so it follows whichever game the current
    /// test has started.
    /// </summary>
    private static TaldatiaPluginNpcs Npcs => TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance.Npcs;

    /// <summary>Starts a game with the points a (0,0,0) → b (4,0,0) → c (4,0,4) linked in a line and an NPC per id at a.</summary>
    private static WgoData[] StartWithNpcs(TestGame game, params string[] ids)
    {
        game.StartNewGame();
        var world = MainGame.WorldData;
        string scene = TaldatiaPlayer.SceneId;
        GDPointData a = Point("a", Vector3.zero), b = Point("b", new Vector3(4, 0, 0)), c = Point("c", new Vector3(4, 0, 4));
        a.NextPointData.Add(b);
        b.NextPointData.Add(c);
        // Puts the player well away from all three points.
        MainGame.PlayerController.MovablePosition = new Vector3(-20, 0, -20);
        // Each id gets one world object at the origin, which is point a, in the player's scene;
        // the array keeps the order of the ids.
        return ids.Select(id => { world.AddWgoData(id, Vector3.zero, scene, null, out WgoData data, false); return data; }).ToArray();

        // Each point is added to the world's scene points in the player's scene, so later lookups
        // by id can find a, b and c.
        GDPointData Point(string id, Vector3 at)
        {
            var point = new GDPointData { Id = id, Position = at, GameSceneDataId = scene };
            world.gdPointsData.scenePoints.Add(point);
            return point;
        }
    }

    [Fact]
    public void APluginWalksTalksTurnsTeleportsAndClaimsForAnNpc()
    {
        using var game = new TestGame();
        GameBalance.Me.wgoDefs.AddRange([new WGODef { id = "herm", isMovable = true }, new WGODef { id = "linda", isMovable = true }, new WGODef { id = "bench_stone" }]);
        WgoData herm = StartWithNpcs(game, "herm", "linda")[0];
        bool arrived = false;

        // Saved in the middle of a walk, he walks again after a Continue.
        Assert.True(Npcs.Find("herm").WalkTo("c"));
        // Sixty steps leave the walk unfinished, so the save catches him mid-route.
        game.Step(60);
        SaveSlotData slot = game.Save("walk");
        game.Leave();
        game.Continue(slot);
        // After Continue, the loaded world's object is read again, and all later position checks
        // use it.
        herm = MainGame.WorldData.GetWgoDataList("herm").Single();
        // A bench is placed 0.3 past b on the route to c; the walk must still end within 0.05 of
        // c.
        MainGame.WorldData.AddWgoData("bench_stone", new Vector3(4.3f, 0, 0), herm.WorldId, null, out _, false);
        TaldatiaNpc npc = Npcs.Find("herm");
        Assert.True(npc.WalkTo("c", arrived: () => arrived = true));
        game.Step(600);
        Assert.True(arrived);
        Assert.True(Vector3.Distance(new Vector3(4, 0, 4), herm.Position) < 0.05f);

        npc.Say("Evening.");
        // Bubbles are keyed by the data object's hash code.
        Assert.Equal("Evening.", UISpeechBubble.activeBubbles[herm.GetHashCode()].phrase.text);
        npc.Face(Direction.Up);
        // Up faces as the vector (0, 1).
        Assert.Equal(new Vector2(0, 1), herm.MovableDirection);
        Assert.True(npc.Teleport("a"));
        Assert.Equal(Vector3.zero, herm.Position);

        // The first claim takes b, so the second NPC's claim fails and b stays held.
        Assert.True(TaldatiaNpcs.IsFree("b") && npc.Claim("b"));
        Assert.False(Npcs.Find("linda").Claim("b"));
        Assert.False(TaldatiaNpcs.IsFree("b"));

        // A run that takes over from one holding a point, and claims it again, lets it go when it ends.
        npc.RunSteps(new TaldatiaNpcSteps().GoToFreePoint(["c"], true).WaitGameMinutes(600));
        game.Step(2);
        npc.RunSteps(new TaldatiaNpcSteps().GoToFreePoint(["c"], true));
        game.Step(2);
        Assert.True(Npcs.Find("linda").Claim("c"));
    }

    [Fact]
    public void SpawnedAndAddedNpcsAreOutOfTheWorldWhileTheGameSavesAndBackAfter()
    {
        using var game = new TestGame();
        GameBalance.Me.wgoDefs.AddRange([new WGODef { id = "farmer", npcLifeSimGroup = "town", npcLifeSimHome = "a", isMovable = true }, new WGODef { id = "visitor", isMovable = true }]);
        StartWithNpcs(game);
        // Moving a to z = -4 separates the farmer's home from the origin, so the check below shows
        // he was placed at home.
        TaldatiaWorld.Point("a").Position = new Vector3(0, 0, -4);
        var life = MainGame.Instance.GameSave.npcLifeSimulatorData;
        life.points.Add(new NPCPointOfInterestData("c"));
        life.groups.Add(new NPCGroupPointOfInterestData("town") { Configuration = { AllPonts = ["c"] } });

        TaldatiaNpc visitor = Npcs.Spawn("visitor", "b"), farmer = Npcs.AddVillager("farmer");
        Npcs.Preload(["visitor"], 2);
        Assert.Equal(new Vector3(4, 0, 0), visitor.Position);
        Assert.Equal(new Vector3(0, 0, -4), farmer.Position);
        // A villager id that has already been added yields null.
        Assert.Null(Npcs.AddVillager("farmer"));
        Assert.Equal(2, LazyBearTechnology.LazySingleton<WgoPartPool>.Instance.transform.childCount);
        Assert.True(visitor.Claim("c"));
        SGuid before = visitor.Data.UniqueId;

        var saved = MainGame.LoadGameSave(game.Save("slot"));
        // The saved world holds no objects in any scene, while the live cache still has both NPCs.
        Assert.Empty(saved.worldData.gameSceneDataList.SelectMany(scene => scene.wgoDataList));
        Assert.Equal(["farmer", "visitor"], MainGame.WorldData.Cache.wgoDataByUidCache.Values.Select(d => d.MovableObjectId).Order());
        Assert.False(visitor.IsGone);
        Assert.Equal(new Vector3(4, 0, 0), visitor.Position);
        // After the save the visitor is backed by new data with a new unique id, yet it keeps its
        // position and its claim on c.
        Assert.NotEqual(before, visitor.Data.UniqueId);
        Assert.True(visitor.IsFree("c") && !TaldatiaNpcs.IsFree("c"));
    }

    [Fact]
    public void AScheduledNpcFollowsTheBlocksOfItsDayAndIsPutBackWhenTheScheduleEnds()
    {
        using var game = new TestGame();
        WgoData herm = StartWithNpcs(game, "herm")[0];
        var clock = MainGame.Instance.GameSave.environmentData;
        // At 0.3 the morning block (from 0.25) is already under way, so it is joined late: only
        // LateIntro runs, not Intro.
        clock.TimeOfDay = 0.3f;
        var done = new List<string>();
        var day = new TaldatiaNpcDay()
            .Block("morning", 0.25f, b => b.Origin("a")
                .Intro(s => s.RunCode(_ => done.Add("morning intro")))
                .LateIntro(s => s.RunCode(_ => done.Add("morning late")).Teleport("a"))
                .Loop(s => s.Walk("b").Face(Direction.Up).WaitGameMinutes(600)))
            .Block("evening", 0.75f, b => b.Intro(s => s.RunCode(_ => done.Add("evening intro")).Teleport("c")));
        var schedule = Npcs.Schedule("herm", day);

        game.Step(400);
        Assert.Equal(["morning late"], done);
        // After the late teleport to a, the loop walks to b, faces up and waits, so he stands at
        // (4, 0, 0).
        Assert.True(Vector3.Distance(new Vector3(4, 0, 0), herm.Position) < 0.05f);
        Assert.Equal(new Vector2(0, 1), herm.MovableDirection);

        // Passing 0.75 starts the evening block, whose intro teleports him to c.
        clock.TimeOfDay = 0.8f;
        game.Step(3);
        Assert.Equal(["morning late", "evening intro"], done);
        Assert.Equal(new Vector3(4, 0, 4), herm.Position);

        // The game walks him off on its own: the day gives way until the next block starts, which it
        // joins late; where the game left him is where he is put back when the schedule ends.
        herm.MovementComponent.StartPath(new Vector3(4, 0, 8), herm.WorldId, herm.WorldId, MovementType.Straight, 1f, "", null);
        game.Step(300);
        Assert.Equal(new Vector3(4, 0, 8), herm.Position);
        // The next day at 0.3 joins the morning late again, and the day moves him off (4, 0, 8).
        clock.Day++;
        clock.TimeOfDay = 0.3f;
        game.Step(3);
        Assert.Equal(["morning late", "evening intro", "morning late"], done);
        Assert.NotEqual(new Vector3(4, 0, 8), herm.Position);

        schedule.Dispose();
        Assert.Equal(new Vector3(4, 0, 8), herm.Position);
    }

    [Fact]
    public void ARunOfStepsTakesTheNpcFromItsScheduleAndEndsWithItsCallback()
    {
        using var game = new TestGame();
        WgoData herm = StartWithNpcs(game, "herm")[0];
        int loops = 0;
        Npcs.Schedule("herm", new TaldatiaNpcDay().Block("day", 0f, b => b.Loop(s => s.RunCode(_ => loops++).Walk("b").Walk("a"))));
        game.Step(2);
        (Vector3 at, Vector2 facing, int loops)? done = null;

        // The callback records his position, his facing and the loop count at the moment the run
        // ends.
        Npcs.Find("herm").RunSteps(new TaldatiaNpcSteps().Walk("c").Face(Direction.Up), () => done = (herm.Position, herm.MovableDirection, loops));
        int before = loops;
        game.Step(600);
        Assert.True(Vector3.Distance(new Vector3(4, 0, 4), done.Value.at) < 0.05f);
        // The loop count at the end of the run equals the count when it started, so the schedule's
        // loop did not advance during the run. The later rise shows it resumed.
        Assert.Equal((new Vector2(0, 1), before), (done.Value.facing, done.Value.loops));
        Assert.True(loops > before);
    }

    [Fact]
    public void AScheduledNpcHoldsStillAndFacesThePlayerWhileTheyTalkThenWalksOn()
    {
        using var game = new TestGame();
        WgoData herm = StartWithNpcs(game, "herm")[0];
        Npcs.Schedule("herm", new TaldatiaNpcDay().Block("day", 0f, b => b.Loop(s => s.Walk("c").Walk("a"))));
        game.Step(60);
        // The player stands 2 units south of him, so facing the player gives (0, -2),
        // unnormalised.
        MainGame.PlayerController.MovablePosition = herm.Position + new Vector3(0, 0, -2);

        MainGame.PlayerController.TakeControl(TakenControlType.Cinematic);
        herm.AddInteractionEvent("talk");
        herm.FireInteractionEvent();
        Vector3 held = herm.Position;
        game.Step(60);
        Assert.Equal(held, herm.Position);
        Assert.Equal(new Vector2(0, -2), herm.MovableDirection);

        // Once control returns, his walk resumes and he leaves the held spot.
        MainGame.PlayerController.ReturnControl(TakenControlType.Cinematic);
        game.Step(60);
        Assert.NotEqual(held, herm.Position);
    }
}

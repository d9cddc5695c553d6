/*
 * Tests of the Living Town plug-in, driven by moving a test game's clock. They cover the daily
 * routines of named NPCs and the concert music, a stall shut outside its hours, church visitors
 * counted from town gratitude, funerals for newly filled graves, dish requests, and parcel
 * errands. The fixture gathers log lines from the plug-in's source and from quest messages about
 * Living Town quests, and the tests assert on them. Helpers add points, NPCs and graves to world
 * data with matching definitions, set config entries by section and key, and advance time in small
 * steps.
 */
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Taldatia.GraveyardKeeperTwo.LivingTown;
using UnityEngine;
using Xunit;

namespace Taldatia.Tests;

public class LivingTownTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with an empty log.
    /// </summary>
    private readonly List<string> _log = new();

    /// <summary>
    /// Logged is a static event, so Dispose removes the handler to keep other tests from feeding
    /// this log.
    /// </summary>
    public LivingTownTests() => ManualLogSource.Logged += Listen;

    public void Dispose() => ManualLogSource.Logged -= Listen;

    private void Listen(LogLevel level, string source, object data)
    {
        // Each kept line is prefixed with its level, for example "Info TaldatiaQuests|Quest ...",
        // which the request test matches exactly.
        if (source == "Taldatia Living Town" || $"{data}".StartsWith("TaldatiaQuests|Quest 'taldatia_living_town")) _log.Add(level + " " + data);
    }

    private static EnvironmentData Clock => MainGame.Instance.GameSave.environmentData;

    private static TestGame Start(bool debugLog = true)
    {
        var game = new TestGame();
        // The debug setting is applied before the new game starts, so the plug-in already has it
        // when the save becomes ready.
        Set("Debug", "WriteDebugLog", debugLog);
        game.StartNewGame();
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        // Moves the player well away from the NPCs and points placed near the origin.
        MainGame.PlayerController.MovablePosition = new Vector3(-20, 0, -20);
        return game;
    }

    private static void Set(string section, string key, object value) =>
        Plugin.Instance.Config[new ConfigDefinition(section, key)].BoxedValue = value;

    private static void Points(params string[] ids)
    {
        // Points sit 2 units apart along x at z 10 in the player's scene, in the order given; for
        // example, the third id is at (4, 0, 10).
        for (int i = 0; i < ids.Length; i++)
            MainGame.WorldData.gdPointsData.scenePoints.Add(new GDPointData { Id = ids[i], Position = new Vector3(i * 2, 0, 10), GameSceneDataId = TaldatiaPlayer.SceneId });
    }

    /// <summary>An NPC in the world; with a group, a villager of that life-sim group.</summary>
    private static WgoData Npc(string id, Vector3 at, string group = null)
    {
        // Defined, as the game's own are, so the save keeps them.
        GameBalance.Me.wgoDefs.Add(new WGODef { id = id, npcLifeSimGroup = group, isMovable = true });
        if (group != null)
        {
            var life = MainGame.Instance.GameSave.npcLifeSimulatorData;
            // A group is created only once, so several villagers can share it.
            if (life.GetGroupById(group) == null) life.groups.Add(new NPCGroupPointOfInterestData(group));
        }
        MainGame.WorldData.AddWgoData(id, at, TaldatiaPlayer.SceneId, null, out WgoData npc, false);
        return npc;
    }

    private static void Grave(string id, Vector3 at)
    {
        GameBalance.Me.wgoDefs.Add(new WGODef { id = id });
        GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "body_corpse" });
        MainGame.WorldData.AddWgoData(id, at, TaldatiaPlayer.SceneId, null, out WgoData grave, false);
        // A one-slot inventory holding a corpse is what makes the grave count as filled.
        grave.inventory = Inventory.Create(1, false, null, id, null);
        grave.inventory.AddItemToInventory(new Item("body_corpse", 1), null);
    }

    private static void Complete(string questId) =>
        MainGame.Instance.GameSave.questSystemData.questCollection.quests.Add(new QuestData { id = questId, status = QuestStatus.Completed });

    /// <summary>Steps frames while the clock moves on to <paramref name="to"/>, a minute or so every ten frames.</summary>
    private static void Until(TestGame game, float to)
    {
        while (Clock.TimeOfDay < to)
        {
            // Each pass adds 0.0008 of a day, about 1.15 minutes, and is clamped so the clock
            // stops exactly at the target; going from 0.25 to 0.4 takes 188 passes, or 1880
            // frames.
            Clock.TimeOfDay = Mathf.Min(to, Clock.TimeOfDay + 0.0008f);
            game.Step(10);
        }
    }

    private static int Spawned => TaldatiaWorld.Objects(data => data.CustomTag == "taldatia_spawned_npc").Count();

    /// <summary>Days go by until the NPC has a run of a Living Town quest.</summary>
    private static void DaysUntilRun(TestGame game, string npcId)
    {
        // Gives up after 300 days; each day gets a step so the plug-in sees the change, and the
        // assert below reports the failure.
        for (int day = 0; day < 300 && !TaldatiaQuests.HasQuestRun(npcId); day++)
        {
            Clock.Day++;
            game.Step();
        }
        Assert.True(TaldatiaQuests.HasQuestRun(npcId));
    }

    /// <summary>Talks to each in turn until one offers the errand.</summary>
    private static WgoData Sender(TestGame game, params WgoData[] npcs) => npcs.First(npc =>
    {
        // NPCs are asked in the order given, and those after the first one offering the potion
        // errand are not talked to.
        npc.FireInteractionEvent();
        return game.Said().Any(line => line.Contains("Would you take this potion to"));
    });

    [Fact]
    public void HermLindaLarryAndTheAstrologerFollowTheirDaysAndGoBackWhenTheRoutineIsOff()
    {
        using TestGame game = Start();
        Points("RT_herm_spawn", "npc_sim_village_right_side_road_34", "npc_sim_village_right_side_03", "RT_larry_spawn",
            "port_astrologer_spawn", "RT_tavern_owner_spawn", "port_concert_linda_start", "port_concert_linda_spot");
        WgoData herm = Npc("npc_herm", new Vector3(0, 0, -3));
        // Larry and the astrologer start at their spawn points.
        Npc("npc_larry", new Vector3(6, 0, 10)).occupiedPointOfInterest = "RT_larry_spawn";
        Npc("npc_astrologer", new Vector3(8, 0, 10)).occupiedPointOfInterest = "port_astrologer_spawn";
        WgoData linda = Npc("npc_tavern_owner", new Vector3(10, 0, 10));
        // Starting at the default morning time and running to 0.4 means Herm's routine joins its
        // working block already under way.
        Until(game, 0.4f);
        Assert.Contains(_log, line => line.EndsWith("npc_herm: block working, joined late"));
        Assert.Contains(_log, line => line.Contains("Herm: Rolled"));
        Assert.Contains(_log, line => line.Contains("npc_larry: block day"));
        Assert.Contains(_log, line => line.Contains("npc_astrologer: the day's check is false"));
        Assert.Contains(_log, line => line.Contains("npc_tavern_owner: the day's check is false"));

        // Once the concert is over Linda plays at the concert spot late at night, and the player in her
        // zone hears the violin.
        Complete("27_port_astrologer_meet");
        Complete("29_port_linda_meet");
        Complete("68_port_concert_start");
        PlaylistController gameplay = LazyAudio.GetPlaylistControllers().Single(c => c.Id == "gameplay");
        // Adds a violin track to the gameplay playlist.
        gameplay.Playlist.tracks.Add(new Track { id = "violin", clip = new GameObject("clip") });
        var scene = MainGame.WorldData.GetGameSceneDataById(TaldatiaPlayer.SceneId);
        WgoData club = Npc("club_corner", new Vector3(30, 0, 30));
        // A world zone holding Linda and a club object, with the player placed beside the club.
        scene.worldZones.Add(new WorldZoneData { id = "club", wgoDataList = [linda.UniqueId, club.UniqueId] });
        MainGame.PlayerController.MovablePosition = new Vector3(20, 0, 20);
        // The next day starts just after midnight; after reaching 0.05, 600 more frames give Linda
        // time to reach her spot.
        Clock.Day++;
        Clock.TimeOfDay = 0.01f;
        Until(game, 0.05f);
        game.Step(600);
        Assert.Contains(_log, line => line.Contains("npc_astrologer: the day's check is true"));
        Assert.Contains(_log, line => line.Contains("npc_tavern_owner: block late"));
        Assert.True(LazyAudio.GetPlaylistControllers().Single(c => c.Id == "taldatia_music_violin").IsActive);

        // Turning the routine off sends Herm back to where he was added and stops the violin.
        Set("People", "DailyRoutine", false);
        game.Step();
        Assert.Equal(new Vector3(0, 0, -3), herm.Position);
        Assert.False(LazyAudio.GetPlaylistControllers().Single(c => c.Id == "taldatia_music_violin").IsActive);
    }

    [Fact]
    public void HermsStallIsShutOutsideHisHoursAndHeSaysWhy()
    {
        using TestGame game = Start(debugLog: false);
        WgoData herm = Npc("npc_herm", Vector3.zero);
        GameBalance.Me.wgoDefs.Add(new WGODef { id = "npc_herm", isMovable = true });
        var shop = LazyUI.GetWindow<UIVendorWindow>();
        var data = new UIVendorWindowData { Vendor = herm };

        // 0.2 of a day is 4:48, before six in the morning; 0.5 is noon.
        Clock.TimeOfDay = 0.2f;
        shop.Open(data);
        Assert.False(shop.IsShown);
        Assert.Equal(["npc_herm: My stall is closed for the night. Come back after six in the morning."], game.Said());
        Clock.TimeOfDay = 0.5f;
        shop.Open(data);
        Assert.True(shop.IsShown);
        // With the debug log off, no Debug-level lines are written.
        Assert.DoesNotContain(_log, line => line.StartsWith("Debug"));
    }

    [Fact]
    public void VisitorsComeByGratitudeInGroupsStayHomeInAStormAreSentAwayBeforeASaveAndLeaveByTheAfternoon()
    {
        using TestGame game = Start();
        Points("donkey_01", "donkey_04");
        // Four villagers in the villagers_day_all group, away at x 50.
        for (int i = 0; i < 4; i++) Npc("villager_" + i, new Vector3(50, 0, i), "villagers_day_all");
        // Funerals are off so the grave visit comes from a visitor and not a funeral.
        Set("Crowds", "Funerals", false);
        Grave("grave_1", new Vector3(4, 0, 6));
        TaldatiaItems.GiveToPlayer(new Item(TaldatiaGameIds.Items.TownGratitude, 70));
        Clock.Day++;
        game.Step();
        Assert.Contains(_log, line => line.EndsWith("town gratitude 70, 4 visitor(s) today."));
        // Changing a crowd setting mid-day recounts the day's visitors and logs the change.
        Set("Crowds", "MaximumChurchVisitors", 1);
        Assert.Contains(_log, line => line.EndsWith("the settings changed, 2 more visitor(s) today."));

        Until(game, 0.4f);
        // Two visitors arrive at donkey_01 and are spawned, and one visits the grave.
        Assert.Equal(2, _log.Count(line => line.Contains("arrives at donkey_01")));
        Assert.Equal(2, Spawned);
        Assert.Contains(_log, line => line.Contains("visits the grave at (4.0, 6.0)"));
        // Saving sends the spawned visitors away, so none remain.
        game.Save("visits");
        Assert.Equal(0, Spawned);

        Clock.Day++;
        Clock.TimeOfDay = 0.25f;
        // In a storm with a minimum of 30, the day counts 30 visitors but fewer than that arrive.
        Clock.weather = "Storm";
        Set("Crowds", "MinimumChurchVisitors", 30);
        _log.Clear();
        Until(game, 0.55f);
        Assert.Contains(_log, line => line.EndsWith("30 visitor(s) today."));
        Assert.Contains(_log, line => line.Contains("stay home in the Storm"));
        Assert.True(_log.Count(line => line.Contains("arrives at donkey_01")) < 30);
        // By 0.75 all visitors have left.
        Until(game, 0.75f);
        Assert.Equal(0, Spawned);

        // Day 6 is Wrath, the sermon day: half again the crowd that gratitude 70 brings at 35 a visitor.
        Set("Crowds", "GratitudePerVisitor", 35);
        Set("Crowds", "MinimumChurchVisitors", 2);
        Set("Crowds", "MaximumChurchVisitors", 30);
        Clock.Day = 6;
        Clock.TimeOfDay = 0.25f;
        game.Step();
        Assert.Contains(_log, line => line.EndsWith(", the sermon day, 3 visitor(s) today."));
    }

    [Fact]
    public void ANewlyFilledGraveGetsAFuneralWithSpeechesInTheChurchAndEveryoneAtTheGraveKeptInTheSave()
    {
        using TestGame game = Start();
        Points("donkey_01", "donkey_04", "base_god_church_player", "church_parishioner_1", "church_parishioner_2",
            "church_parishioner_3", "crossroad_chor_player_01", "base_ceremony_nun_church_02");
        // The church entry and exit are added as world objects like the NPCs.
        Npc("tp_RT_church_enter", new Vector3(3, 0, 8));
        Npc("tp_RT_church_exit", new Vector3(3, 0, 12));
        for (int i = 0; i < 4; i++) Npc("villager_" + i, new Vector3(50, 0, i), "villagers_day_all");
        // Logged before any grave exists: no filled graves yet, so none gets a funeral.
        Assert.Contains(_log, line => line.EndsWith("funeral, 0 grave(s) already filled in, so none of them gets one."));
        Grave("grave_1", new Vector3(8, 0, 5));

        // What the funerals have seen is kept in the save: after loading, the grave is still new.
        SaveSlotData slot = game.Save("funeral");
        game.Leave();
        game.Continue(slot);
        Clock.Day++;
        // The next day runs from 0.1 to 0.7, covering the whole funeral.
        Clock.TimeOfDay = 0.1f;
        Until(game, 0.7f);
        Assert.Contains(_log, line => line.EndsWith("funeral, a new grave at (8.0, 5.0) gets one today."));
        // The three mourners each speak at the choir, leave for the grave, and look at it, and
        // then the funeral ends.
        Assert.Contains(_log, line => line.Contains("funeral, 3 mourner(s) come in groups of"));
        Assert.Equal(3, _log.Count(line => line.Contains("speaks at the choir")));
        Assert.Contains(_log, line => line.EndsWith("funeral, the speaking is over and 3 leave the church for the grave."));
        Assert.Equal(3, _log.Count(line => line.Contains("looks at the grave")));
        Assert.Contains(_log, line => line.EndsWith("funeral, everyone has looked at the grave, so it is over."));
    }

    [Fact]
    public void AVillagerAsksForAKnownDishPaysItsPriceForItAndTheRequestExpiresOrIsCancelled()
    {
        using TestGame game = Start();
        WgoData villager = Npc("villager_1", new Vector3(3, 0, 3), "villagers_day_all");
        // Soup has a price of 12 and an energy use effect, and its craft is unlocked in
        // kitchen_oven, which makes it a dish the villager can ask for.
        GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "soup", price = 12, gameResOnUse = { new ItemUseEffect { name = "energy", value = 5 } } });
        GameBalance.Me.craftDefs.Add(new CraftDef { id = "soup_craft", craftIn = { "kitchen_oven" }, outputItems = { chanceOutputItems = { new ChanceOutputItem { id = "soup" } } } });
        MainGame.Instance.GameSave.knowledgeSystem.unlockedCrafts.Add("soup_craft");
        DaysUntilRun(game, "villager_1");
        HUD hud = LazyUI.Get<HUD>();
        // The marker appears only once OfferMarkers is on and a step has passed.
        Assert.False(hud.HasWorkInteractionEvent(villager));
        Set("Requests", "OfferMarkers", true);
        game.Step();
        Assert.True(hud.HasWorkInteractionEvent(villager));

        villager.FireInteractionEvent();
        Assert.Equal(["villager_1: I can't stop thinking about soup. Could you cook one for me?"], game.Said());
        TestGame.Pick("I'll cook it for you.");
        game.Said();
        TaldatiaItems.GiveToPlayer(new Item("soup", 1));
        game.Step(61);
        villager.FireInteractionEvent();
        Assert.Equal(["villager_1: Did you bring the soup?"], game.Said());
        TestGame.Pick("Here it is.");
        game.Said();
        // Handing over the soup pays its price of 12 and ends the quest run.
        Assert.Equal(12, MainGame.PlayerData.GetRes("money"));
        Assert.False(TaldatiaQuests.HasQuestRun("villager_1"));

        DaysUntilRun(game, "villager_1");
        // Seven days later the next request is canceled, with the exact quest log line.
        Clock.Day += 7;
        game.Step();
        Assert.Contains("Info TaldatiaQuests|Quest 'taldatia_living_town_request' was canceled (ran out after 7 days).", _log);
        DaysUntilRun(game, "villager_1");
        // Turning VillagerRequests off removes a running request at once.
        Set("Requests", "VillagerRequests", false);
        Assert.False(TaldatiaQuests.HasQuestRun("villager_1"));
    }

    [Fact]
    public void ASenderHandsOverAParcelTheRecipientPaysAndALapsedErrandChargesItsPrice()
    {
        using TestGame game = Start();
        WgoData villager = Npc("villager_1", new Vector3(3, 0, 3), "villagers_day_all");
        WgoData townie = Npc("townie_1", new Vector3(6, 0, 3), "town_A1_day_all");
        GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "heal_potion", price = 20 });
        MainGame.PlayerData.AddRes("money", 50);
        // The notificator's private shown list is read to check the message below.
        var notes = AccessTools.Field(typeof(UINotificator), "shown");

        DaysUntilRun(game, "villager_1");
        // Either NPC may be the sender; the recipient is always the other one.
        WgoData sender = Sender(game, villager, townie), recipient = sender == villager ? townie : villager;
        TestGame.Pick("I'll take it.");
        game.Said();
        Assert.Contains(MainGame.PlayerData.Inventory.Data.Inventory, item => item.id == "heal_potion");
        game.Step(61);
        Assert.True(LazyUI.Get<HUD>().HasWorkInteractionEvent(recipient));
        recipient.FireInteractionEvent();
        game.Said();
        TestGame.Pick("I have a parcel for you.");
        game.Said();
        // The recipient pays the potion's price of 20, so money goes from 50 to 70.
        Assert.Equal(70, MainGame.PlayerData.GetRes("money"));

        DaysUntilRun(game, "villager_1");
        Sender(game, villager, townie);
        TestGame.Pick("I'll take it.");
        game.Said();
        // Seven days without delivery lapse the errand and charge the price back, so money goes
        // from 70 to 50.
        Clock.Day += 7;
        game.Step();
        Assert.Equal(50, MainGame.PlayerData.GetRes("money"));
        Assert.Contains("The parcel was never delivered. You paid its price.", (List<string>)notes.GetValue(LazySingleton<UINotificator>.Instance));
    }
}

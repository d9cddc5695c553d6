/*
 * Tests two tweaks against a fresh game: offering bait kept in bags for fishing, and bringing
 * fight rewards to the player when sleep begins. Each test builds its items, scenes and drops by
 * hand, calls the game's code directly, then turns the tweak off through the plugin's config to
 * see the plain behaviour.
 */
using BepInEx.Configuration;
using Taldatia.GraveyardKeeperTwo.VanillaTweaks;
using UnityEngine;
using Xunit;

namespace Taldatia.Tests;

public class VanillaTweaksTests
{
    /// <summary>
    /// Writes through BoxedValue on the entry in the Tweaks section, so a test can switch a tweak
    /// by its key alone.
    /// </summary>
    private static void Set(string key, bool value) =>
        Plugin.Instance.Config[new ConfigDefinition("Tweaks", key)].BoxedValue = value;

    [Fact]
    public void BaitInABagIsOfferedForFishingButNotBaitInABagInsideABag()
    {
        using var game = new TestGame();
        game.StartNewGame();
        GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "worm", type = ItemType.BAIT });
        GameBalance.Me.itemDefinitions.Add(new ItemDef { id = "bag", type = ItemType.BAG });
        var bag = new Item("bag", 1);
        var worm = new Item("worm", 3);
        var innerBag = new Item("bag", 1);
        var deepWorm = new Item("worm", 1);
        innerBag.Inventory.Add(deepWorm);
        bag.Inventory.Add(worm);
        bag.Inventory.Add(innerBag);
        MainGame.PlayerData.Inventory.Data.Inventory.Add(bag);

        var baits = new List<Item>();
        new FishingDef().GetAvailableBaits(baits);
        // Only the worm in the top bag is offered; the worm inside the inner bag is not, so the
        // search goes one bag deep.
        Assert.Equal([worm], baits);

        Set("BaitInBags", false);
        baits.Clear();
        new FishingDef().GetAvailableBaits(baits);
        // With the tweak off nothing is offered, since the inventory holds no loose bait.
        Assert.Empty(baits);
    }

    [Fact]
    public void FightRewardsLyingAnywhereAreBroughtBesideThePlayerWhenSleepStarts()
    {
        using var game = new TestGame();
        game.StartNewGame();
        GameBalance.Me.fightDefinitions.Add(new FightDefinition { id = "bats", rewards = { new Item("bat_wing", 1) } });
        var swamp = new GameSceneData { id = "swamp" };
        MainGame.WorldData.gameSceneDataList.Add(swamp);
        swamp.droppedItems.Add(new DropData(new Item("bat_wing", 2), Vector3.zero, "swamp"));
        var stone = new DropData(new Item("stone", 1), Vector3.zero, "swamp");
        swamp.droppedItems.Add(stone);
        MainGame.PlayerController.MovablePosition = new Vector3(5, 0, 5);

        // Only bat_wing is a fight reward here. The stone lying in the same scene is not a reward,
        // so it stays.
        GlobalEventsSystem.FireTrigger(GlobalEventsSystem.Event.Type.QEventSleep, "");

        Assert.Equal([stone], swamp.droppedItems);
        DropData moved = Assert.Single(MainGame.WorldData.GetGameSceneDataById("graveyard").droppedItems);
        Assert.Equal(("bat_wing", 2), (moved.Id, moved.Count));
        // The player stands at (5, 0, 5) and the wing lands at (6, 0, 5), one unit further along x
        // in the graveyard scene, with its count of 2 kept.
        Assert.Equal(new Vector3(6, 0, 5), moved.Position);
    }

    [Fact]
    public void WithRecoveryOffRewardsStayWhereTheyLie()
    {
        using var game = new TestGame();
        game.StartNewGame();
        GameBalance.Me.fightDefinitions.Add(new FightDefinition { id = "bats", rewards = { new Item("bat_wing", 1) } });
        var swamp = new GameSceneData { id = "swamp" };
        MainGame.WorldData.gameSceneDataList.Add(swamp);
        var wing = new DropData(new Item("bat_wing", 2), Vector3.zero, "swamp");
        swamp.droppedItems.Add(wing);

        Set("RecoverBattleRewards", false);
        GlobalEventsSystem.FireTrigger(GlobalEventsSystem.Event.Type.QEventSleep, "");

        Assert.Equal([wing], swamp.droppedItems);
    }
}

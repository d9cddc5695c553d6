/*
 * Checks how plugin data and mod content travel with saves. The first test shows per-save data
 * returning with its own slot while shared data lives in one file read and written by every game.
 * The second runs three games in turn, with the mod, without it, then with it again, carrying the
 * saves folder across by moving it aside between them. It shows a mod's item, station and quest
 * are written only to the companion .taldatia.json file beside the save, are gone from play while
 * the mod is away, and come back with it.
 */
using LazyBearTechnology;
using Newtonsoft.Json.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Taldatia.Tests.SavesMod;
using UnityEngine;
using Xunit;

namespace Taldatia.Tests;

public class SaveTests
{
    [Fact]
    public void APlugInsDataComesBackWithItsSaveAndGlobalDataIsSharedByAll()
    {
        using var game = new TestGame(typeof(SavesPlugin).Assembly);
        SavesPlugin plugin = SavesPlugin.Instance;
        game.StartNewGame();
        plugin.Note.Current.Text = "first";
        plugin.Shared.Current.Text = "shared";
        SaveSlotData first = game.Save("first");
        game.Leave();

        game.StartNewGame();
        // A new game starts the per-save note empty rather than carrying over "first".
        Assert.Equal("", plugin.Note.Current.Text);
        plugin.Note.Current.Text = "second";
        plugin.Shared.Current.Text = "changed";
        game.Save("second");
        game.Leave();

        game.Continue(first);
        Assert.Equal("first", plugin.Note.Current.Text);
        // Loaded records only the slot that was continued, while Saving counts both saves.
        Assert.Equal(["first"], plugin.Loaded);
        Assert.Equal(2, plugin.Saving);
        // The shared file keeps the last value written, "changed", although the game was continued
        // from the first save.
        Assert.Equal("changed", (string)JObject.Parse(File.ReadAllText(plugin.Shared.FilePath))["Taldatia.Tests.Saves.shared"]["Text"]);
    }

    /// <summary>
    /// Static so the quest built inside StartWith can be reached by the test that calls it.
    /// </summary>
    private static TaldatiaQuest _quest;

    /// <summary>Starts a game whose balance has wood and the workbench a station copies; with the mod, its gem, still and quest.</summary>
    private static TestGame StartWith(bool mod)
    {
        var game = mod ? new TestGame(typeof(SavesPlugin).Assembly) : new TestGame();
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        // The balance is replaced with a minimal set: wood, one base quest, and the workbench defs
        // the station copies.
        GameBalance.Me = new GameBalance
        {
            itemDefinitions = { new ItemDef { id = "wood" } },
            questDefs = { new QuestDef { id = "bury_the_dead" } },
            wgoDefs = { new WGODef { id = "woodworking_workbench_1" }, new WGODef { id = "woodworking_workbench_1_place" } },
            buildingDefs = { new BuildingDef { id = "woodworking_workbench_1_place_p" }, new BuildingDef { id = "woodworking_workbench_1_r" },
                new BuildingDef { id = "woodworking_workbench_1_place_r" } },
        };
        GameBalance.LoadGameBalance();
        if (mod)
        {
            SavesPlugin plugin = SavesPlugin.Instance;
            plugin.Balance.Add(new ItemDef { id = "taldatia_gem" });
            // The still's model is built from a blank 50-by-30 image.
            TaldatiaModel model = plugin.Models.Build("still", f => f.Block(new Texture2D(50, 30, TextureFormat.RGBA32, false).EncodeToPNG(), 0, 0, 0, 20));
            // The station gets storage for 2 slots, matching the inventory created for the still
            // below.
            plugin.Stations.Add("taldatia_still", "Still", "", s => s.Model(model).Storage(2));
            _quest = plugin.Quests.Add("taldatia_find_gem", "herm", "Find the gem", q => q.ReadyByCode());
        }
        return game;
    }

    [Fact]
    public void AModsItemStationAndQuestStayOutOfTheGameSaveAndWaitInTheTaldatiaFileWhileTheModIsAway()
    {
        // A unique temp path keeps the saves folder between the three games.
        string kept = Path.Combine(Path.GetTempPath(), "taldatia-kept-" + Guid.NewGuid().ToString("N"));
        var stood = new Vector3(3, 0, 4);
        SaveSlotData slot;
        using (TestGame game = StartWith(mod: true))
        {
            game.StartNewGame();
            MainGame.PlayerData.inventory.AddItemToInventory(new Item("taldatia_gem", 1), null);
            // The still stands at (3, 0, 4) in the graveyard, and that position is checked later.
            MainGame.WorldData.AddWgoData("taldatia_still", stood, "graveyard", null, out WgoData still, false);
            still.inventory = Inventory.Create(2, false, null, "taldatia_still", null);
            still.inventory.AddItemToInventory(new Item("wood", 5), null);
            _quest.Start();
            slot = game.Save("mods");
            string written = File.ReadAllText(MainGame.SavePath(slot)), file = File.ReadAllText(MainGame.SavePath(slot) + ".taldatia.json");
            // Each mod id is in the companion file and nowhere in the main save.
            Assert.All(["taldatia_gem", "taldatia_still", "taldatia_find_gem"], id => Assert.True(!written.Contains(id) && file.Contains(id), id));
            Assert.Contains("bury_the_dead", written);
            Assert.Same(still, Assert.Single(TaldatiaWorld.FindAll("taldatia_still")));
            // The folder is moved aside while this game is still open, and moved back only once
            // the next game exists.
            Directory.Move(MainGame.SavesFolder, kept);
        }

        using (TestGame game = StartWith(mod: false))
        {
            Directory.Move(kept, MainGame.SavesFolder);
            game.Continue(slot);
            Assert.Empty(TaldatiaWorld.FindAll("taldatia_still"));
            Assert.DoesNotContain(MainGame.PlayerData.inventory.Data.Inventory, item => item.id == "taldatia_gem");
            Assert.Null(TaldatiaQuests.StatusOf("taldatia_find_gem"));
            // Without the mod the still is gone, but its 5 wood are dropped on the ground where it
            // stood.
            DropData wood = Assert.Single(MainGame.WorldData.GetGameSceneDataById("graveyard").droppedItems);
            Assert.Equal(("wood", 5, stood), (wood.Id, wood.Count, wood.Position));
            // Saved again without the mod; the third game shows the companion file still holds the
            // mod's content.
            slot = game.Save("mods");
            Directory.Move(MainGame.SavesFolder, kept);
        }

        using (TestGame game = StartWith(mod: true))
        {
            Directory.Move(kept, MainGame.SavesFolder);
            game.Continue(slot);
            WgoData still = Assert.Single(TaldatiaWorld.FindAll("taldatia_still"));
            // The still returns empty, since its wood was already dropped while the mod was away.
            Assert.Equal((stood, 0), (still.Position, still.inventory.Data.Inventory.Count));
            Assert.Contains(MainGame.PlayerData.inventory.Data.Inventory, item => item.id == "taldatia_gem");
            Assert.Equal(QuestStatus.InProgress, _quest.Status);
        }
    }
}

/*
 * Tests the content helpers that the test plug-ins ContentPlugin and ListenerPlugin use. They
 * cover balance entries, sprites, texts and language files, music, mod events, models, techs and
 * stations. Each test starts a TestGame, registers content through a plug-in, and checks it
 * through the game's own lookups: GameBalance, LLBase, the sprite collection, LazyAudio and
 * WgoPartPool. Several then dispose the game to show that everything is undone. GameBalance.Me and
 * the LLBase table are static and shared, so tests replace them before use.
 */
using BepInEx;
using BepInEx.Bootstrap;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;
using HarmonyLib;
using Xunit;

namespace Taldatia.Tests;

public class ContentTests
{
    /// <summary>
    /// Replaces GameBalance.Me with a fresh balance holding only the given item and WGO defs,
    /// ignoring other types. LoadGameBalance is where the plug-ins' registered entries get applied
    /// to it.
    /// </summary>
    private static GameBalance LoadBalance(params BalanceBaseObject[] defs)
    {
        GameBalance.Me = new GameBalance();
        foreach (BalanceBaseObject def in defs)
        {
            if (def is ItemDef item) GameBalance.Me.itemDefinitions.Add(item);
            if (def is WGODef wgo) GameBalance.Me.wgoDefs.Add(wgo);
        }
        GameBalance.LoadGameBalance();
        return GameBalance.Me;
    }

    private static void LoadLanguage(string language = "en", Dictionary<string, string> texts = null) =>
        new LLBase(language, texts ?? new Dictionary<string, string>()).InitHashDictionary();

    [Fact]
    public void BalanceEntriesAreInEveryLoadedBalanceAndGoWithThePlugin()
    {
        var game = new TestGame(typeof(ContentPlugin).Assembly);
        ContentPlugin plugin = ContentPlugin.Instance;
        // The spirit is copied from embalm_white:1 and then edited. With the base at whiteSkulls 3
        // and redSkulls 1, the copy ends at (0, 1), while the base keeps 3.
        plugin.Balance.AddItem("embalm_white:1", "spirit", "Spirit", "A solution.", "spirit_icon", item => item.whiteSkulls = 0);
        plugin.Balance.AddCopy<WGODef>("tool_rack", "rack_copy", def => def.inventorySize = 8);
        plugin.Balance.Add(new PerkDef { id = "calm" });
        // The second action undoes the first. Each load starts from a fresh tool_rack of 4, so it
        // reads 6 both times, never 8.
        plugin.Balance.Edit<WGODef>("tool_rack", def => def.inventorySize += 2, def => def.inventorySize -= 2);
        // The game's soil, replaced by one plug-in and that one by another: each undo brings back the one before.
        plugin.Balance.Add(new ItemDef { id = "soil", price = 20 });
        // The listener's soil at 30 is registered last and wins. The returned handle is kept so
        // the test can undo just this entry.
        IDisposable otherSoil = ListenerPlugin.Instance.Balance.Add(new ItemDef { id = "soil", price = 30 });
        LoadLanguage();

        // The loop runs twice, so the entries must reach every newly loaded balance, not only the
        // first.
        for (int load = 0; load < 2; load++)
        {
            GameBalance balance = LoadBalance(new ItemDef { id = "embalm_white:1", whiteSkulls = 3, redSkulls = 1 },
                new WGODef { id = "tool_rack", inventorySize = 4 }, new ItemDef { id = "soil", price = 10 });
            ItemDef spirit = balance.GetDataOrNull<ItemDef>("spirit");
            Assert.Equal((0, 1, "spirit_icon"), (spirit.whiteSkulls, spirit.redSkulls, spirit.customIconId));
            Assert.Equal(3, balance.GetDataOrNull<ItemDef>("embalm_white:1").whiteSkulls);
            Assert.Equal(8, balance.GetDataOrNull<WGODef>("rack_copy").inventorySize);
            Assert.Equal(6, balance.GetDataOrNull<WGODef>("tool_rack").inventorySize);
            Assert.NotNull(balance.GetDataOrNull<PerkDef>("calm"));
            Assert.Equal(30, balance.GetDataOrNull<ItemDef>("soil").price);
        }
        // Loading the already edited balance again still gives 6, not 8, so the edit isn't applied
        // twice to the same def.
        GameBalance.LoadGameBalance();
        Assert.Equal(6, GameBalance.Me.GetDataOrNull<WGODef>("tool_rack").inventorySize);
        // The name and description are served under the item id and the id with "_d" appended.
        Assert.Equal(("Spirit", "A solution."), (LLBase.L("spirit"), LLBase.L("spirit_d")));
        otherSoil.Dispose();
        // Removing the later soil brings back ContentPlugin's price of 20, not the game's 10.
        Assert.Equal(20, GameBalance.Me.GetDataOrNull<ItemDef>("soil").price);

        // Disposing the game unloads the plug-in. Copies and new defs go, the edit is undone
        // (tool_rack back to 4), the soil falls back to the game's 10, and the text is removed.
        game.Dispose();
        Assert.Null(GameBalance.Me.GetDataOrNull<ItemDef>("spirit"));
        Assert.Null(GameBalance.Me.GetDataOrNull<WGODef>("rack_copy"));
        Assert.Null(GameBalance.Me.GetDataOrNull<PerkDef>("calm"));
        Assert.Equal(4, GameBalance.Me.GetDataOrNull<WGODef>("tool_rack").inventorySize);
        Assert.Equal(10, GameBalance.Me.GetDataOrNull<ItemDef>("soil").price);
        Assert.False(LLBase.HasL("spirit"));
    }
}

public class ContentPresentationTests
{
    /// <summary>
    /// Encodes a blank square texture. Its width shows which sprite the lookup returns.
    /// </summary>
    private static byte[] Png(int size) => new Texture2D(size, size, TextureFormat.RGBA32, false).EncodeToPNG();

    private static Dictionary<string, Sprite> GameSprites => LazySingletonSO<EasySpritesCollection>.Instance.sprites;

    [Fact]
    public void SpritesAreFoundByTheGamesIconLookupUntilThePluginUnloads()
    {
        var game = new TestGame(typeof(ContentPlugin).Assembly);
        // The game's own bars_flag is placed first. The plug-in then adds one under the same name,
        // and after unloading, the original object must be back.
        Sprite flag = GameSprites["bars_flag"] = Sprite.Create(new Texture2D(3, 3, TextureFormat.RGBA32, false), new Rect(0, 0, 3, 3), Vector2.zero);
        ContentPlugin.Instance.Sprites.Add("bars_flag", Png(4));
        ContentPlugin.Instance.Sprites.Add("taldatia_ghost", Png(4), TaldatiaSpriteKind.Item);
        // A second taldatia_ghost of 2 px replaces the 4 px one. Disposing its handle brings back
        // the 4 px sprite.
        IDisposable second = ContentPlugin.Instance.Sprites.Add("taldatia_ghost", Png(2));
        // Embedded sprites are registered under the file name without its extension, so
        // "taldatia_blank.png" becomes "taldatia_blank".
        ContentPlugin.Instance.Sprites.AddEmbedded("taldatia_blank.png");

        Assert.Equal(2, LazySingletonSO<EasySpritesCollection>.Instance.GetSprite("taldatia_ghost").texture.width);
        second.Dispose();
        Assert.Equal(4, LazySingletonSO<EasySpritesCollection>.Instance.GetSprite("taldatia_ghost").texture.width);
        Assert.True(LazySingletonSO<EasySpritesCollection>.Instance.HasSprite("taldatia_blank"));
        // Three bytes are not a PNG, so the add throws rather than registering a broken sprite.
        Assert.Throws<ArgumentException>(() => ContentPlugin.Instance.Sprites.Add("broken", [1, 2, 3]));

        game.Dispose();
        Assert.False(GameSprites.ContainsKey("taldatia_ghost") || GameSprites.ContainsKey("taldatia_blank"));
        Assert.Same(flag, GameSprites["bars_flag"]);
    }

    [Fact]
    public void TextsAndLanguageFilesReachTheGamesTableAlsoAfterItIsRebuilt()
    {
        using var game = new TestGame();
        // The game's own table: game_name is used by a reference below, and game_smith checks that
        // a plug-in text can't replace a game text for good.
        new LLBase("en", new Dictionary<string, string> { ["game_name"] = "Keeper", ["game_smith"] = "Blacksmith Fred" }).InitHashDictionary();
        string folder = Path.Combine(Paths.PluginPath, "Content");
        Directory.CreateDirectory(Path.Combine(folder, "lang"));
        // Copies the plug-in assembly into its own folder with a lang folder, so Chainloader.Start
        // loads it from there like an installed plug-in.
        File.Copy(typeof(ContentPlugin).Assembly.Location, Path.Combine(folder, "Taldatia.Tests.ContentPlugins.dll"));
        // The English file uses the three markers: (*coin*) for a sprite, #(who) for another text
        // and @(Interact) for an input prompt.
        File.WriteAllText(Path.Combine(folder, "lang", "en.json"), "{\"greeting\": \"(*coin*) Hello #(who), press @(Interact)\", \"bye\": \"Bye\"}");
        File.WriteAllText(Path.Combine(folder, "lang", "de.json"), "{\"greeting\": \"Hallo #(who)\"}");
        string seenInAwake = null;
        // Captures the greeting during the plug-in's Awake, showing the language files are read
        // before Awake runs. The hook is cleared in finally so other tests don't see it.
        ContentPlugin.Awakes = plugin => seenInAwake = plugin.Text.Get("greeting");
        try
        {
            Chainloader.Start(folder);
        }
        finally
        {
            ContentPlugin.Awakes = null;
        }
        // Worked through: "#(who)" becomes "#(game_name)" and then "Keeper", and (*coin*) becomes
        // a sprite tag. @(Interact) is left as written here.
        ContentPlugin.Instance.Text.Add("who", "#(game_name)");
        // Added and disposed at once, so the game's "Blacksmith Fred" stays.
        ContentPlugin.Instance.Text.Add("game_smith", "Smith").Dispose();

        Assert.StartsWith("<sprite name=\"coin\"> Hello", seenInAwake);
        Assert.Equal("<sprite name=\"coin\"> Hello Keeper, press @(Interact)", LLBase.L("greeting"));
        Assert.Equal("Blacksmith Fred", LLBase.L("game_smith"));
        // Rebuilding the table in German uses de.json with "Hüter" for game_name. "bye", which
        // de.json lacks, falls back to the English "Bye".
        new LLBase("de", new Dictionary<string, string> { ["game_name"] = "Hüter" }).InitHashDictionary();
        Assert.Equal(("Hallo Hüter", "Bye"), (LLBase.L("greeting"), LLBase.L("bye")));
        // French has no file, so the greeting falls back to English.
        new LLBase("fr", new Dictionary<string, string>()).InitHashDictionary();
        Assert.StartsWith("<sprite name=\"coin\"> Hello", LLBase.L("greeting"));
    }

    [Fact]
    public void MusicPlaysOverTheGamesUntilDisposedOrTheSessionEnds()
    {
        using var game = new TestGame(typeof(ContentPlugin).Assembly);
        game.StartNewGame();
        PlaylistController gameplay = LazyAudio.GetPlaylistControllers().Single(c => c.Id == "gameplay");
        // Adds a track named theme to the gameplay playlist, so PlayMusic can find a clip by that
        // id.
        gameplay.Playlist.tracks.Add(new Track { id = "theme", clip = new GameObject("clip") });
        TaldatiaPluginAudio audio = ContentPlugin.Instance.Audio;

        // Playing music creates a controller named after the track, makes it active and pauses the
        // gameplay playlist. Disposing the handle reverses both.
        IDisposable music = audio.PlayMusic("theme");
        PlaylistController played = LazyAudio.GetPlaylistControllers().Single(c => c.Id == "taldatia_music_theme");
        Assert.True(played.IsActive && gameplay.IsPaused);
        music.Dispose();
        Assert.False(played.IsActive || gameplay.IsPaused);
        // An unknown track creates no controller.
        audio.PlayMusic("no_such_track");
        Assert.DoesNotContain(LazyAudio.GetPlaylistControllers(), c => c.Id == "taldatia_music_no_such_track");

        audio.PlayMusic("theme");
        audio.PlaySound("bell");
        // Destroying the main game's object ends the session. The destroy takes effect within the
        // stepped frames, after which the music must have stopped and gameplay resumed.
        UnityEngine.Object.Destroy(MainGame.Instance.gameObject);
        game.Step(2);
        Assert.False(played.IsActive || gameplay.IsPaused);
        // Sounds are recorded in LazyAudio.PlayedSounds, so the last entry shows the bell went
        // through.
        Assert.Equal("bell", LazyAudio.PlayedSounds.Last());
    }

    [Fact]
    public void ModEventsReachOtherPluginsAndTheBuildingMoverIsRepublished()
    {
        using var game = new TestGame(typeof(ContentPlugin).Assembly);
        var heard = new List<string>();
        // One event reaches three kinds of listener. The typed listener receives the payload
        // converted into Payload, the string listener gets the JSON text, and the listener with no
        // arguments only hears that the event happened.
        ListenerPlugin.Instance.ModEvents.Listen<Payload>("ripe", payload => heard.Add("typed " + payload.Crop));
        ListenerPlugin.Instance.ModEvents.Listen("ripe", (string json) => heard.Add("json " + json.Contains("pumpkin")));
        ListenerPlugin.Instance.ModEvents.Listen("moved", () => heard.Add("moved"));
        ContentPlugin.Instance.ModEvents.Publish("ripe", new { Crop = "pumpkin" });

        var mover = new List<Action<string, string>>();
        // Sets the AppDomain slot with an onMoved list. After a step a hook has been added to it,
        // because calling that hook leads to the "moved" event being heard.
        AppDomain.CurrentDomain.SetData("gk2.movebuilding.v1", new Dictionary<string, object> { ["onMoved"] = mover });
        game.Step();
        mover.ForEach(hook => hook("grave_1", "grave_2"));
        // Clearing the slot and stepping removes the hook from the list, which the final
        // Assert.Empty checks.
        AppDomain.CurrentDomain.SetData("gk2.movebuilding.v1", null);
        game.Step();

        // The order matches the typed listener, the JSON listener, then the move event raised by
        // the hook.
        Assert.Equal(["typed pumpkin", "json True", "moved"], heard);
        Assert.Empty(mover);
    }

    public sealed class Payload
    {
        public string Crop;
    }
}

public class ContentModelTests
{
    private static byte[] Png(int width, int height) => new Texture2D(width, height, TextureFormat.RGBA32, false).EncodeToPNG();

    [Fact]
    public void AModelBuiltFromPicturesIsServedWhenTheGameLoadsItsPart()
    {
        var game = new TestGame(typeof(ContentPlugin).Assembly);
        game.StartNewGame();
        TaldatiaPluginModels models = ContentPlugin.Instance.Models;
        // Each face is given a picture or a sprite id plus a position. Two faces here give two
        // mesh renderers below, and a model with no faces throws.
        TaldatiaModel box = models.Build("crate", faces => faces.Front(Png(50, 30), 0, 0, 0).Top("taldatia_blank", 0, 30, 0));
        models.AddPart("taldatia_crate", box);
        Assert.Throws<InvalidOperationException>(() => models.Build("empty", _ => { }));

        var pool = new GameObject("pool").AddComponent<WgoPartPool>();
        // The part is fetched the way the game loads parts, through WgoPartPool's addressable key.
        // After unloading, the same key gives null.
        GameObject part = pool.LoadPrefabAsync(WgoPartPool.GetAddressableKey("taldatia_crate")).Result;
        Assert.Equal(2, part.GetComponentsInChildren<MeshRenderer>(true).Length);

        game.Dispose();
        Assert.Null(pool.LoadPrefabAsync(WgoPartPool.GetAddressableKey("taldatia_crate")).Result);
    }
}

public class ContentTechAndStationTests
{
    private static byte[] Png(int width, int height) => new Texture2D(width, height, TextureFormat.RGBA32, false).EncodeToPNG();

    /// <summary>
    /// posX and posY are set by reflection through Harmony's Traverse.
    /// </summary>
    private static TechDef Tech(string id, float x, float y)
    {
        var tech = new TechDef { id = id };
        Traverse.Create(tech).Field("posX").SetValue(x);
        Traverse.Create(tech).Field("posY").SetValue(y);
        return tech;
    }

    [Fact]
    public void ATechSitsAfterItsParentsWithItsCostUnlessItsSpotIsTaken()
    {
        using var game = new TestGame(typeof(ContentPlugin).Assembly);
        GameBalance.Me = new GameBalance { techDefs = { Tech("carpentry", 1, 1), Tech("masonry", 2, 3) } };
        GameBalance.LoadGameBalance();
        TaldatiaPluginTechs techs = ContentPlugin.Instance.Techs;
        // Placed at (1, 2) after carpentry with a red cost of 3. The def then lists carpentry as
        // its parent, holds that position and price, and appears among carpentry's children.
        techs.Add("taldatia_infusion", "Infusion", t => t.Tab(TechTreeTab.Downwards).At(1, 2).After("carpentry").Cost(red: 3));
        // Position (2, 3) is already taken by masonry, so this tech is never added.
        techs.Add("taldatia_clash", "Clash", t => t.Tab(TechTreeTab.Downwards).At(2, 3).After("carpentry"));
        GameBalance.LoadGameBalance();

        TechDef added = GameBalance.Me.GetDataOrNull<TechDef>("taldatia_infusion");
        Assert.Equal(["carpentry"], added.parents);
        Assert.Equal((1f, 2f, 3), (Traverse.Create(added).Field<float>("posX").Value, Traverse.Create(added).Field<float>("posY").Value,
            Traverse.Create(added).Field<int>("redSpheresPrice").Value));
        Assert.Contains(added, GameBalance.Me.GetDataOrNull<TechDef>("carpentry").childDefinitionList);
        Assert.Null(GameBalance.Me.GetDataOrNull<TechDef>("taldatia_clash"));
        Assert.Equal("Infusion", ContentPlugin.Instance.Text.Get("taldatia_infusion"));
    }

    [Fact]
    public void AStationComesWithItsSiteOrdersTextsAndPartAndIsKnownWithItsTech()
    {
        using var game = new TestGame(typeof(ContentPlugin).Assembly);
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        GameBalance.Me = new GameBalance
        {
            techDefs = { Tech("carpentry", 1, 1) },
            wgoDefs = { new WGODef { id = "woodworking_workbench_1", inventorySize = 2 }, new WGODef { id = "woodworking_workbench_1_place" },
                new WGODef { id = "tool_rack" } },
            buildingDefs = { new BuildingDef { id = "woodworking_workbench_1_place_p" }, new BuildingDef { id = "woodworking_workbench_1_r" },
                new BuildingDef { id = "woodworking_workbench_1_place_r" }, new BuildingDef { id = "tool_rack_p" }, new BuildingDef { id = "tool_rack_r" } },
        };
        GameBalance.LoadGameBalance();
        game.StartNewGame();
        // Carpentry is unlocked before the station is added, so the station's building is already
        // known at the end.
        MainGame.Instance.GameSave.knowledgeSystem.unlockedTechs.Add("carpentry");
        ContentPlugin plugin = ContentPlugin.Instance;
        TaldatiaModel model = plugin.Models.Build("still", f => f.Block(Png(50, 30), 0, 0, 0, 20));
        // Storage 6 becomes the station's inventory size. Its site def turns into the station when
        // it dies. The building def places the site for 10 wood, needs unlocking and has a limit
        // expression. The refund def gives 5 wood, half the cost.
        TaldatiaStation station = plugin.Stations.Add("taldatia_still", "Still", "Makes spirits.", s => s.Model(model)
            .Storage(6).Cost(("wood", 10)).Limit(2).UnlockedBy("carpentry"));
        // The extension gets its own building def, taldatia_coil_p, which places taldatia_coil for
        // 4 iron.
        plugin.Stations.AddExtension("taldatia_coil", "Coil", "", e => e.Model(model, new Vector3(1, 1, 1)).Cost(("iron", 4)));
        GameBalance.LoadGameBalance();

        Assert.Equal(6, GameBalance.Me.GetDataOrNull<WGODef>("taldatia_still").inventorySize);
        Assert.Equal("taldatia_still", GameBalance.Me.GetDataOrNull<WGODef>(station.SiteId).replaceToWgoOnDie.Evaluate());
        BuildingDef build = GameBalance.Me.GetDataOrNull<BuildingDef>(station.BuildingId);
        Assert.Equal((station.SiteId, "wood", 10, true), (build.wgoId, build.needItems[0].id, build.needItems[0].count, build.isNeedsUnlock));
        Assert.NotNull(build.currentLimitExpression);
        ChanceOutputItem refund = GameBalance.Me.GetDataOrNull<BuildingDef>("taldatia_still_r").outputItems.chanceOutputItems.Single();
        Assert.Equal(("wood", 5), (refund.id, Convert.ToInt32(refund.count.Evaluate())));
        Assert.Equal(("taldatia_coil", "iron"), (GameBalance.Me.GetDataOrNull<BuildingDef>("taldatia_coil_p").wgoId,
            GameBalance.Me.GetDataOrNull<BuildingDef>("taldatia_coil_p").needItems[0].id));
        // The station's name is served under its id, and its description under the building id
        // with "_d" appended.
        Assert.Equal(("Still", "Makes spirits."), (LLBase.L("taldatia_still"), LLBase.L(station.BuildingId + "_d")));
        var pool = new GameObject("pool").AddComponent<WgoPartPool>();
        Assert.NotNull(pool.LoadPrefabAsync(WgoPartPool.GetAddressableKey("taldatia_still")).Result);

        // Only the station's building is unlocked. The coil extension, which has no UnlockedBy,
        // isn't listed.
        Assert.Equal([station.BuildingId], MainGame.Instance.GameSave.knowledgeSystem.unlockedBuildings);
    }
}

/*
 * Tests of the infusion rack content added to the game balance. They cover the tech and its place
 * in the tree, the three spirit solution items, and the distillation crafts that turn organs into
 * solutions. They also cover the stand built into the machine's slot with its lid and glow,
 * clearing the glow on empty stands when a save is ready, and the machine craft that needs an
 * occupied stand. Start seeds a balance holding only the base definitions the mod copies from.
 * Place and LayZombie write stands and zombies straight into world data, where crafts and save
 * loading read them.
 */
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Taldatia.GraveyardKeeperTwo.InfusionRack;
using UnityEngine;
using Xunit;

namespace Taldatia.Tests;

public class InfusionRackTests
{
    /// <summary>
    /// Per-stand game resource that marks an infused zombie. At 1 the glow rule shows; at 0 it is
    /// hidden.
    /// </summary>
    private const string InfusedFlag = "taldatia_infusion_done";

    /// <summary>Starts the plug-ins and loads a balance with the game's definitions 003 copies from.</summary>
    private static TestGame Start()
    {
        var game = new TestGame();
        // Localisation starts with an empty dictionary, so the English texts the tests read
        // through LLBase.L come from the mod.
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        // body_places_3 gives body_places_2 a second child, so the tests can check where the new
        // tech lands among its parent's children.
        GameBalance.Me = new GameBalance
        {
            techDefs = { new TechDef { id = "body_places_2" }, new TechDef { id = "body_places_3", parents = { "body_places_2" } } },
            itemDefinitions = { new ItemDef { id = "embalm_white:1", whiteSkulls = 2, quality = 1 }, new ItemDef { id = "zombie", groupsIds = { "zombie" } } },
            craftDefs = { new CraftDef { id = "fragrance" }, new CraftDef { id = "pocket_extract_item_craft" } },
            wgoDefs = { new WGODef { id = "zombie", isMovable = true }, new WGODef { id = "kitchen_oven" }, new WGODef { id = "resurrection_table_1" }, new WGODef { id = "woodworking_workbench_1_place" } },
            buildingDefs = { new BuildingDef { id = "woodworking_workbench_1_place_p" }, new BuildingDef { id = "woodworking_workbench_1_r" },
                new BuildingDef { id = "woodworking_workbench_1_place_r" } },
        };
        // Loading runs the mod's additions on this balance. The first test reloads it twice more
        // to check that they do not pile up.
        GameBalance.LoadGameBalance();
        return game;
    }

    private static WgoData Place(string id)
    {
        // The final false leaves out the Wgo view that the lid test gets by passing true; these
        // tests need only the data.
        MainGame.WorldData.AddWgoData(id, Vector3.zero, TaldatiaPlayer.SceneId, null, out WgoData data, false);
        return data;
    }

    private static ZombieWgoData LayZombie(WgoData stand)
    {
        // The zombie joins the stand's scene list. Its private attached id is set to the stand's
        // unique id, which makes the stand hold it for the save and craft tests.
        var zombie = new ZombieWgoData("zombie", Vector3.zero, stand.WorldId);
        MainGame.WorldData.GetGameSceneDataById(stand.WorldId).wgoDataList.Add(zombie);
        AccessTools.Field(typeof(ZombieWgoData), "attachedWgoDataUniqueId").SetValue(zombie, stand.UniqueId);
        return zombie;
    }

    [Fact]
    public void TheInfusionTechSitsAfterItsParentWithItsCostAndUnlocksTheSolutionsTheStandAndTheMachine()
    {
        using var game = Start();

        TechDef tech = GameBalance.Me.GetDataOrNull<TechDef>("taldatia_infusion_rack");
        // posX, posY and the sphere prices are private, so they are read through Traverse.
        var fields = Traverse.Create(tech);
        Assert.Equal((TechTreeTab.Downwards, 8f, 2f), (tech.tab, fields.Field<float>("posX").Value, fields.Field<float>("posY").Value));
        Assert.Equal(["body_places_2"], tech.parents);
        Assert.Equal((50, 50, 20), (fields.Field<int>("redSpheresPrice").Value, fields.Field<int>("greenSpheresPrice").Value,
            fields.Field<int>("blueSpheresPrice").Value));
        // This counts the crafts unlocked by the tech whose first chance output is a spirit
        // solution; 14 matches the number of distillation crafts.
        Assert.Equal(14, tech.craftsAfterUnlock.Count(id => GameBalance.Me.GetDataOrNull<CraftDef>(id).outputItems.chanceOutputItems[0].id.StartsWith("taldatia_spirit_solution_")));
        Assert.Equal(["taldatia_infusion_stand_place_p", "taldatia_infusion_machine_place_p"], tech.buildingsAfterUnlock);
        Assert.Equal("Infusion Rack", LLBase.L("taldatia_infusion_rack"));
        // The increment part reloads the balance, so the body checks the first load and then a
        // reload. Both must show the same single links, so reloading never adds the tech to its
        // parent twice.
        for (int load = 0; load < 2; load++, GameBalance.LoadGameBalance())
        {
            TechDef parent = GameBalance.Me.GetDataOrNull<TechDef>("body_places_2");
            tech = GameBalance.Me.GetDataOrNull<TechDef>("taldatia_infusion_rack");
            // The new tech is placed after the existing child body_places_3.
            Assert.Equal([GameBalance.Me.GetDataOrNull<TechDef>("body_places_3"), tech], parent.childDefinitionList);
            Assert.Equal([parent], tech.parentDefinitionList);
            Assert.Empty(tech.childDefinitionList);
        }
    }

    [Fact]
    public void TheThreeSpiritSolutionsAreItemsWithTheirIconsAndNoSkullsOrQuality()
    {
        using var game = Start();

        foreach (string color in new[] { "red", "green", "blue" })
        {
            ItemDef item = GameBalance.Me.GetDataOrNull<ItemDef>("taldatia_spirit_solution_" + color);
            // The icon id is the item's own id, and a sprite with that id must be registered.
            Assert.Equal((ItemType.Item, 0, 0, ItemDef.QualityType.None, item.id), (item.type, item.whiteSkulls, item.quality, item.qualityType, item.customIconId));
            Assert.True(LazySingletonSO<EasySpritesCollection>.Instance.HasSprite(item.id));
        }
        Assert.Equal("Red Spirit Solution", LLBase.L("taldatia_spirit_solution_red"));
    }

    [Fact]
    public void DistillingAnOrganWithFireAndABottleMakesOneSolutionOfItsColourPerWhiteSkull()
    {
        using var game = Start();

        // All 14 distillation crafts run only in distillation_cube.
        Assert.Equal(14, GameBalance.Me.craftDefs.Count(craft => craft.craftIn.SequenceEqual(["distillation_cube"])));
        // Each row gives a craft id suffix, its organ, the solution colour and the expected count;
        // for example, heart_1_2_2 uses heart_1_2:2 and must yield 2 red solutions.
        foreach ((string craftId, string organ, string solution, int count) in new[] { ("heart_1_2_2", "heart_1_2:2", "red", 2),
            ("guts_2_1_2", "guts_2_1:2", "green", 1), ("guts_2_2_2", "guts_2_2:2", "green", 2), ("brain_0_3_3", "brain_0_3:3", "blue", 3) })
        {
            CraftDef craft = GameBalance.Me.GetDataOrNull<CraftDef>("taldatia_spirit_" + craftId);
            Assert.Equal([(organ, 1), ("fire", 20), ("alchemy_bottle_1", 1)], craft.needItems.Select(item => (item.id, item.count)));
            ChanceOutputItem made = Assert.Single(craft.outputItems.chanceOutputItems);
            // The output count is evaluated and then converted to int before the comparison.
            Assert.Equal(("taldatia_spirit_solution_" + solution, count), (made.id, Convert.ToInt32(made.count.Evaluate())));
            // The icon is the solution's id, and the craft stays locked until the tech unlocks it.
            Assert.Equal((1, made.id, true), (craft.mastery, craft.icon, craft.isNeedsUnlock));
        }
    }

    [Fact]
    public void TheStandIsBuiltInTheMachinesSlotHoldsAZombieShowsItsLidAndGlowAndTheSecondInteractionClearsTheGlow()
    {
        using var game = Start();

        BuildingDef build = GameBalance.Me.GetDataOrNull<BuildingDef>("taldatia_infusion_stand_place_p");
        // The stand can be built only in the slot named taldatia_infusion_slot.
        Assert.Equal((BuildingDef.BuildAreaChoosingType.ForceSlotBuildId, "taldatia_infusion_slot", "taldatia_infusion_stand"),
            (build.chooseCustomBuildAreaType, build.customBuildAreaId, build.wgoId));
        Assert.Equal(["taldatia_infusion_stand"], GameBalance.Me.GetDataOrNull<WGODef>("taldatia_infusion_machine").attachedWorkbenchExtensionIds);
        WGODef stand = GameBalance.Me.GetDataOrNull<WGODef>("taldatia_infusion_stand");
        // The stand holds one item, and only items of the zombie group.
        Assert.Equal((1, "zombie"), (stand.inventorySize, Assert.Single(stand.inventoryWhiteList.groupsIds)));

        game.StartNewGame();
        // True here spawns a Wgo view, so its ConditionalDrawer rules can be read.
        MainGame.WorldData.AddWgoData(stand.id, Vector3.zero, TaldatiaPlayer.SceneId, null, out WgoData placed, true);
        Wgo view = UnityEngine.Object.FindObjectsByType<Wgo>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Single(wgo => wgo.Data == placed);
        var rules = view.GetComponentInChildren<ConditionalDrawer>().Rules;
        // The lid is the target of the rule that fires when exactly one zombie-group item is in
        // the stand.
        GameObject lid = rules.Single(rule => rule.condition is ItemGroupCountCondition { itemGroupId: "zombie", targetCount: 1 }).actions[0].target;
        Assert.True(placed.inventory.AddItemToInventory(new Item("zombie", 1), null));
        // One step lets the drawer re-evaluate its conditions after the inventory change.
        game.Step(1);
        Assert.True(lid.activeInHierarchy);
        placed.inventory.RemoveItems("zombie", 1);
        game.Step(1);
        Assert.False(lid.activeInHierarchy);
        GameObject glow = rules.First(rule => rule.condition is GameResCondition { gameResId: InfusedFlag, targetValue: 1f }).actions[0].target;
        placed.SetGameRes(InfusedFlag, 1);
        game.Step(1);
        Assert.True(glow.activeInHierarchy);
        // Runs the last step of the stand's second custom interaction on its data. It must reset
        // the flag to 0, and after a step the glow goes out.
        stand.customInteraction2.execution.Last().Evaluate(placed);
        game.Step(1);
        Assert.Equal((0f, false), (placed.GetGameRes(InfusedFlag), glow.activeInHierarchy));
    }

    [Fact]
    public void EmptyStandsLoseTheirGlowWhenASaveIsReady()
    {
        using var game = Start();
        game.StartNewGame();
        // Both stands get the flag, but only held gets a zombie.
        WgoData empty = Place("taldatia_infusion_stand"), held = Place("taldatia_infusion_stand");
        LayZombie(held);
        empty.SetGameRes(InfusedFlag, 1);
        held.SetGameRes(InfusedFlag, 1);
        SaveSlotData slot = game.Save("stands");
        // Leaving before Continue makes the load raise a fresh SaveReady.
        game.Leave();

        game.Continue(slot);

        var stands = TaldatiaWorld.FindAll("taldatia_infusion_stand");
        // FindAll gives no fixed order, so the values are sorted: the empty stand lost its glow
        // (0) and the occupied one kept it (1).
        Assert.Equal([0f, 1f], stands.Select(stand => stand.GetGameRes(InfusedFlag)).OrderBy(value => value));
    }

    [Fact]
    public void TheMachinesCraftNeedsAnOccupiedStandAndGivesTheInfusedZombiesTechPoints()
    {
        using var game = Start();
        game.StartNewGame();
        CraftDef craft = GameBalance.Me.GetDataOrNull<CraftDef>("taldatia_infusion_machine_blue");
        Assert.Equal([("taldatia_spirit_solution_blue", 1), ("crystal_goddess", 1)], craft.needItems.Select(item => (item.id, item.count)));
        // Eight ticks, finished automatically, and listed rather than hidden.
        Assert.Equal((8, true, false), (craft.durationTicks, craft.isAutoFinish, craft.isHidden));
        WgoData machine = Place("taldatia_infusion_machine"), stand = Place("taldatia_infusion_stand");
        // Attaching the stand to the machine is how the craft finds the stand it needs occupied.
        machine.AttachedWorkbenchExtensions.Add(stand.UniqueId);

        // The stand is still empty, so the start is refused.
        Assert.False(Plugin.Instance.Crafts.Start(machine, craft.id));
        LayZombie(stand);
        Assert.True(Plugin.Instance.Crafts.Start(machine, craft.id));
        Assert.Equal(craft.id, TaldatiaWorld.RunningCraft(machine));
        // The stand runs its own paired craft alongside the machine's.
        Assert.Equal("taldatia_infusion_stand_infusion", TaldatiaWorld.RunningCraft(stand));
        // Eight steps cover durationTicks of 8, so both crafts end.
        game.Step(8);
        Assert.Null(TaldatiaWorld.RunningCraft(machine));
        Assert.Null(TaldatiaWorld.RunningCraft(stand));
        // The blue craft grants 50 blue tech points and no red ones, and it leaves the stand's
        // infused flag at 1.
        Assert.Equal((0f, 50f), (MainGame.PlayerData.GetRes("tech_red"), MainGame.PlayerData.GetRes("tech_blue")));
        Assert.Equal(1, stand.GetGameRes(InfusedFlag));
    }
}

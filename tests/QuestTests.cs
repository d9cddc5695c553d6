/*
 * Exercises the quest helpers of a content plugin: registering quests, offers and talks with
 * answers, costs, needs and rewards, start triggers, stages, repeatable runs, markers, plugin
 * colours and closing a vendor's shop. Each test begins with Start, which loads the content
 * assembly into a TestGame, starts a new game, installs an English language table so localised
 * quest keys resolve, and puts herm at the origin. The tests read dialogue with game.Said as the
 * lines spoken since its previous call, and choose answers with TestGame.Pick, so interactions,
 * picks and reads must run in the order written. Quests added by two plugins share one id space,
 * and the first to register an id keeps it.
 */
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Taldatia.Tests;

public class QuestTests
{
    /// <summary>
    /// Quests registered through the content plugin; the first test also uses the listener plugin's
    /// own Quests to clash with it.
    /// </summary>
    private static TaldatiaPluginQuests Quests => ContentPlugin.Instance.Quests;

    /// <summary>A started game with the language loaded and the NPC Herm in it.</summary>
    private static TestGame Start(out WgoData herm)
    {
        var game = new TestGame(typeof(ContentPlugin).Assembly);
        game.StartNewGame();
        // The table is empty, so the texts checked below through LLBase.L can only come from what
        // the quests register.
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        herm = Npc("herm");
        return game;
    }

    private static WgoData Npc(string id)
    {
        // Every NPC this helper adds stands at the origin in the player's scene.
        MainGame.WorldData.AddWgoData(id, Vector3.zero, TaldatiaPlayer.SceneId, null, out WgoData npc, false);
        return npc;
    }

    /// <summary>
    /// Fetched afresh on each read, so it always shows the answers currently on screen.
    /// </summary>
    private static UIMultiAnswer Answers => LazyUI.Get<UIMultiAnswer>();

    [Fact]
    public void AQuestIdAnotherPlugInAddsIsSkippedAndReported()
    {
        using TestGame game = Start(out _);
        TaldatiaQuest first = Quests.Add("q_shared", "herm", "Shared", q => q.ReadyByCode());
        // Registered after the content plugin's quest with the same id, so this one is refused.
        TaldatiaQuest second = ListenerPlugin.Instance.Quests.Add("q_shared", "herm", "Shared", q => q.ReadyByCode());

        Assert.Equal(QuestStatus.NotStarted, first.Status);
        // A null status marks a quest that never made it into the game; Start on it returns false.
        Assert.Null(second.Status);
        Assert.False(second.Start());
        Assert.Contains(TaldatiaLoadErrors.Problems, problem => problem.Contains("'q_shared'"));
    }

    [Fact]
    public void AcceptingTheOfferStartsTheQuestAndTakesItsCostAndOtherStartsStartItToo()
    {
        using TestGame game = Start(out WgoData herm);
        // 10 money before the offer, whose cost of 4 leaves the 6 checked after accepting.
        MainGame.PlayerData.AddRes("money", 10);
        TaldatiaQuest offered = Quests.Add("q_offer", "herm", "Offer", q => q
            .Offer(talk => talk.Say("Will you help?").Accept("Yes", then => then.Say("Good."), cost: cost => cost.Money(4).Item("bone", 2)).Decline("No"))
            .ReadyByCode());
        Npc("linda");
        GameBalance.Me.wgoDefs.AddRange([new WGODef { id = "herm", isMovable = true }, new WGODef { id = "linda", isMovable = true }]);
        // A second giver with its own offer, used to show one talk waits for another to finish.
        Quests.Add("q_linda", "linda", "Linda", q => q.Offer(talk => talk.Say("Me too?").Accept("Yes")).ReadyByCode());
        // Save and Continue rebuild the quests and their talk events from the save before anyone
        // is spoken to.
        SaveSlotData slot = game.Save("offer");
        game.Leave();
        game.Continue(slot);
        // The two bones sit inside a bag, so the cost must reach into a container in the player's
        // items.
        var bag = new Item("bag", 1) { Inventory = { new Item("bone", 2) } };
        TaldatiaItems.GiveToPlayer(bag);
        // Fetched again because Continue replaced the world data.
        herm = MainGame.WorldData.GetWgoDataList("herm").Single();
        WgoData linda = MainGame.WorldData.GetWgoDataList("linda").Single();

        herm.FireInteractionEvent();
        // Linda's offer waits while Herm's talk plays.
        linda.FireInteractionEvent();
        Assert.Equal(["herm: Will you help?"], game.Said());
        Assert.Equal(["Yes", "No"], Answers.Answers.Select(answer => answer.Text));
        TestGame.Pick("Yes");
        Assert.Equal(["herm: Good."], game.Said());
        Assert.Equal(QuestStatus.InProgress, offered.Status);
        Assert.Equal(6, MainGame.PlayerData.GetRes("money"));
        // No copy of the offer's talk event is left on Herm from the save or the game's start.
        Assert.False(herm.FireInteractionEvent());
        // With herm's talk over, linda's queued offer can now play.
        linda.FireInteractionEvent();
        Assert.Equal(["linda: Me too?"], game.Said());
        // The cost took both bones out of the bag.
        Assert.Empty(bag.Inventory);

        // Each of these quests is started by a different trigger, and the assertion at the end
        // checks all of them together.
        TaldatiaQuest slept = Quests.Add("q_slept", "herm", "Slept", q => q.StartsOn(TaldatiaQuestEvent.Slept()).ReadyByCode());
        TaldatiaQuest next = Quests.Add("q_next", "herm", "Next", q => q.ContinuesFrom(offered).ReadyByCode());
        TaldatiaQuest coded = Quests.Add("q_coded", "herm", "Coded", q => q.ReadyByCode());
        TaldatiaQuest crafted = Quests.Add("q_crafted", "herm", "Crafted", q => q.StartsOn(TaldatiaQuestEvent.Crafted("bone_glue")).ReadyByCode());
        // The craft def is added after q_crafted is registered, before the craft is run.
        GameBalance.Me.craftDefs.Add(new CraftDef { id = "bone_glue" });
        // The workbench is just another world object from Npc, used as the place the craft runs.
        WgoData bench = Npc("workbench");
        // The sleep trigger starts q_slept.
        GlobalEventsSystem.FireTrigger(GlobalEventsSystem.Event.Type.QEventSleep, "");
        // Completing q_offer is what starts q_next, which continues from it.
        Assert.True(offered.MarkReady());
        Assert.True(coded.Start());
        // Starting and finishing the bone_glue craft fires the crafted trigger that starts
        // q_crafted.
        Assert.True(ContentPlugin.Instance.Crafts.Start(bench, "bone_glue"));
        ContentPlugin.Instance.Crafts.Finish(bench);
        Assert.Equal([QuestStatus.InProgress, QuestStatus.Completed, QuestStatus.InProgress, QuestStatus.InProgress, QuestStatus.InProgress],
            new[] { slept, offered, next, coded, crafted }.Select(quest => quest.Status));
    }

    [Fact]
    public void ACinematicTalkLeftWhilePlayingLowersItsBarsWithTheSave()
    {
        using TestGame game = Start(out WgoData herm);
        // A cinematic talk raises the cinematic bars while it plays.
        Quests.Add("q_scene", "herm", "Scene", q => q.Offer(talk => talk.Cinematic().Say("Listen.").Accept("Yes")).ReadyByCode());
        game.Step(61);
        herm.FireInteractionEvent();
        Assert.Equal(["herm: Listen."], game.Said());
        Assert.True(LazyUI.Get<UICinematic>().gameObject.activeSelf);

        game.Leave();
        // A new game after leaving mid-talk must come up with the bars lowered.
        game.StartNewGame();
        Assert.False(LazyUI.Get<UICinematic>().gameObject.activeSelf);
    }

    [Fact]
    public void HandingInChecksTheNeedsTakesTheCostAndPaysAndCodeOrAConditionEndsAQuestWithItsLines()
    {
        using TestGame game = Start(out WgoData herm);
        // The skull is only required, while the two bones are taken as the cost, and 5 money is
        // paid on hand-in.
        TaldatiaQuest bones = Quests.Add("q_bones", "herm", "Bones", q => q
            .Needs(needs => needs.Item("skull"))
            .Cost(cost => cost.Item("bone", 2))
            .Reward(reward => reward.Money(5))
            .Talk(talk => talk.Say("Got them?").Accept("Here")));
        bones.Start();
        TaldatiaItems.GiveToPlayer(new Item("bone", 2));
        game.Step(61);
        herm.FireInteractionEvent();
        // Without the skull the hand-in talk does not play at all.
        Assert.Empty(game.Said());

        TaldatiaItems.GiveToPlayer(new Item("skull", 1));
        game.Step(61);
        herm.FireInteractionEvent();
        Assert.Equal(["herm: Got them?"], game.Said());
        TestGame.Pick("Here");
        // Clears the lines spoken after the pick so they do not reach later reads.
        game.Said();
        Assert.Equal(QuestStatus.Completed, bones.Status);
        // The player held no money before, so the 5 is the reward alone.
        Assert.Equal(5, MainGame.PlayerData.GetRes("money"));
        Assert.DoesNotContain(MainGame.PlayerData.Inventory.Data.Inventory, item => item.id == "bone");

        bool ready = false, done = false;
        // The ReadyWhen condition is checked as the game steps, so the quest completes on the
        // first step after it turns true.
        TaldatiaQuest waited = Quests.Add("q_wait", "herm", "Wait", q => q
            .ReadyWhen(() => ready).DoneLines(lines => lines.Say("Well done.")).OnDone(() => done = true));
        waited.Start();
        game.Step();
        Assert.Equal(QuestStatus.InProgress, waited.Status);
        ready = true;
        game.Step();
        Assert.Equal(QuestStatus.Completed, waited.Status);
        // Done lines are spoken by the giver when the quest completes.
        Assert.Equal(["herm: Well done."], game.Said());
        Assert.True(done);
    }

    [Fact]
    public void AQuestWithStagesMovesThroughThem()
    {
        using TestGame game = Start(out _);
        // Stages run in the order they are added, and the quest starts on the first.
        TaldatiaQuest quest = Quests.Add("q_stages", "herm", "Stages", q => q
            .AddStage("find", "Find the bone", stage => stage.ReadyByCode())
            .AddStage("bring", "Bring the bone", stage => stage.ReadyByCode()));

        quest.Start();
        Assert.Equal("find", quest.Stage);
        // Marking a stage ready fails unless it is the current one.
        Assert.False(quest.MarkReady("bring"));
        Assert.True(quest.MarkReady("find"));
        Assert.Equal("bring", quest.Stage);
        // With no stage id, MarkReady finishes the last stage and completes the quest, after which
        // Stage is null.
        Assert.True(quest.MarkReady());
        Assert.Equal(QuestStatus.Completed, quest.Status);
        Assert.Null(quest.Stage);
        // Each stage's text is registered under quest_open_, then the quest id, the stage id and
        // _d.
        Assert.Equal("Bring the bone", LLBase.L("quest_open_q_stages_bring_d"));
    }

    [Fact]
    public void ARepeatableQuestRollsARunThatFillsItsTextsIsSavedExpiresAndCanBeCancelled()
    {
        using TestGame game = Start(out _);
        int cancelled = 0;
        // No giver id is given here; the giver comes from whatever NPC each run stores under
        // "who".
        TaldatiaQuest errand = Quests.Add("q_errand", "Errand", q => q
            .Repeatable().ExpiresAfter(2).Giver(run => run.Npc("who"))
            .Setup(run => { run.Npc("who", "herm").Number("count", 3); return true; })
            .Description("Bring {count} bones.").ReadyByCode()
            .OnCancel(run => cancelled = run.Number("count")));

        // NewRun runs Setup, which fills the run's values and must return true for the run to
        // begin.
        Assert.True(errand.NewRun());
        Assert.Equal(QuestStatus.InProgress, errand.Status);
        // {count} in the description is filled from the run's number, 3.
        Assert.Equal("Bring 3 bones.", LLBase.L("quest_open_q_errand_d"));
        Assert.True(TaldatiaQuests.HasQuestRun("herm"));

        // The run's values are saved and read back on Continue.
        SaveSlotData slot = game.Save("errand");
        game.Leave();
        game.Continue(slot);
        Assert.Equal(3, errand.CurrentRun.Number("count"));

        // Two days passing expire the run, which counts as a cancel: OnCancel receives count 3 and
        // the quest returns to Available.
        MainGame.Instance.GameSave.environmentData.Day += 2;
        game.Step();
        Assert.Null(errand.CurrentRun);
        Assert.Equal(QuestStatus.Available, errand.Status);
        Assert.Equal(3, cancelled);

        Assert.True(errand.NewRun());
        Assert.True(errand.Cancel());
        // Cancelling a run releases herm, who no longer holds a quest run.
        Assert.False(TaldatiaQuests.HasQuestRun("herm"));
    }

    [Fact]
    public void MarkersShowOverTheNpcsWithQuestsAndTheQuestBookDrawsTheirLinesInThePlugInsColour()
    {
        using TestGame game = Start(out WgoData herm);
        // The plugin's bubble colour is also used to tint its markers and its lines in the quest
        // book.
        ContentPlugin.Instance.Dialog.BubbleColor = Color.red;
        WgoData linda = Npc("linda");
        TaldatiaQuest quest = Quests.Add("q_marked", "herm", "Marked", q => q
            .Marker().Offer(talk => talk.Accept("Yes")).Talk(talk => talk.Accept("Done")).TalksWith("linda"));
        game.Step();
        HUD hud = LazyUI.Get<HUD>();
        Assert.True(hud.HasWorkInteractionEvent(herm));
        var glass = new GameObject("glass").AddComponent<UIMagnifyingGlassWidget>();
        // A plain white 2-by-2 texture is used as the icon, so any colour read back comes from the
        // tint alone.
        var white = new Texture2D(2, 2, TextureFormat.RGBA32, false);
        white.SetPixels32(Enumerable.Repeat((Color32)Color.white, 4).ToArray());
        AccessTools.Field(typeof(UIMagnifyingGlassWidget), "originalIconSprite").SetValue(glass, Sprite.Create(white, new Rect(0, 0, 2, 2), Vector2.zero));
        glass.Draw(new UIMagnifyingGlassWidgetData(herm.UniqueId, false));
        // Pixel (0, 0) reads red, showing the magnifying glass recoloured herm's icon in the
        // plugin's colour.
        Assert.Equal(Color.red, glass.iconImage.sprite.texture.GetPixel(0, 0));

        quest.Start();
        game.Step();
        Assert.False(hud.HasWorkInteractionEvent(herm));
        Assert.True(hud.HasWorkInteractionEvent(linda));

        Quests.Add("q_later", "herm", "Later", q => q.ReadyByCode());
        List<QuestData> book = MainGame.Instance.GameSave.questSystemData.questCollection.quests;
        // Parked above Living Town's request and delivery quests, which are not started either.
        Assert.Equal([new Vector2Int(0, 0), new Vector2Int(0, -3)], new[] { "q_marked", "q_later" }.Select(id => book.Find(data => data.id == id).treeCell));

        // A connector is built with a single vertical piece and a child pointing at q_marked, so
        // drawing it shows which colour the line takes.
        var line = new GameObject("line").AddComponent<QuestTreeConnector>();
        var piece = new GameObject("piece").AddComponent<QuestTreeConnectorElement>();
        piece.image = piece.gameObject.AddComponent<Image>();
        AccessTools.Field(typeof(QuestTreeConnector), "verticalDown").SetValue(line, piece);
        var child = new GameObject("child").AddComponent<LazyScrollableElement>();
        child.Data = new QuestTreeElementWidgetData { questData = new QuestData { id = "q_marked" } };
        line.Draw(child, false);
        Assert.Equal(Color.red, piece.image.color);
    }

    [Fact]
    public void AScriptedTalkPlaysItsLinesAndAnswersWithTheirAsksPaysAndBranchesInThePlugInsColour()
    {
        using TestGame game = Start(out WgoData herm);
        // Blue this time, so the colour checked later can only come from this plugin.
        ContentPlugin.Instance.Dialog.BubbleColor = Color.blue;
        Npc("linda");
        // 3 money is enough for the bone at 2, leaving 1, but not for the house that needs 100.
        MainGame.PlayerData.AddRes("money", 3);
        Quests.Add("q_chat", "herm", "Chat", q => q
            .Offer(talk => talk
                .Say("Hello, {0}.", "keeper").PlayerSay("Hi.").SayAs("linda", "Me too!")
                .Ask(ask => ask
                    .Answer("Buy a bone", then => then.Say("Thanks."), cost: cost => cost.Money(2), reward: reward => reward.Item("bone"))
                    .Answer("Buy a house", then => then.Say("Sold!"), needs: needs => needs.Money(100)))
                .Accept("Bye"))
            .ReadyByCode());

        herm.FireInteractionEvent();
        Assert.Equal(["herm: Hello, keeper.", "player: Hi.", "linda: Me too!"], game.Said());
        // An answer whose needs are not met is shown but marked unavailable.
        Assert.Equal([true, false], Answers.Answers.Select(answer => answer.IsAvailable));
        var option = Answers.GetComponentsInChildren<UIMultiAnswerOption>()[1];
        option.ChangeColor(Color.gray);
        // ChangeColor was asked for gray, yet the option keeps the plugin's blue.
        Assert.Equal(Color.blue, AccessTools.Field(typeof(UIMultiAnswerOption), "color").GetValue(option));

        // Picking the unavailable answer has no effect, so the next pick is the one that plays.
        TestGame.Pick("Buy a house");
        TestGame.Pick("Buy a bone");
        Assert.Equal(["herm: Thanks."], game.Said());
        Assert.Equal(1, MainGame.PlayerData.GetRes("money"));
        Assert.Contains(MainGame.PlayerData.Inventory.Data.Inventory, item => item.id == "bone");
        // After an Ask answer, the talk goes on to the Accept answer.
        Assert.Equal(["Bye"], Answers.Answers.Select(answer => answer.Text));
    }

    [Fact]
    public void AVendorsShopStaysShutWhileThePlugInsConditionHoldsTheVendorSayingTheLine()
    {
        using TestGame game = Start(out WgoData herm);
        // herm needs a movable def to count as a vendor NPC here.
        GameBalance.Me.wgoDefs.Add(new WGODef { id = "herm", isMovable = true });
        bool closed = true, told = false;
        // The shop stays shut while the condition returns true, and herm then says "shop_shut";
        // the language table is empty, so the key comes out as it is.
        ContentPlugin.Instance.Npcs.CloseTradeWhen("herm", () => closed, "shop_shut");
        var shop = LazyUI.GetWindow<UIVendorWindow>();
        var data = new UIVendorWindowData { Vendor = herm, OnWindowClosed = () => told = true };

        // Opening while shut leaves the window hidden, speaks the line and still runs
        // OnWindowClosed.
        shop.Open(data);
        Assert.False(shop.IsShown);
        Assert.Equal(["herm: shop_shut"], game.Said());
        Assert.True(told);
        closed = false;
        shop.Open(data);
        Assert.True(shop.IsShown);
    }
}

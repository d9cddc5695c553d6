/*
 * Drives chest labels through the game's own interaction path. A chest's second interaction opens
 * a page window, and its input field and OK button set the text. The text then appears in the
 * chest's quality tooltip and its bubble. The first test also saves and reloads in a fresh
 * TestGame while the saves folder is moved aside, then removes the chest and checks that the label
 * leaves the side file. The second test checks that the label hint is offered only on the chest
 * and not on a barrel.
 */
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Taldatia.Tests;

public class ChestLabelsTests
{
    /// <summary>
    /// FindObjectsOfTypeAll also returns inactive objects, and Single throws unless exactly one
    /// view holds this WgoData, so a duplicate view fails the test here.
    /// </summary>
    private static Wgo View(WgoData data) => Resources.FindObjectsOfTypeAll<Wgo>().Single(w => w.Data == data);

    /// <summary>Uses the chest's second interaction, as the player's action key does, and answers the prompt with the text.</summary>
    private static void Label(WgoData chest, string text)
    {
        Wgo view = View(chest);
        Assert.True(view.InteractionHandler.HasInteraction2(MainGame.PlayerController) && view.InteractionHandler.Interact2(MainGame.PlayerController));
        // Of the active windows named with the TaldatiaPageWindow prefix, the one whose name
        // compares greatest is used. If there is none, MaxBy gives null and the next line throws.
        GameObject page = UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None)
            .Select(t => t.gameObject).Where(o => o.name.StartsWith("TaldatiaPageWindow") && o.activeSelf).MaxBy(o => o.name);
        Assert.Contains("Chest label", page.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text));
        page.GetComponentInChildren<TMP_InputField>().text = text;
        page.GetComponentsInChildren<Button>(true)
            .First(b => b.GetComponentsInChildren<TMP_Text>(true).Any(t => t.text == LLBase.L("btn_ok"))).onClick.Invoke();
    }

    private static List<string> Tooltip(WgoData chest) =>
        View(chest).GetWidgetData().OfType<UIQualityTooltipWidgetData>().Select(w => w.Text).ToList();

    [Fact]
    public void ATypedLabelHeadsTheChestsTooltipIsKeptInTheSaveAndGoesWithTheChest()
    {
        var game = new TestGame();
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        game.StartNewGame();
        string scene = MainGame.PlayerData.currentGameSceneId;
        // Defined, as the game's own are, so the save keeps them.
        GameBalance.Me.wgoDefs.Add(new WGODef { id = "chest_wood", interactionType = WGODef.InteractionType.Chest });
        GameBalance.Me.wgoDefs.Add(new WGODef { id = "chest_stone", interactionType = WGODef.InteractionType.Chest });
        MainGame.WorldData.AddWgoData("chest_wood", Vector3.zero, scene, null, out WgoData chest, true);
        MainGame.WorldData.AddWgoData("chest_stone", Vector3.one, scene, null, out WgoData other, true);
        // Together with the asserts below, this shows labels are trimmed and a blank one clears. "
        // Bones " shows as "Bones", and the stone chest's "Tools" is wiped by "  ", leaving it no
        // tooltip line.
        Label(chest, " Bones ");
        Label(other, "Tools");
        Label(other, "  ");
        Assert.Equal(["Bones"], Tooltip(chest));
        Assert.Empty(Tooltip(other));
        // The label's line is drawn, without an icon.
        UIObjectBubbleManager.Instance.TryGetDisplayedBubble(chest.UniqueId, out UIObjectBubble bubble);
        Assert.Contains("Bones", bubble.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
        Assert.False(bubble.GetComponentInChildren<UIQualityTooltipWidget>().transform.Find("IconLabel").gameObject.activeSelf);

        SaveSlotData slot = game.Save("labels");
        // Continued with the plug-ins started afresh, so the label can only come from the save.
        string kept = Path.Combine(Path.GetTempPath(), "taldatia-kept-" + Guid.NewGuid().ToString("N"));
        // The saves stay out of reach while the old game is disposed and the new one is built.
        // They are moved back only before Continue.
        Directory.Move(MainGame.SavesFolder, kept);
        game.Dispose();
        using var fresh = new TestGame();
        Directory.Move(kept, MainGame.SavesFolder);
        // Only chest_wood is defined again, because only the labelled wooden chest is looked up
        // after loading.
        GameBalance.Me.wgoDefs.Add(new WGODef { id = "chest_wood", interactionType = WGODef.InteractionType.Chest });
        fresh.Continue(slot);
        // The chest is found again by its UniqueId, which the save keeps across the reload.
        chest = MainGame.WorldData.GetWgoData(chest.UniqueId);
        Assert.Equal(["Bones"], Tooltip(chest));

        MainGame.WorldData.RemoveWgoDataFromGameScene(chest, true);
        fresh.Save("labels");
        // Once the chest is removed and the game saved again, the side file written beside the
        // save no longer holds its label.
        Assert.DoesNotContain("Bones", File.ReadAllText(MainGame.SavePath(slot) + ".taldatia.json"));
    }

    [Fact]
    public void AChestOffersALabelAndOtherThingsOpenedLikeChestsDoNot()
    {
        using var game = new TestGame();
        new LLBase("en", new Dictionary<string, string>()).InitHashDictionary();
        game.StartNewGame();
        // A barrel opens as a chest does.
        foreach (string id in new[] { "chest_wood", "barrel" })
            GameBalance.Me.wgoDefs.Add(new WGODef { id = id, interactionType = WGODef.InteractionType.Chest });
        MainGame.WorldData.AddWgoData("chest_wood", Vector3.zero, "graveyard", null, out WgoData chest, true);
        MainGame.WorldData.AddWgoData("barrel", Vector3.zero, "graveyard", null, out WgoData barrel, true);
        List<InteractionInfo> Hints(WgoData data) =>
            View(data).InteractionHandler.GetInteractionInfos().list;

        Assert.Contains(Hints(chest), hint => hint.text.EndsWith("Label"));
        // The barrel has the same Chest interaction type but gets no label hint, so the offer
        // depends on more than the interaction type.
        Assert.DoesNotContain(Hints(barrel), hint => hint.text.EndsWith("Label"));
    }
}

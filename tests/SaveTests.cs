using LazyBearTechnology;
using Newtonsoft.Json.Linq;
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
        Assert.Equal("", plugin.Note.Current.Text);
        plugin.Note.Current.Text = "second";
        plugin.Shared.Current.Text = "changed";
        game.Save("second");
        game.Leave();

        game.Continue(first);
        Assert.Equal("first", plugin.Note.Current.Text);
        Assert.Equal(["first"], plugin.Loaded);
        Assert.Equal(2, plugin.Saving);
        Assert.Equal("changed", (string)JObject.Parse(File.ReadAllText(plugin.Shared.FilePath))["Taldatia.Tests.Saves.shared"]["Text"]);
    }
}

public class ChestLabelsTests
{
    [Fact]
    public void AChestOffersALabelAndOtherThingsOpenedLikeChestsDoNot()
    {
        using var game = new TestGame();
        game.StartNewGame();
        MainGame.WorldData.AddWgoData("chest_wood", Vector3.zero, "graveyard", null, out WgoData chest, true);
        MainGame.WorldData.AddWgoData("barrel", Vector3.zero, "graveyard", null, out WgoData barrel, true);
        List<InteractionInfo> Hints(WgoData data) =>
            new ChestInteractionHandler(Resources.FindObjectsOfTypeAll<Wgo>().Single(w => w.Data == data)).GetInteractionInfos().list;

        Assert.Contains(Hints(chest), hint => hint.text.EndsWith(LLBase.L("taldatia_chest_labels_label")));
        Assert.DoesNotContain(Hints(barrel), hint => hint.text.EndsWith(LLBase.L("taldatia_chest_labels_label")));
    }
}

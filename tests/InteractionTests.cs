/*
 * Tests of the core plug-in's interaction registry: spots registered at a position, and
 * registrations that match world objects by a predicate. Press holds a game key for exactly one
 * step. HintRows reads the spots' private hint by reflection and returns its row texts only while
 * the bubble manager shows it. The tests check the hint text and key dispatch for spots, and that
 * taken controls or distance hide the hint and mute the keys. They also check that object actions
 * go through the game's own interaction handlers and leave a handler's own primary action in
 * place.
 */
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;
using Xunit;

namespace Taldatia.Tests;

public class InteractionTests
{
    private static TaldatiaPluginInteractions Interactions => TaldatiaCorePlugin.Instance.Interactions;

    private static void Press(TestGame game, GameKey key)
    {
        // The key is released after one step, so each call counts as a single press.
        LazyInput.PressKey(key);
        game.Step();
        LazyInput.ReleaseKey(key);
    }

    /// <summary>The rows of the key hint the spots show, drawn by the game's bubbles; none while it is hidden.</summary>
    private static List<string> HintRows()
    {
        // The spots type is looked up by its full name and its _hint field read through Traverse.
        var hint = Traverse.Create(AccessTools.TypeByName("Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaInteractionSpots"))
            .Field<TaldatiaInteractionHint>("_hint").Value;
        // Empty when there is no hint, when it is not bubble-drawable, or when its bubble is not
        // displayed.
        if (hint is not IBubbleDrawable drawable || !UIObjectBubbleManager.Instance.TryGetDisplayedBubble(drawable.BubbleDrawableUniqueId, out _))
            return [];
        // Each row's text is the key's icon id followed by the action label.
        return drawable.BubbleDrawableWidgets.OfType<UIInteractionHintWidgetData>().SelectMany(w => w.Rows).Select(r => r.Info.text).ToList();
    }

    [Fact]
    public void ASpotShowsItsKeyHintNearThePlayerAndRunsItsActionsOnTheirKeys()
    {
        using var game = new TestGame();
        game.StartNewGame();
        var heard = new List<string>();
        Interactions.Register(new Vector3(0, 0, 0.4f))
            .AddPrimary(() => "Pray", () => heard.Add("pray"))
            .AddSecondary(() => "Light", () => heard.Add("light"));
        // The far spot at x 6 adds no rows to the hint, so only the two actions of the near spot
        // are listed.
        Interactions.Register(new Vector3(6, 0, 0)).AddPrimary(() => "Far", () => heard.Add("far"));
        game.Step(2);
        Assert.Equal([ControllerIconLibrary.GetIconId(GameKey.Interaction) + "Pray", ControllerIconLibrary.GetIconId(GameKey.Action) + "Light"], HintRows());

        Press(game, GameKey.Interaction);
        Press(game, GameKey.Action);
        Assert.Equal(["pray", "light"], heard);

        // Out of reach, or with the controls taken, the hint goes and the keys do nothing.
        MainGame.PlayerController.TakeControl(TakenControlType.Cinematic);
        game.Step();
        Assert.Empty(HintRows());
        MainGame.PlayerController.ReturnControl(TakenControlType.Cinematic);
        // At x 3 the player is about 3 units from both spots, out of reach of each, so the press
        // is ignored and heard stays unchanged.
        MainGame.PlayerController.MovablePosition = new Vector3(3, 0, 0);
        game.Step(2);
        Press(game, GameKey.Interaction);
        Assert.Empty(HintRows());
        Assert.Equal(["pray", "light"], heard);
    }

    [Fact]
    public void AnObjectRegistrationGivesItsActionsToEveryMatchingObjectButLeavesTheGamesOwnKeys()
    {
        using var game = new TestGame();
        game.StartNewGame();
        var heard = new List<string>();
        // The predicate matches shrine_small and crate but not barrel.
        Interactions.Register(wgo => wgo.Id.StartsWith("shrine") || wgo.Id == "crate")
            .AddPrimary(() => "Pray", wgo => heard.Add("pray " + wgo.Id))
            .AddSecondary(() => "Light", wgo => heard.Add("light " + wgo.Id));
        Wgo Add(string id, float x)
        {
            MainGame.WorldData.AddWgoData(id, new Vector3(x, 0, 0), MainGame.PlayerData.currentGameSceneId, null, out WgoData data, true);
            // Resources.FindObjectsOfTypeAll also returns inactive objects.
            return Resources.FindObjectsOfTypeAll<Wgo>().Single(w => w.Data == data);
        }
        Wgo shrine = Add("shrine_small", 1), barrel = Add("barrel", 5), chest = Add("crate", 9);
        // The crate gets the game's chest handler, so the mod must keep its open action in place.
        chest.InteractionHandler = new ChestInteractionHandler(chest);
        PlayerController player = MainGame.PlayerController;
        // With the player at the origin, the shrine at x 1 is in reach; the crate's handler is
        // called directly instead of through keys.
        player.MovablePosition = Vector3.zero;

        Assert.True(shrine.InteractionHandler.HasInteraction(player) && shrine.InteractionHandler.HasInteraction2(player));
        Assert.Equal([ControllerIconLibrary.GetIconId(GameKey.Interaction) + "Pray", ControllerIconLibrary.GetIconId(GameKey.Action) + "Light"],
            shrine.InteractionHandler.GetInteractionInfos().list.Select(i => i.text));
        // Beside the shrine, the player's keys reach it through the game's interaction handler.
        Press(game, GameKey.Interaction);
        Press(game, GameKey.Action);
        // The barrel does not match, so its handler offers nothing and Interact returns false.
        Assert.False(barrel.InteractionHandler.HasInteraction(player) || barrel.InteractionHandler.Interact(player));

        // A crate opens like a chest on the primary key as the game has it; the mod adds only its second action.
        Assert.True(chest.InteractionHandler.Interact(player) && chest.InteractionHandler.Interact2(player));
        Assert.True(((ChestInteractionHandler)chest.InteractionHandler).IsOpen);
        Assert.Equal(["open", ControllerIconLibrary.GetIconId(GameKey.Action) + "Light"], chest.InteractionHandler.GetInteractionInfos().list.Select(i => i.text));
        Assert.Equal(["pray shrine_small", "light shrine_small", "light crate"], heard);
    }
}

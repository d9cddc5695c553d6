/*
 * Tracks interaction and craft events on world object data for Taldatia's move, dialog, talk and
 * craft systems. FireInteractionEvent is bracketed: the prefix marks an interaction started and
 * sets __state, and the finalizer ends it even when the original throws or is skipped. A dialog
 * may take over the interaction entirely and skip the game's handling.
 */
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(WgoData))]
internal static class WgoDataPatch
{
    [HarmonyPatch(nameof(WgoData.FireInteractionEvent))]
    [HarmonyPrefix]
    private static bool FireInteractionEventPreFix(WgoData __instance, ref bool __result, out bool __state)
    {
        TaldatiaGameMoves.InteractionStarted();
        // Set before any other step so the finalizer ends the interaction even when the dialog
        // path skips the original.
        __state = true;

        if (TaldatiaDialog.TryHandleInteraction(__instance))
        {
            __result = true;
            return false;
        }

        InteractionEvent interactionEvent = __instance.PeekFirstAddedEvent();

        // Fake events are not treated as the start of game talk.
        if (interactionEvent != null && !interactionEvent.isFake)
        {
            TaldatiaNpcTalk.GameTalkStarted(__instance);
        }

        return true;
    }

    [HarmonyPatch(nameof(WgoData.FireInteractionEvent))]
    [HarmonyFinalizer]
    private static void FireInteractionEventFinalizer(bool __state)
    {
        if (__state)
        {
            TaldatiaGameMoves.InteractionEnded();
        }
    }

    [HarmonyPatch(nameof(WgoData.FireEvent))]
    [HarmonyPrefix]
    private static void FireEventPreFix(WgoData __instance, string eventName)
    {
        // An "interaction" event also starts game talk; every event name, whatever its value, goes
        // on to the move tracker.
        if (eventName == "interaction")
        {
            TaldatiaNpcTalk.GameTalkStarted(__instance);
        }

        TaldatiaGameMoves.OnEvent(__instance, eventName);
    }

    [HarmonyPatch(nameof(WgoData.OnCraftStart))]
    [HarmonyPostfix]
    private static void OnCraftStartPostFix(WgoData __instance, CraftElementBase ce)
    {
        TaldatiaCraftEvents.Started(__instance, ce);
    }

    [HarmonyPatch(nameof(WgoData.OnCraftEnd))]
    [HarmonyPostfix]
    private static void OnCraftEndPostFix(WgoData __instance, CraftElementBase ce)
    {
        TaldatiaCraftEvents.Finished(__instance, ce);
    }

    [HarmonyPatch(nameof(WgoData.AddInteractionEvent))]
    [HarmonyPostfix]
    private static void AddInteractionEventPostFix(WgoData __instance, string id)
    {
        // Runs after the game has queued the event, so the dialog sees it already added.
        TaldatiaDialog.OnEventAdded(__instance, id);
    }
}

/*
 * Makes objects that CanLabel accepts report a second interaction, then replaces that interaction
 * with a text prompt for the chest's label. The prompt opens with the current label and passes the
 * entered text to SetText.
 */
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels.Patches;

[HarmonyPatch(typeof(WGOInteractionHandlerBase))]
internal static class WGOInteractionHandlerBasePatch
{
    [HarmonyPatch(nameof(WGOInteractionHandlerBase.HasInteraction2))]
    [HarmonyPostfix]
    private static void HasInteraction2PostFix(WGOInteractionHandlerBase __instance, Wgo ___assignedWgo, ref bool __result)
    {
        if (ChestLabelBoard.CanLabel(__instance, ___assignedWgo))
            __result = true;
    }

    [HarmonyPatch(nameof(WGOInteractionHandlerBase.Interact2))]
    [HarmonyPrefix]
    private static bool Interact2PreFix(WGOInteractionHandlerBase __instance, Wgo ___assignedWgo, ref bool __result)
    {
        // Returning true lets the game's own Interact2 run for objects that are not labellable
        // chests, or while no plugin instance exists.
        if (!ChestLabelBoard.CanLabel(__instance, ___assignedWgo) || Plugin.Instance is not { } plugin) return true;
        var chest = ___assignedWgo.Data;
        plugin.UI.ShowPrompt(LLBase.L("taldatia_chest_labels_title"), plugin.Board.GetText(chest),
            text => plugin.Board.SetText(___assignedWgo, text), LLBase.L("taldatia_chest_labels_placeholder"));
        __result = true;
        // Returning false skips the original method, so callers receive the true set in __result
        // above.
        return false;
    }
}

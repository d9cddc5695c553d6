/*
 * After a chest handler builds its interaction hints, this adds one more hint line when CanLabel
 * accepts the handler and its assigned object. The line is the Action key's icon id followed by
 * the localized label text.
 */
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels.Patches;

[HarmonyPatch(typeof(ChestInteractionHandler))]
internal static class ChestInteractionHandlerPatch
{
    [HarmonyPatch(nameof(ChestInteractionHandler.FormInteractionInfo))]
    [HarmonyPostfix]
    private static void FormInteractionInfoPostFix(ChestInteractionHandler __instance, Wgo ___assignedWgo, ref InteractionInfos __result)
    {
        if (ChestLabelBoard.CanLabel(__instance, ___assignedWgo))
            __result.Add(new InteractionInfo(ControllerIconLibrary.GetIconId(GameKey.Action) + LLBase.L("taldatia_chest_labels_label")));
    }
}

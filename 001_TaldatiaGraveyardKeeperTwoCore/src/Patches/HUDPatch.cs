/*
 * Makes the HUD report a work interaction for any world object TaldatiaQuestMarker marks; the OR
 * keeps every true answer the game already gave.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(HUD))]
internal static class HUDPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(HUD.HasWorkInteractionEvent))]
    private static void HasWorkInteractionEventPostFix(WgoData wgoData, ref bool __result)
    {
        __result = __result || TaldatiaQuestMarker.IsMarked(wgoData);
    }
}

/*
 * The getter's result is replaced by what TaldatiaDialog.IconFor returns, given the event's str
 * field and the icon the game's own getter produced.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(InteractionEvent))]
internal static class InteractionEventPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(InteractionEvent.CustomIcon), MethodType.Getter)]
    private static void CustomIconPostFix(InteractionEvent __instance, ref string __result)
    {
        __result = TaldatiaDialog.IconFor(__instance.str, __result);
    }
}

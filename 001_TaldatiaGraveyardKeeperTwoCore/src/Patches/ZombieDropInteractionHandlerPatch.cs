/*
 * Hides the zombie drop interaction while TaldatiaOverhead.HandsLocked is set; it only turns true
 * into false.
 */
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(ZombieDropInteractionHandler))]
internal static class ZombieDropInteractionHandlerPatch
{
    [HarmonyPatch(nameof(ZombieDropInteractionHandler.HasInteraction))]
    [HarmonyPostfix]
    private static void HasInteractionPostFix(ref bool __result)
    {
        if (__result && TaldatiaOverhead.HandsLocked)
        {
            __result = false;
        }
    }
}

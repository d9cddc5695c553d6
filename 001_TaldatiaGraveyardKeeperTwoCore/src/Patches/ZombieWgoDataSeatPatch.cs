/*
 * Skips the caretaker behaviour update for zombies that TaldatiaZombieSpots keeps seated; for all
 * others the game runs it.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(ZombieWgoData))]
internal static class ZombieWgoDataSeatPatch
{
    [HarmonyPatch("CaretakerUpdateBehaviour")]
    [HarmonyPrefix]
    private static bool CaretakerUpdateBehaviourPreFix(ZombieWgoData __instance)
    {
        return !TaldatiaZombieSpots.KeepsSeated(__instance);
    }
}

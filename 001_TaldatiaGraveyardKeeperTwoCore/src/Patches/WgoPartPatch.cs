/*
 * Raises a zombie-view-ready event once a zombie skin is set up on a part, and places the dock
 * after each part state is applied through the single WgoPartState overload.
 */
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(WgoPart))]
internal static class WgoPartPatch
{
    [HarmonyPatch(nameof(WgoPart.SetupZombieSkin))]
    [HarmonyPostfix]
    private static void SetupZombieSkinPostFix(WgoPart __instance, ZombieWgoData zombieWgoData)
    {
        TaldatiaPatchedEvents.RaiseZombieViewReady(__instance, zombieWgoData);
    }

    [HarmonyPatch(nameof(WgoPart.ApplyWgoPartState), [typeof(WgoPartState)])]
    [HarmonyPostfix]
    private static void ApplyWgoPartStatePostFix(WgoPart __instance)
    {
        TaldatiaPartPrefab.PlaceDock(__instance);
    }
}

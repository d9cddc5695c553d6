/*
 * Skips PlayerData.SetInteractingItem entirely while TaldatiaOverhead.HandsLocked is true, so the
 * interacting item stays as it was.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(PlayerData))]
internal static class PlayerDataInteractingItemPatch
{
    [HarmonyPrefix]
    [HarmonyPatch(nameof(PlayerData.SetInteractingItem))]
    private static bool SetInteractingItemPreFix()
    {
        return !TaldatiaOverhead.HandsLocked;
    }
}

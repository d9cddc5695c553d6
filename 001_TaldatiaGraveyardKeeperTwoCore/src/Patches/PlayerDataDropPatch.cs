/*
 * Keeps the player's hands under TaldatiaOverhead's control. An item it blocks is not dropped from
 * overhead, and while hands are locked, a newly added overhead item is dropped on the ground
 * instead.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(PlayerData))]
internal static class PlayerDataDropPatch
{
    [HarmonyPrefix]
    [HarmonyPatch(
        nameof(PlayerData.DropOverheadItem),
        [typeof(Item)]
    )]
    private static bool DropOverheadItemPreFix(Item item)
    {
        return !TaldatiaOverhead.BlocksDrop(item);
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(PlayerData.AddOverheadItem))]
    private static bool AddOverheadItemPreFix(Item item, out bool __state)
    {
        // The input flag is cleared for the whole call and restored by the finalizer, which
        // Harmony runs even when this prefix returns false or the original throws.
        __state = TaldatiaOverhead.IsReadingInput;
        TaldatiaOverhead.IsReadingInput = false;
        if (!TaldatiaOverhead.HandsLocked || item is null || item.IsEmpty)
        {
            return true;
        }

        TaldatiaItems.DropAt(item, MainGame.PlayerData.currentGameSceneId, TaldatiaPlayer.Position);
        return false;
    }

    [HarmonyFinalizer]
    [HarmonyPatch(nameof(PlayerData.AddOverheadItem))]
    private static void AddOverheadItemFinalizer(bool __state)
    {
        TaldatiaOverhead.IsReadingInput = __state;
    }
}

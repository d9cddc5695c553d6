/*
 * Marks the span in which the game reads player input by setting TaldatiaOverhead.IsReadingInput,
 * and skips the read when TaldatiaInteractionHint has claimed the key. Each finalizer clears the
 * flag, even when the prefix skipped the original or the original threw, so the flag is false
 * again after every read. AddOverheadItem's prefix saves and clears the same flag while that
 * method runs.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(PlayerInputHandler))]
internal static class PlayerInputHandlerPatch
{
    [HarmonyPrefix]
    [HarmonyPatch(nameof(PlayerInputHandler.UpdateInput))]
    private static bool UpdateInputPreFix()
    {
        TaldatiaOverhead.IsReadingInput = true;
        return !TaldatiaInteractionHint.IsKeyClaimed();
    }

    [HarmonyFinalizer]
    [HarmonyPatch(nameof(PlayerInputHandler.UpdateInput))]
    private static void UpdateInputFinalizer()
    {
        TaldatiaOverhead.IsReadingInput = false;
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(PlayerInputHandler.UpdateInputInteractionOnly))]
    private static bool UpdateInputInteractionOnlyPreFix()
    {
        TaldatiaOverhead.IsReadingInput = true;
        return !TaldatiaInteractionHint.IsKeyClaimed();
    }

    [HarmonyFinalizer]
    [HarmonyPatch(nameof(PlayerInputHandler.UpdateInputInteractionOnly))]
    private static void UpdateInputInteractionOnlyFinalizer()
    {
        TaldatiaOverhead.IsReadingInput = false;
    }
}

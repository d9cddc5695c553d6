/*
 * Asks TaldatiaVendorGates.LetOpen before the vendor window opens with its data; a false answer
 * skips the game's Open.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(UIVendorWindow))]
internal static class UIVendorWindowPatch
{
    [HarmonyPrefix]
    [HarmonyPatch(
        nameof(UIVendorWindow.Open),
        [typeof(UIVendorWindowData)]
    )]
    private static bool OpenPreFix(UIVendorWindowData data)
    {
        return TaldatiaVendorGates.LetOpen(data);
    }
}

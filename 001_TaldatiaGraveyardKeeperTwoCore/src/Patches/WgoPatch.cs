using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(Wgo))]
internal static class WgoPatch
{
    [HarmonyPatch(nameof(Wgo.SetSelectionTint))]
    [HarmonyPostfix]
    private static void SetSelectionTintPostFix(Wgo __instance, Color color, float amount)
    {
        // Custom parts are tinted with the same color and amount the game applied.
        TaldatiaModels.TintParts(__instance, color, amount);
    }

    [HarmonyPatch(nameof(Wgo.Init))]
    [HarmonyPostfix]
    private static void InitPostFix(Wgo __instance)
    {
        // The nav graph is rebuilt around the object wherever its view is set up.
        TaldatiaNavmeshBake.Refresh(__instance);
    }
}

/*
 * Every time the game redraws a workbench addition's world icon, TaldatiaBubble.Style receives the
 * widget afterwards, inside TaldatiaSafe.Run with its own label for the step.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(UIWorkbenchAdditionWorldIconWidget))]
internal static class UIWorkbenchAdditionWorldIconWidgetPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(UIWorkbenchAdditionWorldIconWidget.Redraw))]
    private static void RedrawPostFix(UIWorkbenchAdditionWorldIconWidget __instance)
    {
        TaldatiaSafe.Run(
            () => TaldatiaBubble.Style(__instance),
            $"{nameof(UIWorkbenchAdditionWorldIconWidgetPatch)}|The look of a bubble"
        );
    }
}

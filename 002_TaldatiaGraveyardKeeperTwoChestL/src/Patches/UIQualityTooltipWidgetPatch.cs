/*
 * After a quality tooltip widget draws, this shows its icon label object only when the data has a
 * non-empty icon name, and hides it otherwise.
 */
using HarmonyLib;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels.Patches;

[HarmonyPatch(typeof(UIQualityTooltipWidget))]
internal static class UIQualityTooltipWidgetPatch
{
    [HarmonyPatch(nameof(UIQualityTooltipWidget.Draw), typeof(UIQualityTooltipWidgetData))]
    [HarmonyPostfix]
    private static void DrawPostFix(UIQualityTooltipWidgetData data, Component ___iconLabel)
    {
        ___iconLabel.gameObject.SetActive(!string.IsNullOrEmpty(data.IconName));
    }
}

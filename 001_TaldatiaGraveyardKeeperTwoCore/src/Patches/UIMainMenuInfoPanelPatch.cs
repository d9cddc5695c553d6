/*
 * Each time the main menu info panel sets the visibility of its menu-only labels,
 * TaldatiaMainMenu.DrawLines runs afterwards.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(UIMainMenuInfoPanel))]
internal static class UIMainMenuInfoPanelPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(UIMainMenuInfoPanel.SetMenuOnlyLabelsVisible))]
    private static void SetMenuOnlyLabelsVisiblePostFix()
    {
        TaldatiaMainMenu.DrawLines();
    }
}

/*
 * Adds the mod settings button to the main menu and lays the menu out around it. Init creates the
 * button only while ShowModSettings is on. Each Open then moves the button under the settings
 * entry and lays the buttons out again.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(UIMainMenuWindow))]
internal static class UIMainMenuWindowPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(UIMainMenuWindow.Init))]
    private static void InitPostFix(UIMainMenuWindow __instance)
    {
        TaldatiaSafe.Run(
            () =>
            {
                // This is read on every Init, so a changed setting applies the next time the menu
                // is built.
                if (TaldatiaModsWindowHost.ShowModSettings.Value)
                {
                    TaldatiaModSettingsButton.Create(__instance);
                }
            },
            TaldatiaModsWindowHost.Log,
            $"{nameof(UIMainMenuWindowPatch)}|Adding the Mod Settings button"
        );
    }

    [HarmonyPostfix]
    [HarmonyPriority(Priority.Last)]
    [HarmonyPatch(nameof(UIMainMenuWindow.Open))]
    // After the game has drawn its own buttons and anything else that runs on the way up.
    private static void OpenPostFix(UIMainMenuWindow __instance)
    {
        TaldatiaSafe.Run(
            () =>
            {
                // The move happens before Relayout, so the layout pass runs on the reordered
                // buttons.
                TaldatiaModSettingsButton.MoveUnderSettings(__instance);
                TaldatiaModSettingsButton.Relayout(__instance);
            },
            TaldatiaModsWindowHost.Log,
            $"{nameof(UIMainMenuWindowPatch)}|Laying out the main menu buttons"
        );
    }
}

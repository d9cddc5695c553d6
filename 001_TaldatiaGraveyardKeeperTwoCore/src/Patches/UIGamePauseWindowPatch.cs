/*
 * Adds the mod settings button to the pause window and keeps it in place. Init creates the button
 * only while the ShowModSettings setting is on, and that setting is read again on each Init.
 * Open's postfix has Priority.Last, so Harmony runs it after other Open postfixes, and it then
 * moves the button under the settings entry.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(UIGamePauseWindow))]
internal static class UIGamePauseWindowPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(UIGamePauseWindow.Init))]
    private static void InitPostFix(UIGamePauseWindow __instance)
    {
        TaldatiaSafe.Run(
            () =>
            {
                if (TaldatiaModsWindowHost.ShowModSettings.Value)
                {
                    TaldatiaModSettingsButton.CreateInPause(__instance);
                }
            },
            TaldatiaModsWindowHost.Log,
            $"{nameof(UIGamePauseWindowPatch)}|Adding the Mods button"
        );
    }

    [HarmonyPostfix]
    [HarmonyPriority(Priority.Last)]
    [HarmonyPatch(nameof(UIGamePauseWindow.Open))]
    private static void OpenPostFix(UIGamePauseWindow __instance)
    {
        TaldatiaSafe.Run(
            () =>
            {
                TaldatiaModSettingsButton.MoveUnderSettings(__instance);
            },
            TaldatiaModsWindowHost.Log,
            $"{nameof(UIGamePauseWindowPatch)}|Ordering the Mod Settings button"
        );
    }
}

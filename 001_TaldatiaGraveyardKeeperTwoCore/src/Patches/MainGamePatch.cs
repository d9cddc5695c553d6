/*
 * Ties the Taldatia save file to the game's save life cycle. The file is started before a new game
 * is created, read before a slot is continued, and written after a game save finishes. Around
 * SaveGame, the prefix takes mod content out and keeps a handle in Harmony's __state. The postfix
 * then writes the Taldatia file, and the finalizer disposes the handle to put the content back.
 */
using System;
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(MainGame))]
internal static class MainGamePatch
{
    [HarmonyPrefix]
    [HarmonyPatch(nameof(MainGame.CreateGameSaveAndStart))]
    private static void CreateGameSaveAndStartPreFix()
    {
        TaldatiaSafe.Run(
            TaldatiaSaves.OnNewGameStarting,
            $"{nameof(MainGamePatch)}|Starting the Taldatia save file for a new game"
        );
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(MainGame.ContinueGame))]
    private static void ContinueGamePreFix(SaveSlotData saveSlotData, GameSave gameSave)
    {
        TaldatiaSafe.Run(
            () => TaldatiaSaves.OnContinueGame(saveSlotData, gameSave),
            $"{nameof(MainGamePatch)}|Reading the Taldatia save file for slot {saveSlotData?.slotName}"
        );
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(MainGame.SaveGame))]
    private static void SaveGamePreFix(MainGame __instance, out IDisposable __state)
    {
        // Prefix: the plug-ins hear of the save, and what must not be written is taken out.
        IDisposable putBack = null;
        TaldatiaSafe.Run(
            () => putBack = TaldatiaSaves.BeforeWrite(__instance.GameSave),
            $"{nameof(MainGamePatch)}|Taking mod content out of the save"
        );
        __state = putBack;
    }

    /// <summary>
    /// Harmony skips postfixes when the original throws, so the Taldatia file is written only after
    /// the game's own save has finished.
    /// </summary>
    [HarmonyPostfix]
    [HarmonyPatch(nameof(MainGame.SaveGame))]
    private static void SaveGamePostFix(SaveSlotData slot)
    {
        TaldatiaSafe.Run(
            () => TaldatiaSaves.Write(slot),
            $"{nameof(MainGamePatch)}|Writing the Taldatia save file for slot {slot?.slotName}"
        );
    }

    [HarmonyFinalizer]
    [HarmonyPatch(nameof(MainGame.SaveGame))]
    private static void SaveGameFinalizer(IDisposable __state)
    {
        // Runs even when the game's write threw, so the running game always gets it all back.
        TaldatiaSafe.Run(() => __state?.Dispose(), $"{nameof(MainGamePatch)}|Putting mod content back after the save");
    }
}

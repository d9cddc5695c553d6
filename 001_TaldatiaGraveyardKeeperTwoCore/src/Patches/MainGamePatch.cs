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
        // Prefix: the framework's save file is set up before the game creates its save and starts.
        TaldatiaSafe.Run(
            TaldatiaSaves.OnNewGameStarting,
            $"{nameof(MainGamePatch)}|Starting the Taldatia save file for a new game"
        );
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(MainGame.ContinueGame))]
    private static void ContinueGamePreFix(SaveSlotData saveSlotData, GameSave gameSave)
    {
        // saveSlotData may be null; the label uses ?. so building it cannot throw.
        TaldatiaSafe.Run(
            () => TaldatiaSaves.OnContinueGame(saveSlotData, gameSave),
            $"{nameof(MainGamePatch)}|Reading the Taldatia save file for slot {saveSlotData?.slotName}"
        );
    }
}

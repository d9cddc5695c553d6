/*
 * After MainGame.Start has run, calls TaldatiaGameEvents.OnMainGameStarted inside
 * TaldatiaSafe.Run, labelled as moving the start handlers behind the game's own.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(MainGame))]
internal static class MainGameStartPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(MainGame.Start))]
    private static void StartPostFix()
    {
        TaldatiaSafe.Run(
            TaldatiaGameEvents.OnMainGameStarted,
            $"{nameof(MainGameStartPatch)}|Moving the game start handlers behind the game's own"
        );
    }
}

using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(GameSave))]
internal static class GameSavePatch
{
    [HarmonyPrefix]
    [HarmonyPatch(nameof(GameSave.PrepareForGame))]
    // The save is read into the game's catalogue right here. Anything a mod had put into the
    // save has to be back in that catalogue before it is read, or an item that was left on the
    // floor dies with the load.
    private static void PrepareForGamePreFix(GameSave __instance)
    {
        // The same save object the game is about to prepare is handed over, so the changes land in
        // what the game reads.
        TaldatiaSafe.Run(
            () => TaldatiaModContent.OnPrepareForGame(__instance),
            $"{nameof(GameSavePatch)}|Putting mod items, buffs, crafts and stations back into the save"
        );
    }
}

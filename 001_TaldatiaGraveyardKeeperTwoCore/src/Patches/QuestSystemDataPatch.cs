/*
 * Brackets the game's quest PrepareForGame. TaldatiaQuests.StubOrphans runs on the quest data
 * before the game's own preparation sees it, and OnQuestsPrepared runs on the same data
 * afterwards. Each call sits inside TaldatiaSafe.Run with a label for its step.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(QuestSystemData))]
internal static class QuestSystemDataPatch
{
    [HarmonyPrefix]
    [HarmonyPatch(nameof(QuestSystemData.PrepareForGame))]
    private static void PrepareForGamePreFix(QuestSystemData __instance)
    {
        TaldatiaSafe.Run(
            () => TaldatiaQuests.StubOrphans(__instance),
            $"{nameof(QuestSystemDataPatch)}|Standing in for saved quests whose mod is gone"
        );
    }

    [HarmonyPostfix]
    [HarmonyPatch(nameof(QuestSystemData.PrepareForGame))]
    private static void PrepareForGamePostFix(QuestSystemData __instance)
    {
        TaldatiaSafe.Run(
            () => TaldatiaQuests.OnQuestsPrepared(__instance),
            $"{nameof(QuestSystemDataPatch)}|Preparing mod quests for the save"
        );
    }
}

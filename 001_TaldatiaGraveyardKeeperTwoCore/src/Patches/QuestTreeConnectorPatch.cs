/*
 * After the game draws a quest tree connector, TaldatiaQuestTree.TintLine receives the connector,
 * the child element passed to Draw, and whether this is the background pass.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(QuestTreeConnector))]
internal static class QuestTreeConnectorPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(QuestTreeConnector.Draw))]
    private static void DrawPostFix(
        QuestTreeConnector __instance,
        LazyScrollableElement child,
        bool isBackground
    )
    {
        TaldatiaQuestTree.TintLine(__instance, child, isBackground);
    }
}

using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels.Patches;

[HarmonyPatch(typeof(WorldData))]
internal static class WorldDataPatch
{
    /// <summary>
    /// Nesting depth of scene moves; a removal while it is above zero is part of a move, and the
    /// chest keeps its label.
    /// </summary>
    private static int _sceneMoveDepth;

    [HarmonyPatch(nameof(WorldData.MoveWgoDataToAnotherGameScene))]
    [HarmonyPrefix]
    private static void MoveWgoDataToAnotherGameScenePreFix() => _sceneMoveDepth++;

    [HarmonyPatch(nameof(WorldData.MoveWgoDataToAnotherGameScene))]
    [HarmonyFinalizer]
    private static void MoveWgoDataToAnotherGameSceneFinalizer() => _sceneMoveDepth--;

    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), typeof(WgoData), typeof(bool))]
    [HarmonyPostfix]
    private static void RemoveWgoDataFromGameScenePostFix(WgoData wgoData, bool clearCraftComponent)
    {
        // Only removals that clear the craft component, outside a scene move, drop the label. Other removals keep it.
        if (clearCraftComponent && _sceneMoveDepth == 0)
            Plugin.Instance?.Board.ChestRemoved(wgoData.UniqueId);
    }

    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), typeof(SGuid))]
    [HarmonyPostfix]
    private static void RemoveWgoDataFromGameScenePostFix(SGuid sGuid)
    {
        // This overload drops the label, unless it is part of a scene move.
        if (_sceneMoveDepth == 0)
            Plugin.Instance?.Board.ChestRemoved(sGuid);
    }
}

using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels.Patches;

[HarmonyPatch(typeof(WorldData))]
internal static class WorldDataPatch
{
    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), typeof(WgoData), typeof(bool))]
    [HarmonyPostfix]
    private static void RemoveWgoDataFromGameScenePostFix(WgoData wgoData, bool clearCraftComponent)
    {
        // Only removals that clear the craft component drop the label. Other removals keep it.
        if (clearCraftComponent)
            Plugin.Instance?.Board.ChestRemoved(wgoData.UniqueId);
    }

    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), typeof(SGuid))]
    [HarmonyPostfix]
    private static void RemoveWgoDataFromGameScenePostFix(SGuid sGuid)
    {
        // This overload always drops the label.
        Plugin.Instance?.Board.ChestRemoved(sGuid);
    }
}

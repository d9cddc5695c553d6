/*
 * Reports world objects removed from the game scene, but not while they are being moved to another
 * scene. Each removal overload looks up the data in a prefix, before the removal runs, and passes
 * it through __state to the postfix, which reports it.
 */
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(WorldData))]
internal static class WorldDataPatch
{
    /// <summary>
    /// Counts nested scene moves; the finalizer decrements even when the move throws, so the count
    /// returns to zero.
    /// </summary>
    private static int _sceneMoveDepth;

    [HarmonyPatch(nameof(WorldData.MoveWgoDataToAnotherGameScene))]
    [HarmonyPrefix]
    private static void MoveWgoDataToAnotherGameScenePreFix()
    {
        _sceneMoveDepth++;
    }

    [HarmonyPatch(nameof(WorldData.MoveWgoDataToAnotherGameScene))]
    [HarmonyFinalizer]
    private static void MoveWgoDataToAnotherGameSceneFinalizer()
    {
        _sceneMoveDepth--;
    }

    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), [typeof(WgoData), typeof(bool)])]
    [HarmonyPrefix]
    private static void RemoveWgoDataFromGameScenePreFix(WorldData __instance, WgoData wgoData, out WgoData __state)
    {
        // The data is looked up by unique id before removal, and the stored copy is the one
        // reported.
        __state = __instance.GetWgoData(wgoData.UniqueId);
    }

    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), [typeof(WgoData), typeof(bool)])]
    [HarmonyPostfix]
    private static void RemoveWgoDataFromGameScenePostFix(WgoData __state, bool clearCraftComponent)
    {
        // With the object overload, only removals that clear the craft component are reported.
        if (clearCraftComponent)
        {
            Removed(__state);
        }
    }

    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), [typeof(SGuid)])]
    [HarmonyPrefix]
    private static void RemoveWgoDataFromGameSceneByIdPreFix(WorldData __instance, SGuid sGuid, out WgoData __state)
    {
        __state = __instance.GetWgoData(sGuid);
    }

    [HarmonyPatch(nameof(WorldData.RemoveWgoDataFromGameScene), [typeof(SGuid)])]
    [HarmonyPostfix]
    private static void RemoveWgoDataFromGameSceneByIdPostFix(WgoData __state)
    {
        Removed(__state);
    }

    private static void Removed(WgoData data)
    {
        if (data != null && _sceneMoveDepth == 0)
        {
            TaldatiaPatchedEvents.RaiseWorldObjectRemoved(data);
        }
    }
}

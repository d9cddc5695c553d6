/*
 * Tells TaldatiaGameMoves which world object a story graph is about to teleport, before the game's
 * Teleport moves it. The node's world object is read through a delegate that Prepare binds by
 * reflection. If that binding fails, Harmony leaves the class unpatched and a warning is logged.
 */
using GK2.FlowCanvasNodes;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(Flow_SetWGOPosition))]
internal static class Flow_SetWGOPositionPatch
{
    /// <summary>
    /// Bound once and kept, so any later call to Prepare reuses it instead of binding again.
    /// </summary>
    private static System.Func<GKCustomFlowNodeWithWgoData, WgoData> _wgoData;

    [HarmonyPrepare]
    private static bool Prepare()
    {
        if (_wgoData is null)
        {
            _wgoData = TaldatiaReflection.TryDelegate<System.Func<GKCustomFlowNodeWithWgoData, WgoData>>(
                () => AccessTools.Method(typeof(GKCustomFlowNodeWithWgoData), "GetWgoData"),
                "GKCustomFlowNodeWithWgoData.GetWgoData"
            );
        }

        if (_wgoData is not null)
        {
            return true;
        }

        TaldatiaCorePlugin.Logger.LogWarning(
            $"{nameof(Flow_SetWGOPositionPatch)}|The game's story teleport changed, so schedules do not notice a story graph teleporting someone."
        );

        return false;
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(Flow_SetWGOPosition.Teleport))]
    private static void TeleportPreFix(Flow_SetWGOPosition __instance)
    {
        TaldatiaGameMoves.OnTeleport(_wgoData(__instance));
    }
}

/*
 * Lets TaldatiaPlannedRoute stand in for the game's path search. Each prefix returns the negation
 * of TryUse or TryUseCorners. A true result therefore skips FindPathGDGraph or
 * FindPathRecastGraph, and a false one lets the game search as usual. When IsAvailable is false,
 * Prepare logs a warning and Harmony leaves the class unpatched.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Pathfinding;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(MovementComponent))]
internal static class MovementComponentRoutePatch
{
    [HarmonyPrepare]
    private static bool Prepare()
    {
        if (TaldatiaPlannedRoute.IsAvailable)
        {
            return true;
        }

        TaldatiaCorePlugin.Logger.LogWarning(
            $"{nameof(MovementComponentRoutePatch)}|The game's walker changed, so people walking the paths keep to the one way links."
        );
        return false;
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(MovementComponent.FindPathGDGraph))]
    private static bool FindPathGDGraphPreFix(MovementComponent __instance)
    {
        return !TaldatiaPlannedRoute.TryUse(__instance);
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(MovementComponent.FindPathRecastGraph))]
    private static bool FindPathRecastGraphPreFix(MovementComponent __instance)
    {
        return !TaldatiaPlannedRoute.TryUseCorners(__instance);
    }
}

/*
 * Reports every path a MovementComponent starts to TaldatiaGameMoves before the game plans it.
 * StartPath has two overloads: one takes a MovementType and a Seeker, the other takes a GraphMask.
 * Each overload gets its own prefix, chosen by its exact parameter type list. Both prefixes return
 * void, so they never stop the walk.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Pathfinding;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(MovementComponent))]
internal static class MovementComponentPatch
{
    [HarmonyPrefix]
    [HarmonyPatch(
        nameof(MovementComponent.StartPath),
        [
            typeof(Vector3),
            typeof(string),
            typeof(string),
            typeof(MovementType),
            typeof(float),
            typeof(string),
            typeof(System.Action),
            typeof(Seeker),
            typeof(MovementComponent.DestinationType)
        ]
    )]
    private static void StartPathPreFix(MovementComponent __instance)
    {
        TaldatiaGameMoves.OnWalk(__instance);
    }

    [HarmonyPrefix]
    [HarmonyPatch(
        nameof(MovementComponent.StartPath),
        [
            typeof(Vector3),
            typeof(GraphMask),
            typeof(string),
            typeof(float),
            typeof(string),
            typeof(System.Action),
            typeof(MovementComponent.DestinationType)
        ]
    )]
    private static void StartZonePathPreFix(MovementComponent __instance)
    {
        TaldatiaGameMoves.OnWalk(__instance);
    }
}

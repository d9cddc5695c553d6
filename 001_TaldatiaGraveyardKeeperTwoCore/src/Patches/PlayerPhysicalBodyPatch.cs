/*
 * Before each player move, TaldatiaPlayerWalk may change the direction through its ref argument,
 * and the value TaldatiaMovement.SpeedUp returns is kept in __state. The finalizer writes that
 * value back to SpeedMultiplier, even when the move threw. A null leaves the multiplier alone.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(PlayerPhysicalBody))]
internal static class PlayerPhysicalBodyPatch
{
    [HarmonyPrefix]
    [HarmonyPatch(nameof(PlayerPhysicalBody.MoveByDirection))]
    private static void MoveByDirectionPreFix(
        PlayerPhysicalBody __instance,
        ref Vector2 direction,
        out float? __state
    )
    {
        TaldatiaPlayerWalk.Steer(__instance, ref direction);
        __state = TaldatiaMovement.SpeedUp(__instance);
    }

    [HarmonyFinalizer]
    [HarmonyPatch(nameof(PlayerPhysicalBody.MoveByDirection))]
    private static void MoveByDirectionFinalizer(
        PlayerPhysicalBody __instance,
        float? __state
    )
    {
        if (__state is { } speed)
        {
            __instance.SpeedMultiplier = speed;
        }
    }
}

/*
 * Forwards every assignment to the game's pause flag to TaldatiaClockPause, passing the assigned
 * value after the game's own setter has run.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(EnvironmentEngine))]
internal static class EnvironmentEnginePatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(EnvironmentEngine.IsPaused), MethodType.Setter)]
    private static void IsPausedSetterPostFix(bool value)
    {
        TaldatiaClockPause.OnGameSet(value);
    }
}

/*
 * Re-raises every trigger the game fires through TaldatiaPatchedEvents, with its type and id, once
 * the game's own FireTrigger has finished.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(GlobalEventsSystem))]
internal static class GlobalEventsSystemPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(GlobalEventsSystem.FireTrigger))]
    private static void FireTriggerPostFix(GlobalEventsSystem.Event.Type type, string id)
    {
        TaldatiaPatchedEvents.RaiseTriggered(type, id);
    }
}

/*
 * After an object builds its tooltip widget list, lets the board put that chest's label at the
 * front of the list; nothing is added while no plugin instance exists.
 */
using System.Collections.Generic;
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels.Patches;

[HarmonyPatch(typeof(Wgo))]
internal static class WgoPatch
{
    [HarmonyPatch(nameof(Wgo.GetWidgetData))]
    [HarmonyPostfix]
    private static void GetWidgetDataPostFix(Wgo __instance, List<LazyWidgetDataBase> __result)
    {
        Plugin.Instance?.Board.AddLabel(__instance, __result);
    }
}

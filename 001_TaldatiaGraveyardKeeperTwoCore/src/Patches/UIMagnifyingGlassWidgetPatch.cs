/*
 * After the magnifying glass widget draws, TaldatiaQuestMarker.Recolor receives the widget and its
 * data; this is the same class HUDPatch asks which objects are marked.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(UIMagnifyingGlassWidget))]
internal static class UIMagnifyingGlassWidgetPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(UIMagnifyingGlassWidget.Draw))]
    private static void DrawPostFix(
        UIMagnifyingGlassWidget __instance,
        UIMagnifyingGlassWidgetData data
    )
    {
        TaldatiaQuestMarker.Recolor(__instance, data);
    }
}

/*
 * Lets TaldatiaAnswerColors paint a dialogue answer when it is shown and change each colour the
 * game gives it afterwards.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(UIMultiAnswerOption))]
internal static class UIMultiAnswerOptionPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(UIMultiAnswerOption.Show))]
    private static void ShowPostFix(UIMultiAnswerOption __instance)
    {
        TaldatiaSafe.Run(
            () => TaldatiaAnswerColors.Paint(__instance),
            $"{nameof(UIMultiAnswerOptionPatch)}|Painting an answer"
        );
    }

    [HarmonyPrefix]
    [HarmonyPatch(nameof(UIMultiAnswerOption.ChangeColor))]
    private static void ChangeColorPreFix(
        UIMultiAnswerOption __instance,
        ref Color color
    )
    {
        // A lambda cannot use a ref parameter, so the colour goes through a local; if Recolor
        // never returns, the game's colour is kept.
        var shown = color;
        TaldatiaSafe.Run(
            () => shown = TaldatiaAnswerColors.Recolor(__instance, shown),
            $"{nameof(UIMultiAnswerOptionPatch)}|Recoloring an answer"
        );
        color = shown;
    }
}

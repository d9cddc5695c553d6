/*
 * Once the game's InitHashDictionary has run on an LLBase instance, TaldatiaLocale.ApplyTo
 * receives that same instance.
 */
using HarmonyLib;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(LLBase))]
internal static class LLBasePatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(LLBase.InitHashDictionary))]
    private static void InitHashDictionaryPostFix(LLBase __instance)
    {
        TaldatiaLocale.ApplyTo(__instance);
    }
}

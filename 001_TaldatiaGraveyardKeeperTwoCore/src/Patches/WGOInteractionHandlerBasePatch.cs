/*
 * Adds Taldatia interactions to the game's interaction handlers, with true selecting the first
 * interaction slot and false the second. The Has postfixes only turn a false result into true, so
 * the game's own interactions are never hidden. The Interact prefixes give Taldatia first chance;
 * when it handles the object, the original method is skipped and reported as successful.
 * GetInteractionInfos gets Taldatia's hints appended to the game's result.
 */
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(WGOInteractionHandlerBase))]
internal static class WGOInteractionHandlerBasePatch
{
    [HarmonyPatch(nameof(WGOInteractionHandlerBase.GetInteractionInfos))]
    [HarmonyPostfix]
    private static void GetInteractionInfosPostFix(Wgo ___assignedWgo, InteractionInfos __result)
    {
        TaldatiaInteractions.AddHints(___assignedWgo, __result);
    }

    [HarmonyPatch(nameof(WGOInteractionHandlerBase.HasInteraction))]
    [HarmonyPostfix]
    private static void HasInteractionPostFix(Wgo ___assignedWgo, ref bool __result)
    {
        if (!__result && TaldatiaInteractions.Has(___assignedWgo, true))
        {
            __result = true;
        }
    }

    [HarmonyPatch(nameof(WGOInteractionHandlerBase.Interact))]
    [HarmonyPrefix]
    private static bool InteractPreFix(Wgo ___assignedWgo, ref bool __result)
    {
        // Returning true lets the game's own Interact run when Taldatia has nothing for this
        // object.
        if (!TaldatiaInteractions.Interact(___assignedWgo, true))
        {
            return true;
        }

        __result = true;
        return false;
    }

    [HarmonyPatch(nameof(WGOInteractionHandlerBase.HasInteraction2))]
    [HarmonyPostfix]
    private static void HasInteraction2PostFix(Wgo ___assignedWgo, ref bool __result)
    {
        if (!__result && TaldatiaInteractions.Has(___assignedWgo, false))
        {
            __result = true;
        }
    }

    [HarmonyPatch(nameof(WGOInteractionHandlerBase.Interact2))]
    [HarmonyPrefix]
    private static bool Interact2PreFix(Wgo ___assignedWgo, ref bool __result)
    {
        if (!TaldatiaInteractions.Interact(___assignedWgo, false))
        {
            return true;
        }

        __result = true;
        return false;
    }
}

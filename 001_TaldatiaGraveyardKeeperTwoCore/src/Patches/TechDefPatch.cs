/*
 * Once the game's TechDef.InitTechs has finished, TaldatiaTechRows.RefreshAll runs inside
 * TaldatiaSafe.Run.
 */
using HarmonyLib;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.Core.Patches;

[HarmonyPatch(typeof(TechDef))]
internal static class TechDefPatch
{
    [HarmonyPostfix]
    [HarmonyPatch(nameof(TechDef.InitTechs))]
    private static void InitTechsPostFix()
    {
        TaldatiaSafe.Run(
            TaldatiaTechRows.RefreshAll,
            $"{nameof(TechDefPatch)}|The rewards a mod's tech lists"
        );
    }
}

/*
 * Runs before FishingDef.GetAvailableBaits and adds bait carried inside bags to the baits list it
 * receives, under the BaitInBags feature.
 */
using HarmonyLib;
using System.Collections.Generic;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Taldatia.GraveyardKeeperTwo.VanillaTweaks.Tweaks;

namespace Taldatia.GraveyardKeeperTwo.VanillaTweaks.Patches {
    [HarmonyPatch(typeof(FishingDef))]
    [TaldatiaFeature("BaitInBags")]
    static class FishingDefPatch {
        /// <summary>
        /// A void prefix lets the original method still run, now with the enlarged list.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(nameof(FishingDef.GetAvailableBaits))]
        static void GetAvailableBaitsPreFix(List<Item> baits) {
            BaitInBags.AddBaggedBait(baits);
        }
    }
}

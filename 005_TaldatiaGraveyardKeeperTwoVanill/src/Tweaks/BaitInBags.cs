/*
 * Appends every BAIT-type item found inside the bags in the player's inventory to the caller's
 * list, and does nothing when the setting is off or there is no inventory.
 */
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.VanillaTweaks.Tweaks {
    internal static class BaitInBags {
        public static void AddBaggedBait(List<Item> baits) {
            if (!PluginConfig.BaitInBags.Value)
                return;

            var inventory = MainGame.PlayerData?.Inventory?.Data;
            if (inventory == null)
                return;

            foreach (var item in inventory.Inventory) {
                if (!item.IsBag)
                    continue;

                // Only each bag's direct contents are checked, with no recursion.
                foreach (var baggedItem in item.Inventory) {
                    if (baggedItem.Definition.type == ItemType.BAIT)
                        baits.Add(baggedItem);
                }
            }
        }
    }
}

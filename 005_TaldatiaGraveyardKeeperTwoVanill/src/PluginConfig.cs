using BepInEx.Configuration;

namespace Taldatia.GraveyardKeeperTwo.VanillaTweaks {
    /// <summary>
    /// Bound once from the plugin's config hook; every entry stays null until Bind has run.
    /// </summary>
    internal static class PluginConfig {
        /// <summary>
        /// The key must stay "BaitInBags": the bait patch's feature is judged by it.
        /// </summary>
        public static ConfigEntry<bool> BaitInBags { get; private set; }
        public static ConfigEntry<bool> RecoverBattleRewards { get; private set; }

        public static void Bind(ConfigFile config) {
            BaitInBags = config.Bind("Tweaks", "BaitInBags", true,
                "Bait carried inside bags in your inventory can be used for fishing (bags inside bags are not searched).");
            RecoverBattleRewards = config.Bind("Tweaks", "RecoverBattleRewards", true,
                "When you go to sleep, fight rewards left lying on the ground anywhere are brought back and dropped beside you.");
        }
    }
}

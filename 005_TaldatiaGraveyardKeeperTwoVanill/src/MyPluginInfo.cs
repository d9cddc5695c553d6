namespace Taldatia.GraveyardKeeperTwo.VanillaTweaks {
    public static class MyPluginInfo {
        /// <summary>
        /// The BepInEx plugin identity. The GUID also names the config file.
        /// </summary>
        public const string PLUGIN_GUID = "Taldatia.GraveyardKeeperTwo.VanillaTweaks";
        public const string PLUGIN_NAME = "Taldatia Vanilla Tweaks";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}

/*
 * Holds the plugin's unique identifier, display name and version as compile-time string constants.
 */
namespace Taldatia.GraveyardKeeperTwo.LivingTown
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "Taldatia.GraveyardKeeperTwo.LivingTown";
        public const string PLUGIN_NAME = "Taldatia Living Town";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}

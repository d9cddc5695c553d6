/*
 * Holds the plugin's identity as compile-time constants: its GUID, display name and version
 * string.
 */
using BepInEx;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "Taldatia.GraveyardKeeperTwo.Core";
        public const string PLUGIN_NAME = "Taldatia Core";
        public const string PLUGIN_VERSION = "2.2.0";
    }
}

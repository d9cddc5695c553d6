namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

/// <summary>
/// The BepInEx plugin identity. The GUID also names the config file and the save section, so it
/// stays fixed.
/// </summary>
public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "Taldatia.GraveyardKeeperTwo.InfusionRack";
    public const string PLUGIN_NAME = "Taldatia Infusion Rack";
    public const string PLUGIN_VERSION = "1.0.0";
}

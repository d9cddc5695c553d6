/*
 * When the plugin wakes, it registers the chest label save data with the framework and creates the
 * board over it.
 */
using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels;

public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "Taldatia.GraveyardKeeperTwo.ChestLabels";
    public const string PLUGIN_NAME = "Taldatia Chest Labels";
    public const string PLUGIN_VERSION = "1.0.0";
}

[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
[BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.1.0")]
public class Plugin : TaldatiaFrameworkPlugin<Plugin>
{
    internal ChestLabelBoard Board { get; private set; }

    protected override void OnAwake()
    {
        // The callback given to Register calls Rebuild so the board's map follows the save data;
        // the null check covers a call made before Board is assigned on the next line.
        var data = Saves.Register<ChestLabelData>(_ => Board?.Rebuild());
        Board = new ChestLabelBoard(data);
    }
}

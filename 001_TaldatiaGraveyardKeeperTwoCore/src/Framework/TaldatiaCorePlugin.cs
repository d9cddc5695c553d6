using BepInEx;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The Core plug-in: the framework's own start, which drives the hooks that belong to no
    /// single plug-in.
    /// </summary>
    [BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
    public sealed class TaldatiaCorePlugin : TaldatiaFrameworkPlugin<TaldatiaCorePlugin>
    {
        internal override void Tick()
        {
            TaldatiaGameEvents.Tick();
            base.Tick();
        }
    }
}

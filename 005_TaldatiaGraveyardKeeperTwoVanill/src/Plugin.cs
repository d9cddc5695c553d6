using BepInEx;
using BepInEx.Configuration;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using Taldatia.GraveyardKeeperTwo.VanillaTweaks.Tweaks;

namespace Taldatia.GraveyardKeeperTwo.VanillaTweaks {
    [BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
    [BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.0.0")]
    public class Plugin : TaldatiaFrameworkPlugin<Plugin> {
        protected override void BindConfig(ConfigFile config) {
            PluginConfig.Bind(config);
        }

        /// <summary>
        /// The bait patch is applied by the base class; only the sleep tweak needs registering.
        /// </summary>
        protected override void OnAwake() {
            LostBattleRewards.Register(this);
        }
    }
}

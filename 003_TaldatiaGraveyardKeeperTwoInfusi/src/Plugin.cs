/*
 * BepInEx entry point, which requires the core framework 2.0.0. It binds the config and then
 * registers the tech, the solutions, the distillation recipes, the stand and the machine, in that
 * order.
 */
using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

[BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
[BepInDependency("Taldatia.GraveyardKeeperTwo.Core", "2.0.0")]
public class Plugin : TaldatiaFrameworkPlugin<Plugin>
{
    protected override void BindConfig(BepInEx.Configuration.ConfigFile config) => PluginConfig.Bind(config);

    protected override void OnAwake()
    {
        InfusionTech.Register(this);
        SpiritSolution.Register(this);
        SpiritRecipes.Register(this);
        InfusionStand.Register(this);
        InfusionMachine.Register(this);
    }
}

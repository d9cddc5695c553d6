/*
 * Binds the single setting, the tech points a zombie gets from one solution, in the "Infusion
 * Rack" section. It defaults to 50, and BindRange is given the bounds 1 and 500.
 */
using BepInEx.Configuration;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

internal static class PluginConfig
{
    public static ConfigEntry<int> PointsPerSolution { get; private set; } = null!;

    public static void Bind(ConfigFile config)
    {
        PointsPerSolution = TaldatiaConfig.BindRange(
            config, "Infusion Rack", nameof(PointsPerSolution), 50,
            "Tech points each zombie lying in a stand gets from one spirit solution. " +
            "The distillation cube makes one solution for each white skull on the organ.",
            1, 500);
    }
}

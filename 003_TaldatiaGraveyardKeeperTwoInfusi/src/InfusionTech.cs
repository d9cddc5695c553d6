/*
 * Registers the tech that unlocks the machine, the stand and the distillation recipes. It is
 * placed after body_places_2 and costs 50 red, 50 green and 20 blue points.
 */
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

internal static class InfusionTech
{
    public const string Id = "taldatia_infusion_rack";

    public static void Register(TaldatiaFrameworkPlugin plugin)
    {
        plugin.Techs.Add(Id, "", tech =>
        {
            tech.Tab(TechTreeTab.Downwards)
                .At(column: 8f, row: 2f)
                .After("body_places_2")
                .Cost(red: 50, green: 50, blue: 20)
                .Shows(SpiritSolution.ItemId(TechColor.Red), InfusionMachine.StationId, InfusionStand.StationId);
        });
    }
}

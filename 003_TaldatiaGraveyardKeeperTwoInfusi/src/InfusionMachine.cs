/*
 * Registers a work station with two stand slots and one infusion craft per tech color. A craft can
 * only start while some stand holds a zombie and is not already infusing. Starting it launches the
 * stand's hidden infusion on every stand that is not infusing. Finishing it gives each infusing
 * stand's zombie points in the craft's color, then ends that stand's infusion.
 */
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

// The infusion machine is a work table with two slots for infusion stands.
// Each craft uses one spirit solution and infuses the zombies lying in the
// stands.
internal static class InfusionMachine
{
    public const string StationId = "taldatia_infusion_machine";

    private const string _buildIcon = "infusion_machine_build";

    private const string _skullTalent = "talent_blue";

    private const string _template = "pocket_extract_item_craft";

    /// <summary>
    /// Eight ticks against the stand's 600-tick infusion, so the stands are finished here long
    /// before their own timer ends.
    /// </summary>
    private const int _ticks = 8;
    private const int _mastery = 4;

    // One infusion recipe per color, each using that color's solution.
    public static void Register(TaldatiaFrameworkPlugin plugin)
    {
        var model = plugin.Models.Build("InfusionMachine", faces =>
        {
            faces.Block("infusion_machine_table", x: 0, y: 0, z: 1, depth: 24)
                 .Top("infusion_machine_basin", x: 5, y: 17, z: 5);
        });

        plugin.Sprites.AddEmbeddedPng(_buildIcon);

        var machine = plugin.Stations.Add(StationId, station =>
        {
            // Both slots use the same slot id and the stand's size, placed mirrored at x = -0.64
            // and x = 0.64.
            station.Model(model, new Vector3(0.64f, 0.5f, 0.6f))
                   .Slot(InfusionStand.SlotId, new Vector3(-0.64f, 0f, 0.15f), InfusionStand.Size)
                   .Slot(InfusionStand.SlotId, new Vector3(0.64f, 0f, 0.15f), InfusionStand.Size)
                   .Icon(_buildIcon)
                   .BasedOn("kitchen_oven")
                   .Talent(_skullTalent)
                   .NoFuel()
                   .TakesZombie(false)
                   .BuiltAt("builder_morgue")
                   .BuildTab("")
                   .UnlockedBy(InfusionTech.Id)
                   .Cost(("stone_plate_1", 8), ("nails_iron", 6), ("detail_1_iron", 4))
                   .Limit(1)
                   .Extensions(InfusionStand.StationId);
        });

        foreach (var color in SpiritSolution.Colors)
        {
            var solution = SpiritSolution.ItemId(color);
            // For example, Red gives "taldatia_infusion_machine_red".
            var craftId = "taldatia_infusion_machine_" + color.ToString().ToLowerInvariant();
            // Each foreach iteration has its own color variable, so every craft's OnFinished uses
            // its own color.
            plugin.Crafts.Add(craftId, craft =>
            {
                craft.In(machine)
                     .BasedOn(_template)
                     .Needs((solution, 1), ("crystal_goddess", 1))
                     .Mastery(_mastery)
                     .Icon(solution)
                     .DurationTicks(_ticks)
                     .AutoFinish()
                     .Requires(machine => InfusionStand.OccupiedStands(machine).Any())
                     .OnStarted(infusion => StartOnStands(plugin, infusion.Station))
                     .OnFinished(infusion => Infuse(plugin, infusion.Station, color));
            });
        }
    }

    // Starts the hidden infusion on every stand that is not already infusing.
    private static void StartOnStands(TaldatiaFrameworkPlugin plugin, WgoData machine)
    {
        foreach (var stand in InfusionStand.IdleStands(machine))
        {
            // A failed start is only logged, and the loop goes on to the next stand.
            if (!plugin.Crafts.Start(stand, InfusionStand.InfusionId))
                TaldatiaFrameworkPlugin<Plugin>.Logger.LogWarning(
                    $"Could not start the stand infusion on {stand.id}.");
        }
    }

    // Gives each zombie in an infusing stand the solution's points and finishes
    // the stand's infusion.
    private static void Infuse(TaldatiaFrameworkPlugin plugin, WgoData machine, TechColor color)
    {
        // ToList fixes the set of stands before any Finish call runs, instead of re-reading the
        // running crafts as the loop goes on.
        foreach (var stand in InfusionStand.InfusionStands(machine).ToList())
        {
            var zombie = TaldatiaZombies.AtStation(stand);
            // An empty stand gets no points but its infusion is still finished.
            if (zombie is not null) SpiritSolution.GiveTo(zombie, machine, color);
            plugin.Crafts.Finish(stand);
        }
    }
}

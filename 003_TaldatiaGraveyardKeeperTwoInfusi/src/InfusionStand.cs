using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

// An infusion stand holds one zombie and is built into a slot of the infusion
// machine. It shows a closed lid while it holds a zombie and a glow once the
// zombie has been infused.
internal static class InfusionStand
{
    public const string StationId = "taldatia_infusion_stand";

    // The hidden infusion recipe the machine starts on each stand.
    public const string InfusionId = "taldatia_infusion_stand_infusion";

    // The stand's size, also used for the machine's slots.
    public static readonly Vector3 Size = new(0.64f, 0.5f, 0.9f);
    /// <summary>
    /// The machine's slots and the stand's BuildsInSlot must use this same id.
    /// </summary>
    public const string SlotId = "taldatia_infusion_slot";

    private const string _buildIcon = "infusion_stand_build";

    // Set once the zombie has been infused. Cleared when an infusion starts and
    // by the stand's custom interaction.
    private const string _infusedFlag = "taldatia_infusion_done";

    private const string _buildingTalent = "talent_orange";
    private const string _template = "pocket_extract_item_craft";

    /// <summary>
    /// Infuse normally finishes the infusion earlier; these 600 ticks only matter if the machine
    /// craft does not end it.
    /// </summary>
    private const int _infusionTicks = 600;

    public static void Register(TaldatiaFrameworkPlugin plugin)
    {
        var open = plugin.Models.Build("InfusionStandOpen", faces =>
        {
            faces.Block("infusion_stand_box", x: 0, y: 0, z: 1, depth: 36)
                 .Top("infusion_stand_floor", x: 4, y: 6, z: 5)
                 .Front("infusion_stand_backwall", x: 4, y: 6, z: 33);
        });

        var lid = plugin.Models.Build("InfusionStandLid", faces =>
        {
            faces.Block("infusion_stand_lying_lid", x: 2, y: 16, z: 4, depth: 30);
        });

        var glow = plugin.Models.Build("InfusionStandGlow", faces =>
        {
            faces.Front("infusion_stand_working_gemglow", x: 8, y: 7, z: 0)
                 .Top("infusion_stand_working_lidlines", x: 2, y: 20, z: 4)
                 .Front("infusion_stand_working_lidedge", x: 2, y: 17, z: 3);
        });

        plugin.Sprites.AddEmbeddedPng(_buildIcon);

        var stand = plugin.Stations.Add(StationId, station =>
        {
            station.Model(open, Size)
                   .Icon(_buildIcon)
                   .BasedOn("resurrection_table_1")
                   .HoldsZombie()
                   .Talent(_buildingTalent)
                   .ShowWhen(TaldatiaLook.HoldsGroup("zombie", 1), lid)
                   .ShowWhen(TaldatiaLook.Resource(_infusedFlag, TaldatiaComparison.Equal, 1), glow)
                   .Edit(def => def.customInteraction2.execution.Add(
                       TaldatiaBalance.Expression($"SetWGOPar(\"{_infusedFlag}\", 0)")))
                   .BuildsInSlot(SlotId)
                   .BuiltAt("builder_morgue")
                   .BuildTab("")
                   .UnlockedBy(InfusionTech.Id)
                   .Cost(("stone_plate_1", 6), ("nails_iron", 4), ("detail_1_iron", 2));
        });

        // Once a save is loaded, clears the glow of stands that are empty and
        // not infusing.
        plugin.Events.SaveReady(RepairEmptyStands);

        plugin.Crafts.Add(InfusionId, craft =>
        {
            craft.In(stand)
                 .BasedOn(_template)
                 .Mastery(1)
                 .DurationTicks(_infusionTicks)
                 .AutoFinish()
                 .Hidden()
                 .OnStarted(infusion => SetGlow(infusion.Station, 0))
                 .OnFinished(infusion => SetGlow(infusion.Station,
                     TaldatiaZombies.AtStation(infusion.Station) is null ? 0 : 1));
        });
    }

    private static void SetGlow(WgoData stand, int value) => stand.SetGameRes(_infusedFlag, value);

    private static void RepairEmptyStands()
    {
        foreach (var stand in TaldatiaWorld.FindAll(StationId))
        {
            // Stands that are infusing are left as they are, since finishing will set their glow.
            if (TaldatiaZombies.AtStation(stand) is null && !IsInfusing(stand)) SetGlow(stand, 0);
        }
    }

    /// <summary>
    /// Extensions of the machine can be other stations, so only stands are kept.
    /// </summary>
    public static IEnumerable<WgoData> StandsOf(WgoData machine) =>
        TaldatiaWorld.Extensions(machine).Where(stand => stand.id == StationId);

    public static IEnumerable<WgoData> InfusionStands(WgoData machine) =>
        StandsOf(machine).Where(IsInfusing);

    /// <summary>
    /// A stand already infusing is not counted, so its zombie cannot start a second machine craft.
    /// </summary>
    public static IEnumerable<WgoData> OccupiedStands(WgoData machine) =>
        StandsOf(machine).Where(stand => TaldatiaZombies.AtStation(stand) is not null && !IsInfusing(stand));

    public static IEnumerable<WgoData> IdleStands(WgoData machine) =>
        StandsOf(machine).Where(stand => !IsInfusing(stand));

    /// <summary>
    /// A stand counts as infusing only while the hidden InfusionId craft is running on it.
    /// </summary>
    private static bool IsInfusing(WgoData stand) => TaldatiaWorld.RunningCraft(stand) == InfusionId;
}

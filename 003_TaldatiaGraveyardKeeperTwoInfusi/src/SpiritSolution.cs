using System;
using System.Collections.Generic;
using System.Linq;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

// One fluid item per organ color, cloned from the white embalming fluid and
// stripped of its skulls and quality.
internal static class SpiritSolution
{
    private const string _itemTemplate = "embalm_white:1";

    /// <summary>
    /// Registering items and machine recipes per value means a new enum member also needs its own
    /// embedded sprite.
    /// </summary>
    public static IEnumerable<TechColor> Colors => Enum.GetValues(typeof(TechColor)).Cast<TechColor>();

    /// <summary>
    /// Gives, for example, "taldatia_spirit_solution_red"; the same id names the sprite and the
    /// item.
    /// </summary>
    public static string ItemId(TechColor color) => "taldatia_spirit_solution_" + color.ToString().ToLowerInvariant();

    public static void Register(TaldatiaFrameworkPlugin plugin)
    {
        foreach (var color in Colors)
        {
            var id = ItemId(color);
            plugin.Sprites.AddEmbeddedPng(id);
            plugin.Balance.AddItem(_itemTemplate, id, "", "", id, item =>
            {
                item.type = ItemType.Item;
                // Skulls and quality are zeroed so that the template's values do not carry over to
                // the solution.
                item.whiteSkulls = 0;
                item.redSkulls = 0;
                item.quality = 0;
                item.qualityType = ItemDef.QualityType.None;
            });
        }
    }

    // Gives the configured points in the solution's color only.
    public static void GiveTo(ZombieWgoData zombie, WgoData table, TechColor color)
    {
        var points = PluginConfig.PointsPerSolution.Value;
        // Only the matching argument gets the points; with the default of 50, a blue solution
        // gives 0, 0 and 50.
        zombie.DoTechPointsReward(table,
            color == TechColor.Red ? points : 0,
            color == TechColor.Green ? points : 0,
            color == TechColor.Blue ? points : 0);
    }
}

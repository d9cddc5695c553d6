using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

// One distillation recipe per organ. Each craft makes one solution of the
// organ's color per white skull.
internal static class SpiritRecipes
{
    /// <summary>
    /// Every distillation craft costs this much fire, whatever the organ.
    /// </summary>
    private const int _firePerCraft = 20;

    // Given as ID:QUALITY.
    private static readonly (string Organ, TechColor Color, int Skulls)[] _organs =
    {
        ("heart_0_1:1", TechColor.Red, 1),
        ("heart_1_1:1", TechColor.Red, 1),
        ("heart_3_1:3", TechColor.Red, 1),
        ("heart_1_2:2", TechColor.Red, 2),
        ("heart_2_2:2", TechColor.Red, 2),
        ("heart_0_3:3", TechColor.Red, 3),
        ("guts_2_1:2", TechColor.Green, 1),
        ("guts_2_2:2", TechColor.Green, 2),
        ("guts_1_3:3", TechColor.Green, 3),
        ("brain_0_1:1", TechColor.Blue, 1),
        ("brain_2_1:2", TechColor.Blue, 1),
        ("brain_3_1:3", TechColor.Blue, 1),
        ("brain_0_2:2", TechColor.Blue, 2),
        ("brain_0_3:3", TechColor.Blue, 3),
    };

    public static void Register(TaldatiaFrameworkPlugin plugin)
    {
        foreach (var (organ, color, skulls) in _organs)
        {
            var solution = SpiritSolution.ItemId(color);
            // The colon is replaced so that "heart_0_1:1" gives "taldatia_spirit_heart_0_1_1";
            // entries must stay unique or craft ids collide.
            var craftId = "taldatia_spirit_" + organ.Replace(':', '_');
            plugin.Crafts.Add(craftId, craft =>
            {
                craft.In("distillation_cube")
                     .BasedOn("fragrance")
                     .Needs((organ, 1), ("fire", _firePerCraft), ("alchemy_bottle_1", 1))
                     .Makes(solution, skulls)
                     .Mastery(1)
                     .Icon(solution)
                     .UnlockedBy(InfusionTech.Id);
            });
        }
    }
}

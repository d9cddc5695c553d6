/*
 * SpiritSolution.Colors lists these, so each color gets one solution and one machine craft.
 */
namespace Taldatia.GraveyardKeeperTwo.InfusionRack;

internal enum TechColor
{
    Red = 0,
    Green = 1,
    Blue = 2,
}

namespace Taldatia.GraveyardKeeperTwo.LivingTown;

using Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// When the shops are open, measured by <see cref="TaldatiaClock.TimeOfDay"/>.
/// </summary>
internal static class VendorHours
{
    /// <summary>Opening time.</summary>
    public const float Working = 0.25f;

    /// <summary>Closing time.</summary>
    public const float Evening = 0.8f;

    /// <summary>Late at night.</summary>
    public const float Night = 11f / 12;

    /// <summary>True while the shop is closed.</summary>
    public static bool IsClosed() => TaldatiaClock.TimeOfDay is < Working or >= Evening;
}

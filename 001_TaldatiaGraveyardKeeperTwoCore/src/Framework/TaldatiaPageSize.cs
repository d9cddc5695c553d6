/*
 * Turns the requested page width and height into pixel sizes against the screen. Percent and
 * default sizes subtract padding, and both sides are held to minimum sizes.
 */
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal static class TaldatiaPageSize
{
    internal const float MinShare = 10f;
    internal const float MaxShare = 100f;
    internal const float DefaultWidthShare = 50f;
    internal const float MinWidth = 120f;
    internal const float MinHeight = 40f;

    /// <summary>
    /// An auto height yields 0 instead of MinHeight.
    /// </summary>
    internal static Vector2 Resolve(TaldatiaLength width, TaldatiaLength height, Vector2 screen, Vector2 padding) => new Vector2(
        Mathf.Max(MinWidth, Side(width, screen.x, padding.x, DefaultWidthShare)),
        height.IsAuto ? 0f : Mathf.Max(MinHeight, Side(height, screen.y, padding.y, MaxShare)));

    /// <summary>
    /// Percent is clamped to 10..100, so 30% of a 1920 screen with padding 20 gives 556. Pixel
    /// lengths ignore padding, and any other kind uses the default share.
    /// </summary>
    private static float Side(TaldatiaLength length, float screen, float padding, float defaultShare) => length.Kind switch
    {
        TaldatiaLengthKind.Pixels => length.Value,
        TaldatiaLengthKind.Percent => screen * Mathf.Clamp(length.Value, MinShare, MaxShare) / MaxShare - padding,
        _ => screen * defaultShare / MaxShare - padding
    };
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A size on a framework page: Auto, a number of pixels, or a
/// percentage. Auto is the default.</summary>
public readonly struct TaldatiaLength
{
    private TaldatiaLength(TaldatiaLengthKind kind, float value)
    {
        Kind = kind;
        Value = value;
    }

    /// <summary>
    /// The default struct has Kind Auto and Value 0, so any TaldatiaLength that was never set is
    /// Auto.
    /// </summary>
    public static TaldatiaLength Auto => default;

    public static TaldatiaLength Pixels(float units) =>
        new TaldatiaLength(TaldatiaLengthKind.Pixels, units);

    public static TaldatiaLength Percent(float percent) =>
        new TaldatiaLength(TaldatiaLengthKind.Percent, percent);

    internal TaldatiaLengthKind Kind { get; }

    /// <summary>
    /// Pixels for Pixels, a percentage such as 50 for Percent, and meaningless for Auto.
    /// </summary>
    internal float Value { get; }

    public bool IsAuto => Kind == TaldatiaLengthKind.Auto;
}

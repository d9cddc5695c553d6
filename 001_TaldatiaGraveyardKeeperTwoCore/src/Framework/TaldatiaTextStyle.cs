namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A game text style together with the font size to write it at.</summary>
internal readonly struct TaldatiaTextStyle
{
    public TaldatiaTextStyle(LazyBearTechnology.TextStyle? style, float size)
    {
        Style = style;
        Size = size;
    }

    public LazyBearTechnology.TextStyle? Style { get; }

    public float Size { get; }

    public void Apply(TMPro.TMP_Text label)
    {
        // Without a game style only the size is applied, and the label keeps its current font and
        // color.
        if (Style != null)
            Style.ApplyStyle(label, false, null, null, null);

        // Size is set after the style so the style cannot override it.
        label.fontSize = Size;
    }
}

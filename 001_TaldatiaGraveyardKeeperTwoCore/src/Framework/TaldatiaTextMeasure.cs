namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>Measures the rendered width of a label written in an element's style.</summary>
internal static class TaldatiaTextMeasure
{
    /// <summary>
    /// How wide <paramref name="text"/> renders in <paramref name="style"/>, counted
    /// with TextMeshPro's own layout on a temporary label under <paramref name="parent"/>.
    /// </summary>
    internal static float Width(UnityEngine.Transform parent, TaldatiaTextStyle style, string text)
    {
        // An empty string measures as zero without building a temporary label.
        if (text.Length == 0)
            return 0f;

        var box = TaldatiaUi.Box(parent, "Measure");
        var label = TaldatiaUi.Text(box, style, text);
        var width = label.GetPreferredValues(text).x;
        // DestroyImmediate removes the temporary label within this call, so it is never laid out
        // or drawn beside real content.
        UnityEngine.Object.DestroyImmediate(box.gameObject);
        return width;
    }
}

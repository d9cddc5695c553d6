using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.TextCore;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Lines labels up on the painted ink of their first letter. TextMeshPro's box for a glyph
/// can start before its first painted column, so the clear columns at the glyph's left in
/// the font atlas are measured and added back. A glyph with no painted column is not moved,
/// and the width is read once per glyph.
/// </summary>
internal static class TaldatiaTextFit
{
    /// <summary>
    /// Readable copies of font atlases, made once per font and kept for the process's life.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<TMP_FontAsset, Texture2D> _atlases = new();
    /// <summary>
    /// Clear left columns per font and glyph index, so each glyph's atlas pixels are scanned only
    /// once.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<(TMP_FontAsset, uint), int> _clearColumns = new();

    internal static void AlignLeftEdges(System.Collections.Generic.IReadOnlyList<TextMeshProUGUI> lines, float indent = 0f)
    {
        foreach (var label in lines)
        {
            // The left margin is zeroed before measuring so the ink offset is read from the
            // label's own edge, not from an earlier alignment.
            var rim = label.margin;
            label.margin = new Vector4(0, rim.y, rim.z, rim.w);
            // Forces layout now so characterInfo reflects the zeroed margin in this same frame.
            label.ForceMeshUpdate(true);
            var left = label.textInfo.characterCount > 0
                ? InkStart(label.textInfo.characterInfo[0])
                : 0f;
            // The measured ink offset is subtracted, so the first painted column lands at the
            // indent. For example, ink starting 3 units in with an indent of 10 gives a margin of
            // 7.
            label.margin = new Vector4(indent - left, rim.y, rim.z, rim.w);
        }
    }

    private static float InkStart(TMP_CharacterInfo letter)
    {
        // This is the glyph box's start relative to the pen origin; it is returned as is for
        // sprites, missing glyph data or empty rects.
        var bottomLeft = letter.bottomLeft.x - letter.origin;
        if (letter.elementType != TMP_TextElementType.Character
            || letter.fontAsset is not { } font
            || letter.textElement?.glyph is not { } glyph
            || glyph.glyphRect.width <= 0)
            return bottomLeft;

        // Layout units per atlas pixel. For example, a box 20 units wide over a 10-pixel glyph
        // rect gives 2 units per pixel.
        var pixel = (letter.bottomRight.x - letter.bottomLeft.x) / glyph.glyphRect.width;
        return bottomLeft + ClearColumns(font, glyph) * pixel;
    }

    private static int ClearColumns(TMP_FontAsset font, Glyph glyph)
    {
        if (_clearColumns.TryGetValue((font, glyph.index), out var cached))
            return cached;

        var atlas = Atlas(font);
        var rect = glyph.glyphRect;
        var clear = 0;
        if (atlas != null)
        {
            // Counts whole columns from the left until one has a pixel with alpha above one half.
            while (clear < rect.width && !global::System.Linq.Enumerable.Range(rect.y, rect.height)
                       .Any(y => atlas.GetPixel(rect.x + clear, y).a > 0.5f))
                clear++;

            // A glyph with no painted column at all counts as zero, so blank glyphs such as spaces
            // are not shifted.
            if (clear == rect.width)
                clear = 0;
        }

        // Also cached when the atlas could not be read, so the copy is not retried for that glyph.
        _clearColumns[(font, glyph.index)] = clear;
        return clear;
    }

    /// <summary>The font's atlas in a texture the reader can read.</summary>
    private static Texture2D? Atlas(TMP_FontAsset font)
    {
        if (_atlases.TryGetValue(font, out var cached))
            return cached;

        var atlas = font.atlasTexture;
        if (atlas == null)
            return null;

        // The atlas may not be readable, so it is copied through a render target.
        var target = RenderTexture.GetTemporary(atlas.width, atlas.height, 0, RenderTextureFormat.ARGB32);
        // The active render target is saved and put back, so other rendering is not left drawing
        // into the temporary target.
        var prior = RenderTexture.active;
        Graphics.Blit(atlas, target);
        RenderTexture.active = target;
        var readable = new Texture2D(atlas.width, atlas.height, TextureFormat.RGBA32, false);
        // ReadPixels reads from RenderTexture.active, so this must run after target is made
        // active.
        readable.ReadPixels(new Rect(0, 0, atlas.width, atlas.height), 0, 0);
        readable.Apply();
        RenderTexture.active = prior;
        RenderTexture.ReleaseTemporary(target);

        _atlases[font] = readable;
        return readable;
    }
}

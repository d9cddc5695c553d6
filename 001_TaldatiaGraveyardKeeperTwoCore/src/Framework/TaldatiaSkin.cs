namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>An image's sprite, slicing, color and pixel density, to paint onto images of ours.</summary>
internal readonly struct TaldatiaSkin
{
    public TaldatiaSkin(UnityEngine.UI.Image? source)
    {
        // With no source image the skin is empty: no sprite, Simple type, clear color and a
        // multiplier of 1.
        Sprite = source != null ? source.sprite : null;
        Type = source != null ? source.type : UnityEngine.UI.Image.Type.Simple;
        Color = source != null ? source.color : UnityEngine.Color.clear;
        Multiplier = source != null ? source.pixelsPerUnitMultiplier : 1f;
    }

    public UnityEngine.Sprite? Sprite { get; }

    public UnityEngine.UI.Image.Type Type { get; }

    public UnityEngine.Color Color { get; }

    public float Multiplier { get; }

    /// <summary>Paints the skin onto <paramref name="image"/>; without a sprite it stays clear.</summary>
    public UnityEngine.UI.Image Paint(UnityEngine.UI.Image image)
    {
        image.sprite = Sprite;
        image.type = Type;
        // With no sprite, the color is forced clear so the image does not paint a solid white
        // block.
        image.color = Sprite != null ? Color : UnityEngine.Color.clear;
        image.pixelsPerUnitMultiplier = Multiplier;
        return image;
    }
}

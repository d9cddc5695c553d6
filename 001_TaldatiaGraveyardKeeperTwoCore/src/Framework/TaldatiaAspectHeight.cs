/*
 * Sets a layout element's height from its Image's sprite proportions at the current width, and
 * leaves width to other elements (-1 means no value).
 */
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

// The sprite's shape decides the height.
internal sealed class TaldatiaAspectHeight : MonoBehaviour, ILayoutElement
{
    internal Image Source { get; set; }

    private float _height;

    public float minWidth => -1f;
    public float preferredWidth => -1f;
    public float flexibleWidth => -1f;
    public float minHeight => _height;
    public float preferredHeight => _height;
    public float flexibleHeight => -1f;
    public int layoutPriority => 2;

    public void CalculateLayoutInputHorizontal() { }

    public void CalculateLayoutInputVertical()
    {
        Sprite sprite = Source != null ? Source.sprite : null;
        // Example: width 200 with a 64x32 sprite gives 100; with no Image or no sprite the height
        // is 0.
        _height = sprite == null ? 0f : ((RectTransform) transform).rect.width * sprite.rect.height / sprite.rect.width;
    }
}

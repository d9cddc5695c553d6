using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Reports a wrapping text's whole preferred height, rounded, as its minimum and preferred height, leaving its width to others.
/// </summary>
internal sealed class TaldatiaWholeHeight : UIBehaviour, ILayoutElement
{
    private TMP_Text _text;

    public float minWidth => -1;

    public float preferredWidth => -1;

    public float flexibleWidth => -1;

    /// <summary>
    /// Width is left at -1 so other layout elements on the label decide it; only the height is
    /// given here.
    /// </summary>
    public float minHeight => Whole;

    public float preferredHeight => Whole;

    public float flexibleHeight => -1;

    /// <summary>
    /// Priority 1 puts these heights ahead of the text component's own, which sits at priority 0.
    /// </summary>
    public int layoutPriority => 1;

    private float Whole
    {
        get
        {
            // Looked up on first use, since a layout may ask before any other setup runs.
            _text ??= GetComponent<TMP_Text>();
            // Rounded so wrapped blocks land on whole pixels and stacked text does not blur.
            return Mathf.Round(_text.preferredHeight);
        }
    }

    public void CalculateLayoutInputHorizontal()
    {
    }

    public void CalculateLayoutInputVertical()
    {
    }
}

/*
 * Shows a read-only text value in a settings row. The constructor builds a value box with its
 * background image turned off and its text stretched over the box, and Refresh pulls the current
 * string from the getter and left-aligns it.
 */
using System;
using LazyBearTechnology;
using TMPro;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal sealed class TaldatiaBoxWidget : TaldatiaWidget
    {
        private readonly Func<String> _get;

        private readonly TextMeshProUGUI _text;

        public TaldatiaBoxWidget(TaldatiaWidgets.SettingParts parts, Func<String> get) : base(parts.Row, parts.Name)
        {
            _get = get;
            (_, Image image, TextMeshProUGUI text) = TaldatiaWidgets.ValueBox(parts.Control, TextAlignmentOptions.MidlineLeft);
            _text = text;
            image.enabled = false;
            TaldatiaUi.Stretch(_text);
            TaldatiaWidgets.FitValueArt(parts.Row);
            // Fills the text at once, so the row is never shown empty before the first outside
            // refresh.
            Refresh();
        }

        public override void Refresh()
        {
            _text.text = _get();
            TaldatiaTextFit.AlignLeftEdges([_text]);
        }

    }
}

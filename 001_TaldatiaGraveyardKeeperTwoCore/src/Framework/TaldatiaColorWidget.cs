/*
 * Lets a colour setting be stepped through with arrows while a swatch shows the current colour.
 * The choice list comes from TaldatiaColorTags.BuildChoices over the given colours and the current
 * value. Each Refresh rebuilds that list and re-initialises the switch, with position labels and
 * Pick as its callback. Pick stores the chosen string through the setter and refreshes, so the
 * list, focus and swatch all follow the new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal sealed class TaldatiaColorWidget : TaldatiaWidget
    {
        private const Single _swatchInset = 2f;

        private const Single _boxWidth = 42f;

        private readonly IReadOnlyList<String> _colors;
        private readonly Func<String> _get;
        private readonly Action<String> _set;

        private readonly UISwitchButton _switch;
        private readonly Image _swatch;

        /// <summary>
        /// Rebuilt on every Refresh. Pick indexes it with positions the switch was given from this
        /// same list.
        /// </summary>
        private List<String> _choices = [];

        public TaldatiaColorWidget(TaldatiaWidgets.SettingParts parts, IReadOnlyList<String> colors, Func<String> get, Action<String> set) : base(parts.Row, parts.Name)
        {
            _colors = colors;
            _get = get;
            _set = set;

            TaldatiaUi.Spring(parts.Control);
            LazyButton left = TaldatiaTheme.Arrow(parts.Control, false);
            (RectTransform frame, Image _, TextMeshProUGUI label) = TaldatiaWidgets.ValueBox(parts.Control, TextAlignmentOptions.Center);
            // Fixes only the frame's width, at 42. The -1 is passed as the height.
            TaldatiaUi.Fixed(frame, _boxWidth, -1f);
            _swatch = TaldatiaUi.Box(frame, "Swatch").gameObject.AddComponent<Image>();
            _swatch.raycastTarget = false;
            TaldatiaUi.Stretch(_swatch, -_swatchInset, -_swatchInset, -_swatchInset, -_swatchInset);
            // The swatch is moved into the label's sibling slot, which places it before the label,
            // so the label draws on top of the colour.
            _swatch.transform.SetSiblingIndex(label.transform.GetSiblingIndex());

            LazyButton right = TaldatiaTheme.Arrow(parts.Control, true);
            TaldatiaUi.Spring(parts.Control);
            TaldatiaWidgets.FitArrowArt(parts.Row);

            var item = GamepadStop(step => (step > 0 ? right : left).onClick.Invoke());
            _switch = TaldatiaGameScript.Add<UISwitchButton>(parts.Control, ("increaseButton", right), ("decreaseButton", left), ("amountLabel", label), ("gamepadNavigationItem", item));
            Refresh();
        }

        public override void Refresh()
        {
            String value = _get();
            _choices = TaldatiaColorTags.BuildChoices(_colors, value, TaldatiaColorTags.IsColor);
            // The index of the current value in the rebuilt list becomes the switch's starting
            // position.
            Int32 focus = TaldatiaColorTags.IndexOf(_choices, value);

            // Labels show positions rather than colour names. For three choices they read 1/3, 2/3
            // and 3/3.
            _switch.Initialize(Pick, [.. Enumerable.Range(1, _choices.Count).Select(position => $"{position}/{_choices.Count}")], focus, "");
            TaldatiaGameScript.SilenceKeys(_switch);

            // A choice that doesn't parse as an HTML colour hides the swatch. A null choice is
            // turned into an empty string first, so the parser never gets null.
            var valid = ColorUtility.TryParseHtmlString(_choices[focus] ?? String.Empty, out Color color);
            _swatch.gameObject.SetActive(valid);
            _swatch.color = color;
        }

        private void Pick(Int32 index)
        {
            // The index comes from the switch and is looked up in the list built at the last
            // Refresh. The following Refresh rebuilds everything around the stored value.
            _set(_choices[index]);
            Refresh();
        }

    }
}

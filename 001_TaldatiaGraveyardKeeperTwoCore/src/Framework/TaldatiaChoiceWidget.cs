/*
 * Lets a setting be chosen from named options by stepping left or right. The constructor places
 * arrow buttons around a centred value box. When options exist, it attaches the game's
 * switch-button component, wired to the arrows, the label and a gamepad stop, with the setter as
 * its change callback. Refresh pushes the getter's index back into the switch.
 */
using System;
using System.Collections.Generic;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal sealed class TaldatiaChoiceWidget : TaldatiaWidget
    {
        private readonly IReadOnlyList<String> _options;
        private readonly Func<Int32> _get;

        private readonly UISwitchButton _switch;
        private readonly LazyButton _left;
        private readonly LazyButton _right;
        private readonly TextMeshProUGUI _value;

        public TaldatiaChoiceWidget(TaldatiaWidgets.SettingParts parts, IReadOnlyList<String> options, Func<Int32> get, Action<Int32> set) : base(parts.Row, parts.Name)
        {
            _options = options;
            _get = get;

            _left = TaldatiaTheme.Arrow(parts.Control, false);
            _value = TaldatiaWidgets.ValueBox(parts.Control, TextAlignmentOptions.Center).Item3;
            _right = TaldatiaTheme.Arrow(parts.Control, true);
            TaldatiaWidgets.FitArrowArt(parts.Row);

            // A gamepad step above zero presses the right arrow and any other step presses the
            // left, so stick input reuses the arrows' click handlers.
            var item = GamepadStop(step => (step > 0 ? _right : _left).onClick.Invoke());
            // With no options no switch is created, and Refresh then does nothing.
            if (options.Count > 0)
            {
                _switch = TaldatiaGameScript.Add<UISwitchButton>(parts.Control, ("increaseButton", _right), ("decreaseButton", _left), ("amountLabel", _value), ("gamepadNavigationItem", item));
                _switch.Initialize(set, [.. options], Index, "");
                TaldatiaGameScript.SilenceKeys(_switch);
            }
            Refresh();
        }

        public override void Refresh()
        {
            if (_switch != null)
            {
                _switch.UpdateField(Index, false);
            }
        }

        /// <summary>
        /// Clamps the getter's value into the option range. With 3 options, 5 gives 2 and -1 gives
        /// 0. With no options every value gives 0.
        /// </summary>
        private Int32 Index => Mathf.Clamp(_get(), 0, Math.Max(0, _options.Count - 1));

    }
}

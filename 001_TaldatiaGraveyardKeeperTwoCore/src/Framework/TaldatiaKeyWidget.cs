/*
 * Shows a key binding in a settings row and offers a way to start rebinding it. Clicking the value
 * box, pressing the theme's rebind button or confirming the gamepad stop all run the same action.
 * Show sets the displayed text and toggles a recording mark. Refresh shows the getter's value with
 * the mark hidden.
 */
using System;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal sealed class TaldatiaKeyWidget : TaldatiaWidget
    {
        private const Single _dotInset = 6f;

        private readonly Func<String> _get;
        private readonly TextMeshProUGUI _text;
        private readonly GameObject _recording;

        public TaldatiaKeyWidget(TaldatiaWidgets.SettingParts parts, Func<String> get, Action onClick) : base(parts.Row, parts.Name)
        {
            _get = get;
            (RectTransform box, Image image, TextMeshProUGUI text) = TaldatiaWidgets.ValueBox(parts.Control, TextAlignmentOptions.Center);
            _text = text;
            TaldatiaWidgets.Clickable(image, onClick);

            (LazyButton button, GameObject recording) = TaldatiaTheme.Rebind(parts.Control);
            _recording = recording;
            // The theme may supply no button or no recording mark, so each is wired only when
            // present.
            if (button is not null)
            {
                button.onClick.AddListener(() => onClick());
            }
            if (_recording != null)
            {
                // The mark is moved into the value box, pinned at its left-middle edge 6 units in,
                // and kept out of layout so it doesn't push the text aside.
                var mark = (RectTransform)_recording.transform;
                mark.SetParent(box, false);
                mark.pivot = mark.anchorMax = mark.anchorMin = new(0f, .5f);
                mark.anchoredPosition = new(_dotInset, 0f);
                TaldatiaUi.Element(mark).ignoreLayout = true;
            }

            TaldatiaWidgets.FitValueArt(parts.Row);
            // Only a confirm action is given to the gamepad stop. No step handler is passed,
            // because a key binding has nothing to cycle.
            GamepadStop(null, onClick);
            Refresh();
        }

        public override void Refresh()
        {
            Show(_get(), false);
        }

        /// <summary>
        /// Calling Show with recording set to true displays the mark next to the given text. The
        /// next Refresh hides it again.
        /// </summary>
        public void Show(String text, Boolean recording)
        {
            _text.text = text;
            _recording?.SetActive(recording);
        }

    }
}

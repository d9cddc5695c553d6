using System;
using System.Linq;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A button: a line of text on the host's shared button, or one of the host's icon buttons
    /// (reset, arrows, minus, plus). A button bound to a key can show as a key prompt on a gamepad.
    /// </summary>
    public sealed class TaldatiaButton : TaldatiaComponent
    {
        private readonly string _text;
        private readonly TaldatiaIcon? _icon;
        private readonly Action _onClick;
        private const float _hintPadding = 8f;
        private GameKey _key;
        private TaldatiaGamepadPlacement _placement;
        private TaldatiaPageWatcher _keyWatcher;
        private bool _looking;

        /// <summary>The width of the reset button.</summary>
        public const float ResetWidth = 24f;

        /// <summary>A button labelled with text.</summary>
        public TaldatiaButton(string text, Action onClick) { _text = text; _onClick = onClick; }

        /// <summary>A host icon button.</summary>
        public TaldatiaButton(TaldatiaIcon icon, Action onClick) { _icon = icon; _onClick = onClick; }

        /// <summary>The prompt title it is announced under.</summary>
        internal string Label => _text ?? string.Empty;

        /// <summary>Whether the host shows this button's key as a prompt instead, which happens only
        /// while a gamepad is active.</summary>
        internal override bool HiddenByHost => _key != null && _placement == TaldatiaGamepadPlacement.Bottom && LazyInput.IsGamepadActive;

        /// <summary>Whether it is shown and its parent is active. Disabled leaves it reachable.</summary>
        internal bool Reachable =>
            Root != null && Visible.Current && Root.parent != null && Root.parent.gameObject.activeInHierarchy
            && (HiddenByHost || Root.gameObject.activeSelf);

        /// <summary>Whether it is reachable and enabled, so it runs.</summary>
        internal bool Pressable => Reachable && !Disabled.Current && GroupsAllow(Root.parent);

        internal override void OnBuilding()
        {
            // Cleared so the look is watched again on the new root after a rebuild.
            _looking = false;
            // A key bound without a watcher is dropped before the button is built again
            if (_key != null && _keyWatcher == null) _key = null;
        }

        protected internal override RectTransform Build(Transform parent)
        {
            // The row is built before the key check, so an icon button bound to a key is unmarked
            // the same way.
            var row = BuildButton(parent);

            // A bound button runs from its key, so the row is left out of the select traversal
            if (_key != null) TaldatiaWidget.UnmarkSelect(row);

            return row;
        }

        /// <summary>Runs the button, if it can be pressed.</summary>
        internal void Press()
        {
            // Checked again here, since a key can arrive while the button is hidden, disabled or
            // under a closed group.
            if (Pressable) Run(_onClick, "key");
        }

        /// <summary>Gives the button a key and where its prompt goes.</summary>
        internal void BindKey(GameKey key, TaldatiaGamepadPlacement placement, TaldatiaPageWatcher watcher)
        {
            _key = key;
            _placement = placement;
            _keyWatcher = watcher;

            // Before the first build only the key is stored; the build applies it.
            if (Root == null) return;

            // The key runs the button, so the row is left out of the select traversal
            TaldatiaWidget.UnmarkSelect(Root);
            RefreshState();
            // Watching may start here when the key is bound after the build; the flag keeps it to
            // once.
            WatchLook();
        }

        /// <summary>Takes the key off the button, so a text button goes back into the select traversal.</summary>
        internal void UnbindKey()
        {
            _key = null;

            if (Root == null) return;

            // An icon button is never put back, and the check keeps a row from being marked twice.
            if (_icon == null && !TaldatiaWidget.TakesSelect(Root)) TaldatiaWidget.MarkSelect(Root);

            RefreshState();
        }

        internal override void OnBuilt() => WatchLook();

        // Finds the button's label once, and watches what decides how it shows: whether it is shown
        // as a gamepad prompt and whether it is disabled
        private void WatchLook()
        {
            // Only text buttons have a label to turn into a prompt.
            if (_looking || Root == null || _text == null || Watcher == null) return;

            _looking = true;
            var label = Root.GetComponentsInChildren<TextMeshProUGUI>(true).FirstOrDefault();

            // The flag stays set, so a button without a label is not searched again on each call.
            if (label == null) return;

            // The prompt has to keep to one line
            label.textWrappingMode = TextWrappingModes.NoWrap;

            // The width of the plain button, so it comes back to that when the prompt goes
            var plain = TaldatiaUi.Element(Root).preferredWidth;

            // Both watches redraw the whole look, since the prompt text also shows whether the
            // button is enabled.
            Watcher.Watch(() => _key != null && _placement == TaldatiaGamepadPlacement.Bottom
                && LazyInput.IsGamepadActive, _ => ShowLook(label, plain));

            Watcher.Watch(() => Disabled.Current, _ => ShowLook(label, plain));
        }

        private void ShowLook(TextMeshProUGUI label, float plain)
        {
            var prompt = _key != null && _placement == TaldatiaGamepadPlacement.Bottom && LazyInput.IsGamepadActive;

            // While it is a prompt, the button's images are not drawn
            foreach (var image in Root.GetComponentsInChildren<Image>(true)) image.enabled = !prompt;

            // The focus item is switched off while it is a prompt, and the controller is told which
            // items remain
            var focus = Root.GetComponent<GamepadNavigationItem>();

            // Runs only when the focus item's state differs from what the prompt needs, so
            // repeated calls leave the controller alone.
            if (focus != null && focus.enabled == prompt)
            {
                // Switched off while holding the focus, so the focus is let go first
                if (prompt) focus.Unfocus();

                focus.enabled = !prompt;
                focus.Active = !prompt;

                var controller = Root.GetComponentInParent<GamepadNavigationController>();

                if (controller != null)
                    controller.ReinitItems(prompt, controller.GetComponentsInChildren<GamepadNavigationItem>()
                        .Where(item => item.enabled).ToList());
            }

            // With no prompt the plain text comes back.
            var shown = prompt ? new LazyGameKeyTip(_key, _text, !Disabled.Current).ToString() : _text;
            label.text = shown;

            // A prompt is sized to its text rather than to the plain button
            TaldatiaUi.Fixed(Root, prompt ? label.GetPreferredValues(shown).x + _hintPadding : plain);
        }

        private RectTransform BuildButton(Transform parent)
        {
            // A text button comes from the shared widget; everything else is an icon from the
            // theme.
            if (_icon is not { } icon) return TaldatiaWidgets.Button(parent, _text, () => Run(_onClick, "click")).Root;

            LazyButton button = icon switch
            {
                TaldatiaIcon.Reset => TaldatiaTheme.Reset(parent),
                TaldatiaIcon.Left => TaldatiaTheme.Arrow(parent, false),
                TaldatiaIcon.Right => TaldatiaTheme.Arrow(parent, true),
                TaldatiaIcon.Minus => TaldatiaTheme.Minus(parent),
                _ => TaldatiaTheme.Plus(parent),
            };

            // Only the reset icon gets a fixed width.
            if (icon == TaldatiaIcon.Reset) TaldatiaUi.Fixed(button, ResetWidth);

            button.onClick.AddListener(() => Run(_onClick, "click"));
            return button.transform as RectTransform;
        }
    }
}

/*
 * Instance creates one persistent host on first use. Begin cancels any running capture and stores
 * the callback and widget. When no gamepad is active, it also takes an input hold so the pressed
 * key does not drive the game as well. Update watches each later frame until Escape, Backspace or
 * a bindable key ends the capture. Every exit passes through End, which returns early once the
 * callback is cleared, so each capture's hold is released at most once.
 */
using System;
using System.Linq;
using BepInEx.Configuration;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // A live keybind capture: the next key pressed becomes the hotkey. One capture at a time.
    internal sealed class TaldatiaKeyCapture : MonoBehaviour
    {
        private static readonly KeyCode[] _modifiers =
        {
            KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftShift, KeyCode.RightShift,
            KeyCode.LeftAlt, KeyCode.RightAlt,
        };
        /// <summary>
        /// Update scans these in enum order and takes the first one pressed down this frame.
        /// </summary>
        private static readonly KeyCode[] _keys = Enum.GetValues(typeof(KeyCode))
            .Cast<KeyCode>()
            .Where(IsBindable)
            .ToArray();

        private static TaldatiaKeyCapture _instance;

        private Action<KeyboardShortcut> _set;
        private TaldatiaKeyWidget _widget;
        private bool _holdsInput;
        /// <summary>
        /// Update skips the frame Begin ran on, so a key pressed on that frame is not taken as the
        /// binding.
        /// </summary>
        private int _startFrame;

        internal static TaldatiaKeyCapture Instance
        {
            get
            {
                if (_instance == null)
                {
                    var host = new GameObject(nameof(TaldatiaKeyCapture));
                    DontDestroyOnLoad(host);
                    _instance = host.AddComponent<TaldatiaKeyCapture>();
                }
                return _instance;
            }
        }

        internal bool IsCapturing => _set != null;

        internal static string KeyText(KeyboardShortcut key) => key.MainKey == KeyCode.None ? "None" : key.ToString();

        internal void Begin(Action<KeyboardShortcut> set, TaldatiaKeyWidget widget)
        {
            Cancel();
            _set = set;
            _widget = widget;
            _startFrame = Time.frameCount;
            // With a gamepad active, the game's input stays on and the widget asks for a keyboard
            // key instead.
            _holdsInput = !LazyInput.IsGamepadActive;
            if (_holdsInput)
            {
                TaldatiaInputHold.Acquire();
            }
            widget.Show(_holdsInput ? "..." : "Press a keyboard key", true);
        }

        internal void Cancel() => End();

        // Returns whether there was a capture to cancel.
        internal static bool CancelAny()
        {
            var capture = _instance;
            if (capture is null || !capture.IsCapturing)
            {
                return false;
            }
            capture.Cancel();
            return true;
        }

        private void Update()
        {
            if (_set == null || Time.frameCount == _startFrame)
            {
                return;
            }
            // Escape cancels, backspace clears, anything else becomes the key with the
            // modifiers that are down.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                End();
                return;
            }
            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                Finish(KeyboardShortcut.Empty);
                return;
            }
            foreach (var key in _keys)
            {
                if (Input.GetKeyDown(key))
                {
                    // The modifiers are those held at the moment of the press. For example,
                    // holding LeftShift while pressing F binds F with LeftShift.
                    var modifiers = _modifiers.Where(modifier => modifier != key && Input.GetKey(modifier)).ToArray();
                    Finish(new KeyboardShortcut(key, modifiers));
                    return;
                }
            }
        }

        private void Finish(KeyboardShortcut key)
        {
            // These are copied before End clears them, so the callback still runs and the widget
            // is refreshed after the hold is released.
            var set = _set;
            var widget = _widget;
            End();
            set(key);
            if (widget != null)
            {
                widget.Refresh();
            }
        }

        /// <summary>
        /// Disabling the host ends the capture, so the input hold is not left in place.
        /// </summary>
        private void OnDisable() => End();

        private void End()
        {
            if (_set == null)
            {
                return;
            }
            _set = null;
            if (_holdsInput)
            {
                _holdsInput = false;
                TaldatiaInputHold.Release();
            }
            _widget?.Refresh();
            _widget = null;
        }

        private static bool IsBindable(KeyCode key)
        {
            return key != KeyCode.None && key != KeyCode.Escape && key != KeyCode.Backspace &&
                key < KeyCode.JoystickButton0 // joystick buttons share the enum; keyboard only
                && key is not KeyCode.Mouse0 and not KeyCode.Mouse1 &&
                !_modifiers.Contains(key);
        }
    }
}

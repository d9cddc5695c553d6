namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Holds the game's input back while a text field is focused and the player types on the
/// keyboard; a gamepad press or Escape hands input back to the game. After an Escape cancel
/// the field is focused again at its caret while the owning page window is shown.
/// </summary>
[UnityEngine.DefaultExecutionOrder(-10000)]
internal sealed class TaldatiaTypeBoxInput : UnityEngine.MonoBehaviour
{
    private static readonly System.Reflection.FieldInfo? _gamepad =
        HarmonyLib.AccessTools.Field(typeof(LazyBearTechnology.LazyInput), "gamepad");
    private static readonly System.Reflection.FieldInfo? _player =
        HarmonyLib.AccessTools.Field(typeof(LazyBearTechnology.GamepadController), "rewiredPlayer");
    private static readonly System.Reflection.FieldInfo? _leftStick =
        HarmonyLib.AccessTools.Field(typeof(LazyBearTechnology.GamepadController), "stick");
    private static readonly System.Reflection.FieldInfo? _rightStick =
        HarmonyLib.AccessTools.Field(typeof(LazyBearTechnology.GamepadController), "rightStick");
    private static readonly System.Reflection.MethodInfo? _readStick =
        HarmonyLib.AccessTools.Method(typeof(LazyBearTechnology.Stick), "Update");

    private bool _selected;
    private bool _holding;
    private int? _caretAfterEscape;
    private TMPro.TMP_InputField? _field;

    public TMPro.TMP_InputField? Field
    {
        get => _field;
        set
        {
            _field = value;
            if (value == null) return;

            // Escape keeps the typed text rather than restoring the text from before editing.
            value.restoreOriginalTextOnEscape = false;
            value.onEndEdit.AddListener(_ =>
            {
                // Only a cancelled edit stores the caret; Update restores it on the next frame.
                if (value.wasCanceled) _caretAfterEscape = value.caretPosition;
            });
            value.onSelect.AddListener(_ =>
            {
                _selected = true;
                Follow();
            });
            value.onDeselect.AddListener(_ =>
            {
                _selected = false;
                Follow();
            });
        }
    }

    private void Update()
    {
        if (_caretAfterEscape is { } restored) RefocusAfterEscape(restored);

        // Re-checked every frame while selected, since the player may switch devices mid-edit.
        if (_selected) Follow();
    }

    /// <summary>
    /// Selects the field again after an Escape cancel and puts the caret back, once, while
    /// the page window that owns the field is shown.
    /// </summary>
    private void RefocusAfterEscape(int caret)
    {
        // Cleared first, so the refocus is tried only once even when the window is not shown.
        _caretAfterEscape = null;
        if (_field == null || GetComponentInParent<TaldatiaPageWindow>() is not { IsShown: true }) return;

        _field.Select();
        _field.ActivateInputField();
        _field.caretPosition = caret;
    }

    private void OnDisable()
    {
        _selected = false;
        // A disabled field must not keep the game's input held.
        Follow();
    }

    private void Follow()
    {
        // Holds only while selected, not on a gamepad unless the keyboard was just used, and with
        // no gamepad press or Escape this frame.
        var wanted = _selected
                     && (!LazyBearTechnology.LazyInput.IsGamepadActive || KeyboardPressed())
                     && !GamepadPressed()
                     && !UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape);
        // Acquire and Release run only when the state changes, so each Acquire is matched by one
        // Release.
        if (wanted == _holding) return;

        _holding = wanted;
        if (wanted)
            TaldatiaInputHold.Acquire();
        else
            TaldatiaInputHold.Release();
    }

    private static bool KeyboardPressed()
    {
        // anyKeyDown also fires for mouse and gamepad buttons, which are not typing.
        return UnityEngine.Input.inputString.Length > 0
               || UnityEngine.Input.anyKeyDown && !UnityEngine.Input.GetMouseButtonDown(0)
                   && !UnityEngine.Input.GetMouseButtonDown(1)
                   && !UnityEngine.Input.GetMouseButtonDown(2)
                   && !GamepadButtonDown();
    }

    private static bool GamepadButtonDown()
    {
        try
        {
            // A failed reflective read counts as no press, so typing is not disturbed.
            return _gamepad?.GetValue(null) is LazyBearTechnology.GamepadController gamepad
                   && gamepad.AnyKeyDownExceptSticks();
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    private bool GamepadPressed()
    {
        // A gamepad press only matters while holding; reading the sticks otherwise is skipped.
        if (!_holding || _gamepad?.GetValue(null) is not LazyBearTechnology.GamepadController gamepad)
            return false;

        if (GamepadButtonDown()) return true;

        // The sticks are read live through the gamepad's Rewired player.
        try
        {
            var player = _player?.GetValue(gamepad);
            return player is not null
                   && (Pushed(_leftStick, gamepad, player) || Pushed(_rightStick, gamepad, player));
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    private static bool Pushed(System.Reflection.FieldInfo? field, LazyBearTechnology.GamepadController gamepad,
        object player)
    {
        if (field?.GetValue(gamepad) is not LazyBearTechnology.Stick stick || _readStick is null) return false;

        // The stick is updated with the player first, so HasDirection reflects this frame's input.
        _readStick.Invoke(stick, new[] { player });
        return stick.HasDirection;
    }
}

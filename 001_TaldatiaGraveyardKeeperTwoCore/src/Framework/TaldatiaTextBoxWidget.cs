/*
 * Binds a string setting to a TMP input field that runs in one of two modes. In place, every edit
 * writes through at once; otherwise text is committed when editing ends. When the stored value is
 * wider than the field, selecting it opens a prompt window instead. Every path ends in Commit,
 * which writes only changed text and then reloads the field without raising its events.
 * _windowOpen keeps prompts to one at a time.
 */
using System;
using BepInEx.Logging;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal sealed class TaldatiaTextBoxWidget : TaldatiaWidget
{
    /// <summary>
    /// Default cap, used only for in-place fields given no explicit limit.
    /// </summary>
    private const int _characterLimit = 200;

    private readonly Func<string> _get;
    private readonly Action<string> _set;
    private readonly TMP_InputField _field;
    private readonly ManualLogSource _logger;
    private readonly bool _typesInPlace;
    /// <summary>
    /// True while a prompt opened by OpenWindow is up; the prompt's close callback clears it.
    /// </summary>
    private bool _windowOpen;

    public TaldatiaTextBoxWidget(TaldatiaWidgets.SettingParts parts, Func<string> get, Action<string> set,
        bool? wholeNumbers, string placeholder, bool typesInPlace, bool focusWhenShown, bool inField, bool showsFrame,
        int? characterLimit, ManualLogSource logger) : base(parts.Row, parts.Name)
    {
        _get = get;
        _set = set;
        _logger = logger;
        _typesInPlace = typesInPlace;

        // A shorter field inside a page row, otherwise the one-line setting height.
        _field = TaldatiaWidgets.TypeBox(parts.Control, placeholder, value =>
        {
            // Only in-place fields write on each change; others wait for end of edit or the
            // prompt.
            if (typesInPlace) _set(value);
        }, inField ? TaldatiaWidgets.BoxHeight : TaldatiaWidgets.TypeBoxHeight, showsFrame);

        // Number-only input where the setting is numeric.
        if (wholeNumbers != null) _field.contentType = wholeNumbers.Value ? TMP_InputField.ContentType.IntegerNumber : TMP_InputField.ContentType.DecimalNumber;
        // An explicit limit wins over the default.
        if (characterLimit != null) _field.characterLimit = characterLimit.Value;
        else if (typesInPlace) _field.characterLimit = _characterLimit;
        if (focusWhenShown) _field.gameObject.AddComponent<TaldatiaFocusOnStart>().Field = _field;

        // An out-of-place field whose value overflows drops focus and selection and opens the
        // prompt rather than being edited in the narrow box.
        _field.onSelect.AddListener(_ =>
        {
            if (typesInPlace || !Overflows) return;
            _field.DeactivateInputField();
            EventSystem.current?.SetSelectedGameObject(null);
            OpenWindow();
        });
        _field.onEndEdit.AddListener(text =>
        {
            // A cancelled edit writes nothing and keeps the stored value.
            if (!_field.wasCanceled) Commit(text);
        });
        TaldatiaWidgets.FitValueArt(parts.Row);

        // Pad confirm focuses the field for in-place typing, otherwise opens the prompt.
        GamepadStop(null, typesInPlace ? FocusField : OpenWindow);

        if (focusWhenShown) UnmarkSelect(Root);

        Refresh();
    }

    public override void Refresh() => _field.SetTextWithoutNotify(_get());

    // Saves what is being typed when the page closes mid-edit.
    internal void CommitFocused()
    {
        if (_field.isFocused && !_field.wasCanceled) Commit(_field.text);
    }

    // Whether the value is wider than the field's viewport.
    private bool Overflows => _field.textComponent.GetPreferredValues(_get()).x > _field.textViewport.rect.width;

    private void Commit(string text)
    {
        // Nothing is written once the widget's root is gone.
        if (Root == null) return;
        // Unchanged text is not written, yet Refresh still resets the field to the stored value.
        if (text != _get()) _set(text);
        Refresh();
    }

    private void FocusField()
    {
        _field.Select();
        _field.ActivateInputField();
    }

    // Opens the typing prompt, one at a time.
    private void OpenWindow()
    {
        if (!Interactable || _windowOpen) return;
        _windowOpen = true;
        // A result of TaldatiaUndo.None means no window opened, so the flag is cleared here for
        // the next request.
        if (TaldatiaPrompts.Prompt(TitleText, _get(), "", Commit, null, _logger, () => _windowOpen = false) == TaldatiaUndo.None)
            _windowOpen = false;
    }
}

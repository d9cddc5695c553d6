using System;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A box to type into, optionally limited to numbers.</summary>
public sealed class TaldatiaTextBox : TaldatiaControl
{
    private readonly Func<string> _get;
    private readonly Action<string> _set;
    /// <summary>
    /// Null leaves the box open to any text; true or false limits it to numbers, whole or not.
    /// </summary>
    private readonly bool? _wholeNumbers;

    public TaldatiaTextBox(
        Func<string> get, Action<string> set, bool? wholeNumbers = null)
    {
        _get = get;
        _set = set;
        _wholeNumbers = wholeNumbers;
        // Starting with an empty string rather than null hands the widget a hint it can always
        // show.
        Placeholder = string.Empty;
        // The focus frame is on unless the caller turns it off.
        ShowsFocusFrame = true;
    }

    /// <summary>The hint shown while the box is empty.</summary>
    public string Placeholder { get; set; }

    /// <summary>Hands the text over with every keystroke rather than only
    /// when editing ends.</summary>
    public bool SetsWhileTyping { get; set; }

    /// <summary>Whether the box shows a frame while it has the focus.</summary>
    public bool ShowsFocusFrame { get; set; }

    /// <summary>Whether the box takes the focus when the page is shown.</summary>
    public bool FocusWhenShown { get; set; }

    /// <summary>The most characters the box takes; null for no limit.</summary>
    public int? CharacterLimit { get; set; }

    internal override TaldatiaWidget BuildWidget(Transform parent)
    {
        // The settings are read once, here, so changing a property after the page is built has no
        // effect on the widget already made.
        return new TaldatiaTextBoxWidget(
            TaldatiaWidgets.InputRow(parent), _get, Guarded(_set), _wholeNumbers,
            Placeholder, SetsWhileTyping, FocusWhenShown, InField,
            ShowsFocusFrame, CharacterLimit, Watcher.Logger);
    }
}

using System;
using BepInEx.Configuration;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A keyboard shortcut shown and re-bound on the page: what it is
/// now, and capturing a new one to take over.</summary>
public sealed class TaldatiaKey : TaldatiaControl
{
    private readonly Func<KeyboardShortcut> _get;
    private readonly Action<KeyboardShortcut> _set;

    public TaldatiaKey(Func<KeyboardShortcut> get, Action<KeyboardShortcut> set)
    {
        _get = get;
        _set = set;
    }

    internal override TaldatiaWidget BuildWidget(Transform parent)
    {
        // The begin callback has to hand the capture the widget itself, so the variable is
        // declared first and the lambda reads it once the constructor has returned.
        TaldatiaKeyWidget widget = null;
        widget = new TaldatiaKeyWidget(
            TaldatiaWidgets.InputRow(parent),
            () => TaldatiaKeyCapture.KeyText(_get()),
            () => TaldatiaKeyCapture.Instance.Begin(Guarded(_set), widget));
        return widget;
    }
}

/*
 * Binds a string colour to a colour widget that offers only the given list. The widget reads
 * through get and writes through set, after set is wrapped by Guarded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>Choosing a colour from a fixed list.</summary>
public sealed class TaldatiaColorPicker : TaldatiaControl
{
    private readonly IReadOnlyList<string> _colors;
    private readonly Func<string> _get;
    private readonly Action<string> _set;

    public TaldatiaColorPicker(
        IReadOnlyList<string> colors, Func<string> get, Action<string> set)
    {
        _colors = colors;
        _get = get;
        _set = set;
    }

    /// <summary>
    /// A new widget and input row are made on each call, all sharing the same list and delegates.
    /// </summary>
    internal override TaldatiaWidget BuildWidget(Transform parent) =>
        new TaldatiaColorWidget(
            TaldatiaWidgets.InputRow(parent), _colors, _get, Guarded(_set));
}

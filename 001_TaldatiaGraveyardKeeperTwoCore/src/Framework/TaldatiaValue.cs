/*
 * Shows a read-only string in an input-style row. The getter is its only binding, so nothing is
 * written back or guarded.
 */
using System;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A box that only shows a value.</summary>
public sealed class TaldatiaValue : TaldatiaControl
{
    private readonly Func<string> _get;

    public TaldatiaValue(Func<string> get)
    {
        _get = get;
    }

    internal override TaldatiaWidget BuildWidget(Transform parent) =>
        new TaldatiaBoxWidget(TaldatiaWidgets.InputRow(parent), _get);
}

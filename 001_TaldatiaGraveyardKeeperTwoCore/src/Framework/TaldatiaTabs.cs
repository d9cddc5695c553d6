/*
 * Binds an active-tab index to a row of tabs with the given titles, built by TaldatiaWidgets.Tabs.
 * The index is read through get and written through set, after set is wrapped by Guarded.
 */
using System;
using System.Collections.Generic;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A run of tabs: one active, read and re-pointed through get/set.</summary>
public sealed class TaldatiaTabs : TaldatiaControl
{
    private readonly IReadOnlyList<string> _titles;
    private readonly Func<int> _get;
    private readonly Action<int> _set;

    public TaldatiaTabs(
        IReadOnlyList<string> titles, Func<int> get, Action<int> set)
    {
        _titles = titles;
        _get = get;
        _set = set;
    }

    public bool ShowsBumpers { get; set; }

    /// <summary>
    /// ShowsBumpers is copied when the widget is built, so changing it afterwards leaves an
    /// existing tab row as it was.
    /// </summary>
    internal override TaldatiaWidget BuildWidget(Transform parent) =>
        TaldatiaWidgets.Tabs(parent, _titles, _get, Guarded(_set), true, ShowsBumpers);
}

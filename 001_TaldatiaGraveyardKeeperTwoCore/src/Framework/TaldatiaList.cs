using System;
using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>What one row of a list shows: a title, a subtitle and a
/// detail.</summary>
public sealed class TaldatiaListEntry
{
    public TaldatiaListEntry(
        string title, string subtitle = "", string detail = "")
    {
        Title = title;
        Subtitle = subtitle;
        Detail = detail;
    }

    /// <summary>A row built by content of its own instead of title,
    /// subtitle and detail.</summary>
    public TaldatiaListEntry(Action<TaldatiaPageBuilder> content)
        : this("", "", "")
    {
        Content = content;
    }

    public Action<TaldatiaPageBuilder> Content { get; }

    public string Title { get; }

    public string Subtitle { get; }

    public string Detail { get; }
}

/// <summary>One scrolling column of selectable rows, its chosen row read
/// and written through get/set.</summary>
public sealed class TaldatiaList : TaldatiaControl
{
    private readonly IReadOnlyList<TaldatiaListEntry> _entries;
    private readonly Func<int> _get;
    private readonly Action<int> _set;

    public TaldatiaList(
        IReadOnlyList<TaldatiaListEntry> entries, Func<int> get, Action<int> set)
    {
        _entries = entries;
        _get = get;
        _set = set;
        // The hint is on unless the caller turns it off.
        ShowsHint = true;
    }

    public bool ShowsHint { get; set; }

    /// <summary>Runs with the index of the row picked.</summary>
    public Action<int> Picked { get; set; }

    /// <summary>Whether the focused row follows into the selection.</summary>
    public bool SelectsOnFocus { get; set; }

    public bool FocusWhenShown { get; set; }

    /// <summary>The width that shows every entry's title, subtitle and
    /// detail on the page.</summary>
    public static float WidthFor(
        TaldatiaPageBuilder page, IEnumerable<TaldatiaListEntry> entries)
    {
        // Starts at 0, so with no entries the result is just the 16-pixel margin.
        float width = 0;
        foreach (var entry in entries)
        {
            width = Mathf.Max(width, TaldatiaTextMeasure.Width(
                page.Root, TaldatiaTheme.Name, entry.Title));
            width = Mathf.Max(width, TaldatiaTextMeasure.Width(
                page.Root, TaldatiaTheme.Detail, entry.Subtitle));
            width = Mathf.Max(width, TaldatiaTextMeasure.Width(
                page.Root, TaldatiaTheme.Detail, entry.Detail));
        }
        // Padding is added and the sum rounded up, so 103.2 wide becomes 120.
        return Mathf.Ceil(width + 16);
    }

    /// <summary>Moves the focus to the chosen row. It does not change the
    /// row bound to the list.</summary>
    public void FocusChosen()
    {
        // Before the list is built, or if Widget holds some other widget, nothing happens.
        if (Widget is TaldatiaListWidget list)
        {
            list.FocusChosen();
        }
    }

    internal override TaldatiaWidget BuildWidget(Transform parent)
    {
        // The setter is passed as it is, unlike other controls that wrap theirs in Guarded.
        var list = new TaldatiaListWidget(parent, _entries, _get, _set, Watcher.Logger)
        {
            ShowsHint = ShowsHint,
            Picked = Picked,
            FocusWhenShown = FocusWhenShown
        };
        if (SelectsOnFocus)
        {
            // Each change of the focused row is fed back through FollowFocus, so moving the focus
            // also moves the selection.
            Watcher.WatchValue(() => list.FocusedIndex, list.FollowFocus);
        }
        return list;
    }
}

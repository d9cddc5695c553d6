/*
 * Keeps player-written chest labels in saved data, keyed by the string form of each chest's unique
 * id. It also copies them into an in-memory map keyed by Guid, which is used when a chest's
 * tooltip widgets are built. Edits and removals change the saved dictionary first and then call
 * Rebuild, because nothing else refreshes the map. Empty or whitespace-only text deletes a label
 * rather than storing it.
 */
using System;
using System.Collections.Generic;
using LazyBearTechnology;
using Taldatia.GraveyardKeeperTwo.Core.Framework;

namespace Taldatia.GraveyardKeeperTwo.ChestLabels;

internal sealed class ChestLabelBoard
{
    private readonly TaldatiaSaveData<ChestLabelData> _data;
    /// <summary>
    /// Read on every tooltip build and filled only by Rebuild, so it is stale after any change to
    /// the saved labels until Rebuild runs.
    /// </summary>
    private readonly Dictionary<Guid, string> _texts = new();

    public ChestLabelBoard(TaldatiaSaveData<ChestLabelData> data)
    {
        _data = data;
        Rebuild();
    }

    /// <summary>
    /// Both the handler type and an object id containing "chest" in any letter case must match; a
    /// null object or null id gives false.
    /// </summary>
    public static bool CanLabel(WGOInteractionHandlerBase handler, Wgo wgo)
    {
        return handler is ChestInteractionHandler && wgo?.Id?.Contains("chest", StringComparison.OrdinalIgnoreCase) == true;
    }

    public string GetText(WgoData chest)
    {
        return _data.Current.Labels.TryGetValue(Key(chest.UniqueId), out var entry) ? entry.Text : "";
    }

    public void SetText(Wgo chest, string text)
    {
        var key = Key(chest.Data.UniqueId);
        // After trimming, text of only spaces has length zero and removes the label instead of
        // saving a blank one.
        text = text.Trim();
        if (text.Length == 0)
            _data.Current.Labels.Remove(key);
        else
            _data.Current.Labels[key] = new ChestLabelEntry { Text = text };
        Rebuild();
        UIObjectBubbleManager.Instance?.Display(chest);
    }

    public void ChestRemoved(SGuid id)
    {
        // Rebuilds only when a label was actually removed, so removing an unlabelled chest leaves
        // the map untouched.
        if (_data.Current.Labels.Remove(Key(id)))
            Rebuild();
    }

    public void AddLabel(Wgo chest, List<LazyWidgetDataBase> widgets)
    {
        // An empty map, a chest without data or a hidden chest gets no label widget.
        if (_texts.Count == 0 || chest.Data == null || chest.Data.IsHidden) return;
        if (_texts.TryGetValue(chest.Data.UniqueId.Guid, out var text))
            widgets.Insert(0, new UIQualityTooltipWidgetData("", text));
    }

    public void Rebuild()
    {
        _texts.Clear();
        // Keys that do not parse as a Guid are skipped rather than throwing, so they never show as
        // tooltips.
        foreach (var (key, entry) in _data.Current.Labels)
            if (Guid.TryParse(key, out var guid))
                _texts[guid] = entry.Text;
    }

    private static string Key(SGuid id) => id.ToString();
}

public sealed class ChestLabelData
{
    public Dictionary<string, ChestLabelEntry> Labels { get; set; } = new();
}

public sealed class ChestLabelEntry
{
    public string Text { get; set; } = "";
}

/*
 * Keeps a list of per-plugin draw handlers and runs each one from Draw while its isRunning check
 * holds. Add returns an undo handle that removes the entry. Draw drops any entry whose handler
 * TaldatiaSafe.Run reports as failed. Header builds its bold style from GUI.skin, so it works only
 * inside an OnGUI pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

// Plugins' own entries in the immediate-mode overlay. Entries are per-plugin, draw only
// while their plugin runs, and one whose handler fails is dropped.
public static class TaldatiaGui
{
    private static GUIStyle _header;

    private static readonly List<Entry> _entries = new();

    public static void Header(string text)
    {
        // Built once, from the skin active at the first call.
        _header ??= new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold };
        GUILayout.Label(text, _header);
    }

    internal static IDisposable Add(Action draw, Func<bool> isRunning, ManualLogSource logger)
    {
        Entry entry = new(draw, isRunning, logger);
        _entries.Add(entry);
        return new TaldatiaUndo(() => _entries.Remove(entry));
    }

    internal static void Draw()
    {
        if (_entries.Count == 0)
        {
            return;
        }

        // Iterating a copy lets a failed entry be removed, or a handler add or undo entries,
        // without breaking the loop.
        foreach (Entry entry in _entries.ToList())
        {
            if (entry.IsRunning() && !TaldatiaSafe.Run(entry.Draw, entry.Logger, "TaldatiaGui|A GUI handler was stopped because it"))
            {
                _entries.Remove(entry);
            }
        }
    }

    private sealed class Entry
    {
        public Entry(Action draw, Func<bool> isRunning, ManualLogSource logger)
        {
            Draw = draw;
            IsRunning = isRunning;
            Logger = logger;
        }

        public Action Draw { get; }

        public Func<bool> IsRunning { get; }

        public ManualLogSource Logger { get; }
    }
}

using System;
using BepInEx.Configuration;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// An immediate-mode window of one mod, drawn while it is open. With a toggle key it starts
/// closed and the key opens and closes it; without one it is always open.
/// </summary>
public sealed class TaldatiaGuiWindow
{
    private static int _nextId = 0x7A1D0000;

    private readonly int _id = _nextId++;
    private readonly string _title;
    private readonly Action _draw;
    private readonly ConfigEntry<KeyboardShortcut> _toggle;
    private Rect _place = new Rect(20f, 20f, 320f, 240f);

    internal TaldatiaGuiWindow(string title, Action draw, ConfigEntry<KeyboardShortcut> toggle)
    {
        _title = title;
        _draw = draw;
        _toggle = toggle;
        IsOpen = toggle == null;
    }

    public bool IsOpen { get; set; }

    /// <summary>Handed to DrawGui, which drops the window when its contents fail.</summary>
    internal void Draw()
    {
        if (IsOpen) _place = GUILayout.Window(_id, _place, DrawContents, _title);
    }

    internal void Tick()
    {
        if (_toggle != null && _toggle.Value.IsDown()) IsOpen = !IsOpen;
    }

    private void DrawContents(int id)
    {
        _draw();
        GUI.DragWindow();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>What the title screen's info panel shows for the mods: the Core's line and the mods' popups.</summary>
internal static class TaldatiaMainMenu
{
    private const string _lineName = "TaldatiaCoreLine";
    private const string _popupsName = "TaldatiaPopups";

    private static readonly List<(string Header, string Text)> _popups = new();

    /// <summary>Writes the Core's line among the menu-only labels and lays the popups out again.</summary>
    internal static void DrawLines()
    {
        UIMainMenuInfoPanel? panel = UnityEngine.Object.FindObjectsByType<UIMainMenuInfoPanel>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).FirstOrDefault();
        if (panel == null) return;
        Transform labels = panel.transform.Find("MenuOnlyLabels") ?? panel.transform;
        if (labels.Find(_lineName) == null)
            TaldatiaUi.Text(labels, TaldatiaTheme.Detail, MyPluginInfo.PLUGIN_NAME + " " + MyPluginInfo.PLUGIN_VERSION).name = _lineName;

        Transform? old = panel.transform.Find(_popupsName);
        if (old != null) UnityEngine.Object.DestroyImmediate(old.gameObject);
        if (_popups.Count == 0) return;
        RectTransform holder = TaldatiaUi.Column(panel.transform, _popupsName, 8f);
        foreach ((string header, string text) in _popups)
        {
            RectTransform card = TaldatiaUi.Card(holder, "Popup");
            TaldatiaUi.Text(card, TaldatiaTheme.Title, header);
            TaldatiaUi.Text(card, TaldatiaTheme.Label, text, wrap: true);
        }
    }

    /// <summary>Shows a popup on the title screen until the returned handle is disposed.</summary>
    internal static IDisposable AddPopup(string header, string text)
    {
        var popup = (header, text);
        _popups.Add(popup);
        DrawLines();
        return new TaldatiaUndo(() =>
        {
            _popups.Remove(popup);
            DrawLines();
        });
    }
}

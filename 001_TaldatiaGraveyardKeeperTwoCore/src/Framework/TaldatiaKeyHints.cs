/*
 * Keeps a list of hint sets registered through Show and, in Tick once a frame, draws only the
 * newest set at the bottom of the screen. The bars it draws into are copied from the fishing
 * window the first time Ready finds that window: a gamepad tips bar and a keyboard row container,
 * both under one holder with a canvas of its own. Tick builds a text key from the device, each
 * hint's icon id and its label, and redraws only when that key differs from the one last drawn. A
 * label that throws is marked broken in its entry and skipped from then on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LazyBearTechnology;

#pragma warning disable CS0414, CS0067, CS0169, CS0108, CS1591, CS0618, CS0649, CS0168, CS8625

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>The key hints at the bottom of the screen, in the game's own style.</summary>
internal static class TaldatiaKeyHints
{
    /// <summary>
    /// Sorting order of the holder's own canvas, set with overrideSorting so the hints don't take
    /// the fishing panel's order.
    /// </summary>
    private const int _sortingOrder = 450;
    /// <summary>
    /// Anchored y that Raise gives both copied bars; their x is kept.
    /// </summary>
    private const float _aboveItemBar = 80f;
    /// <summary>
    /// Child names inside the copied keyboard object: the row used as a template, and the key text
    /// and label text inside each row.
    /// </summary>
    private const string _keyRow = "Horizontal3";
    private const string _keyName = "M1/EscTip/BindKeyboard";
    private const string _keyLabel = "ExitHint";

    /// <summary>
    /// Reflected field readers; when either is null, Ready returns false on every frame and the
    /// hints stay hidden.
    /// </summary>
    private static readonly AccessTools.FieldRef<UIFishingWindow, LazyButtonTipsStr>? _fishingTips =
        TaldatiaReflection.TryField<UIFishingWindow, LazyButtonTipsStr>("lazyButtonTips");

    private static readonly AccessTools.FieldRef<UIFishingWindow, GameObject>? _fishingKeys =
        TaldatiaReflection.TryField<UIFishingWindow, GameObject>("mouseAndKeyboardHints");

    /// <summary>
    /// In the order Show was called. Only the last is drawn, so disposing the newest handle brings
    /// back the one shown before it.
    /// </summary>
    private static readonly List<Entry> _shown = new();

    /// <summary>
    /// Rows made from the template. They are reused between redraws, and extra rows are hidden
    /// rather than destroyed.
    /// </summary>
    private static readonly List<GameObject> _rows = new();

    /// <summary>
    /// Null until Ready builds the bars; from then on Tick uses them with the null-forgiving
    /// operator.
    /// </summary>
    private static RectTransform? _holder;

    private static LazyButtonTipsStr? _bar;

    private static RectTransform? _keys;

    private static GameObject? _rowTemplate;

    /// <summary>
    /// Key of what is on screen. Empty means nothing is drawn, so the next Tick draws whatever it
    /// has.
    /// </summary>
    private static string _printed = string.Empty;

    /// <summary>Shows the hints until the returned handle is disposed. The hints shown last
    ///     are the ones on screen.</summary>
    internal static IDisposable Show(IReadOnlyList<TaldatiaKeyHint> hints, ManualLogSource logger)
    {
        // Each call adds its own Entry, so the same list shown twice gets two entries and each
        // handle removes only its own.
        var entry = new Entry(hints, logger);
        _shown.Add(entry);
        return new TaldatiaUndo(() => _shown.Remove(entry));
    }

    /// <summary>Called once a frame. The bar is only redrawn when the hints or the device
    ///     changed.</summary>
    internal static void Tick()
    {
        // Nothing shown or not in game gives null, which hides the holder below.
        List<(GameKey, string)>? hints = _shown.Count > 0 && TaldatiaGame.IsInGame
            ? Labels(_shown[_shown.Count - 1])
            : null;

        // Ready runs only when there is something to draw, and on its first success it builds the
        // bars.
        if (hints == null || hints.Count <= 0 || !Ready())
        {
            Hide();
            return;
        }

        _holder!.gameObject.SetActive(true);

        bool gamepad = LazyInput.IsGamepadActive;

        // The labels are asked for every frame, so a label that changes, for instance in
        // another language, is redrawn.
        string printed = (gamepad ? "pad|" : "keys|")
                         + string.Join("|", hints.Select(hint =>
                             ControllerIconLibrary.GetIconId(hint.Item1, null, true) + hint.Item2)
                         );
        // For example two keyboard hints give "keys|" followed by each icon id and label joined
        // with "|"; the same string on the next frame returns here.
        if (printed == _printed)
            return;
        _printed = printed;

        // Only one bar is active at a time: the tips bar for a gamepad, the key rows otherwise.
        _bar!.gameObject.SetActive(gamepad);
        _keys!.gameObject.SetActive(!gamepad);
        if (gamepad)
            _bar.Print(hints
                .Select(hint => new LazyGameKeyTip(hint.Item1, hint.Item2, true, false, false))
                .ToArray()
            );
        else
            DrawKeys(hints);
    }

    private static void Hide()
    {
        if (_holder != null)
            _holder.gameObject.SetActive(false);
        // So the next time the hints are shown they are drawn again.
        _printed = string.Empty;
    }

    /// <summary>
    /// Rows only grow: with three rows and two hints, the third row is hidden. The layout is
    /// rebuilt at the end so the rows are placed in this frame.
    /// </summary>
    private static void DrawKeys(List<(GameKey, string)> hints)
    {
        while (_rows.Count < hints.Count)
        {
            GameObject row = UnityEngine.Object.Instantiate(_rowTemplate!, _keys!, false);
            row.SetActive(true);
            _rows.Add(row);
        }

        for (int index = 0; index < _rows.Count; index++)
        {
            _rows[index].SetActive(index < hints.Count);
            if (index >= hints.Count)
                continue;

            // The icon's id comes in brackets, which are taken off.
            string icon = ControllerIconLibrary.GetIconId(hints[index].Item1, null, false)
                .Trim('[', ']');

            var keyText = _rows[index].transform.Find(_keyName)?.GetComponent<TextMeshProUGUI>();
            if (keyText != null)
                keyText.text = icon;

            var labelText = _rows[index].transform.Find(_keyLabel)?.GetComponent<TextMeshProUGUI>();
            if (labelText != null)
                labelText.text = hints[index].Item2;
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(_keys);
    }

    /// <summary>
    /// Each label is read inside TaldatiaSafe.Run; a failed read adds the index to Broken, so that
    /// label is not read again for this entry. A null or empty label is only left out for this
    /// frame.
    /// </summary>
    private static List<(GameKey, string)> Labels(Entry entry)
    {
        var labels = new List<(GameKey, string)>();
        for (int index = 0; index < entry.Hints.Count; index++)
        {
            if (entry.Broken.Contains(index))
                continue;

            TaldatiaKeyHint hint = entry.Hints[index];
            string? label = null;
            if (!TaldatiaSafe.Run(
                    () => label = hint.Label.Current,
                    entry.Logger,
                    nameof(TaldatiaPluginUI) + "." + nameof(TaldatiaPluginUI.ShowKeyHints) + "|A label"))
            {
                entry.Broken.Add(index);
                continue;
            }

            if (!string.IsNullOrEmpty(label))
                labels.Add((hint.Key, label!));
        }
        return labels;
    }

    /// <summary>
    /// True once both bars exist. Until then it needs the fishing window with a parent and both
    /// reflected fields.
    /// </summary>
    private static bool Ready()
    {
        if (_bar != null && _keys != null)
            return true;

        var fishing = LazyUI.IsInitialized ? LazyUI.GetWindow<UIFishingWindow>() : null;
        if (fishing == null || fishing.transform.parent == null)
            return false;
        var tips = _fishingTips?.Invoke(fishing);
        if ((object?)tips == null)
            return false;
        var keys = _fishingKeys?.Invoke(fishing);
        if ((object?)keys == null)
            return false;
        Transform panel = fishing.transform.parent;

        // The holder is stretched over the fishing window's parent panel, so the bars are laid out
        // against that panel.
        _holder = TaldatiaUi.Stretch<RectTransform>(TaldatiaUi.Box(panel, "TaldatiaKeyHints"));

        // A canvas of its own, with its own sorting order.
        Canvas canvas = _holder!.gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = _sortingOrder;

        // Copies of the fishing window's objects are used, so the window's own hints are left as
        // they were.
        var bar = UnityEngine.Object.Instantiate(tips.gameObject, _holder!, false);
        _bar = bar.GetComponent<LazyButtonTipsStr>();
        Raise(_bar.transform as RectTransform);

        _keys = (RectTransform)UnityEngine.Object.Instantiate(keys, _holder!, false).transform;
        Raise(_keys);
        // The rows and hints drawn into a bar that is gone are drawn again into this one.
        _rows.Clear();
        _printed = string.Empty;
        // The copied rows are hidden; DrawKeys adds the rows it needs from the template.
        foreach (Transform child in _keys)
            child.gameObject.SetActive(false);

        // Found by name; DrawKeys instantiates rows from it.
        _rowTemplate = _keys.Find(_keyRow)?.gameObject;
        if (_rowTemplate == null)
        {
            // An empty row, so the keyboard bar shows nothing instead of failing.
            TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning(nameof(TaldatiaKeyHints) +
                                                                "|The fishing window's keyboard row '" + _keyRow +
                                                                "' is gone, so the keyboard bar shows nothing.");
            // Added under _keys and, like the copied rows, left inactive.
            _rowTemplate = new GameObject(_keyRow, typeof(RectTransform));
            _rowTemplate.transform.SetParent(_keys, false);
        }

        return true;
    }

    private static void Raise(RectTransform? box)
    {
        box!.anchoredPosition = new Vector2(box.anchoredPosition.x, _aboveItemBar);
    }

    private sealed class Entry
    {
        /// <summary>
        /// Broken holds indices into Hints and belongs to this entry alone.
        /// </summary>
        public Entry(IReadOnlyList<TaldatiaKeyHint> hints, ManualLogSource logger)
        {
            Hints = hints;
            Logger = logger;
            Broken = new HashSet<int>();
        }

        public IReadOnlyList<TaldatiaKeyHint> Hints { get; }
        public ManualLogSource Logger { get; }
        public HashSet<int> Broken { get; }
    }
}

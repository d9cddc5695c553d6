using System;
using System.Linq;
using BepInEx.Logging;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>Builds controls into a page's column and watches their values.</summary>
public sealed class TaldatiaPageBuilder
{
    internal const float RowGap = 6;

    internal const float PartGap = 6;

    /// <summary>The air left under a label in a column.</summary>
    private const float _lineGap = 2;

    /// <summary>The space above a footer's buttons.</summary>
    private const int _footerGap = 5;

    /// <summary>The name of the box that holds a label's air.</summary>
    private const string _textGapName = "TextGap";

    private readonly bool _vertical;

    private readonly TaldatiaPageWatcher _watcher;

    private readonly ManualLogSource _logger;

    /// <summary>The air after the last label, if it still ends the column:
    /// a footer's buttons want it gone.</summary>
    private RectTransform _lineGapBox;

    private TaldatiaPageBuilder(RectTransform root, bool vertical,
        TaldatiaPageWatcher watcher, ManualLogSource logger)
    {
        Root = root;
        _vertical = vertical;
        _watcher = watcher;
        _logger = logger;
    }

    public RectTransform Root { get; }

    public static TaldatiaPageBuilder On(
        RectTransform parent, ManualLogSource logger)
    {
        var column = TaldatiaUi.Column(parent, "Column");
        TaldatiaUi.Stretch(column, 0, 0, 0, 0);
        return Create(column, logger);
    }

    /// <summary>Builds into a column the caller made.</summary>
    internal static TaldatiaPageBuilder Create(
        RectTransform column, ManualLogSource logger)
    {
        // A column keeps one watcher, however often it is built into.
        var watcher = column.gameObject.GetComponent<TaldatiaPageWatcher>() ??
            column.gameObject.AddComponent<TaldatiaPageWatcher>();
        // The logger is set again on every build, so the latest build's logger is the one used.
        watcher.Logger = logger;
        return new TaldatiaPageBuilder(column, true, watcher, logger);
    }

    public void Watch<T>(Func<T> read, Action<T> changed) =>
        _watcher.WatchValue(read, changed);

    // Redraws every watched widget.
    public void Refresh()
    {
        foreach (var widget in _watcher.Widgets)
        {
            widget.Refresh();
        }
    }

    /// <summary>Adds any control or container to the page in order and hands
    /// it back for chaining.</summary>
    public T Add<T>(T component) where T : TaldatiaComponent
    {
        // The flag is set before building because a component lays itself out differently in a
        // column and in a row.
        component.InColumn = _vertical;
        component.BuildInto(Root, _watcher);
        if (component.LeavesLineGap)
        {
            // The gap is recorded so a footer added straight after can take it away.
            LineGap();
        }
        return component;
    }

    // A stacked label's own air beneath it, whatever sits after.
    private void LineGap()
    {
        if (!_vertical)
        {
            return;
        }
        // Only the latest gap is kept; an older one stays even if a footer follows.
        _lineGapBox = TaldatiaUi.Space(Root, 0, _lineGap);
        _lineGapBox.name = _textGapName;
    }

    /// <summary>Lays buttons out side by side in a row of their own.</summary>
    public void ButtonFooter(Action<TaldatiaFooterBuilder> build)
    {
        // A label's air that ends the column gives way to the footer.
        if (_lineGapBox != null && Root.childCount > 0 &&
            Root.GetChild(Root.childCount - 1) == _lineGapBox)
        {
            // DestroyImmediate removes the gap before the footer row is added; Destroy would leave
            // it in place until the end of the frame.
            Object.DestroyImmediate(_lineGapBox.gameObject);
        }
        var footer = TaldatiaUi.Row(
            Root, "ButtonFooter", PartGap, anchor: TextAnchor.MiddleCenter,
            stretch: false);
        // Space above the buttons.
        footer.GetComponent<HorizontalLayoutGroup>().padding.top = _footerGap;
        build(new TaldatiaFooterBuilder(
            new TaldatiaPageBuilder(footer, false, _watcher, _logger)));
    }

    /// <summary>
    /// Binds a button to the primary face button. A later binding to the
    /// same face replaces an earlier one.
    /// </summary>
    public void BindPrimary(
        TaldatiaButton button, TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline) =>
        Bind(TaldatiaFaceButton.Primary, button, gamepad);

    /// <summary>Binds a button to the secondary face button.</summary>
    public void BindSecondary(
        TaldatiaButton button, TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline) =>
        Bind(TaldatiaFaceButton.Secondary, button, gamepad);

    public void BindPrimarySpecial(
        TaldatiaButton button, TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline) =>
        Bind(TaldatiaFaceButton.PrimarySpecial, button, gamepad);

    public void BindSecondarySpecial(
        TaldatiaButton button, TaldatiaGamepadPlacement gamepad = TaldatiaGamepadPlacement.Inline) =>
        Bind(TaldatiaFaceButton.SecondarySpecial, button, gamepad);

    /// <summary>Adds a button to the page and binds it to a face button.</summary>
    internal void AddAction(
        TaldatiaFaceButton slot, String label, Action onPress,
        TaldatiaBinding<bool> disabled, TaldatiaGamepadPlacement gamepad)
    {
        var button = new TaldatiaButton(label, onPress)
        {
            Disabled = disabled
        };
        Add(button);
        Bind(slot, button, gamepad);
    }

    /// <summary>Binds a face button to an action with no button on the page,
    /// with an optional hold action.</summary>
    public void AddKeyAction(TaldatiaFaceButton button, String label, Action onPress,
        TaldatiaBinding<bool> disabled = default,
        Action onHold = null, String holdLabel = "")
    {
        // One action per face: the old binding goes before the new one is added.
        Unbind(button);
        _watcher.Actions.Add(new TaldatiaPageAction(button, label, onPress, disabled,
            onHold, holdLabel));
    }

    private void Unbind(TaldatiaFaceButton slot)
    {
        // The list is copied before removing, since Remove would change the list the loop walks
        // over.
        foreach (var action in _watcher.Actions.Where(a => a.Face == slot).ToList())
        {
            action.Button?.UnbindKey();
            _watcher.Actions.Remove(action);
        }
    }

    // Replaces whatever else is bound to the face, so none double-fires.
    private void Bind(
        TaldatiaFaceButton slot, TaldatiaButton button,
        TaldatiaGamepadPlacement gamepad)
    {
        // The old binding is removed even when there is no page window, so binding outside a
        // window leaves that face unbound.
        Unbind(slot);
        // Only a page window has a legend to bind to.
        if (Root.GetComponentInParent<TaldatiaPageWindow>(true) == null)
        {
            return;
        }
        var action = new TaldatiaPageAction(slot, button, gamepad);
        _watcher.Actions.Add(action);
        button.BindKey(action.Key, gamepad, _watcher);
    }

    /// <summary>The builder for a container's own box: vertical unless the
    /// box lays out in a row or flows.</summary>
    internal static TaldatiaPageBuilder Inside(
        RectTransform box, TaldatiaPageWatcher watcher) =>
        new(box, box.GetComponent<HorizontalLayoutGroup>() == null &&
            box.GetComponent<TaldatiaFlowLayoutGroup>() == null, watcher, watcher.Logger);

    /// <summary>
    /// A null gap falls back to the row gap of 6.
    /// </summary>
    internal static float ColumnGap(float? gap) => gap ?? RowGap;

    internal static TextAnchor Anchor(
        TaldatiaAlign across, TaldatiaAlign vertical)
    {
        // The first argument is the horizontal alignment and the second the vertical one; Center,
        // or any other value, falls to the middle row of anchors.
        switch (vertical)
        {
            // Each `when` case has to come before the bare case for the same value, or that bare
            // case would catch it first.
            case TaldatiaAlign.Start when across == TaldatiaAlign.Center:
                return TextAnchor.UpperCenter;
            case TaldatiaAlign.Start when across == TaldatiaAlign.End:
                return TextAnchor.UpperRight;
            case TaldatiaAlign.Start:
                return TextAnchor.UpperLeft;
            case TaldatiaAlign.End when across == TaldatiaAlign.Center:
                return TextAnchor.LowerCenter;
            case TaldatiaAlign.End when across == TaldatiaAlign.End:
                return TextAnchor.LowerRight;
            case TaldatiaAlign.End:
                return TextAnchor.LowerLeft;
            case var _ when across == TaldatiaAlign.Center:
                return TextAnchor.MiddleCenter;
            case var _ when across == TaldatiaAlign.End:
                return TextAnchor.MiddleRight;
            default:
                return TextAnchor.MiddleLeft;
        }
    }
}

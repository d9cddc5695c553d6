using System;
using BepInEx.Logging;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A page in the game's menus, laid out through a
/// TaldatiaPageBuilder. Override Build to lay it out, OnTick for work while
/// it is open and OnClosed to tidy up.</summary>
public class TaldatiaPage
{
    /// <summary>
    /// Empty for subclasses, which build through the protected constructor and may override Title.
    /// </summary>
    private readonly string _title = "";

    /// <summary>Whether the back button closes the page; on by default.</summary>
    public bool AcceptsBackButton { get; set; } = true;

    /// <summary>Whether the game pauses while the page is on screen; on by
    /// default.</summary>
    public bool PauseGame { get; set; } = true;

    public TaldatiaPage(string title, Action<TaldatiaPageBuilder, Action> build,
        Action dismissed = null)
    {
        _title = title;
        _build = build;
        _dismissed = dismissed;
    }

    protected TaldatiaPage()
    {
    }

    /// <summary>The page's title.</summary>
    public virtual string Title => _title;

    /// <summary>How wide the page may grow: Auto to fit its content, or a
    /// size of its own.</summary>
    public TaldatiaLength Width { get; set; }

    public TaldatiaLength Height { get; set; }

    /// <summary>Whether the triggers step between tabs; null leaves it to
    /// the page's layout.</summary>
    public System.Nullable<bool> StepWithTriggers { get; set; }

    /// <summary>Shows the page edge to edge, without a frame.</summary>
    public bool EdgeToEdge { get; set; }

    /// <summary>The colour behind the page; null for the default.</summary>
    public Color? Backdrop { get; set; }

    /// <summary>
    /// A subclass that overrides this without calling base leaves the builder delegate unused.
    /// </summary>
    protected virtual void Build(TaldatiaPageBuilder page)
    {
        // Close is passed in so a page built from a delegate can close itself.
        _build?.Invoke(page, Close);
    }

    protected virtual void OnDismissed() => _dismissed?.Invoke();

    /// <summary>Runs when the page is asked to close: run dismiss to close
    /// it, or skip it to keep the page open.</summary>
    protected virtual void OnDismissRequested(Action dismiss) => dismiss();

    /// <summary>Passes a request to close on to OnDismissRequested.</summary>
    internal void RequestDismiss(Action dismiss) => OnDismissRequested(dismiss);

    /// <summary>Runs every time the page closes, however that comes about;
    /// tidies up what the page keeps in flight.</summary>
    protected virtual void OnClosed() { }

    /// <summary>Called while the page is open.</summary>
    protected virtual void OnTick() { }

    internal void Closed() => OnClosed();

    internal void Tick() => OnTick();

    /// <summary>Closes the page.</summary>
    protected void Close() => _close?.Invoke();

    /// <summary>Builds the page into its column; close is what Close runs.</summary>
    internal void Mount(RectTransform column, Action close,
        ManualLogSource logger)
    {
        // The close action is stored before Build runs, so Close works from inside Build.
        _close = close;
        Build(TaldatiaPageBuilder.Create(column, logger));
    }

    internal void Dismissed() => OnDismissed();

    private readonly Action<TaldatiaPageBuilder, Action> _build;
    private readonly Action _dismissed;
    private Action _close;
}

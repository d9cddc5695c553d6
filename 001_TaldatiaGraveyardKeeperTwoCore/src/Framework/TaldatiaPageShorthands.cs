/*
 * Extension methods on TaldatiaPageBuilder, each building one container: a row, column, card,
 * scroll area, region or split. Each copies its optional arguments onto the container's properties
 * and passes it through Shown before page.Add, so containers are built into the page in the order
 * of the calls. Null size and gap arguments are passed on unchanged. Region is the only shorthand
 * that hands its container back; the others return nothing.
 */
using System;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>Shorthands that add each container type to a page in one call.</summary>
public static class TaldatiaPageShorthands
{
    // A row of controls, aligned to the start.
    public static void Row(
        this TaldatiaPageBuilder page, Action<TaldatiaPageBuilder> build,
        float gap = TaldatiaPageBuilder.RowGap, float? fill = null,
        float? width = null, float? height = null,
        TaldatiaBinding<bool>? visible = null, float? minHeight = null,
        bool stretch = false, TaldatiaAlign verticalAlign = TaldatiaAlign.Center,
        bool wrap = false) =>
        Row(page, TaldatiaAlign.Start, build, gap, fill, width, height, visible,
            minHeight, stretch, verticalAlign, wrap);

    // A row of controls with the given alignment.
    public static void Row(
        this TaldatiaPageBuilder page, TaldatiaAlign align,
        Action<TaldatiaPageBuilder> build,
        float gap = TaldatiaPageBuilder.RowGap, float? fill = null,
        float? width = null, float? height = null,
        TaldatiaBinding<bool>? visible = null, float? minHeight = null,
        bool stretch = false, TaldatiaAlign verticalAlign = TaldatiaAlign.Center,
        bool wrap = false) =>
        page.Add(Shown(new TaldatiaRow(build)
        {
            Gap = gap,
            Align = align,
            VerticalAlign = verticalAlign,
            MinHeight = minHeight,
            Stretch = stretch,
            Wrap = wrap,
            Fill = fill,
            Width = width,
            Height = height
        }, visible));

    /// <summary>
    /// Unlike Row, the gap defaults to null rather than RowGap. The column can also be dimmed
    /// through a binding, tinted brown, given a backdrop colour or drawn as a panel.
    /// </summary>
    public static void Column(
        this TaldatiaPageBuilder page, Action<TaldatiaPageBuilder> build,
        float? gap = null, float? fill = null, float? width = null,
        float? height = null, TaldatiaBinding<bool>? visible = null,
        TaldatiaBinding<bool>? dimmed = null, bool brown = false,
        Color? backdrop = null, bool panel = false) =>
        page.Add(Shown(new TaldatiaColumn(build)
        {
            Gap = gap, Fill = fill, Width = width, Height = height,
            Dimmed = dimmed, Brown = brown, Backdrop = backdrop,
            Panel = panel
        }, visible));

    /// <summary>
    /// The card wraps a column built with a gap of 0, so its contents sit flush. Fill, width and
    /// height go on the card rather than the inner column, and only the card receives the
    /// visibility binding.
    /// </summary>
    public static void Card(
        this TaldatiaPageBuilder page, Action<TaldatiaPageBuilder> build,
        float? fill = null, float? width = null, float? height = null,
        TaldatiaBinding<bool>? visible = null) =>
        page.Add(Shown(new TaldatiaCard(new TaldatiaColumn(build) { Gap = 0f })
        {
            Fill = fill, Width = width, Height = height
        }, visible));

    /// <summary>
    /// Bleed defaults to 0. This shorthand takes no size arguments, unlike the others.
    /// </summary>
    public static void Scroll(
        this TaldatiaPageBuilder page, Action<TaldatiaPageBuilder> build,
        float bleed = 0, TaldatiaBinding<bool>? visible = null) =>
        page.Add(Shown(new TaldatiaScroll(build)
        {
            Bleed = bleed
        }, visible));

    /// <summary>
    /// Returning the region lets the caller keep a handle to it after it is built.
    /// </summary>
    public static TaldatiaRegion Region(
        this TaldatiaPageBuilder page, Action<TaldatiaPageBuilder> build,
        float? fill = null, float? width = null, float? height = null,
        TaldatiaBinding<bool>? visible = null, float? gap = null) =>
        page.Add(Shown(new TaldatiaRegion(build)
        {
            Gap = gap, Fill = fill, Width = width, Height = height
        }, visible));

    /// <summary>
    /// leftWidth, leftTitle and the left and right builders go to the constructor. Every other
    /// argument lands on an optional property and stays null when left out.
    /// </summary>
    public static void Split(
        this TaldatiaPageBuilder page, float leftWidth, string leftTitle,
        Action<TaldatiaPageBuilder> left, Action<TaldatiaPageBuilder> right,
        Action<TaldatiaPageBuilder> top = null, Action<TaldatiaPageBuilder> topLeft = null,
        string rightTitle = null, Action<TaldatiaPageBuilder> rightHeader = null,
        GameKey leftKey = null, GameKey rightKey = null,
        TaldatiaBinding<bool>? rightDimmed = null, TaldatiaBinding<bool>? visible = null) =>
        page.Add(Shown(new TaldatiaSplit(leftWidth, leftTitle, left, right)
        {
            Top = top, TopLeft = topLeft, RightTitle = rightTitle,
            RightHeader = rightHeader, LeftKey = leftKey,
            RightKey = rightKey, RightDimmed = rightDimmed
        }, visible));

    // Sets the component's visibility binding when one is given.
    private static T Shown<T>(T component, TaldatiaBinding<bool>? visible)
        where T : TaldatiaComponent
    {
        // A null visible leaves Visible untouched, so a value already set on the component
        // survives. A given binding replaces it.
        if (visible.HasValue)
        {
            component.Visible = visible.Value;
        }
        return component;
    }
}

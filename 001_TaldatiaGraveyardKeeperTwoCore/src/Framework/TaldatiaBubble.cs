/*
 * Shows one icon bubble in the world through the game's bubble manager and styles the widget the
 * manager draws for it. Each time the manager reads this bubble's widgets, a fresh data object is
 * built and mapped back to the bubble in a weak table. Given a drawn widget, Style uses that map
 * to apply the bubble's scale and tint, or to restore the default scale and the icon's first-seen
 * colour when the data maps to no bubble. Changing Framed or Scale displays the bubble again,
 * while Tint repaints the last styled widget in place. Dispose hides the bubble and then disposes
 * Owned.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

// A world bubble built on the icon widget, with its own size, tint and frame. Dispose
// it when the mark goes away.
public sealed class TaldatiaBubble : IBubbleDrawable, IDisposable
{
    /// <summary>
    /// Maps each data object built by WidgetData to its bubble. The keys are weak, so data the
    /// manager drops can be collected without being removed here.
    /// </summary>
    private static readonly ConditionalWeakTable<UIWorkbenchAdditionWorldIconWidgetData, TaldatiaBubble> _sized = new();
    /// <summary>
    /// AccessTools yields null when no such constructor exists, and WidgetData then falls back to
    /// the two-argument constructor even for an unframed bubble.
    /// </summary>
    private static readonly ConstructorInfo _withBackground = AccessTools.Constructor(typeof(UIWorkbenchAdditionWorldIconWidgetData), new[] { typeof(string), typeof(bool), typeof(bool), typeof(string) });

    // The icon's own colour, remembered per widget so a pooled widget can be given it back.
    private static readonly ConditionalWeakTable<UIWorkbenchAdditionWorldIconWidget, StrongBox<Color>> _gameColors = new();
    /// <summary>
    /// Read through ?. everywhere, so when this is null Style returns early and Tint paints
    /// nothing.
    /// </summary>
    private static readonly AccessTools.FieldRef<UIWorkbenchAdditionWorldIconWidget, UIWorkbenchAdditionWorldIconWidgetData> _widgetData = TaldatiaReflection.TryField<UIWorkbenchAdditionWorldIconWidget, UIWorkbenchAdditionWorldIconWidgetData>("data");
    private static readonly AccessTools.FieldRef<UIWorkbenchAdditionWorldIconWidget, UnityEngine.UI.Image> _icon = TaldatiaReflection.TryField<UIWorkbenchAdditionWorldIconWidget, UnityEngine.UI.Image>("icon");

    /// <summary>
    /// A new id for each bubble; Show asks the manager whether a display under this id still
    /// stands.
    /// </summary>
    private readonly SGuid _id = new SGuid(Guid.NewGuid());
    private Vector3 _position;
    private string _iconId = string.Empty;
    private bool _crossedOut;
    private bool _shown;
    private bool _framed = true;
    private float _scale = 1f;
    private Color _tint = Color.white;
    /// <summary>
    /// The widget Style last gave this bubble. Pooled widgets can move on to other data, so Tint
    /// checks the mapping again before painting.
    /// </summary>
    private UIWorkbenchAdditionWorldIconWidget _widget;

    internal TaldatiaBubble()
    {
    }

    internal IDisposable Owned { get; set; }

    public bool IsVisible => _shown;

    public bool Framed
    {
        get => _framed;
        set { _framed = value; Redisplay(); }
    }

    public float Scale
    {
        get => _scale;
        set { _scale = value; Redisplay(); }
    }

    public Color Tint
    {
        get => _tint;
        set
        {
            _tint = value;
            if (_widget != null)
            {
                UIWorkbenchAdditionWorldIconWidgetData data = _widgetData?.Invoke(_widget);
                if (data != null && _sized.TryGetValue(data, out TaldatiaBubble owner) && owner == this)
                {
                    Paint(_widget, value);
                }
            }
        }
    }

    SGuid IBubbleDrawable.BubbleDrawableUniqueId => _id;

    /// <summary>
    /// Each read registers a new data object in _sized, so every display adds a mapping. A hidden
    /// bubble offers an empty list.
    /// </summary>
    System.Collections.Generic.List<LazyWidgetDataBase> IBubbleDrawable.BubbleDrawableWidgets =>
        _shown ? new() { WidgetData() } : new();

    Vector3 IBubbleDrawable.BubbleDrawablePosition => _position;

    public void Show(Vector3 position, string iconId, bool crossedOut = false)
    {
        UIObjectBubbleManager manager = UIObjectBubbleManager.Instance;
        if (manager == null)
        {
            return;
        }

        // An identical re-show leaves the standing widget alone; a display the manager
        // no longer holds is shown again.
        if (_shown && iconId == _iconId && crossedOut == _crossedOut && position == _position &&
            manager.TryGetDisplayedBubble(_id, out _))
        {
            return;
        }

        // State is stored before Display so the manager reads the new position and widget data.
        _position = position;
        _iconId = iconId;
        _crossedOut = crossedOut;
        _shown = true;
        manager.Display(this);
    }

    public void Hide()
    {
        if (!_shown)
        {
            return;
        }

        _shown = false;
        UIObjectBubbleManager manager = UIObjectBubbleManager.Instance;
        if (manager != null)
        {
            manager.Hide(this);
        }
    }

    public void Dispose()
    {
        Hide();
        // Owned is cleared before it is disposed, so a second Dispose does not dispose it again.
        IDisposable owned = Owned;
        Owned = null;
        owned?.Dispose();
    }

    // Applies a bubble's own size and tint to the widget drawn for it; a widget drawn
    // for anything else gets the default size and its icon's own colour back.
    internal static void Style(UIWorkbenchAdditionWorldIconWidget widget)
    {
        UIWorkbenchAdditionWorldIconWidgetData data = _widgetData?.Invoke(widget);
        if (data == null)
        {
            return;
        }

        if (!_sized.TryGetValue(data, out TaldatiaBubble owner))
        {
            widget.transform.localScale = Vector3.one;
            // The colour is restored only if Paint once recorded this widget's original colour;
            // otherwise the icon keeps whatever it has.
            if (_gameColors.TryGetValue(widget, out StrongBox<Color> color))
            {
                Paint(widget, color.Value);
            }

            return;
        }

        owner._widget = widget;
        widget.transform.localScale = Vector3.one * owner._scale;
        Paint(widget, owner._tint);
    }

    private static void Paint(UIWorkbenchAdditionWorldIconWidget widget, Color color)
    {
        if (_icon?.Invoke(widget) is not { } icon)
        {
            return;
        }

        // The first paint of a widget records the icon's current colour as its own. Later paints
        // never overwrite it, so Style can restore that colour.
        if (!_gameColors.TryGetValue(widget, out _))
        {
            _gameColors.Add(widget, new StrongBox<Color>(icon.color));
        }

        icon.color = color;
    }

    private UIWorkbenchAdditionWorldIconWidgetData WidgetData()
    {
        // The second argument is the inverse of crossedOut: a plain icon passes true. Only an
        // unframed bubble uses the four-argument constructor.
        UIWorkbenchAdditionWorldIconWidgetData data = !_framed && _withBackground != null
            ? (UIWorkbenchAdditionWorldIconWidgetData)_withBackground.Invoke([_iconId, !_crossedOut, false, null])
            : new UIWorkbenchAdditionWorldIconWidgetData(_iconId, !_crossedOut);
        _sized.Add(data, this);
        return data;
    }

    /// <summary>
    /// Does nothing while hidden, so Scale or Framed set on a hidden bubble just waits for the next
    /// Show.
    /// </summary>
    private void Redisplay()
    {
        if (_shown)
        {
            UIObjectBubbleManager manager = UIObjectBubbleManager.Instance;
            if (manager is not null)
            {
                manager.Display(this);
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Turns a copy of the game's binding settings window into the base of a window of ours: its close button, header, backdrop, padding, content and gamepad tips.
/// </summary>
internal static class TaldatiaWindowFrame
{
    private const float _frameInset = 13f;

    private const float _bandGap = 2f;

    private const float _tipsGap = 4f;

    private const string _backName = "TaldatiaBack";

    private const string _tipsPath = "GenericWIndowLayout/Content/Gamepad/ButtonContent/ButtonTipsStr";

    /// <summary>
    /// The close button of a window.
    /// </summary>
    /// <param name="window">The window.</param>
    internal static LazyButton CloseButton(LazyWindow<LazyWidgetDataBase> window) => _closeButton(window);

    /// <summary>
    /// Whether <see cref="Copy{T}">copying</see> one is possible now: only once the game's UI is up and holds its binding settings window.
    /// </summary>
    internal static bool CanCopy =>
        LazyUI.IsInitialized && LazyUI.GetWindow<UIGameBindingSettingsWindow>() != null;

    /// <summary>
    /// An inactive copy of the game's binding settings window, its page component swapped for the caller's window, which keeps the copy's close button; null while there is no window to copy.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="name">The name.</param>
    internal static T Copy<T>(string name) where T : LazyWindow<LazyWidgetDataBase>
    {
        var source = LazyUI.GetWindow<UIGameBindingSettingsWindow>();

        if (source == null)
        {
            return null;
        }

        // the copy starts inactive, and the binding page's component is replaced by the caller's, which takes over its close button
        var copy = Object.Instantiate(source.gameObject, source.transform.parent, false);
        copy.SetActive(false);
        copy.name = name;

        var sibling = copy.GetComponent<UIGameBindingSettingsWindow>();
        // The close button is read before the old component goes, as the new one has no reference
        // to it.
        var close = CloseButton(sibling);
        // Destroyed at once so the copy never holds two window components at the same time.
        Object.DestroyImmediate(sibling);

        var page = copy.AddComponent<T>();
        _closeButton(page) = close;
        return page;
    }

    /// <summary>
    /// The header group of a <see cref="Copy{T}">copied</see> window, reskinned with the gold bar's background and side decor.
    /// </summary>
    /// <param name="window">The window.</param>
    internal static RectTransform Header(Transform window)
    {
        var header = (RectTransform)window.Find("GenericWIndowLayout/Frame/HeaderGroup");

        // the gold bar's background and side decor over the header's own
        var skin = TaldatiaTheme.GoldBar;
        Reskin(header.Find("Background"), skin);
        // The null check on the skin lets a missing gold bar leave the header's own decor in
        // place.
        Reskin(header.Find("DecorCommonLeft"), skin?.Find("DecorLeft"), 0);
        Reskin(header.Find("DecorCommonRight"), skin?.Find("DecorRight"), 1);
        return header;
    }

    /// <summary>
    /// Lays the slate backdrop, or a flat colour when one is given, behind the copied window's frame, inset from its edges, and hides the frame's own back mask while it shows; turned off, the mask shows again.
    /// </summary>
    /// <param name="window">The window.</param>
    /// <param name="on">Whether to use the backdrop.</param>
    /// <param name="flat">The flat colour, if any.</param>
    internal static void UseCharacterBack(Transform window, bool on, Color? flat)
    {
        if (window.Find("GenericWIndowLayout/Frame") is not RectTransform frame)
        {
            return;
        }

        var art = frame.Find(_backName) as RectTransform;
        var skin = TaldatiaTheme.Slate;

        // made once, behind everything else in the frame and out of its layout
        if (on && art == null && skin.Sprite != null)
        {
            // Made with a negative inset first; the offsets are set to the real inset below every
            // time the backdrop is used.
            art = TaldatiaUi.Stretch(TaldatiaUi.Box(frame, _backName), -_frameInset, -_frameInset, -_frameInset, -_frameInset);
            TaldatiaUi.Element(art).ignoreLayout = true;
            var image = art.gameObject.AddComponent<Image>();
            image.sprite = skin.Sprite;
            image.type = skin.Type;
            image.color = skin.Color;
            image.raycastTarget = false;
            art.SetAsFirstSibling();
        }

        on &= art != null;

        if (on)
        {
            art.offsetMin = new Vector2(_frameInset, _frameInset);
            art.offsetMax = new Vector2(-_frameInset, -_frameInset);
        }

        if (on)
        {
            var behind = art.GetComponent<Image>();

            if (behind != null)
            {
                // A flat colour drops the sprite, so the image paints a plain rectangle in that
                // colour.
                behind.sprite = flat != null ? null : skin.Sprite;
                behind.type = flat != null ? Image.Type.Simple : skin.Type;
                behind.color = flat ?? skin.Color;
            }
        }

        frame.Find("BackMask")?.gameObject.SetActive(!on);
        art?.gameObject.SetActive(on);
    }

    /// <summary>
    /// Pads the window's layout by the frame inset, its top just under the header.
    /// </summary>
    /// <param name="window">The window.</param>
    /// <param name="header">The header.</param>
    internal static void Tighten(Transform window, RectTransform header)
    {
        var inset = (int)_frameInset;
        // The header's bottom offset is negative inside the frame, so negating it gives the
        // header's depth, and the content starts two pixels below it.
        window.Find("GenericWIndowLayout").GetComponent<VerticalLayoutGroup>().padding =
            new RectOffset(inset, inset, (int)(-header.offsetMin.y + _bandGap), inset);
    }

    /// <summary>
    /// The window's content group, set to size its children without padding or gaps and centre them at the top, with the children it holds now.
    /// </summary>
    /// <param name="window">The window.</param>
    internal static (Transform, List<Transform>) Content(Transform window)
    {
        var content = window.Find("GenericWIndowLayout/Content");
        var layout = content.GetComponent<VerticalLayoutGroup>();
        layout.childControlWidth = layout.childControlHeight = true;
        layout.childForceExpandWidth = layout.childForceExpandHeight = false;
        layout.padding = new RectOffset();
        layout.spacing = 0;
        layout.childAlignment = TextAnchor.UpperCenter;
        // The children are listed now, before the caller adds its own, so it knows which ones the
        // copied window came with.
        return (content, content.Cast<Transform>().ToList());
    }

    /// <summary>
    /// Moves the gamepad button tips out of the content and hangs them centred just below the window.
    /// </summary>
    /// <param name="window">The window.</param>
    internal static void KeepTips(Transform window)
    {
        if (window.Find(_tipsPath) is not RectTransform tips)
        {
            return;
        }

        // Reparented to the layout root so the tips stay when the content's children are cleared.
        tips.SetParent(window.Find("GenericWIndowLayout"), false);
        TaldatiaUi.Element(tips).ignoreLayout = true;
        // Anchored at the bottom middle with a top pivot, so the tips hang below the window, four
        // pixels under its lower edge.
        tips.anchorMin = tips.anchorMax = new Vector2(0.5f, 0);
        tips.pivot = new Vector2(0.5f, 1);
        tips.anchoredPosition = new Vector2(0, -_tipsGap);
    }

    /// <summary>
    /// Copies another image's sprite, type and colour over one of the window's own; a side decor (0 left, 1 right) also takes its native size and sits against that side.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="source">The source.</param>
    /// <param name="side">The side.</param>
    private static void Reskin(Transform target, Transform source, float side = -1)
    {
        var image = target?.GetComponent<Image>();
        var art = source?.GetComponent<Image>();

        if (image == null || art == null)
        {
            return;
        }

        image.sprite = art.sprite;
        image.type = art.type;
        image.color = art.color;

        if (side < 0)
        {
            return;
        }

        var rect = image.rectTransform;
        // The vertical position is kept, since SetNativeSize changes the size but the decor must
        // stay at its height.
        var y = rect.anchoredPosition.y;

        image.SetNativeSize();

        var width = rect.rect.width;

        // The pivot term places the decor's own edge on the side: a left decor 40 wide with pivot
        // 0.5 sits at x 20, a right one at -20.
        rect.anchoredPosition = new Vector2(side == 0
            ? width * rect.pivot.x
            : -width * (1 - rect.pivot.x), y);
    }

    /// <summary>
    /// The window's close button field.
    /// </summary>
    private static readonly AccessTools.FieldRef<LazyWindow<LazyWidgetDataBase>, LazyButton> _closeButton =
        AccessTools.FieldRefAccess<LazyWindow<LazyWidgetDataBase>, LazyButton>("closeButton");
}

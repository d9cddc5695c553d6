using System;
using System.Collections.Generic;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Layout for UI built in code: rows, fixed and flexible sizes, art behind a group, a label sized to its own glyphs, and gamepad handling on a clickable card.
/// </summary>
internal static class TaldatiaUi
{
    /// <summary>
    /// Each side of a card's inner padding, used both by the card column and by anything that must
    /// line up with a card's content.
    /// </summary>
    internal const int CardPaddingSide = 8;

    /// <summary>
    /// Top and bottom padding of a card, kept apart from the side padding so cards stay short.
    /// </summary>
    private const int _cardPaddingVertical = 5;

    internal const float EntryGap = 0f;

    /// <summary>
    /// How far a scroll viewport reaches past its box on each side, so a one-pixel border on an
    /// entry is not cut off by the mask.
    /// </summary>
    internal const float MaskClip = 1f;

    /// <summary>
    /// A fraction of a width, so it belongs in the range 0 to 1.
    /// </summary>
    internal const float ControlShare = 0.2f;

    internal const string CardName = "Card";

    /// <summary>
    /// An empty transform-and-rect box, the base every helper below builds on.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    internal static RectTransform Box(Transform parent, string name)
    {
        // The rect transform is added at construction, so it is there before any layout or image
        // component needs it.
        var rectTransform = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        // Passing false keeps local values, so the new box lands with no offset instead of being
        // moved to hold its world position under the parent.
        rectTransform.SetParent(parent, false);
        return rectTransform;
    }

    /// <summary>
    /// Items side by side, each sized by its own layout; with <paramref name="stretch" /> the children take the row's full height.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="gap">The gap.</param>
    /// <param name="padding">The padding.</param>
    /// <param name="anchor">The anchor.</param>
    /// <param name="stretch">Whether to stretch.</param>
    internal static RectTransform Row(
        Transform parent,
        string name,
        float gap = 0f,
        RectOffset padding = null,
        TextAnchor anchor = TextAnchor.MiddleLeft,
        bool stretch = false)
    {
        var row = Group<HorizontalLayoutGroup>(parent, name, gap, padding, anchor);
        // Row children are otherwise only as tall as they ask; a true stretch hands them the row's
        // full height, which a row of cards of mixed heights uses to even them out.
        row.GetComponent<HorizontalLayoutGroup>().childForceExpandHeight = stretch;
        return row;
    }

    /// <summary>
    /// A band that lays its children out in as many lines as its width needs.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="gap">The gap.</param>
    /// <param name="align">The align.</param>
    internal static RectTransform Flow(Transform parent, string name, float gap = 0f, TextAnchor align = TextAnchor.MiddleLeft)
    {
        var band = Box(parent, name);
        var layout = band.gameObject.AddComponent<TaldatiaFlowLayoutGroup>();
        layout.Spacing = gap;
        layout.childAlignment = align;
        return band;
    }

    /// <summary>
    /// Items stacked, stretched to the column's width so each child fills it.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="gap">The gap.</param>
    /// <param name="padding">The padding.</param>
    /// <param name="align">The align.</param>
    internal static RectTransform Column(Transform parent, string name, float gap = 0f, RectOffset padding = null, TextAnchor align = TextAnchor.UpperLeft)
    {
        var column = Group<VerticalLayoutGroup>(parent, name, gap, padding, align);
        // Columns always fill their width, so text and cards inside line up at both edges without
        // each asking for a width.
        column.GetComponent<VerticalLayoutGroup>().childForceExpandWidth = true;
        return column;
    }

    /// <summary>
    /// A box that holds its size along the parent's layout.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="box">The box.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    internal static T Fixed<T>(T box, float width = -1, float height = -1) where T : Component
    {
        var layout = Element(box);
        // A negative size leaves that axis alone, so one call can fix just the width or just the
        // height.
        if (width >= 0)
        {
            // Setting min and preferred together keeps a layout from shrinking the box below its
            // size when space runs short.
            layout.minWidth = layout.preferredWidth = width;
            layout.flexibleWidth = 0;
        }

        if (height >= 0)
        {
            layout.minHeight = layout.preferredHeight = height;
            layout.flexibleHeight = 0;
        }

        return box;
    }

    /// <summary>
    /// A box that takes the width left after the fixed children, in proportion to its weight against the others.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="box">The box.</param>
    /// <param name="weight">The weight.</param>
    internal static T Fill<T>(T box, float weight = 1) where T : Component
    {
        var layout = Element(box);
        // With min and preferred at zero, all of the width comes from the flexible share; two
        // boxes of weight 1 and 3 in 200 spare pixels get 50 and 150.
        layout.minWidth = layout.preferredWidth = 0;
        layout.flexibleWidth = weight;
        return box;
    }

    /// <summary>
    /// A box that takes the height left after the fixed children, in proportion to its weight against the others.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="box">The box.</param>
    /// <param name="weight">The weight.</param>
    internal static T FillHeight<T>(T box, float weight = 1) where T : Component
    {
        var layout = Element(box);
        layout.minHeight = layout.preferredHeight = 0;
        layout.flexibleHeight = weight;
        return box;
    }

    /// <summary>
    /// A horizontal gap, or a vertical one.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    internal static RectTransform Space(Transform parent, float width = 0, float height = 0) => Fixed(Box(parent, "Space"), width, height);

    /// <summary>
    /// Flexible empty space, pushing what follows it to the far end of its row.
    /// </summary>
    /// <param name="parent">The parent.</param>
    internal static RectTransform Spring(Transform parent) => Fill(Box(parent, "Spring"));

    /// <summary>
    /// Paints a skin over a box's rect as its first child, so it sits behind the box's contents.
    /// </summary>
    /// <param name="box">The box.</param>
    /// <param name="skin">The skin.</param>
    /// <param name="left">The left.</param>
    /// <param name="bottom">The bottom.</param>
    /// <param name="right">The right.</param>
    /// <param name="top">The top.</param>
    internal static Image Skin(RectTransform box, TaldatiaSkin skin, float left = 0, float bottom = 0, float right = 0, float top = 0)
    {
        var image = Art(box, skin, left, bottom, right, top);
        image.transform.SetAsFirstSibling();
        return image;
    }

    /// <summary>
    /// Paints a skin over a box as its last child, so it sits over the box's contents.
    /// </summary>
    /// <param name="box">The box.</param>
    /// <param name="skin">The skin.</param>
    /// <param name="left">The left.</param>
    /// <param name="bottom">The bottom.</param>
    /// <param name="right">The right.</param>
    /// <param name="top">The top.</param>
    internal static Image Overlay(RectTransform box, TaldatiaSkin skin, float left = 0, float bottom = 0, float right = 0, float top = 0)
    {
        var image = Art(box, skin, left, bottom, right, top);
        image.transform.SetAsLastSibling();
        return image;
    }

    /// <summary>
    /// The height an image's sprite shows at, in its canvas's reference pixels when it has a canvas.
    /// </summary>
    /// <param name="image">The image.</param>
    internal static float NativeHeight(Image image)
    {
        if (image.sprite == null)
        {
            return 0;
        }

        // With a canvas the sprite is scaled to the canvas's reference units; a sprite 64 pixels
        // high at 100 pixels per unit on a canvas at 100 shows 64 high, and on one at 50 shows 32.
        float pixelsPerUnit = image.canvas != null ? image.canvas.referencePixelsPerUnit : image.sprite.pixelsPerUnit;
        return image.sprite.rect.height * pixelsPerUnit / image.sprite.pixelsPerUnit;
    }

    /// <summary>
    /// Narrows a box's preferred width by an edge on each side and widens its horizontally stretched children by the same, so art with a transparent edge keeps its visible size.
    /// </summary>
    /// <param name="root">The root.</param>
    /// <param name="edge">The edge.</param>
    internal static RectTransform TrimArt(RectTransform root, float edge)
    {
        var layout = Element(root);

        // A box with no preferred width is sized by its layout, so there is nothing to narrow.
        if (layout.preferredWidth > 0)
        {
            // Clamped at zero so an edge wider than half the box cannot give a negative width.
            layout.preferredWidth = layout.minWidth = Mathf.Max(0, layout.preferredWidth - 2 * edge);
        }

        // only the ones stretched over both edges
        foreach (RectTransform child in root)
        {
            // Children anchored to one side keep their offsets, as widening them would shift
            // rather than grow them.
            if (child.anchorMin.x == 0 && child.anchorMax.x == 1)
            {
                child.offsetMin = new Vector2(child.offsetMin.x - edge, child.offsetMin.y);
                child.offsetMax = new Vector2(child.offsetMax.x + edge, child.offsetMax.y);
            }
        }

        return root;
    }

    /// <summary>
    /// A box stretched over its parent's whole rect, grown past each side by its margin. It leaves its parent's layout so it can extend past the padding, which for a background is the point.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="box">The box.</param>
    /// <param name="left">The left.</param>
    /// <param name="bottom">The bottom.</param>
    /// <param name="right">The right.</param>
    /// <param name="top">The top.</param>
    internal static T Stretch<T>(T box, float left = 0, float bottom = 0, float right = 0, float top = 0) where T : Component
    {
        var transform = (RectTransform)box.transform;
        transform.anchorMin = Vector2.zero;
        transform.anchorMax = Vector2.one;
        // A centred pivot keeps the box centred on its parent when the margins are even.
        transform.pivot = new Vector2(0.5f, 0.5f);
        transform.offsetMin = new Vector2(-left, -bottom);
        transform.offsetMax = new Vector2(right, top);
        // Without this a parent layout group would size and place the box like any other child and
        // undo the stretch.
        Element(box).ignoreLayout = true;
        return box;
    }

    /// <summary>
    /// A label styled by a theme: a single line held at its font's line height, or a wrapping block given the height its lines take.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="style">The style.</param>
    /// <param name="text">The text.</param>
    /// <param name="wrap">Whether to wrap.</param>
    /// <param name="size">The size.</param>
    internal static TextMeshProUGUI Text(Transform parent, TaldatiaTextStyle style, string text = "", bool wrap = false, float? size = null)
    {
        var label = Box(parent, "Text").gameObject.AddComponent<TextMeshProUGUI>();
        style.Apply(label);

        if (size.HasValue)
        {
            label.fontSize = size.Value;
        }

        // Auto sizing would change the font size after the line height below is worked out from
        // it.
        label.enableAutoSizing = false;
        // Labels never take the pointer, so a click passes through to the card or button beneath.
        label.raycastTarget = false;
        label.textWrappingMode = wrap ? TextWrappingModes.Normal : TextWrappingModes.NoWrap;
        // A single line cuts off with an ellipsis at its width; a wrapping block grows downward
        // instead.
        label.overflowMode = wrap ? TextOverflowModes.Overflow : TextOverflowModes.Ellipsis;
        label.alignment = TextAlignmentOptions.MidlineLeft;
        // Text is shown as given, so backslash sequences in names stay as written.
        label.parseCtrlCharacters = false;
        label.text = text;

        if (wrap)
        {
            // a wrapping block reports the whole height its lines take at the width it is given
            label.gameObject.AddComponent<TaldatiaWholeHeight>();
        }
        else
        {
            // A single line is held at exactly one line's height, so rows of labels line up
            // whatever the glyphs are.
            Fixed(label, height: LineHeight(label));
        }

        return label;
    }

    /// <summary>
    /// The height one line of a font at a size needs, whole, with the face's leading read from it rather than written down.
    /// </summary>
    /// <param name="label">The label.</param>
    internal static float LineHeight(TMP_Text label)
    {
        var face = label.font.faceInfo;
        // The face's line height is scaled from its own point size to the label's size and rounded
        // to whole pixels; a face with line height 120 at point size 100 gives 18 at size 15.
        return Mathf.Round(face.lineHeight * label.fontSize / face.pointSize);
    }

    /// <summary>
    /// A title with its optional marks, subtitle and detail stacked under it, the title in the name style and the rest in the detail style, their left edges aligned.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="title">The title.</param>
    /// <param name="subtitle">The subtitle.</param>
    /// <param name="wrap">Whether the subtitle wraps.</param>
    /// <param name="marks">The marks.</param>
    /// <param name="detail">The detail.</param>
    /// <param name="indent">The indent.</param>
    internal static RectTransform Entry(
        Transform parent,
        string title,
        string subtitle,
        bool wrap = true,
        string marks = "",
        string detail = "",
        float indent = 0)
    {
        var stack = Column(parent, "Entry");
        // The title always comes first; empty strings skip the other lines, so none of them may be
        // null.
        var lines = new List<TextMeshProUGUI> { Text(stack, TaldatiaTheme.Name, title) };

        if (marks.Length > 0)
        {
            lines.Add(Text(stack, TaldatiaTheme.Detail, marks));
        }

        if (subtitle.Length > 0)
        {
            lines.Add(Text(stack, TaldatiaTheme.Detail, subtitle, wrap));
        }

        if (detail.Length > 0)
        {
            lines.Add(Text(stack, TaldatiaTheme.Detail, detail));
        }

        // Lines in different styles have different side bearings, so their left edges are lined up
        // after all are built.
        TaldatiaTextFit.AlignLeftEdges(lines, indent);
        return stack;
    }

    /// <summary>
    /// Destroys every child, for rebuilding a list from its data. <see cref="Object.Destroy(Object)" /> alone leaves a child in place until the end of the frame, where a layout would still measure it; deactivating it first keeps it out of the layout at once.
    /// </summary>
    /// <param name="parent">The parent.</param>
    internal static void Clear(Transform parent)
    {
        // Changing parents within this loop would upset the enumeration; deactivating and
        // destroying leaves each child where it is until the frame ends.
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(false);
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// A padded column with the card skin painted behind it as its back.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    internal static RectTransform Card(Transform parent, string name)
    {
        var card = Column(parent, name, 0f, new RectOffset(CardPaddingSide, CardPaddingSide, _cardPaddingVertical, _cardPaddingVertical));
        // The back is named so that MakeButton finds it and reuses it as the click target.
        Skin(card, TaldatiaTheme.Card).name = "Back";
        return card;
    }

    /// <summary>
    /// Makes a card one clickable button: its back takes the pointer, and a highlight over it shows while the pointer or the gamepad is on it.
    /// </summary>
    /// <param name="card">The card.</param>
    /// <param name="onClick">What a click does.</param>
    /// <returns>The highlight.</returns>
    internal static GameObject MakeButton(RectTransform card, Action onClick)
    {
        var highlight = Overlay(card, TaldatiaTheme.CardHighlight);
        highlight.name = "Highlight";
        // The highlight starts hidden and only the enter and exit callbacks show it.
        highlight.gameObject.SetActive(false);

        // a card that already has a back keeps it; any other gets a blank one to click on
        var back = card.Find("Back")?.GetComponent<Image>();

        if (back == null)
        {
            back = Skin(card, default);
            back.name = "Back";
        }

        // Art is made without raycasts, so the back must be turned on here to take the click for
        // the whole card.
        back.raycastTarget = true;
        // The game's gamepad navigation picks up the card through this component; the button's
        // callbacks are passed on to it below.
        card.gameObject.AddComponent<GamepadNavigationItem>();

        var button = card.gameObject.AddComponent<LazyButton>();
        button.targetGraphic = back;
        // The highlight overlay stands in for the button's own colour transition, so none is used.
        button.transition = Selectable.Transition.None;
        // Unity's own navigation is off so it does not fight the game's gamepad navigation.
        button.navigation = NoNavigation;
        // The action is wrapped so the listener is a fresh delegate and the caller's action is not
        // tied to the button's event.
        button.onClick.AddListener(() => onClick());
        button.onEnter.AddListener(() => highlight.gameObject.SetActive(true));
        button.onExit.AddListener(() => highlight.gameObject.SetActive(false));
        button.SetCallbacksIntoGamepadNavigationItem();
        return highlight.gameObject;
    }

    /// <summary>
    /// A scroll list from the theme, its viewport reaching one pixel past its box on every side, its fades and old entries removed.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="scroll">The scroll.</param>
    /// <returns>The content the entries go in.</returns>
    internal static RectTransform Scroll(Transform parent, out ScrollRect scroll)
    {
        var root = (RectTransform)TaldatiaTheme.Scroll(parent).transform;
        scroll = root.GetComponent<ScrollRect>();

        var viewport = scroll.viewport;

        if (viewport != null)
        {
            Stretch(viewport);
            viewport.offsetMin = new Vector2(-MaskClip, -MaskClip);
            viewport.offsetMax = new Vector2(MaskClip, MaskClip);
        }

        // no fades over the ends of the list
        foreach (string name in new[] { "FadeTop", "FadeBot" })
        {
            var extra = root.Find(name);

            if (extra != null)
            {
                Object.Destroy(extra.gameObject);
            }
        }

        var content = scroll.content;

        foreach (Transform child in content)
        {
            // Entries the theme's list came with are removed so only the caller's entries remain.
            Object.Destroy(child.gameObject);
        }

        // entries stacked at the content's width, the content sized to their height
        var layout = content.GetComponent<VerticalLayoutGroup>() ?? content.gameObject.AddComponent<VerticalLayoutGroup>();
        // One pixel of padding matches the mask clip, keeping entry borders inside the visible
        // area.
        layout.padding = new RectOffset(1, 1, 1, 1);
        layout.spacing = 0;
        layout.childControlWidth = layout.childControlHeight = true;
        layout.childForceExpandWidth = true;
        layout.childForceExpandHeight = false;
        var fitter = content.GetComponent<ContentSizeFitter>() ?? content.gameObject.AddComponent<ContentSizeFitter>();
        // The content grows to the stacked height of its entries, which is what lets the list
        // scroll.
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        return content;
    }

    /// <summary>
    /// A new value each time, as Navigation is a struct and a caller may change its copy.
    /// </summary>
    internal static Navigation NoNavigation => new() { mode = Navigation.Mode.None };

    /// <summary>
    /// The <see cref="LayoutElement" /> a box is sized by, added when the box does not have one yet.
    /// </summary>
    /// <param name="box">The box.</param>
    internal static LayoutElement Element(Component box) => box.GetComponent<LayoutElement>() ?? box.gameObject.AddComponent<LayoutElement>();

    /// <summary>
    /// A box holding a layout group that controls its children's sizes without forcing them to expand.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <param name="parent">The parent.</param>
    /// <param name="name">The name.</param>
    /// <param name="gap">The gap.</param>
    /// <param name="padding">The padding.</param>
    /// <param name="align">The align.</param>
    private static RectTransform Group<T>(Transform parent, string name, float gap, RectOffset padding, TextAnchor align)
        where T : HorizontalOrVerticalLayoutGroup
    {
        var box = Box(parent, name);
        var layout = box.gameObject.AddComponent<T>();
        layout.spacing = gap;
        // A null padding becomes zero on every side.
        layout.padding = padding ?? new RectOffset();
        layout.childAlignment = align;
        layout.childControlWidth = layout.childControlHeight = true;
        layout.childForceExpandWidth = layout.childForceExpandHeight = false;
        return box;
    }

    /// <summary>
    /// An image painted with a skin on a child of the box, stretched over it by the margins given and left out of its layout.
    /// </summary>
    /// <param name="box">The box.</param>
    /// <param name="skin">The skin.</param>
    /// <param name="left">The left.</param>
    /// <param name="bottom">The bottom.</param>
    /// <param name="right">The right.</param>
    /// <param name="top">The top.</param>
    private static Image Art(RectTransform box, TaldatiaSkin skin, float left, float bottom, float right, float top)
    {
        // the margins belong to the art rect rather than the box; the art ignores layout so that growth does not come out of the box's size
        var art = Box(box, "Art");
        var image = skin.Paint(art.gameObject.AddComponent<Image>());

        // art does not take the pointer
        image.raycastTarget = false;
        // Stretch also makes the art ignore layout, so its margins can reach past the box without
        // resizing it.
        Stretch(art, left, bottom, right, top);
        return image;
    }
}

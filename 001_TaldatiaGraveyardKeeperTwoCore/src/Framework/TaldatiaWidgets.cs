using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using HarmonyLib;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal static class TaldatiaWidgets
{
    internal const float RowHeight = 26f;

    private const float _numberWidth = 19f;

    private const float _doubleClickSeconds = 0.3f;
    private const float _frameReach = 3f;

    /// <summary>
    /// The input field keeps its double-click delay private, so it is reached through a field
    /// reference and overwritten per box.
    /// </summary>
    private static readonly AccessTools.FieldRef<TMP_InputField, float> _doubleClickDelay = AccessTools.FieldRefAccess<TMP_InputField, float>("m_DoubleClickDelay");

    // Thin enough that the glyphs read clear of the plate's own top and bottom edges, not
    // one pixel shy of them.
    internal const float BoxHeight = 17f;

    // A type box's plate is the tall one the reader is asked to write on, so the game's
    // own type box is a little taller still. The small value boxes keep 17.
    internal const float TypeBoxHeight = 22f;

    // A blinking caret that thick reads as a second plate sitting in the field rather
    // than inside the one the reader is looking at.
    private const int _caretWidth = 2;

    private const float _letterDrop = 3f;
    private const float _baselineDrop = 6.5f;

    // Space between a control and the plate it is typed into: the game's, exactly.
    private const float _textInset = 6f;

    // Between a value and the arrows on a stepper, and between all four arrows.
    private const float _artGap = 1.5f;

    // Room for a three-digit number at game scale, with a little air.
    private const float _numberSlotWidth = 21.5f;

    // A rail reaches across this end of a band so it meets the one above it.
    private const float _railReach = 12f;

    private const float _dividerLeft = 4f;
    private const float _dividerRight = 3f;
    internal const float LineStrip = 7f;
    private const float _railHeight = 71f;
    private const float _railLift = 1.5f;
    private const float _plateReach = 2f;
    private const float _dividerWidth = 16f;
    private const float _leftTuck = 5f;
    private const float _rightTuck = 4f;
    private const float _dividerTop = 15f;
    private const float _dividerFoot = 7f;
    private const float _plateClearRow = 1f;
    private const float _railClearTop = 18f;

    internal const float RailsAbove = 4f;

    internal const float BarMargin = 2f;

    private const float _valueArt = 17f;
    private const float _arrowArt = 17f;

    // One step wider, so the reader can see which of the four is a button held down on
    // its own rather than a stepper's arrow pressed.
    internal const float ButtonArt = 22f;

    internal static RectTransform Band(Transform parent)
    {
        return TaldatiaUi.Fixed(TaldatiaUi.Box(parent, "Header"), -1f, 30f);
    }

    // One band split by the game's divider into a titled left plate and a right side.
    // rightIsSlot says which the right side is: set, its plate is replaced by an empty
    // column for the caller to fill; clear, it keeps its plate, titled with rightTitle
    // when one is given.
    internal static SplitHeaderParts SplitHeader(Transform parent, string leftTitle, string rightTitle, float leftWidth, bool rightIsSlot)
    {
        RectTransform band = Band(parent);

        RectTransform line = (RectTransform)TaldatiaTheme.Splitter(band).transform;
        line.anchorMin = new Vector2(0f, 0.5f);
        line.anchorMax = new Vector2(1f, 0.5f);
        line.pivot = new Vector2(0.5f, 0.5f);
        // The rail overhangs both ends of the band by the reach, and spans well above and below it
        // so it meets the band above.
        line.offsetMin = new Vector2(-_railReach, -34f);
        line.offsetMax = new Vector2(_railReach, 37f);
        line.GetComponent<Image>().raycastTarget = false;

        // The divider's x, measured from the left of the line: the overhang, then the left plate's
        // width, then its gap. With a 100 left width that is 12 + 100 + 4 = 116.
        float innerMax = _railReach + leftWidth + _dividerLeft;

        RectTransform left = (RectTransform)line.Find("HeaderInspirations");
        RectTransform right = (RectTransform)line.Find("HeaderPerks");

        float bottom = left.offsetMin.y;
        float top = left.offsetMax.y;
        left.anchorMin = left.anchorMax = new Vector2(0f, 0.5f);
        left.offsetMin = new Vector2(10f, bottom);
        // The left plate ends 5 short of the divider and the right one starts 4 past it, leaving
        // the divider's own space clear.
        left.offsetMax = new Vector2(innerMax - _leftTuck, top);
        TextMeshProUGUI label = left.Find("Header").GetComponent<TextMeshProUGUI>();
        label.text = leftTitle;

        right.anchorMin = new Vector2(0f, 0.5f);
        right.anchorMax = new Vector2(1f, 0.5f);
        right.offsetMin = new Vector2(innerMax + _rightTuck, bottom);
        right.offsetMax = new Vector2(-10f, top);

        RectTransform rightSlot = null;
        if (rightIsSlot)
        {
            // Destroy is deferred to the end of the frame, so the old plate's offsets can still be
            // read for the new column below.
            UnityEngine.Object.Destroy(right.gameObject);
            rightSlot = TaldatiaUi.Column(line, "RightHeader");
            rightSlot.anchorMin = right.anchorMin;
            rightSlot.anchorMax = right.anchorMax;
            rightSlot.offsetMin = new Vector2(right.offsetMin.x, -14.5f);
            rightSlot.offsetMax = new Vector2(right.offsetMax.x, 11.5f);
        }
        else if (rightTitle != null)
        {
            right.Find("Header").GetComponent<TMP_Text>().text = rightTitle;
        }

        RectTransform divider = (RectTransform)line.Find("Vertical");
        divider.anchorMin = divider.anchorMax = new Vector2(0f, 0.5f);
        divider.pivot = new Vector2(0.5f, 1f);
        divider.anchoredPosition = new Vector2(innerMax, _dividerTop);
        divider.sizeDelta = new Vector2(_dividerWidth, divider.sizeDelta.y);
        divider.GetComponent<Image>().raycastTarget = false;

        TaldatiaDividerFollow follow = divider.gameObject.AddComponent<TaldatiaDividerFollow>();
        follow.Below = _dividerFoot;
        // The divider gets its own canvas, which the follow component is handed to control its
        // draw order.
        follow.Sorting = divider.gameObject.AddComponent<Canvas>();
        return new SplitHeaderParts(band, new TaldatiaTextWidget(left, label), rightSlot, follow);
    }

    // The keys that page the two sides, drawn on a section while a pad is in use: a
    // game key draws the icon the player's pad wears. A null key draws nothing on its
    // side.
    internal static void SectionKeys(TaldatiaTextWidget section, GameKey leftKey, GameKey rightKey, TaldatiaPageWatcher watcher)
    {
        TMP_Text left = leftKey == null ? null : TaldatiaTabsWidget.KeyIcon(section.Root, 0f);
        TMP_Text right = rightKey == null ? null : TaldatiaTabsWidget.KeyIcon(section.Root, 1f);

        // The key icons show only while a pad is active, and their text is refetched on each
        // change so a swapped pad draws its own icons.
        watcher.WatchValue(() => LazyInput.IsGamepadActive, on =>
        {
            if (left != null)
            {
                left.gameObject.SetActive(on);
                left.text = LazyGameKeyTip.Get(leftKey);
            }

            if (right != null)
            {
                right.gameObject.SetActive(on);
                right.text = LazyGameKeyTip.Get(rightKey);
            }
        });
    }

    internal static TaldatiaTextWidget Section(Transform parent, string text)
    {
        RectTransform box = TaldatiaUi.Fixed(TaldatiaUi.Box(parent, "Section"), -1f, RowHeight);

        // The game's own Section plate.
        TaldatiaUi.Skin(box, TaldatiaTheme.SectionPlate);

        TaldatiaTheme.SectionEnds(box);

        TextMeshProUGUI label = TaldatiaUi.Stretch(TaldatiaUi.Text(box, TaldatiaTheme.SectionText, text));
        label.alignment = TextAlignmentOptions.Center;
        return new TaldatiaTextWidget(box, label);
    }

    // A section pinned to the top of a band of its own, taking no part in the layout.
    internal static TaldatiaTextWidget HangingSection(Transform parent, string text)
    {
        TaldatiaTextWidget header = Section(TaldatiaUi.Fixed(TaldatiaUi.Box(parent, "Header"), -1f, 25f), text);
        RectTransform root = header.Root;
        root.anchorMin = new Vector2(0f, 1f);
        root.anchorMax = Vector2.one;
        root.pivot = new Vector2(0.5f, 1f);
        // Pinned to the band's top edge, one row tall, growing downward from there.
        root.offsetMin = new Vector2(0f, -RowHeight);
        root.offsetMax = Vector2.zero;

        // Ignoring layout keeps this section from pushing the band's other content down.
        TaldatiaUi.Element(root).ignoreLayout = true;
        return header;
    }

    // The game's own red button, with the given label.
    internal static TaldatiaButtonWidget Button(Transform parent, string label, Action onClick)
    {
        return new TaldatiaButtonWidget(TaldatiaTheme.RedButton(parent), label, onClick);
    }

    // The game's own tab bar.
    internal static TaldatiaTabsWidget Tabs(Transform parent, IReadOnlyList<string> titles, Func<int> get, Action<int> set, bool onPage = false, bool showsBumpers = false)
    {
        return new TaldatiaTabsWidget(TaldatiaTheme.TabBar(parent), titles, get, set, onPage, showsBumpers);
    }

    internal static TMP_InputField TypeBox(Transform parent, string hint, Action<string> changed, float height = TypeBoxHeight, bool showsFrame = true)
    {
        RectTransform row = TaldatiaUi.Fixed(TaldatiaUi.Fill(TaldatiaUi.Box(parent, "TypeBox")), -1f, height);

        // The game's ValueBox plate.
        Image image = TaldatiaUi.Skin(row, TaldatiaTheme.ValueBox, TaldatiaTheme.ValueBoxEdge, 0f, TaldatiaTheme.ValueBoxEdge, 0f);
        // The plate must catch clicks for the field to take focus when the plate is clicked.
        image.raycastTarget = true;

        RectTransform area = TaldatiaUi.Stretch(TaldatiaUi.Box(row, "Text Area"), -_textInset, 0f, -_textInset, 0f);
        // The negative left padding lets the selection frame's reach show past the mask's left
        // edge.
        area.gameObject.AddComponent<RectMask2D>().padding = new Vector4(-_frameReach, 0f, 0f, 0f);
        TextMeshProUGUI placeholder = TaldatiaUi.Stretch(TaldatiaUi.Text(area, TaldatiaTheme.Detail, hint));
        TextMeshProUGUI text = TaldatiaUi.Stretch(TaldatiaUi.Text(area, TaldatiaTheme.Value, string.Empty));

        // Overflow keeps the typed line on one line past the box edge instead of wrapping or
        // cutting it.
        text.overflowMode = TextOverflowModes.Overflow;

        // With control characters left unparsed, an escape sequence typed in shows as typed rather
        // than as a line break or tab.
        text.parseCtrlCharacters = false;

        text.alignment = placeholder.alignment = TextAlignmentOptions.BaselineLeft;
        foreach (TextMeshProUGUI label in new[] { text, placeholder })
        {
            // Both texts drop by the same amount so the hint and the typed value sit on one
            // baseline.
            label.rectTransform.offsetMin = new Vector2(label.rectTransform.offsetMin.x, -_baselineDrop);
            label.rectTransform.offsetMax = new Vector2(label.rectTransform.offsetMax.x, -_baselineDrop);
        }

        TMP_InputField field = row.gameObject.AddComponent<TMP_InputField>();
        field.targetGraphic = image;
        field.textViewport = area;
        field.textComponent = text;
        field.placeholder = placeholder;
        field.lineType = TMP_InputField.LineType.SingleLine;

        // Markup would be eaten on the way in and dye the box everyone reads.
        field.richText = false;
        // Pad and arrow navigation are left to the widgets' own stops, not to the field.
        field.navigation = TaldatiaUi.NoNavigation;

        field.caretColor = text.color;
        field.customCaretColor = true;
        field.caretWidth = _caretWidth;

        // Focusing keeps the caret where clicked instead of selecting everything already typed.
        field.onFocusSelectAll = false;
        _doubleClickDelay(field) = _doubleClickSeconds;

        // Toggling the field off and on makes it rebuild with the parts assigned above, which were
        // set after it was added.
        field.enabled = false;
        field.enabled = true;

        field.onValueChanged.AddListener(value => changed(value));

        // A frame shown only while the box is taking input.
        if (showsFrame)
        {
            Image frame = TaldatiaUi.Overlay(row, TaldatiaTheme.CardHighlight, _frameReach, _frameReach, _frameReach, _frameReach);
            frame.gameObject.SetActive(false);
            field.onSelect.AddListener(_ => frame.gameObject.SetActive(true));
            field.onDeselect.AddListener(_ => frame.gameObject.SetActive(false));
        }

        row.gameObject.AddComponent<TaldatiaTypeBoxInput>().Field = field;
        return field;
    }

    internal static SettingParts InputRow(Transform parent)
    {
        RectTransform row = TaldatiaUi.Fill(TaldatiaUi.Row(parent, "Input", 0f));

        RectTransform control = TaldatiaUi.Fill(TaldatiaUi.Row(row, "Control", _artGap));

        return new SettingParts(row, null, control);
    }

    // A setting's value box: the game's own ValueBox plate, with the value inset from
    // its ends.
    internal static (RectTransform Root, Image Background, TextMeshProUGUI Text) ValueBox(Transform parent, TextAlignmentOptions align)
    {
        RectTransform root = TaldatiaUi.Fixed(TaldatiaUi.Fill(TaldatiaUi.Box(parent, "Box")), -1f, BoxHeight);
        Image background = TaldatiaUi.Skin(root, TaldatiaTheme.ValueBox, TaldatiaTheme.ValueBoxEdge, 0f, TaldatiaTheme.ValueBoxEdge, 0f);
        TextMeshProUGUI text = TaldatiaUi.Stretch(TaldatiaUi.Text(root, TaldatiaTheme.Value, string.Empty), -_textInset, 0f, -_textInset, 0f);
        text.alignment = align;

        CenterInBox(text);
        return (root, background, text);
    }

    private static void CenterInBox(TextMeshProUGUI text)
    {
        Vector4 m = text.margin;
        // Only the top margin changes, pushing the glyphs down inside the short plate while the
        // sides keep their inset.
        text.margin = new Vector4(m.x, _letterDrop, m.z, m.w);
    }

    internal static RectTransform NumberSlot(Transform parent)
    {
        return TaldatiaUi.Space(parent, _numberSlotWidth, RowHeight);
    }

    internal static void FitValueArt(Transform row)
    {
        TaldatiaUi.Fixed((RectTransform)row, -1f, _valueArt);
    }

    internal static void FitArrowArt(Transform row)
    {
        TaldatiaUi.Fixed((RectTransform)row, -1f, _arrowArt);
    }

    internal static Button Clickable(Image back, Action onClick)
    {
        back.raycastTarget = true;
        Button button = back.gameObject.AddComponent<Button>();
        button.targetGraphic = back;
        // No navigation, so a pad can only reach the button through the widgets' own stops.
        button.navigation = new Navigation { mode = Navigation.Mode.None };
        button.onClick.AddListener(() => onClick());
        return button;
    }

    internal sealed class SplitHeaderParts
    {
        public SplitHeaderParts(RectTransform box, TaldatiaTextWidget leftPlate, RectTransform rightSlot, TaldatiaDividerFollow divider)
        {
            Box = box;
            LeftPlate = leftPlate;
            RightSlot = rightSlot;
            Divider = divider;
        }

        public RectTransform Box { get; }

        public TaldatiaTextWidget LeftPlate { get; }

        public RectTransform RightSlot { get; }

        public TaldatiaDividerFollow Divider { get; }
    }

    // A setting's row, its name label (null when it has none), and the control inside it.
    internal readonly struct SettingParts(RectTransform row, TextMeshProUGUI name, RectTransform control)
    {
        public RectTransform Row { get; } = row;

        public TextMeshProUGUI Name { get; } = name;

        public RectTransform Control { get; } = control;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A tab strip that fits as many tabs as the room allows and pages through the rest with "..."
/// tabs, arrows or bumpers.
/// </summary>
internal sealed class TaldatiaTabsWidget : TaldatiaWidget
{
    // The game's gamepad helpers in the tab row, removed so they are not laid out with the tabs.
    private static readonly string[] _helpers = { "NextTabGamepadHelper", "PrevTabGamepadHelper" };

    private const float _arrowInset = 28f;
    private const float _keyScale = 0.75f;
    private const string _moreText = "...";

    // The native separators are private to the tabs, so reach them once rather than on every refresh.
    private static readonly AccessTools.FieldRef<CharPageTabButton, GameObject> _separator =
        AccessTools.FieldRefAccess<CharPageTabButton, GameObject>("rightSeparator");

    private readonly List<CharPageTabButton> _buttons = new();
    private readonly List<float> _widths = new();

    private readonly CharPageTabButton _back;
    private readonly CharPageTabButton _next;
    private readonly Func<int> _get;
    private readonly Action<int> _set;
    private readonly RectTransform _viewport;
    private readonly RectTransform _row;
    private readonly GameObject _left;
    private readonly GameObject _right;
    private readonly TextMeshProUGUI _leftKey;
    private readonly TextMeshProUGUI _rightKey;
    private readonly bool _onPage;
    private readonly float _leftOverhang;
    private readonly float _rightOverhang;
    private readonly float _spacing;

    private float _moreWidth;
    private int _page;
    private int _shownSelected = -1;
    private bool _dirty = true;
    private bool _gamepad;

    // Whether the native pager bumpers sit with the tabs.
    public bool ShowsBumpers { get; }

    public TaldatiaTabsWidget(GameObject root, IReadOnlyList<string> titles, Func<int> get, Action<int> set,
        bool onPage = false, bool showsBumpers = false) : base((RectTransform)root.transform, null)
    {
        _get = get;
        _set = set;
        _onPage = onPage;
        ShowsBumpers = showsBumpers;

        // Only the provider's panel wears a close button; the storage cabinet's open view wears none.
        Transform close = root.transform.Find("CloseButton");
        if (close != null) UnityEngine.Object.DestroyImmediate(close.gameObject);

        // The provider panel has a window frame to dress; the storage cabinet's open view has none.
        RectTransform background = root.transform.Find("Background") as RectTransform;
        if (background != null)
        {
            Fill(background);
            Transform frame = background.Find("FrameDown");
            if (frame != null) UnityEngine.Object.DestroyImmediate(frame.gameObject);
        }

        _row = (RectTransform)root.transform.Find("Windows Tabs Content");
        foreach (string helper in _helpers)
        {
            Transform item = _row.Find(helper);
            if (item != null) UnityEngine.Object.DestroyImmediate(item.gameObject);
        }
        _spacing = _row.GetComponent<HorizontalLayoutGroup>()?.spacing ?? 0;

        // The row holds its strip's bar tapering inward to a point, so the space counts only to where the bar is
        // upright or the end tab cannot meet it. Read off the strip's own artwork.
        RectTransform decorLeft = _row.Find("DecorLeft") as RectTransform;
        // How far the left bar reaches past the row's edge, from its width, pivot and offset.
        _leftOverhang = decorLeft != null ? decorLeft.rect.width * decorLeft.pivot.x - decorLeft.anchoredPosition.x : 0;
        RectTransform decorRight = _row.Find("DecorRight") as RectTransform;
        _rightOverhang = decorRight != null ? decorRight.rect.width * (1 - decorRight.pivot.x) + decorRight.anchoredPosition.x : 0;

        // The group does not clip what scrolls off, so the row sits in a clipping viewport inset by the arrows.
        _viewport = new GameObject("Viewport", typeof(RectTransform), typeof(RectMask2D)).transform as RectTransform;
        _viewport.SetParent(root.transform, false);
        Fill(_viewport, _arrowInset);
        _row.SetParent(_viewport, false);
        _row.anchorMin = _row.anchorMax = new Vector2(0, 0.5f);
        _row.pivot = new Vector2(0, 0.5f);
        _row.anchoredPosition = new Vector2(_leftOverhang, 0);

        CharPageTabButton[] native = _row.GetComponentsInChildren<CharPageTabButton>(true);
        // An inactive native tab is preferred as the template; otherwise the first one is used.
        CharPageTabButton template = native.FirstOrDefault(tab => !tab.gameObject.activeSelf) ?? native[0];
        foreach (CharPageTabButton tab in native.Where(tab => tab != template)) UnityEngine.Object.DestroyImmediate(tab.gameObject);

        // The two "..." tabs turn the pager a page at a time; their measured width counts toward where a page ends.
        if (titles.Count > 0) _back = MoreTab(template, "Back", -1);
        for (int i = 0; i < titles.Count; i++)
        {
            int index = i;
            GameObject copy = UnityEngine.Object.Instantiate(template.gameObject, _row, false);
            copy.SetActive(true);
            copy.transform.SetAsLastSibling();
            CharPageTabButton button = copy.GetComponent<CharPageTabButton>();
            button.Init(titles[i], () => Pick(index), i == titles.Count - 1);
            _buttons.Add(button);
        }
        if (titles.Count > 0) _next = MoreTab(template, "Next", 1);
        // The template goes once every copy is made, so it never takes a place in the row.
        UnityEngine.Object.DestroyImmediate(template.gameObject);

        // No tabs to name the row, so its bars go.
        if (titles.Count == 0)
        {
            _row.Find("DecorLeft")?.gameObject.SetActive(false);
            _row.Find("DecorRight")?.gameObject.SetActive(false);
        }

        // Arrows and bumper icons flank the strip.
        (_left, _right) = Arrows(root.transform);
        _leftKey = KeyIcon(root.transform, 0);
        _rightKey = KeyIcon(root.transform, 1);
        root.AddComponent<Scroller>().Owner = this;

        // On a page, a pad steps between the tabs.
        if (onPage && titles.Count > 1) GamepadStop(Step);
        Refresh();
    }

    public override void Refresh()
    {
        int selected = _get();
        for (int i = 0; i < _buttons.Count; i++) _buttons[i].UpdateState(i == selected);

        // The pager is dressed again on the next frame.
        _dirty = true;
    }

    // The strip is drawn while the frame is open and its geometry is only final once it has laid out, so the pager is
    // dressed a frame later than Refresh runs.
    private void Apply()
    {
        // Waits while the flag is clear, while the strip has no real width yet, or while the tabs
        // still measure near zero.
        if (!_dirty || Root.rect.width <= 1 || !Measure()) return;
        _dirty = false;

        if (_buttons.Count == 0)
        {
            _left.SetActive(false);
            _right.SetActive(false);
            _leftKey.gameObject.SetActive(false);
            _rightKey.gameObject.SetActive(false);
            return;
        }

        // The room between the arrows, less what the bars overhang.
        float available = Root.rect.width - _arrowInset * 2 - _leftOverhang - _rightOverhang + 1;
        List<(int First, int Last)> pages = Pages(available);

        // Selecting a tab flips to the visible window by itself; turning the page by hand holds where it was left.
        int selected = Mathf.Clamp(_get(), 0, _buttons.Count - 1);
        if (selected != _shownSelected)
        {
            _shownSelected = selected;
            // FindIndex gives -1 if no page holds the tab; the clamp below turns that into the
            // first page.
            _page = pages.FindIndex(page => selected >= page.First && selected <= page.Last);
        }
        // Also keeps a page turned by hand from going past either end.
        _page = Mathf.Clamp(_page, 0, pages.Count - 1);

        (int First, int Last) = pages[_page];
        bool back = First > 0;
        bool next = Last < _buttons.Count - 1;

        for (int i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].gameObject.SetActive(i >= First && i <= Last);

            // The native edge tab keeps every separator and its last boundary is shared with the extra tab beyond.
            _separator(_buttons[i]).SetActive(i < Last || i == Last && next);
        }
        Show(_back, back);
        Show(_next, next);

        // Rebuilt now so the row width read below already counts the tabs just shown or hidden.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_row);

        // One page is centered in the clip, so the pager reads as rendered rather than being mistaken for overflow.
        bool single = pages.Count == 1;
        float width = _leftOverhang + _row.rect.width + _rightOverhang;
        // With one page the row is centered; with more it stays against the left bar.
        float x = single ? (_viewport.rect.width - width) / 2 + _leftOverhang : _leftOverhang;
        _row.anchoredPosition = new Vector2(x, 0);

        _gamepad = LazyInput.IsGamepadActive;

        // On the full page the padded bumpers are the pager then, and the arrows stand in while one page is all there
        // is. On a tab alone the arrows always show, while a pad already bumps between tabs.
        bool arrows = _onPage ? !single || _gamepad && _buttons.Count > 1 && !ShowsBumpers : !single && !_gamepad;
        _left.SetActive(arrows);
        _right.SetActive(arrows);
        bool keyTips = (!_onPage || ShowsBumpers) && _gamepad && _buttons.Count > 1;
        _leftKey.gameObject.SetActive(keyTips);
        _rightKey.gameObject.SetActive(keyTips);
        _leftKey.text = LazyGameKeyTip.Get(GameKey.PrevTab);
        _rightKey.text = LazyGameKeyTip.Get(GameKey.NextTab);
        // The arrows step one tab and stop at the ends, unlike the bumpers, which wrap around.
        _left.GetComponent<LazyButton>().interactable = selected > 0;
        _right.GetComponent<LazyButton>().interactable = selected < _buttons.Count - 1;
    }

    /// <summary>
    /// Splits the tabs greedily into pages from the left, each taking as many tabs as fit with the
    /// "..." tabs it would need. A tab wider than the room still gets a page of its own.
    /// </summary>
    private List<(int First, int Last)> Pages(float available)
    {
        var pages = new List<(int, int)>();
        int first = 0;
        while (first < _buttons.Count)
        {
            int last = first;
            while (last + 1 < _buttons.Count && Width(first, last + 1) + MoreRoom(first > 0) + MoreRoom(last + 1 < _buttons.Count - 1) <= available) last++;
            pages.Add((first, last));
            first = last + 1;
        }
        return pages;
    }

    // The "..." tab and the boundary it shares with its end tab, where that page meets an end of the strip.
    private float MoreRoom(bool shown) => shown ? _spacing + _moreWidth : 0;

    private static void Show(CharPageTabButton more, bool shown)
    {
        if (more == null) return;
        more.gameObject.SetActive(shown);
        more.UpdateState(false);
        _separator(more).SetActive(false);
    }

    private CharPageTabButton MoreTab(CharPageTabButton template, string name, int direction)
    {
        GameObject copy = UnityEngine.Object.Instantiate(template.gameObject, _row, false);
        copy.name = name;
        copy.SetActive(false);
        copy.transform.SetAsLastSibling();
        CharPageTabButton more = copy.GetComponent<CharPageTabButton>();

        // Shows "..." and turns the page in its direction.
        more.Init(_moreText, () =>
        {
            _page += direction;
            _dirty = true;
        }, true);
        more.UpdateState(false);
        _separator(more).SetActive(false);
        return more;
    }

    // The row's natural sizes, read with every tab active so nothing has shrunk to fit. Nothing it returns is used
    // until both are there, which the strip only allows once it has finished laying out.
    private bool Measure()
    {
        if (_widths.Count == _buttons.Count) return true;

        // "Next" is turned on only long enough to be measured, so every "..." tab is sized from
        // it.
        _next?.gameObject.SetActive(true);
        List<CharPageTabButton> tabs = _next == null ? _buttons : _buttons.Concat(new[] { _next }).ToList();
        foreach (CharPageTabButton tab in tabs) LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)tab.transform);
        List<float> widths = _buttons.Select(button => ((RectTransform)button.transform).rect.width).ToList();
        _moreWidth = _next == null ? 0 : ((RectTransform)_next.transform).rect.width;

        // A zero width means layout has not run; nothing is stored then, so the next frame tries
        // again.
        if (widths.Any(width => width <= 1) || _next != null && _moreWidth <= 1) return false;
        // Stored once; the widths are not measured again after that.
        _widths.AddRange(widths);
        return true;
    }

    private float Width(int first, int last)
    {
        float total = 0;
        for (int i = first; i <= last; i++) total += _widths[i];
        // Spacing counts only the gaps between tabs, so two tabs of 50 with spacing 4 come to 104.
        return total + _spacing * (last - first);
    }

    private void Step(int direction)
    {
        int target = Mathf.Clamp(_get() + direction, 0, _buttons.Count - 1);
        if (target != _get()) Pick(target);
    }

    // The tab bumpers, whose step the native pager shares.
    internal void Cycle(int direction)
    {
        // Wraps around, so stepping forward from the last tab selects the first.
        if (_buttons.Count > 1) Pick((_get() + direction + _buttons.Count) % _buttons.Count);
    }

    // Routed so the setting is saved and the page is rebuilt with the window that goes with the new tab.
    private void Pick(int index)
    {
        _set(index);
        Refresh();
    }

    private (GameObject left, GameObject right) Arrows(Transform root) =>
        (Arrow(root, 0, () => Step(-1)), Arrow(root, 1, () => Step(1)));

    private static GameObject Arrow(Transform root, float side, Action onClick)
    {
        LazyButton arrow = TaldatiaTheme.Arrow(root, side > 0);
        RectTransform rect = (RectTransform)arrow.transform;
        rect.anchorMin = rect.anchorMax = new Vector2(side, 0.5f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        // 14 is half the 28 inset, so each arrow sits centered in its margin.
        rect.anchoredPosition = new Vector2(side == 0 ? 14 : -14, 0);
        arrow.onClick.AddListener(() => onClick());
        return arrow.gameObject;
    }

    // Bumper icon for switching tab, in the arrow's place.
    internal static TextMeshProUGUI KeyIcon(Transform root, float side)
    {
        TextMeshProUGUI icon = TaldatiaUi.Text(root, TaldatiaTheme.Label);
        icon.alignment = TextAlignmentOptions.Center;
        icon.fontSize *= _keyScale;
        RectTransform rect = icon.rectTransform;
        TaldatiaUi.Element(icon).ignoreLayout = true;
        rect.anchorMin = rect.anchorMax = new Vector2(side, 0.5f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = new Vector2(_arrowInset, _arrowInset);
        rect.anchoredPosition = new Vector2(side == 0 ? 14 : -14, 0);
        icon.gameObject.SetActive(false);
        return icon;
    }

    private static void Fill(RectTransform rect, float inset = 0)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.offsetMin = new Vector2(inset, 0);
        rect.offsetMax = new Vector2(-inset, 0);
    }

    // Drives the pager each frame and marks it for dressing when the strip resizes or the input device changes.
    private sealed class Scroller : MonoBehaviour
    {
        public TaldatiaTabsWidget Owner { get; set; }

        // After the layout has been applied, and on the dirty flag after that.
        private void LateUpdate()
        {
            if (Owner == null) return;
            // A change of input device marks the pager dirty so arrows and bumper icons switch
            // over.
            if (Owner._gamepad != LazyInput.IsGamepadActive) Owner.Refresh();
            Owner.Apply();
        }

        private void OnRectTransformDimensionsChange() => Owner?.Refresh();
    }
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Parts, art and text styles of the game's own UI, read from its live windows and
/// copied or borrowed for windows of ours.
/// </summary>
internal static class TaldatiaTheme
{
    // The game's private fields the parts are read from.
    private static readonly HarmonyLib.AccessTools.FieldRef<UIGameSettingsWindow, UISwitchButton> _switch =
        HarmonyLib.AccessTools.FieldRefAccess<UIGameSettingsWindow, UISwitchButton>("vSyncButton");
    private static readonly HarmonyLib.AccessTools.FieldRef<UIGameSettingsWindow, UISlider> _slider =
        HarmonyLib.AccessTools.FieldRefAccess<UIGameSettingsWindow, UISlider>("musicVolumeSlider");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UIItemCountWindow, UIItemCell?> _itemCell =
        HarmonyLib.AccessTools.FieldRefAccess<UIItemCountWindow, UIItemCell?>("itemCell");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UIResourceBasedCraftWindow, UIItemCell?> _choiceCell =
        HarmonyLib.AccessTools.FieldRefAccess<UIResourceBasedCraftWindow, UIItemCell?>("mainIngredient");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UISaveSlotsWindow, UISaveSlot?> _slotPrefab =
        HarmonyLib.AccessTools.FieldRefAccess<UISaveSlotsWindow, UISaveSlot?>("uiSaveSlotPrefab");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UISaveSlot, UnityEngine.UI.Image?> _slotBack =
        HarmonyLib.AccessTools.FieldRefAccess<UISaveSlot, UnityEngine.UI.Image?>("slotBack");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UISaveSlot, LazyBearTechnology.TextStyle?> _slotNameStyle =
        HarmonyLib.AccessTools.FieldRefAccess<UISaveSlot, LazyBearTechnology.TextStyle?>("timePart2Style");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UISaveSlot, LazyBearTechnology.TextStyle?> _slotDetailStyle =
        HarmonyLib.AccessTools.FieldRefAccess<UISaveSlot, LazyBearTechnology.TextStyle?>("daysPart2Style");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        CharacterWindow, CharPageTabButton?> _tab =
        HarmonyLib.AccessTools.FieldRefAccess<CharacterWindow, CharPageTabButton?>(
            "charPageTabButtonPrefab");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UIGameBindingElement, UnityEngine.GameObject?> _recordObject =
        HarmonyLib.AccessTools.FieldRefAccess<UIGameBindingElement, UnityEngine.GameObject?>("recordObject");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UIGameBindingSettingsWindow, LazyBearTechnology.LazyButton?> _resetButton =
        HarmonyLib.AccessTools.FieldRefAccess<
            UIGameBindingSettingsWindow, LazyBearTechnology.LazyButton?>("restoreDefaultBindings");
    private static readonly HarmonyLib.AccessTools.FieldRef<
        UIGameBindingElement, LazyBearTechnology.LazyButton?> _bindButton =
        HarmonyLib.AccessTools.FieldRefAccess<UIGameBindingElement, LazyBearTechnology.LazyButton?>("button");

    /// <summary>The selection highlight's location inside a save slot (UI prefab data).</summary>
    private const string _slotSelectionPath = "Selection";
    /// <summary>The red button in the bindings window (UI prefab data).</summary>
    private const string _redButtonPath = "GenericWIndowLayout/Content/Keyboard/ButtonContent/RedButtonWithTextStretch";
    /// <summary>The bindings window's header (UI prefab data).</summary>
    private const string _titlePath = "GenericWIndowLayout/Frame/HeaderGroup/Header";
    /// <summary>The scroll view that holds the bindings' keyboard rows (UI prefab data).</summary>
    private const string _scrollPath = "GenericWIndowLayout/Content/Keyboard/Scroll";
    /// <summary>The divider on the character window's inspiration page (UI prefab data).</summary>
    private const string _splitterPath = "Content/Pages/CharInspirationPage/Splitter";
    /// <summary>The plus mark in the craft window's ingredient cell (UI prefab data).</summary>
    private const string _slotPlusPath = "Root/Plus";
    /// <summary>The back panel at the top of the inspiration page (UI prefab data).</summary>
    private const string _slatePath = "Content/Pages/CharInspirationPage/TopBack";
    /// <summary>The background of the character window's header (UI prefab data).</summary>
    private const string _goldBarPath = "Content/HeaderGroup/Background";
    /// <summary>The character window's header with its tabs (UI prefab data).</summary>
    private const string _tabBarPath = "Content/HeaderGroup";
    /// <summary>The header background of the buffs section on the character page (UI prefab data).</summary>
    private const string _sectionPath = "Content/Pages/CharMainPage/PerksAndBuffs/Scroll View/Viewport/Content/Buffs Widget/HeaderBackGround";

    /// <summary>How far the art of the small copied buttons is trimmed.</summary>
    internal const float SmallButtonEdge = 4f;

    /// <summary>How far the art of the copied reset button is trimmed.</summary>
    internal const float RedButtonEdge = 2f;

    /// <summary>How far the value box's art is trimmed.</summary>
    internal const float ValueBoxEdge = 0.5f;

    /// <summary>The save slot's own name and detail text styles.</summary>
    internal static TaldatiaTextStyle Name
    {
        get
        {
            var slot = Slot;
            // 16 is the size used when the slot prefab or its style cannot be found.
            return new TaldatiaTextStyle(slot is not null ? _slotNameStyle(slot) : null, 16f);
        }
    }

    internal static TaldatiaTextStyle Detail
    {
        get
        {
            var slot = Slot;
            return new TaldatiaTextStyle(slot is not null ? _slotDetailStyle(slot) : null, 16f);
        }
    }

    /// <summary>The settings switch row's value and name text styles.</summary>
    internal static TaldatiaTextStyle Value => StyleOf(SwitchRow?.transform.Find("Back/Value"));
    internal static TaldatiaTextStyle Label => StyleOf(SwitchRow?.transform.Find("LeftName"));
    /// <summary>The bindings window's header text style.</summary>
    internal static TaldatiaTextStyle Title => StyleOf(Binding?.transform.Find(_titlePath));
    /// <summary>The character page's section header text style.</summary>
    internal static TaldatiaTextStyle SectionText => StyleOf(Section?.Find("Header"));

    /// <summary>The save slot's own rest and highlight panels.</summary>
    internal static TaldatiaSkin Card
    {
        get
        {
            var slot = Slot;
            return new TaldatiaSkin(slot is not null ? _slotBack(slot) : null);
        }
    }

    /// <summary>
    /// Empty when the save window or its selection child is missing.
    /// </summary>
    internal static TaldatiaSkin CardHighlight => SkinOf(Slot?.transform.Find(_slotSelectionPath));

    /// <summary>The value box the switch's readings sit on.</summary>
    internal static TaldatiaSkin ValueBox => SkinOf(SwitchRow?.transform.Find("Back"));

    /// <summary>The character page's section header panel.</summary>
    internal static TaldatiaSkin SectionPlate => SkinOf(Section);

    /// <summary>
    /// Copies the section header's end decorations onto a plate of ours, at their size,
    /// place and color.
    /// </summary>
    internal static void SectionEnds(UnityEngine.RectTransform plate)
    {
        CopyArt(Section?.Find("DecotLeft"), plate);
        CopyArt(Section?.Find("DecotRight"), plate);
    }

    /// <summary>The character window's frame back.</summary>
    internal static TaldatiaSkin FrameBack => SkinOf(Character?.transform.Find("Content/Frame/Back"));

    /// <summary>The save window's own list plate.</summary>
    internal static TaldatiaSkin ListBack => SkinOf(
        LazyBearTechnology.LazyUI.GetWindow<UISaveSlotsWindow>()
            ?.transform.Find("GenericWIndowLayout/Frame/BackMask/Back"));

    /// <summary>The back panel at the top of the inspiration page and the character window's header background.</summary>
    internal static TaldatiaSkin Slate => SkinOf(Character?.transform.Find(_slatePath));

    /// <summary>
    /// This returns the live header background itself, not a copy, so changes to it reach the
    /// game's own window.
    /// </summary>
    internal static UnityEngine.Transform? GoldBar => Character?.transform.Find(_goldBarPath);

    /// <summary>A copy of the bindings window's scroll view.</summary>
    internal static UnityEngine.GameObject Scroll(UnityEngine.Transform parent)
        => Clone(Part(Binding, _scrollPath).gameObject, parent);

    /// <summary>A copy of the character window's header with its tabs, at its own height.</summary>
    internal static UnityEngine.GameObject TabBar(UnityEngine.Transform parent)
    {
        // Part throws when the character window or header is missing, so the cast and the copy
        // never see null.
        var bar = (UnityEngine.RectTransform)Part(Character, _tabBarPath);
        var copy = Clone(bar.gameObject, parent);
        // The copy keeps the source header's height; -1 is passed for the width.
        TaldatiaUi.Fixed(copy.transform, -1, bar.rect.height);
        return copy;
    }

    /// <summary>The character window's own tab prefab.</summary>
    internal static CharPageTabButton? TabTemplate
    {
        get
        {
            var window = Character;
            return window is null ? null : _tab(window);
        }
    }

    /// <summary>A copy of the character window's divider.</summary>
    internal static UnityEngine.GameObject Splitter(UnityEngine.Transform parent)
        => Clone(Part(Character, _splitterPath).gameObject, parent);

    /// <summary>A copy of the bindings window's red button.</summary>
    internal static UnityEngine.GameObject RedButton(UnityEngine.Transform parent)
        => Clone(Part(Binding, _redButtonPath).gameObject, parent);

    /// <summary>A copy of the count window's item cell.</summary>
    internal static UIItemCell? ItemCell(UnityEngine.Transform parent)
    {
        var prefab = ItemCellPrefab;
        return prefab is null ? null : Clone(prefab.gameObject, parent).GetComponent<UIItemCell>();
    }

    /// <summary>A copy of the plus mark in the craft window's ingredient cell.</summary>
    internal static UnityEngine.GameObject? SlotPlus(UnityEngine.Transform parent)
    {
        var window = LazyBearTechnology.LazyUI.GetWindow<UIResourceBasedCraftWindow>();
        if (window is null) return null;
        // The cell field itself is dereferenced without a check, so only a missing Plus child
        // returns null.
        var plus = _choiceCell(window).transform.Find(_slotPlusPath);
        return plus is null ? null : Clone(plus.gameObject, parent);
    }

    /// <summary>The bindings row's button and record caption, copied from a pooled binding row.</summary>
    internal static System.ValueTuple<LazyBearTechnology.LazyButton?, UnityEngine.GameObject?> Rebind(
        UnityEngine.Transform parent)
    {
        var binding = Binding;
        // The pooled row is only taken once the bindings window exists.
        if (binding == null) return (null, null);
        // A live binding row is borrowed from the pool to copy from; it is released below once the
        // copies exist.
        var original = UIPrefabsPooler.Instance.GetElementFromPool<UIGameBindingElement>(parent);
        var button = Button(_bindButton(original).transform, parent, SmallButtonEdge);
        var value = Clone(_recordObject(original), parent);
        // Released after both copies are made, because the copies read from the borrowed row.
        UIPrefabsPooler.Instance.ReleaseElementToPool(original);
        return (button, value);
    }

    /// <summary>The settings slider's minus and plus buttons.</summary>
    internal static LazyBearTechnology.LazyButton? Minus(UnityEngine.Transform parent)
        => Button(Part(SliderRow, "Minus"), parent, SmallButtonEdge);

    internal static LazyBearTechnology.LazyButton? Plus(UnityEngine.Transform parent)
        => Button(Part(SliderRow, "Plus"), parent, SmallButtonEdge);

    /// <summary>A copy of the settings slider's track, at its own height.</summary>
    internal static UnityEngine.UI.Slider? SliderTrack(UnityEngine.Transform parent)
    {
        var track = (UnityEngine.RectTransform)Part(SliderRow, "Slider");
        var copy = Clone(track.gameObject, parent);
        TaldatiaUi.Fixed(copy.transform, -1, track.rect.height);
        return copy.GetComponent<UnityEngine.UI.Slider>();
    }

    private static TaldatiaTextStyle StyleOf(UnityEngine.Transform? part)
    {
        var label = part != null ? part.GetComponent<TMPro.TextMeshProUGUI>() : null;
        // Falls back to font size 16 when the part has no TextMeshPro label.
        return new TaldatiaTextStyle(
            part != null ? part.GetComponent<LazyBearTechnology.TextStyleComponent>()?.CurrentTextStyle : null,
            label != null ? label.fontSize : 16f);
    }

    private static UISaveSlot? Slot => LazyBearTechnology.LazyUI.GetWindow<UISaveSlotsWindow>() is { } slots
        ? _slotPrefab(slots)
        : null;

    private static CharacterWindow? Character => LazyBearTechnology.LazyUI.GetWindow<CharacterWindow>();

    private static UIGameBindingSettingsWindow? Binding =>
        LazyBearTechnology.LazyUI.GetWindow<UIGameBindingSettingsWindow>();

    private static UIGameSettingsWindow? Settings =>
        LazyBearTechnology.LazyUI.GetWindow<UIGameSettingsWindow>();

    /// <summary>The settings window's vsync switch row.</summary>
    private static UISwitchButton? SwitchRow =>
        Settings is { } settings
            ? _switch(settings)
            : null;

    /// <summary>The settings window's music volume slider.</summary>
    private static UISlider? SliderRow =>
        Settings is { } settings
            ? _slider(settings)
            : null;

    /// <summary>The count window's item cell.</summary>
    private static UIItemCell? ItemCellPrefab =>
        LazyBearTechnology.LazyUI.GetWindow<UIItemCountWindow>() is { } count
            ? _itemCell(count)
            : null;

    private static UnityEngine.Transform? Section => Character?.transform.Find(_sectionPath);

    private static UnityEngine.Transform Part(UnityEngine.Component? source, string path)
    {
        // An empty path names the source itself.
        var part = source == null ? null : path.Length == 0 ? source.transform : source.transform.Find(path);
        // A missing window or path throws instead of returning null, and the message names the
        // source and path that were not found.
        if (part == null)
            throw new System.InvalidOperationException(
                $"TaldatiaTheme|The game's UI has no {(source == null ? "window to copy from" : $"{source.name}/{path}")}, so this part cannot be copied.");

        return part;
    }

    /// <summary>The image skin of a part, or an empty skin when there is none.</summary>
    private static TaldatiaSkin SkinOf(UnityEngine.Transform? part)
        => new(part != null ? part.GetComponent<UnityEngine.UI.Image>() : null);

    /// <summary>One of the section header's end pieces, at its size and color, for a plate of ours.</summary>
    private static void CopyArt(UnityEngine.Transform? source, UnityEngine.RectTransform parent)
    {
        if (source is not UnityEngine.RectTransform rect || rect.GetComponent<UnityEngine.UI.Image>() is not { } art)
            return;

        var copy = TaldatiaUi.Box(parent, rect.name);
        // The decoration takes no raycasts, so clicks pass through to the plate underneath.
        new TaldatiaSkin(art).Paint(copy.gameObject.AddComponent<UnityEngine.UI.Image>()).raycastTarget = false;
        copy.anchorMin = rect.anchorMin;
        copy.anchorMax = rect.anchorMax;
        copy.pivot = rect.pivot;
        copy.sizeDelta = rect.sizeDelta;
        copy.anchoredPosition = rect.anchoredPosition;
        copy.localScale = rect.localScale;
        // Layout is ignored so the piece keeps its copied anchors and position inside a
        // layout-driven plate.
        TaldatiaUi.Element(copy).ignoreLayout = true;
    }

    internal static LazyBearTechnology.LazyButton? Arrow(UnityEngine.Transform parent, bool right)
    {
        return Button(Part(SwitchRow, right ? "ToRight" : "ToLeft"), parent, SmallButtonEdge);
    }

    /// <summary>A copy of the bindings window's restore-defaults button.</summary>
    internal static LazyBearTechnology.LazyButton? Reset(UnityEngine.Transform parent)
    {
        var binding = Binding;
        // The empty path makes Part take the reset button itself, and it throws when the bindings
        // window is missing.
        return Button(Part(binding is not null ? _resetButton(binding) : null, ""), parent, RedButtonEdge);
    }

    private static LazyBearTechnology.LazyButton? Button(UnityEngine.Transform source, UnityEngine.Transform parent, float edge)
    {
        var button = Clone(source.gameObject, parent).GetComponent<LazyBearTechnology.LazyButton>();
        // Clears listeners added at runtime; persistent ones are switched off in Clone.
        button.onClick.RemoveAllListeners();
        // The button is put back under layout control, whatever the source had set.
        TaldatiaUi.Element(button).ignoreLayout = false;
        var size = ((UnityEngine.RectTransform)source).rect.size;
        // The size is read from the source because the fresh copy's rect may not be laid out yet.
        TaldatiaUi.Fixed(button, size.x, size.y);
        TaldatiaUi.TrimArt((UnityEngine.RectTransform)button.transform, edge);
        return button;
    }

    internal static UnityEngine.GameObject Clone(UnityEngine.GameObject source, UnityEngine.Transform parent)
    {
        // worldPositionStays is false, so the copy takes its layout from the new parent rather
        // than keeping its world position.
        var copy = UnityEngine.Object.Instantiate(source, parent, false);
        copy.name = source.name;
        // Localizers are removed so they cannot overwrite the text set on the copy.
        foreach (var localized in copy.GetComponentsInChildren<LazyBearTechnology.LocalizedLabel>(true))
            UnityEngine.Object.DestroyImmediate(localized);
        foreach (var platform in copy.GetComponentsInChildren<LazyBearTechnology.LazyPlatformDependentElement>(true))
            UnityEngine.Object.DestroyImmediate(platform);
        // Layout groups and fitters are turned on in case the source had them disabled at runtime.
        foreach (var layout in copy.GetComponentsInChildren<UnityEngine.UI.LayoutGroup>(true))
            layout.enabled = true;
        foreach (var fitter in copy.GetComponentsInChildren<UnityEngine.UI.ContentSizeFitter>(true))
            fitter.enabled = true;
        // Persistent click handlers are switched off so the copy cannot trigger the game's own
        // actions.
        foreach (var button in copy.GetComponentsInChildren<UnityEngine.UI.Button>(true))
            for (var i = 0; i < button.onClick.GetPersistentEventCount(); i++)
                button.onClick.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
        foreach (var selectable in copy.GetComponentsInChildren<UnityEngine.UI.Selectable>(true))
            selectable.navigation = TaldatiaUi.NoNavigation;
        // Activated last, so the removals and settings above are in place before any of the copy's
        // components wake.
        copy.SetActive(true);
        return copy;
    }
}

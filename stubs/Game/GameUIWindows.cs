// Stand-in for the game's windows and the widgets they are built from: main and pause menus,
// settings and key bindings, dialogs, context menu, item pickers and counts, chest and vendor
// windows, save slots, the character window's tabs and the fishing window's key bars. Each window
// builds its parts as named child objects, so a plug-in that reads a field or looks a child up by
// its path finds it; a copied window keeps the parts it was copied with.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The title screen's menu.</summary>
public class UIMainMenuWindow : LazyWindow<LazyWidgetDataBase>
{
    private LazyButton gameSettingsButton;

    internal override void BuildParts()
    {
        base.BuildParts();
        gameSettingsButton = UIParts.Button(transform, "Buttons/Settings");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Init() => base.Init();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Open(LazyWidgetDataBase data)
    {
        base.Open(data);
        LazyUI.Get<UIMainMenuInfoPanel>().SetMenuOnlyLabelsVisible(true);
    }
}

/// <summary>The menu the Esc key brings up in a game; a spacer sits above its Settings button.</summary>
public class UIGamePauseWindow : LazyWindow<LazyWidgetDataBase>
{
    private LazyButton settingsBtn;

    internal override void BuildParts()
    {
        base.BuildParts();
        UIParts.Button(transform, "Buttons/Continue");
        UIParts.Path(transform, "Buttons/Spacing");
        settingsBtn = UIParts.Button(transform, "Buttons/Settings");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Init() => base.Init();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Open(LazyWidgetDataBase data)
    {
        base.Open(data);
        LazyUI.Get<UIMainMenuInfoPanel>().SetMenuOnlyLabelsVisible(false);
    }
}

/// <summary>The panel beside the title menu, with labels shown on the menu only.</summary>
public class UIMainMenuInfoPanel : MonoBehaviour
{
    private GameObject menuOnlyLabels;

    private void Awake() => menuOnlyLabels = UIParts.Path(transform, "MenuOnlyLabels").gameObject;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMenuOnlyLabelsVisible(bool visible) => menuOnlyLabels.SetActive(visible);
}

/// <summary>The game's settings: rows of switches and sliders.</summary>
public class UIGameSettingsWindow : LazyWindow<LazyWidgetDataBase>
{
    private UISwitchButton vSyncButton;
    private UISlider musicVolumeSlider;

    internal override void BuildParts()
    {
        base.BuildParts();
        vSyncButton = UISwitchButton.Build(UIParts.Path(transform, "GenericWIndowLayout/Content/VSync"));
        musicVolumeSlider = UISlider.Build(UIParts.Path(transform, "GenericWIndowLayout/Content/MusicVolume"));
    }
}

/// <summary>
/// A settings row that switches between named options with its arrows, or with the left and
/// right keys while it has the gamepad focus.
/// </summary>
public class UISwitchButton : MonoBehaviour
{
    internal LazyButton increaseButton;
    internal LazyButton decreaseButton;
    internal TextMeshProUGUI amountLabel;
    internal GamepadNavigationItem gamepadNavigationItem;
    internal GameKey[] decreaseKeys = { GameKey.Left, GameKey.DpadLeft };
    internal GameKey[] increaseKeys = { GameKey.Right, GameKey.DpadRight };

    private Action<int> onChanged;
    private string[] options = Array.Empty<string>();
    private string tokenPrefix = "";
    private int index;

    /// <summary>Sets the options, the one shown, and what runs when the player switches.</summary>
    public void Initialize(Action<int> onChanged, string[] options, int index, string tokenPrefix)
    {
        this.onChanged = onChanged;
        this.options = options ?? Array.Empty<string>();
        this.tokenPrefix = tokenPrefix ?? "";
        UpdateField(index, false);
    }

    /// <summary>Shows the option at <paramref name="index"/>; with <paramref name="notify"/> the change is reported.</summary>
    public void UpdateField(int index, bool notify)
    {
        this.index = Mathf.Clamp(index, 0, Math.Max(0, options.Length - 1));
        if (amountLabel != null) amountLabel.text = options.Length == 0 ? "" : LLBase.L(tokenPrefix + options[this.index]);
        if (notify) onChanged?.Invoke(this.index);
    }

    /// <summary>The arrows step the choice, as the keys do.</summary>
    private void Awake()
    {
        increaseButton?.onClick.AddListener(() => Step(1));
        decreaseButton?.onClick.AddListener(() => Step(-1));
    }

    private void Update()
    {
        if (!UIFocus.Has(gamepadNavigationItem)) return;
        if (decreaseKeys.Any(LazyInput.GetKeyDown)) Step(-1);
        else if (increaseKeys.Any(LazyInput.GetKeyDown)) Step(1);
    }

    private void Step(int delta)
    {
        if (options.Length == 0) return;
        UpdateField((index + delta + options.Length) % options.Length, true);
    }

    /// <summary>A switch row with its name, its value box and its two arrows.</summary>
    internal static UISwitchButton Build(Transform row)
    {
        UISwitchButton button = UIParts.Get<UISwitchButton>(row.gameObject);
        button.decreaseButton = UIParts.Part<LazyButton>(row, "ToLeft");
        button.increaseButton = UIParts.Part<LazyButton>(row, "ToRight");
        UIParts.Part<Image>(row, "Back");
        button.amountLabel = UIParts.Label(row, "Back/Value");
        UIParts.Label(row, "LeftName");
        button.gamepadNavigationItem = UIParts.Get<GamepadNavigationItem>(row.gameObject);
        return button;
    }
}

/// <summary>
/// A settings row with a track between a minus and a plus button; the left and right keys step it
/// while it has the gamepad focus.
/// </summary>
public class UISlider : MonoBehaviour
{
    internal Slider slider;
    internal LazyButton increaseButton;
    internal LazyButton decreaseButton;
    internal TextMeshProUGUI amountLabel;
    internal GamepadNavigationItem gamepadNavigationItem;
    internal List<GameKey> decreaseKeys = new List<GameKey> { GameKey.Left, GameKey.DpadLeft };
    internal List<GameKey> increaseKeys = new List<GameKey> { GameKey.Right, GameKey.DpadRight };

    private Action<float> onValueChanged;
    private float minValue;
    private float step = 1f;

    /// <summary>Sets what runs when the value changes, the lowest value and the size of a step.</summary>
    public void Initialize(Action<float> onValueChanged, float minValue, float step)
    {
        this.onValueChanged = onValueChanged;
        this.minValue = minValue;
        this.step = step;
    }

    /// <summary>The plus and minus buttons move the slider a notch, as the keys do.</summary>
    private void Awake()
    {
        increaseButton?.onClick.AddListener(() => Nudge(1));
        decreaseButton?.onClick.AddListener(() => Nudge(-1));
        slider?.onValueChanged.AddListener(value => onValueChanged?.Invoke(minValue + value * step));
    }

    private void Update()
    {
        if (!UIFocus.Has(gamepadNavigationItem)) return;
        if (decreaseKeys.Any(LazyInput.GetKeyDown)) Nudge(-1);
        else if (increaseKeys.Any(LazyInput.GetKeyDown)) Nudge(1);
    }

    /// <summary>Moves the track a notch; the row reports where the track then sits.</summary>
    private void Nudge(int delta) => slider.value += delta;

    /// <summary>A slider row with its minus and plus buttons and its track.</summary>
    internal static UISlider Build(Transform row)
    {
        UISlider slider = UIParts.Get<UISlider>(row.gameObject);
        slider.decreaseButton = UIParts.Part<LazyButton>(row, "Minus");
        slider.slider = UIParts.Part<Slider>(row, "Slider");
        slider.increaseButton = UIParts.Part<LazyButton>(row, "Plus");
        slider.amountLabel = UIParts.Label(row, "Amount");
        slider.gamepadNavigationItem = UIParts.Get<GamepadNavigationItem>(row.gameObject);
        return slider;
    }
}

/// <summary>The key bindings window: its rows scroll over a red restore-defaults button.</summary>
public class UIGameBindingSettingsWindow : LazyWindow<LazyWidgetDataBase>
{
    private const string Keyboard = "GenericWIndowLayout/Content/Keyboard/";

    private LazyButton restoreDefaultBindings;

    internal override void BuildParts()
    {
        base.BuildParts();
        restoreDefaultBindings = UIParts.Button(transform, Keyboard + "ButtonContent/RedButtonWithTextStretch");
        UIParts.Part<Image>(transform, Keyboard + "ButtonContent/RedButtonWithTextStretch/Content/Back");
        UIParts.Label(transform, Keyboard + "ButtonContent/RedButtonWithTextStretch/Content/Text");
        ScrollRect scroll = UIParts.Part<ScrollRect>(transform, Keyboard + "Scroll");
        scroll.content = (RectTransform)UIParts.Path(transform, Keyboard + "Scroll/Viewport/Content");
        scroll.viewport = (RectTransform)UIParts.Path(transform, Keyboard + "Scroll/Viewport");
        UIParts.Path(transform, Keyboard + "Scroll/FadeTop");
        UIParts.Path(transform, Keyboard + "Scroll/FadeBot");
    }
}

/// <summary>One row of the key bindings: the key's button and the caption shown while recording a key.</summary>
public class UIGameBindingElement : MonoBehaviour
{
    private LazyButton button;
    private GameObject recordObject;

    private void Awake()
    {
        button = UIParts.Part<LazyButton>(transform, "Button");
        recordObject = UIParts.Path(transform, "RecordObject").gameObject;
        UIParts.Label(recordObject.transform, "Text");
        recordObject.SetActive(false);
    }
}

/// <summary>A cell that shows an item, or a custom icon, and can be pressed.</summary>
public class UIItemCell : MonoBehaviour
{
    private LazyButton lazyButton;
    private string customIconId;
    private int count;

    /// <summary>Runs with the cell when it is pressed.</summary>
    public Action<UIItemCell> OnItemCellPress { get; set; }

    /// <summary>The item the cell shows; null when it is empty or shows a custom icon.</summary>
    public Item DisplayingItem { get; private set; }

    public LazyButton LazyButton => lazyButton;

    /// <summary>The gamepad item on the cell's object, set to press the cell when selected.</summary>
    public GamepadNavigationItem GamepadNavigationItem
    {
        get
        {
            GamepadNavigationItem item = GetComponent<GamepadNavigationItem>();
            if (item != null) item.Selected = OnPress;
            return item;
        }
    }

    private void Awake()
    {
        lazyButton = UIParts.Get<LazyButton>(gameObject);
        UIParts.Path(transform, "Root");
    }

    public void Draw(Item item)
    {
        DisplayingItem = item;
        customIconId = null;
        count = item?.Count ?? 0;
    }

    /// <summary>Shows an icon that is not an item, with a count.</summary>
    public void DrawCustom(string iconId, int count)
    {
        DisplayingItem = null;
        customIconId = iconId;
        this.count = count;
    }

    /// <summary>Shows nothing, but still takes presses.</summary>
    public void DrawEmptyInteractable()
    {
        DisplayingItem = null;
        customIconId = null;
        count = 0;
    }

    public void OnPress() => OnItemCellPress?.Invoke(this);
}

/// <summary>The "how many" window: left and right change the count, the confirm key takes it.</summary>
public class UIItemCountWindow : LazyWindow<UIItemCountWindowData>
{
    private UIItemCell itemCell;
    private UIItemCountWindowData current;

    /// <summary>The count chosen so far.</summary>
    public int Count { get; private set; }

    internal override void BuildParts()
    {
        base.BuildParts();
        itemCell = UIParts.Part<UIItemCell>(transform, "GenericWIndowLayout/Content/ItemCell");
    }

    /// <summary>Shows the item, starting at its largest count.</summary>
    public override void Open(UIItemCountWindowData data)
    {
        current = data;
        Count = data?.Max ?? 0;
        itemCell.Draw(data?.Item);
        base.Open(data);
    }

    protected override Dictionary<GameKey, Func<bool>> GetGameKeyDelegates()
    {
        Dictionary<GameKey, Func<bool>> keys = base.GetGameKeyDelegates();
        keys[GameKey.Select] = Confirm;
        keys[GameKey.Left] = () => Change(-1);
        keys[GameKey.DpadLeft] = () => Change(-1);
        keys[GameKey.Right] = () => Change(1);
        keys[GameKey.DpadRight] = () => Change(1);
        return keys;
    }

    private bool Change(int delta)
    {
        if (current == null) return false;
        Count = Mathf.Clamp(Count + delta, current.Min, current.Max);
        return true;
    }

    private bool Confirm()
    {
        UIItemCountWindowData confirmed = current;
        int count = Count;
        Close();
        confirmed?.OnConfirm?.Invoke(count);
        return true;
    }
}

public class UIItemCountWindowData : LazyWidgetDataBase
{
    public Item Item { get; set; }

    public int Min { get; set; }

    public int Max { get; set; }

    public Action<int> OnConfirm { get; set; }

    /// <summary>The price of a count, for a vendor's window.</summary>
    public Func<int, int> PriceCalculateDel { get; set; }

    public bool IsForVendor { get; set; }

    public UIDialogWindowData.ButtonData OkBtnData { get; set; }

    public UIDialogWindowData.ButtonData BackBtnData { get; set; }
}

/// <summary>The craft window that takes one main ingredient; its empty cell shows a plus.</summary>
public class UIResourceBasedCraftWindow : LazyWindow<LazyWidgetDataBase>
{
    private UIItemCell mainIngredient;

    internal override void BuildParts()
    {
        base.BuildParts();
        mainIngredient = UIParts.Part<UIItemCell>(transform, "GenericWIndowLayout/Content/MainIngredient");
        UIParts.Part<Image>(mainIngredient.transform, "Root/Plus");
    }
}

/// <summary>The list of save slots, built from a slot prefab.</summary>
public class UISaveSlotsWindow : LazyWindow<LazyWidgetDataBase>
{
    private UISaveSlot uiSaveSlotPrefab;

    internal override void BuildParts()
    {
        base.BuildParts();
        UIParts.Part<Image>(transform, "GenericWIndowLayout/Frame/BackMask/Back");
        uiSaveSlotPrefab = UIParts.Part<UISaveSlot>(transform, "GenericWIndowLayout/Content/SaveSlot");
    }
}

/// <summary>One save slot: its back plate, its selection highlight and the styles of its two lines.</summary>
public class UISaveSlot : MonoBehaviour
{
    private Image slotBack;
    private TextStyle timePart2Style;
    private TextStyle daysPart2Style;

    private void Awake()
    {
        slotBack = UIParts.Part<Image>(transform, "Back");
        UIParts.Part<Image>(transform, "Selection");
        timePart2Style ??= new TextStyle();
        daysPart2Style ??= new TextStyle();
    }
}

/// <summary>The character window: a header with page tabs over its pages.</summary>
public class CharacterWindow : LazyWindow<LazyWidgetDataBase>
{
    private const string Pages = "Content/Pages/";

    private CharPageTabButton charPageTabButtonPrefab;

    internal override void BuildParts()
    {
        base.BuildParts();

        Transform background = UIParts.Path(transform, "Content/HeaderGroup/Background");
        UIParts.Get<Image>(background.gameObject);
        UIParts.Part<Image>(background, "DecorLeft");
        UIParts.Part<Image>(background, "DecorRight");
        Transform tabs = UIParts.Path(transform, "Content/HeaderGroup/Windows Tabs Content");
        UIParts.Part<Image>(tabs, "DecorLeft");
        UIParts.Part<Image>(tabs, "DecorRight");
        UIParts.Path(tabs, "PrevTabGamepadHelper");
        UIParts.Path(tabs, "NextTabGamepadHelper");
        charPageTabButtonPrefab = UIParts.Part<CharPageTabButton>(tabs, "CharPageTabButton");

        UIParts.Part<Image>(transform, "Content/Frame/Back");

        Transform splitter = UIParts.Path(transform, Pages + "CharInspirationPage/Splitter");
        UIParts.Get<Image>(splitter.gameObject);
        UIParts.Label(splitter, "HeaderInspirations/Header");
        UIParts.Label(splitter, "HeaderPerks/Header");
        UIParts.Part<Image>(splitter, "Vertical");
        UIParts.Part<Image>(transform, Pages + "CharInspirationPage/TopBack");

        Transform section = UIParts.Path(transform,
            Pages + "CharMainPage/PerksAndBuffs/Scroll View/Viewport/Content/Buffs Widget/HeaderBackGround");
        UIParts.Get<Image>(section.gameObject);
        UIParts.Label(section, "Header");
        UIParts.Part<Image>(section, "DecotLeft");
        UIParts.Part<Image>(section, "DecotRight");
    }
}

/// <summary>A page tab of the character window, with the separator to its right.</summary>
public class CharPageTabButton : MonoBehaviour
{
    private GameObject rightSeparator;
    private GameObject selectedMark;
    private LazyButton button;
    private TextMeshProUGUI label;

    private void Awake()
    {
        button = UIParts.Get<LazyButton>(gameObject);
        label = UIParts.Label(transform, "Label");
        selectedMark = UIParts.Path(transform, "Selected").gameObject;
        rightSeparator = UIParts.Path(transform, "RightSeparator").gameObject;
    }

    /// <summary>Names the tab and sets what a click on it does; the last tab has no separator.</summary>
    public void Init(string title, Action onClick, bool isLast)
    {
        label.text = title;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => onClick?.Invoke());
        rightSeparator.SetActive(!isLast);
    }

    /// <summary>Shows the tab as the chosen one or not.</summary>
    public void UpdateState(bool isSelected) => selectedMark.SetActive(isSelected);
}

/// <summary>The fishing window, with its key bars for the gamepad and for mouse and keyboard.</summary>
public class UIFishingWindow : LazyWindow<LazyWidgetDataBase>
{
    private GameObject mouseAndKeyboardHints;

    internal override void BuildParts()
    {
        base.BuildParts();
        Transform hints = UIParts.Path(transform, "GenericWIndowLayout/Content/MouseAndKeyboardHints");
        Transform row = UIParts.Path(hints, "Horizontal3");
        UIParts.Label(row, "M1/EscTip/BindKeyboard");
        UIParts.Label(row, "ExitHint");
        mouseAndKeyboardHints = hints.gameObject;
    }
}

/// <summary>
/// The game's message and question window: a title, a text and buttons, each answering a key.
/// </summary>
public class UIDialogWindow : LazyWindow<UIDialogWindowData>
{
    private UIDialogWindowData current;

    public override void Open(UIDialogWindowData data)
    {
        current = data;
        UIParts.Path(transform, "GenericWIndowLayout/Frame/CloseButton").gameObject
            .SetActive(data != null && data.ShowCloseButton);
        base.Open(data);
    }

    protected override Dictionary<GameKey, Func<bool>> GetGameKeyDelegates()
    {
        Dictionary<GameKey, Func<bool>> keys = base.GetGameKeyDelegates();
        foreach (GameKey key in new[] { GameKey.Select, GameKey.Back, GameKey.Action })
        {
            Func<bool> fallback = keys.TryGetValue(key, out Func<bool> found) ? found : null;
            keys[key] = () => Press(key) || (fallback?.Invoke() ?? false);
        }

        return keys;
    }

    /// <summary>The back key runs the close button's action, or closes the window.</summary>
    protected override bool OnPressedBack()
    {
        Action closing = current?.CloseButtonAction;
        if (closing == null) return base.OnPressedBack();
        closing();
        return true;
    }

    // Runs the button bound to the key; a button that closes the window closes it first.
    private bool Press(GameKey key)
    {
        UIDialogWindowData.ButtonData button = current?.Buttons.FirstOrDefault(data => data.Key == key);
        if (button == null) return false;
        if (button.ClosesWindow) Close();
        button.Action?.Invoke();
        return true;
    }
}

public class UIDialogWindowData : LazyWidgetDataBase
{
    public UIDialogWindowData(string title, string description, List<ButtonData> buttons)
    {
        Title = title;
        Description = description;
        Buttons = buttons ?? new List<ButtonData>();
    }

    public UIDialogWindowData(string title, string description, ButtonData button)
        : this(title, description, new List<ButtonData> { button })
    {
    }

    /// <summary>A question with a yes button on the confirm key and a no button on the back key.</summary>
    public UIDialogWindowData(string title, string description, Action onYes, Action onNo, bool closesWindow)
        : this(title, description, new List<ButtonData>
        {
            new ButtonData(onYes, "btn_yes", null, closesWindow, GameKey.Select),
            new ButtonData(onNo, "btn_no", null, closesWindow, GameKey.Back),
        })
    {
    }

    public string Title { get; }

    public string Description { get; }

    public List<ButtonData> Buttons { get; }

    public bool ShowCloseButton { get; set; }

    public Action CloseButtonAction { get; set; }

    /// <summary>One button of the window and the key that presses it.</summary>
    public class ButtonData
    {
        public ButtonData(Action action, string text, Sprite icon, bool closesWindow, GameKey key, string sound = "")
        {
            Action = action;
            Text = text;
            Icon = icon;
            ClosesWindow = closesWindow;
            Key = key;
            Sound = sound;
        }

        public Action Action { get; }

        public string Text { get; }

        public Sprite Icon { get; }

        public bool ClosesWindow { get; }

        public GameKey Key { get; }

        public string Sound { get; }
    }
}

/// <summary>The bug report window, with its title and description fields.</summary>
public class UIBugReportWindow : LazyWindow<LazyWidgetDataBase>
{
    internal override void BuildParts()
    {
        base.BuildParts();
        UIParts.Part<TMP_InputField>(transform, "GenericWIndowLayout/Content/Title");
        UIParts.Part<TMP_InputField>(transform, "GenericWIndowLayout/Content/Description");
    }
}

/// <summary>A menu of lines at a place on the screen; selecting an enabled line runs it.</summary>
public class UIContextMenuWindow : LazyWindow<UIContextMenuWindowData>
{
    private const string OptionsPath = "GenericWIndowLayout/Content/Options";

    public override void Open(UIContextMenuWindowData data)
    {
        Transform options = UIParts.Path(transform, OptionsPath);
        foreach (Transform old in options)
        {
            old.SetParent(null);
            UnityEngine.Object.Destroy(old.gameObject);
        }

        List<UIContextMenuWindowWidgetData> lines = data?.Options ?? new List<UIContextMenuWindowWidgetData>();
        for (int index = 0; index < lines.Count; index++)
        {
            UIContextMenuWindowWidgetData line = lines[index];
            GameObject host = UIParts.Path(options, "Option" + index).gameObject;
            UIParts.Label(host.transform, "Text");
            UIParts.Get<LazyButton>(host);
            GamepadNavigationItem item = UIParts.Get<GamepadNavigationItem>(host);
            item.Active = line.IsEnabled;
            item.Selected = () =>
            {
                if (line.IsEnabled) line.OnClick?.Invoke();
            };
        }

        base.Open(data);
    }

    protected override Dictionary<GameKey, Func<bool>> GetGameKeyDelegates()
    {
        Dictionary<GameKey, Func<bool>> keys = base.GetGameKeyDelegates();
        keys[GameKey.Select] = () =>
        {
            GamepadNavigationController.SelectFocusedItem();
            return true;
        };
        keys[GameKey.Up] = () => Move(GUIDirection.Up);
        keys[GameKey.DpadUp] = () => Move(GUIDirection.Up);
        keys[GameKey.Down] = () => Move(GUIDirection.Down);
        keys[GameKey.DpadDown] = () => Move(GUIDirection.Down);
        return keys;
    }

    private bool Move(GUIDirection direction)
    {
        GamepadNavigationController.Navigate(direction);
        return true;
    }
}

public class UIContextMenuWindowData : LazyWidgetDataBase
{
    public List<UIContextMenuWindowWidgetData> Options { get; set; } = new List<UIContextMenuWindowWidgetData>();

    /// <summary>Where on the screen the menu opens.</summary>
    public Vector2 Position { get; set; }
}

/// <summary>One line of a context menu.</summary>
public class UIContextMenuWindowWidgetData : LazyWidgetDataBase
{
    public UIContextMenuWindowWidgetData(string text, Action onClick, bool isEnabled)
    {
        Text = text;
        OnClick = onClick;
        IsEnabled = isEnabled;
    }

    public string Text { get; }

    public Action OnClick { get; }

    public bool IsEnabled { get; }
}

/// <summary>The window that shows a player's items to pick from.</summary>
public class UIMultiInventoryWindow : LazyWindow<UIMultiInventoryWindowData>
{
}

public class UIMultiInventoryWindowData : LazyWidgetDataBase
{
    public UIMultiInventoryWindowData(PlayerData player, Action<UIItemCell> onCellClick, Func<Item, bool> filter,
        bool isPicker, string headerKey)
    {
        Player = player;
        OnCellClick = onCellClick;
        Filter = filter;
        IsPicker = isPicker;
        HeaderKey = headerKey;
    }

    public PlayerData Player { get; }

    public Action<UIItemCell> OnCellClick { get; }

    /// <summary>Which items can be picked.</summary>
    public Func<Item, bool> Filter { get; }

    public bool IsPicker { get; }

    public string HeaderKey { get; }
}

/// <summary>The chest window: the player's inventory beside a chest's.</summary>
public class UIChestWindow : LazyWindow<UIBaseChestWindowData>
{
}

public class UIBaseChestWindowData : LazyWidgetDataBase
{
    public UIBaseChestWindowData(Inventory playerInventory, Inventory otherInventory, WgoData wgo)
    {
        PlayerInventory = playerInventory;
        OtherInventory = otherInventory;
        Wgo = wgo;
    }

    public Inventory PlayerInventory { get; }

    public Inventory OtherInventory { get; }

    public WgoData Wgo { get; }
}

/// <summary>A vendor's shop; its data hears when the window closes.</summary>
public class UIVendorWindow : LazyWindow<UIVendorWindowData>
{
    private UIVendorWindowData current;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Open(UIVendorWindowData data)
    {
        current = data;
        base.Open(data);
    }

    public override void Close()
    {
        if (!IsShown) return;
        base.Close();
        current?.OnWindowClosed?.Invoke();
    }
}

public class UIVendorWindowData : LazyWidgetDataBase
{
    /// <summary>The vendor's world object.</summary>
    public WgoData Vendor { get; set; }

    /// <summary>Runs once the shop window has closed.</summary>
    public Action OnWindowClosed { get; set; }
}

/// <summary>Whether a gamepad item holds the focus of the navigation controller above it.</summary>
internal static class UIFocus
{
    internal static bool Has(GamepadNavigationItem item)
    {
        if (item == null) return false;
        for (Transform at = item.transform; at != null; at = at.parent)
        {
            GamepadNavigationController controller = at.GetComponent<GamepadNavigationController>();
            if (controller != null) return controller.FocusedItem == item;
        }

        return false;
    }
}

// Stand-in for the game's UI outside its windows: game keys and their icons, gamepad navigation,
// the world bubbles and their widgets, the HUD, the cinematic bars, speech bubbles, notifications,
// pooled UI elements, tooltips and the widget data classes, plus the offline Steam calls. Nothing
// is drawn: each part keeps what it shows as plain state and child objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Finds or makes the named child objects and components the UI parts are built from.</summary>
internal static class UIParts
{
    /// <summary>The child at a slash-separated path under root, each missing step made as a UI object.</summary>
    internal static Transform Path(Transform root, string path)
    {
        Transform at = root;
        foreach (string name in path.Split('/'))
        {
            Transform next = at.Find(name);
            if (next == null)
            {
                next = new GameObject(name, typeof(RectTransform)).transform;
                next.SetParent(at, false);
            }

            at = next;
        }

        return at;
    }

    /// <summary>The component of type T at a path under root, added where missing.</summary>
    internal static T Part<T>(Transform root, string path) where T : class => Get<T>(Path(root, path).gameObject);

    /// <summary>A text label at a path under root, written in one of the game's text styles.</summary>
    internal static TextMeshProUGUI Label(Transform root, string path)
    {
        GameObject host = Path(root, path).gameObject;
        Get<TextStyleComponent>(host).CurrentTextStyle ??= new TextStyle();
        return Get<TextMeshProUGUI>(host);
    }

    /// <summary>A button at a path under root, with the gamepad item and the localized text label the game's buttons carry.</summary>
    internal static LazyButton Button(Transform root, string path)
    {
        GameObject host = Path(root, path).gameObject;
        Get<GamepadNavigationItem>(host);
        Get<LocalizedLabel>(Label(host.transform, "Content/Text").gameObject);
        return Get<LazyButton>(host);
    }

    /// <summary>
    /// The component of type T on the object, added when it has none. It is added by type, so any
    /// engine or game component can be asked for.
    /// </summary>
    internal static T Get<T>(GameObject host) where T : class =>
        host.GetComponent<T>() ?? (T)(object)host.AddComponent(typeof(T));

    /// <summary>A new T: a component on an object of its own, or a plain instance.</summary>
    internal static T Make<T>() where T : class
    {
        if (typeof(Component).IsAssignableFrom(typeof(T)))
        {
            return (T)(object)new GameObject(typeof(T).Name).AddComponent(typeof(T));
        }

        return (T)Activator.CreateInstance(typeof(T), true);
    }
}

/// <summary>A key of the game's input, the same for keyboard and gamepad.</summary>
public sealed class GameKey
{
    public static readonly GameKey None = new GameKey(nameof(None));
    public static readonly GameKey Up = new GameKey(nameof(Up));
    public static readonly GameKey Down = new GameKey(nameof(Down));
    public static readonly GameKey Left = new GameKey(nameof(Left));
    public static readonly GameKey Right = new GameKey(nameof(Right));
    public static readonly GameKey DpadUp = new GameKey(nameof(DpadUp));
    public static readonly GameKey DpadDown = new GameKey(nameof(DpadDown));
    public static readonly GameKey DpadLeft = new GameKey(nameof(DpadLeft));
    public static readonly GameKey DpadRight = new GameKey(nameof(DpadRight));
    public static readonly GameKey Select = new GameKey(nameof(Select));
    public static readonly GameKey Back = new GameKey(nameof(Back));
    public static readonly GameKey Action = new GameKey(nameof(Action));
    public static readonly GameKey Interaction = new GameKey(nameof(Interaction));
    public static readonly GameKey SaveImport = new GameKey(nameof(SaveImport));
    public static readonly GameKey PrevTab = new GameKey(nameof(PrevTab));
    public static readonly GameKey NextTab = new GameKey(nameof(NextTab));
    public static readonly GameKey PrevSubTab = new GameKey(nameof(PrevSubTab));
    public static readonly GameKey NextSubTab = new GameKey(nameof(NextSubTab));

    private GameKey(string name) => Name = name;

    public string Name { get; }

    public override string ToString() => Name;
}

/// <summary>A direction of gamepad navigation.</summary>
public enum GUIDirection
{
    Up,
    Down,
    Left,
    Right,
}

/// <summary>The icons of the game keys, as the id of the icon written into a text.</summary>
public static class ControllerIconLibrary
{
    /// <summary>
    /// The icon id of a key, "[pad_Select]" on a gamepad or "[key_Select]" on the keyboard, with a
    /// space after it when <paramref name="addSpace"/> is set. Without a device given, the one in
    /// use is taken.
    /// </summary>
    public static string GetIconId(GameKey key, bool? gamepad = null, bool addSpace = true)
    {
        string device = (gamepad ?? LazyInput.IsGamepadActive) ? "pad_" : "key_";
        string icon = "[" + device + (key?.Name ?? GameKey.None.Name) + "]";
        return addSpace ? icon + " " : icon;
    }
}

/// <summary>
/// Moves the gamepad focus between the navigation items of a window, and selects the focused one.
/// </summary>
public class GamepadNavigationController : MonoBehaviour
{
    private List<GamepadNavigationItem> selectableItems = new List<GamepadNavigationItem>();

    /// <summary>Whether moving up from the first item goes to the last, and down from the last to the first.</summary>
    public bool loopVerticalNavigation = true;

    public GamepadNavigationItem FocusedItem { get; private set; }

    /// <summary>
    /// Lists the items again: the given ones, or every enabled item under the controller. The
    /// given focus is taken; otherwise a focus no longer listed is dropped and one still listed
    /// is kept, whatever the first argument says.
    /// </summary>
    public void ReinitItems(bool ignored = false, List<GamepadNavigationItem> items = null,
        GamepadNavigationItem focus = null)
    {
        selectableItems = items != null
            ? items.ToList()
            : GetComponentsInChildren<GamepadNavigationItem>().Where(item => item.enabled).ToList();
        if (focus != null)
        {
            SetFocusedItem(focus);
        }
        else if (FocusedItem != null && !selectableItems.Contains(FocusedItem))
        {
            SetFocusedItem(null);
        }
    }

    public void SetFocusedItem(GamepadNavigationItem item)
    {
        if (item == FocusedItem) return;
        FocusedItem = item;
        foreach (ILazyWindow window in gameObject.GetComponents<ILazyWindow>())
        {
            window.FocusMoved(item);
        }
    }

    public void FocusOnFirstActive() => SetFocusedItem(FirstActive());

    /// <summary>Selects the focused item, as the confirm button does.</summary>
    public void SelectFocusedItem()
    {
        if (Usable(FocusedItem)) FocusedItem.Select();
    }

    /// <summary>
    /// Moves the focus one step: to the item the focused one names for that direction, else to
    /// the item before (up, left) or after (down, right) it in the list.
    /// </summary>
    public void Navigate(GUIDirection direction)
    {
        GamepadNavigationItem from = FocusedItem;
        if (!Usable(from))
        {
            FocusOnFirstActive();
            return;
        }

        if (from.TryGetCustomDirectionItem(direction, out GamepadNavigationItem target))
        {
            if (Usable(target)) SetFocusedItem(target);
            return;
        }

        List<GamepadNavigationItem> items = selectableItems.Where(Usable).ToList();
        int index = items.IndexOf(from);
        if (index < 0)
        {
            FocusOnFirstActive();
            return;
        }

        int next = index + (direction == GUIDirection.Up || direction == GUIDirection.Left ? -1 : 1);
        if (next < 0 || next >= items.Count)
        {
            bool vertical = direction == GUIDirection.Up || direction == GUIDirection.Down;
            if (!vertical || !loopVerticalNavigation) return;
            next = (next + items.Count) % items.Count;
        }

        SetFocusedItem(items[next]);
    }

    /// <summary>The first listed item that can take the focus, or the first under the controller.</summary>
    internal GamepadNavigationItem FirstActive() =>
        selectableItems.FirstOrDefault(Usable) ??
        GetComponentsInChildren<GamepadNavigationItem>().FirstOrDefault(Usable);

    private static bool Usable(GamepadNavigationItem item) => item != null && item.Active && item.isActiveAndEnabled;
}

/// <summary>Something the gamepad focus can rest on.</summary>
public class GamepadNavigationItem : MonoBehaviour
{
    private readonly Dictionary<GUIDirection, GamepadNavigationItem> customDirections =
        new Dictionary<GUIDirection, GamepadNavigationItem>();

    /// <summary>The navigation group; a window's own items are in group 0.</summary>
    public int group;

    /// <summary>Raised when the focused item is selected.</summary>
    public UnityEvent OnSelect = new UnityEvent();

    /// <summary>Whether the item takes part in navigation.</summary>
    public bool Active { get; set; } = true;

    /// <summary>The box the focus frame is drawn around: the item's own.</summary>
    public RectTransform FocusRectTransform => GetComponent<RectTransform>();

    /// <summary>What the game's own parts run when the item is selected.</summary>
    internal Action Selected { get; set; }

    /// <summary>
    /// Names the item the focus goes to for a direction; <paramref name="mutual"/> also points
    /// that item back here for the opposite direction.
    /// </summary>
    public void SetCustomDirectionItem(GUIDirection direction, GamepadNavigationItem item, bool mutual)
    {
        customDirections[direction] = item;
        if (mutual && item != null && item != this) item.customDirections[Opposite(direction)] = this;
    }

    /// <summary>Lets go of the focus when this item holds it.</summary>
    public void Unfocus()
    {
        for (Transform at = transform; at != null; at = at.parent)
        {
            GamepadNavigationController controller = at.GetComponent<GamepadNavigationController>();
            if (controller != null && controller.FocusedItem == this)
            {
                controller.SetFocusedItem(null);
                return;
            }
        }
    }

    internal bool TryGetCustomDirectionItem(GUIDirection direction, out GamepadNavigationItem item) =>
        customDirections.TryGetValue(direction, out item);

    /// <summary>
    /// Runs what selecting the item does: the game's own parts run theirs, then OnSelect's
    /// listeners, then the click of an interactable button on this object that handed its
    /// callbacks to this item.
    /// </summary>
    internal void Select()
    {
        Selected?.Invoke();
        OnSelect.Invoke();
        if (GetComponent<LazyButton>() is { PressedByNavigationItem: true, interactable: true } button) button.onClick.Invoke();
    }

    private static GUIDirection Opposite(GUIDirection direction) => direction switch
    {
        GUIDirection.Up => GUIDirection.Down,
        GUIDirection.Down => GUIDirection.Up,
        GUIDirection.Left => GUIDirection.Right,
        _ => GUIDirection.Left,
    };
}

/// <summary>Something the world bubbles can be drawn over.</summary>
public interface IBubbleDrawable
{
    SGuid BubbleDrawableUniqueId { get; }

    List<LazyWidgetDataBase> BubbleDrawableWidgets { get; }

    Vector3 BubbleDrawablePosition { get; }
}

/// <summary>The bubbles over things in the world, one for each thing displayed.</summary>
public class UIObjectBubbleManager : MonoBehaviour
{
    private readonly Dictionary<SGuid, UIObjectBubble> bubbles = new Dictionary<SGuid, UIObjectBubble>();

    public static UIObjectBubbleManager Instance { get; private set; }

    private void Awake() => Instance = this;

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>Draws the thing's bubble from its widgets; a thing with no widgets has its bubble taken down.</summary>
    public void Display(IBubbleDrawable drawable)
    {
        List<LazyWidgetDataBase> widgets = drawable.BubbleDrawableWidgets;
        if (widgets == null || widgets.Count == 0)
        {
            Hide(drawable);
            return;
        }

        SGuid id = drawable.BubbleDrawableUniqueId;
        if (!bubbles.TryGetValue(id, out UIObjectBubble bubble) || bubble == null)
        {
            var host = new GameObject(nameof(UIObjectBubble), typeof(RectTransform));
            host.transform.SetParent(transform, false);
            bubble = host.AddComponent<UIObjectBubble>();
            bubbles[id] = bubble;
        }

        bubble.Draw(drawable.BubbleDrawablePosition, widgets);
    }

    public void Hide(IBubbleDrawable drawable)
    {
        SGuid id = drawable.BubbleDrawableUniqueId;
        if (!bubbles.TryGetValue(id, out UIObjectBubble bubble)) return;
        bubbles.Remove(id);
        if (bubble != null)
        {
            bubble.Clear();
            UnityEngine.Object.Destroy(bubble.gameObject);
        }
    }

    public bool TryGetDisplayedBubble(SGuid id, out UIObjectBubble bubble) =>
        bubbles.TryGetValue(id, out bubble) && bubble != null;
}

/// <summary>One bubble in the world: its widgets, drawn from their data, at a place.</summary>
public class UIObjectBubble : MonoBehaviour
{
    private readonly List<MonoBehaviour> widgets = new List<MonoBehaviour>();

    internal void Draw(Vector3 position, List<LazyWidgetDataBase> data)
    {
        Clear();
        transform.position = position;
        foreach (LazyWidgetDataBase widget in data)
        {
            switch (widget)
            {
                case UIWorkbenchAdditionWorldIconWidgetData icon:
                    var iconWidget = UIPrefabsPooler.Instance.GetElementFromPool<UIWorkbenchAdditionWorldIconWidget>(transform);
                    iconWidget.Draw(icon);
                    widgets.Add(iconWidget);
                    break;
                case UIQualityTooltipWidgetData label:
                    var labelWidget = UIPrefabsPooler.Instance.GetElementFromPool<UIQualityTooltipWidget>(transform);
                    labelWidget.Draw(label);
                    widgets.Add(labelWidget);
                    break;
            }
        }
    }

    /// <summary>Gives the drawn widgets back to the pool.</summary>
    internal void Clear()
    {
        foreach (MonoBehaviour widget in widgets.Where(widget => widget != null))
        {
            UIPrefabsPooler.Instance.ReleaseElementToPool(widget);
        }

        widgets.Clear();
    }
}

/// <summary>The icon over a workbench addition in the world.</summary>
public class UIWorkbenchAdditionWorldIconWidget : MonoBehaviour
{
    private UIWorkbenchAdditionWorldIconWidgetData data;
    private Image icon;
    private GameObject iconObject;

    private void Awake()
    {
        iconObject = UIParts.Path(transform, "Icon").gameObject;
        icon = UIParts.Get<Image>(iconObject);
    }

    internal void Draw(UIWorkbenchAdditionWorldIconWidgetData data)
    {
        this.data = data;
        Redraw();
    }

    /// <summary>Draws the icon again from the data: shown while the data is active.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Redraw()
    {
        iconObject.SetActive(data != null && data.IsActive);
    }
}

public class UIWorkbenchAdditionWorldIconWidgetData : LazyWidgetDataBase
{
    public UIWorkbenchAdditionWorldIconWidgetData(string iconId, bool isActive)
        : this(iconId, isActive, true, null)
    {
    }

    public UIWorkbenchAdditionWorldIconWidgetData(string iconId, bool isActive, bool withBackground, string countText)
    {
        IconId = iconId;
        IsActive = isActive;
        WithBackground = withBackground;
        CountText = countText;
    }

    public string IconId { get; }

    /// <summary>Whether the icon is shown as available rather than crossed out.</summary>
    public bool IsActive { get; }

    public bool WithBackground { get; }

    public string CountText { get; }
}

/// <summary>A line of text in a world bubble, with an optional icon before it.</summary>
public class UIQualityTooltipWidget : MonoBehaviour
{
    private UIQualityTooltipWidgetData data;
    private TextMeshProUGUI iconLabel;
    private TextMeshProUGUI label;

    private void Awake()
    {
        iconLabel = UIParts.Part<TextMeshProUGUI>(transform, "IconLabel");
        label = UIParts.Label(transform, "Label");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Draw(UIQualityTooltipWidgetData data)
    {
        this.data = data;
        iconLabel.text = data.IconName;
        label.text = data.Text;
        gameObject.SetActive(true);
    }
}

public class UIQualityTooltipWidgetData : LazyWidgetDataBase
{
    public UIQualityTooltipWidgetData(string iconName, string text)
    {
        IconName = iconName;
        Text = text;
    }

    public string IconName { get; }

    public string Text { get; }
}

/// <summary>The hint of what the keys do, shown over something the player can use.</summary>
public class UIInteractionHintWidgetData : LazyWidgetDataBase
{
    public UIInteractionHintWidgetData(List<UIInteractionHintRowWidgetData> rows) => Rows = rows;

    public List<UIInteractionHintRowWidgetData> Rows { get; }
}

public class UIInteractionHintRowWidgetData : LazyWidgetDataBase
{
    public UIInteractionHintRowWidgetData(InteractionInfo info) => Info = info;

    public InteractionInfo Info { get; }
}

/// <summary>The magnifying-glass mark over something with work to do, with a pointer when it is off screen.</summary>
public class UIMagnifyingGlassWidget : MonoBehaviour
{
    public Image iconImage;
    public Image pointerImage;

    private Sprite originalIconSprite;
    private Vector2 originalIconSize;
    private UIMagnifyingGlassWidgetData data;
    private GameObject pointer;

    private void Awake()
    {
        iconImage = UIParts.Part<Image>(transform, "Icon");
        pointer = UIParts.Path(transform, "Pointer").gameObject;
        pointerImage = UIParts.Get<Image>(pointer);
    }

    /// <summary>Shows the mark for its data; the pointer only while the target is off screen.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Draw(UIMagnifyingGlassWidgetData data)
    {
        this.data = data;
        gameObject.SetActive(true);
        pointer.SetActive(data.IsOutOfScreen);
    }
}

public class UIMagnifyingGlassWidgetData : LazyWidgetDataBase
{
    public UIMagnifyingGlassWidgetData(SGuid uniqueId, bool isOutOfScreen)
    {
        UniqueId = uniqueId;
        IsOutOfScreen = isOutOfScreen;
    }

    public SGuid UniqueId { get; }

    public bool IsOutOfScreen { get; }
}

/// <summary>The in-game HUD: it follows which world objects have work to show.</summary>
public class HUD : MonoBehaviour
{
    private readonly HashSet<WgoData> marked = new HashSet<WgoData>();

    /// <summary>
    /// Whether the object has a work interaction to mark. The stand-in HUD knows no interaction
    /// events of its own, so only what is added to this answer marks an object.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool HasWorkInteractionEvent(WgoData wgoData) => false;

    /// <summary>Marks or unmarks an object after its interaction events changed.</summary>
    private void HandleInteractionEventChangedAndRedraw(WgoData wgoData)
    {
        if (wgoData == null) return;
        if (HasWorkInteractionEvent(wgoData)) marked.Add(wgoData);
        else marked.Remove(wgoData);
    }
}

/// <summary>The black bars of a cinematic scene. They start hidden.</summary>
public class UICinematic : MonoBehaviour
{
    private bool isAnimatingDisabling;

    private void Awake() => gameObject.SetActive(false);

    /// <summary>Raises the bars; <paramref name="onShown"/> runs once they are up.</summary>
    public void EnableCinematic(Action onShown, bool instant)
    {
        isAnimatingDisabling = false;
        gameObject.SetActive(true);
        onShown?.Invoke();
    }

    /// <summary>Lowers the bars; <paramref name="onHidden"/> runs once they are gone.</summary>
    public void DisableCinematic(Action onHidden, bool instant)
    {
        isAnimatingDisabling = true;
        gameObject.SetActive(false);
        isAnimatingDisabling = false;
        onHidden?.Invoke();
    }
}

/// <summary>The kinds of speech bubble.</summary>
public enum SpeechBubbleType
{
    Normal,
}

/// <summary>A speech bubble over a character; the shown ones are kept by their owner's hash.</summary>
public class UISpeechBubble : UIBasicBubble
{
    public static readonly Dictionary<int, UISpeechBubble> activeBubbles = new Dictionary<int, UISpeechBubble>();

    /// <summary>Whether the player may skip the bubble.</summary>
    public bool canSkipBubble = true;

    /// <summary>The line the bubble shows.</summary>
    public PhraseData phrase;

    private float shownFor;
    private bool closed;

    /// <summary>The player skips the line, when it may be skipped.</summary>
    public void Skip()
    {
        if (canSkipBubble) Close(phrase.onSkipped ?? phrase.onEnded);
    }

    /// <summary>The bubble shows for its duration, or, with none, a second and a moment per letter.</summary>
    private void Update()
    {
        shownFor += Time.deltaTime;
        if (shownFor >= (phrase.duration > 0f ? phrase.duration : 1f + 0.05f * (phrase.text?.Length ?? 0))) Close(phrase.onEnded);
    }

    private void Close(Action then)
    {
        if (closed) return;
        closed = true;
        Destroy(gameObject);
        then?.Invoke();
    }

    /// <summary>A bubble gone with its scene is no longer shown.</summary>
    private void OnDestroy()
    {
        int key = phrase?.speaker?.GetHashCode() ?? 0;
        if (activeBubbles.TryGetValue(key, out UISpeechBubble shown) && shown == this) activeBubbles.Remove(key);
    }
}

/// <summary>Shows speech bubbles over the world's characters.</summary>
public static class Bubble
{
    /// <summary>Shows the phrase over its speaker, as the speaker's active bubble.</summary>
    public static void Talk(PhraseData phrase)
    {
        UISpeechBubble bubble = new GameObject("SpeechBubble").AddComponent<UISpeechBubble>();
        bubble.phrase = phrase;
        UISpeechBubble.activeBubbles[phrase.speaker?.GetHashCode() ?? 0] = bubble;
    }
}

/// <summary>One answer the player can pick in a dialogue.</summary>
public class UIMultiAnswerOption : MonoBehaviour
{
    private string text = "";
    private Color color = Color.white;

    /// <summary>Shows the answer with its words.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show(string answerText)
    {
        text = answerText;
        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ChangeColor(Color color) => this.color = color;
}

/// <summary>An answer offered in a dialogue: its words, whether the player meets what it asks, and the rewards it shows.</summary>
public class UIMultiAnswerOptionData
{
    public UIMultiAnswerOptionData(string text, bool isAvailable, GameRes rewards)
    {
        Text = text;
        IsAvailable = isAvailable;
        Rewards = rewards;
    }

    public string Text { get; }

    public bool IsAvailable { get; }

    public GameRes Rewards { get; }
}

/// <summary>The answers of a dialogue the player picks one of; an answer whose asks are unmet is greyed and cannot be picked.</summary>
public class UIMultiAnswer : MonoBehaviour
{
    private readonly List<UIMultiAnswerOption> options = new List<UIMultiAnswerOption>();
    private List<UIMultiAnswerOptionData> answers = new List<UIMultiAnswerOptionData>();
    private Action<int> picked;

    /// <summary>Whether answers are up to pick from.</summary>
    public bool IsShown => picked != null;

    public IReadOnlyList<UIMultiAnswerOptionData> Answers => answers;

    public void Show(List<UIMultiAnswerOptionData> answers, Action<int> onPicked)
    {
        this.answers = answers;
        picked = onPicked;
        foreach (UIMultiAnswerOption option in options) UIPrefabsPooler.Instance.ReleaseElementToPool(option);
        options.Clear();
        foreach (UIMultiAnswerOptionData answer in answers)
        {
            UIMultiAnswerOption option = UIPrefabsPooler.Instance.GetElementFromPool<UIMultiAnswerOption>(transform);
            options.Add(option);
            option.Show(answer.Text);
            if (!answer.IsAvailable) option.ChangeColor(Color.gray);
        }
    }

    /// <summary>The player picks the answer at <paramref name="index"/>.</summary>
    public void Pick(int index)
    {
        if (picked == null || !answers[index].IsAvailable) return;
        Action<int> then = picked;
        picked = null;
        then(index);
    }
}

/// <summary>The short notifications at the edge of the screen; each one shown is kept in the words of its language token.</summary>
public class UINotificator : LazySingleton<UINotificator>
{
    private readonly List<string> shown = new List<string>();

    public void ShowSimpleTextNotification(string text) => shown.Add(LLBase.L(text));
}

/// <summary>Keeps UI elements for reuse.</summary>
public class UIPrefabsPooler : MonoBehaviour
{
    private static UIPrefabsPooler instance;

    private readonly Dictionary<Type, Stack<MonoBehaviour>> pools = new Dictionary<Type, Stack<MonoBehaviour>>();

    public static UIPrefabsPooler Instance
    {
        get
        {
            if (instance == null) instance = new GameObject(nameof(UIPrefabsPooler)).AddComponent<UIPrefabsPooler>();
            return instance;
        }
    }

    /// <summary>An element of type T under <paramref name="parent"/>: a kept one, or a new one.</summary>
    public T GetElementFromPool<T>(Transform parent) where T : MonoBehaviour
    {
        T element = null;
        if (pools.TryGetValue(typeof(T), out Stack<MonoBehaviour> pool))
        {
            while (element == null && pool.Count > 0) element = (T)pool.Pop();
        }

        if (element == null)
        {
            element = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
        }

        element.transform.SetParent(parent, false);
        element.gameObject.SetActive(true);
        return element;
    }

    /// <summary>Takes an element back: it is hidden and kept for the next one asked for.</summary>
    public void ReleaseElementToPool<T>(T element) where T : MonoBehaviour
    {
        if (element == null) return;
        element.gameObject.SetActive(false);
        element.transform.SetParent(transform, false);
        if (!pools.TryGetValue(element.GetType(), out Stack<MonoBehaviour> pool))
        {
            pools[element.GetType()] = pool = new Stack<MonoBehaviour>();
        }

        pool.Push(element);
    }
}

/// <summary>The tooltip that follows the mouse over a part of the UI.</summary>
public class UIMouseTooltip : MonoBehaviour
{
    /// <summary>The language token of the tooltip's words.</summary>
    public string langToken = "";

    /// <summary>Gives the object a tooltip with the token's words.</summary>
    public static void Attach(GameObject target, string token) => UIParts.Get<UIMouseTooltip>(target).langToken = token;
}

/// <summary>An element of a scroll list, drawn from its data.</summary>
public class LazyScrollableElement : MonoBehaviour
{
    public LazyWidgetDataBase Data { get; set; }
}

/// <summary>A quest in the quest tree.</summary>
public class QuestTreeElementWidgetData : LazyWidgetDataBase
{
    public QuestData questData;
}

/// <summary>What a linked entity row stands for.</summary>
public enum LinkedEntityType
{
    Item,
    Craft,
    Blueprint,
    AlchemyFormula,
    TownBuilding,
    Perk,
}

/// <summary>A row that links to an item, craft, building, formula or perk, as under a tech.</summary>
public class LinkedEntityWidgetData : LazyWidgetDataBase
{
    private static readonly Dictionary<string, LinkedEntityType> kinds = new Dictionary<string, LinkedEntityType>
    {
        ["ItemDef"] = LinkedEntityType.Item,
        ["CraftDef"] = LinkedEntityType.Craft,
        ["BuildingDef"] = LinkedEntityType.Blueprint,
        ["AlchemyFormulaDef"] = LinkedEntityType.AlchemyFormula,
        ["TownBuildingDef"] = LinkedEntityType.TownBuilding,
        ["PerkDef"] = LinkedEntityType.Perk,
    };

    /// <summary>A row for a definition; its kind follows from the definition's type.</summary>
    public LinkedEntityWidgetData(object entity, object source, int count = 1, bool showCount = true)
    {
        Entity = entity;
        Source = source;
        Count = count;
        ShowCount = showCount;
        LinkedEntityType = entity != null && kinds.TryGetValue(entity.GetType().Name, out LinkedEntityType kind)
            ? kind
            : LinkedEntityType.Item;
    }

    public object Entity { get; }

    public object Source { get; }

    public int Count { get; }

    public bool ShowCount { get; }

    public LinkedEntityType LinkedEntityType { get; }

    public bool NotShowStudyWidgetInItemTooltips { get; set; }

    public bool ShowCraftedAtFromCraftDefInsteadOfItem { get; set; }
}

/// <summary>The game's sprites, by name.</summary>
public class EasySpritesCollection : LazySingletonSO<EasySpritesCollection>
{
    public readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public bool HasSprite(string name) => name != null && sprites.ContainsKey(name);

    public Sprite GetSprite(string name) => name != null && sprites.TryGetValue(name, out Sprite sprite) ? sprite : null;
}

/// <summary>The Steam client; offline here, so it never starts.</summary>
public static class SteamManager
{
    public static bool Initialized => false;
}

namespace Steamworks
{
    public static class SteamFriends
    {
        /// <summary>Opens a web page in the Steam overlay; offline there is no overlay to open it in.</summary>
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
        }
    }

    public static class SteamUtils
    {
        /// <summary>Offline the Steam overlay is never on.</summary>
        public static bool IsOverlayEnabled() => false;
    }
}

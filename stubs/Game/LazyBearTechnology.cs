// Stand-in for the game's UI and input library (namespace LazyBearTechnology): key input held as
// plain state that a host or test sets, the UI root that finds or makes windows, the window base
// with its open/close cycle and gamepad keys, buttons, key tips, text styles, labels and
// singletons. Nothing is drawn; what a window shows lives in its child objects and fields.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace LazyBearTechnology
{
    /// <summary>
    /// The game's key input. Keys are held as plain state: a host or test presses and releases
    /// them, and the game and plug-ins ask which keys are down.
    /// </summary>
    public class LazyInput
    {
        private static LazyInput instance = new LazyInput();

        /// <summary>The gamepad, with its sticks.</summary>
        public static GamepadController gamepad = new GamepadController();

        private static bool inputActive = true;

        // The keys that went down in pressedFrame, and the keys held.
        private List<GameKey> pressedKeys = new List<GameKey>();
        private List<GameKey> holdedKeys = new List<GameKey>();
        private int pressedFrame = -1;

        /// <summary>Whether the last input came from a gamepad.</summary>
        public static bool IsGamepadActive { get; set; }

        /// <summary>
        /// Presses a key: it counts as down now and through the next frame, and as held until it
        /// is released.
        /// </summary>
        public static void PressKey(GameKey key)
        {
            LazyInput input = instance;
            if (input == null) return;
            if (input.pressedFrame != Time.frameCount)
            {
                input.pressedKeys.Clear();
                input.pressedFrame = Time.frameCount;
            }

            if (!input.pressedKeys.Contains(key)) input.pressedKeys.Add(key);
            if (!input.holdedKeys.Contains(key)) input.holdedKeys.Add(key);
        }

        /// <summary>Lets go of a held key.</summary>
        public static void ReleaseKey(GameKey key) => instance?.holdedKeys.Remove(key);

        public static bool IsInputActive() => inputActive;

        public static void SetInputActivity(bool active) => inputActive = active;

        /// <summary>Whether the key went down this frame; never while input is off.</summary>
        public static bool GetKeyDown(GameKey key) => inputActive && IsPressed(key);

        /// <summary>Whether the key is held; never while input is off.</summary>
        public static bool GetKey(GameKey key) => inputActive && instance != null && instance.holdedKeys.Contains(key);

        // A press counts in the frame it was made in and in the frame stepped after it.
        internal static bool IsPressed(GameKey key) =>
            instance != null && Time.frameCount <= instance.pressedFrame + 1 && instance.pressedKeys.Contains(key);

        internal static bool AnyPressed(Func<GameKey, bool> which) =>
            instance != null && Time.frameCount <= instance.pressedFrame + 1 && instance.pressedKeys.Any(which);
    }

    /// <summary>The gamepad: its player handle and its two sticks.</summary>
    public class GamepadController
    {
        /// <summary>The device's player handle; the sticks read from it.</summary>
        public object rewiredPlayer = new object();

        public Stick stick = new Stick();

        public Stick rightStick = new Stick();

        /// <summary>Whether a gamepad button other than a stick direction went down this frame.</summary>
        public bool AnyKeyDownExceptSticks() =>
            LazyInput.IsGamepadActive && LazyInput.AnyPressed(key =>
                key != GameKey.Up && key != GameKey.Down && key != GameKey.Left && key != GameKey.Right);
    }

    /// <summary>One gamepad stick.</summary>
    public class Stick
    {
        private const float DeadZone = 0.5f;

        /// <summary>Where the stick points, each axis from -1 to 1.</summary>
        public Vector2 Direction { get; set; }

        public bool HasDirection => Direction.magnitude > DeadZone;

        // There is no device to read: the stick keeps the direction the host gave it.
        private void Update(object player)
        {
        }
    }

    /// <summary>
    /// The root of the game's UI. Once it is up, windows and panels are found under it, or made
    /// there the first time they are asked for.
    /// </summary>
    public static class LazyUI
    {
        private static GameObject root;

        private static readonly Dictionary<Type, MonoBehaviour> parts = new Dictionary<Type, MonoBehaviour>();

        public static bool IsInitialized => root != null;

        /// <summary>Brings the UI up: its root canvas, the HUD and the world bubbles.</summary>
        public static void Init()
        {
            if (IsInitialized) return;
            parts.Clear();
            root = new GameObject(nameof(LazyUI), typeof(RectTransform));
            ((RectTransform)root.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            UIParts.Get<Canvas>(root);
            UIParts.Get<UnityEngine.EventSystems.EventSystem>(root);
            UnityEngine.Object.DontDestroyOnLoad(root);
            Get<HUD>();
            Get<UIObjectBubbleManager>();
        }

        /// <summary>The window of this type, made and initialised closed the first time; null before the UI is up.</summary>
        public static T GetWindow<T>() where T : MonoBehaviour
        {
            if (!IsInitialized) return null;
            if (Find<T>() is { } found) return found;
            T window = Make<T>();
            if (window is ILazyWindow lazy)
            {
                lazy.Init();
                lazy.Hide();
            }

            return window;
        }

        /// <summary>The panel of this type, made the first time; null before the UI is up.</summary>
        public static T Get<T>() where T : MonoBehaviour
        {
            if (!IsInitialized) return null;
            return Find<T>() ?? Make<T>();
        }

        private static T Find<T>() where T : MonoBehaviour
        {
            if (parts.TryGetValue(typeof(T), out MonoBehaviour part) && part != null) return (T)part;
            return null;
        }

        private static T Make<T>() where T : MonoBehaviour
        {
            var host = new GameObject(typeof(T).Name, typeof(RectTransform));
            host.transform.SetParent(root.transform, false);
            T part = host.AddComponent<T>();
            parts[typeof(T)] = part;
            return part;
        }
    }

    public static class LazyUIExtensions
    {
        /// <summary>
        /// Sizes the object to its content once and turns its fitters off. The stand-in lays
        /// nothing out, so there is no size to take.
        /// </summary>
        public static void RefreshContentFitterAndDisable(this RectTransform rectTransform)
        {
        }
    }

    /// <summary>What LazyUI needs of a window it has made.</summary>
    internal interface ILazyWindow
    {
        void Init();

        void Hide();

        /// <summary>Told by the window's navigation controller when its focus moves.</summary>
        void FocusMoved(GamepadNavigationItem item);
    }

    /// <summary>
    /// A window of the game: opened with its data, closed by its close button or the back key.
    /// While it is shown, each game key it answers runs its handler.
    /// </summary>
    public class LazyWindow<T> : MonoBehaviour, ILazyWindow where T : LazyWidgetDataBase
    {
        protected LazyButton closeButton;

        protected LazyButtonTipsStr lazyButtonTips;

        private T data;
        private Action<T> onClosed;
        private Dictionary<GameKey, Func<bool>> gameKeyDelegates;
        private bool gamepadWasActive;

        public bool IsShown { get; private set; }

        protected GamepadNavigationController GamepadNavigationController { get; private set; }

        private void Awake()
        {
            BuildParts();
            closeButton.onClick.AddListener(Close);
            GamepadNavigationController = UIParts.Get<GamepadNavigationController>(gameObject);
        }

        /// <summary>
        /// Every window is laid out on the game's generic window: a frame with its header and close
        /// button over a content group, and the button tips under it. Parts already there (a copied
        /// window) are kept.
        /// </summary>
        internal virtual void BuildParts()
        {
            UIParts.Label(transform, "GenericWIndowLayout/Frame/HeaderGroup/Header");
            UIParts.Part<LocalizedLabel>(transform, "GenericWIndowLayout/Frame/HeaderGroup/Header");
            UIParts.Part<UnityEngine.UI.Image>(transform, "GenericWIndowLayout/Frame/HeaderGroup/Background");
            UIParts.Part<UnityEngine.UI.Image>(transform, "GenericWIndowLayout/Frame/HeaderGroup/DecorCommonLeft");
            UIParts.Part<UnityEngine.UI.Image>(transform, "GenericWIndowLayout/Frame/HeaderGroup/DecorCommonRight");
            UIParts.Part<UnityEngine.UI.Image>(transform, "GenericWIndowLayout/Frame/BackMask");
            closeButton = UIParts.Part<LazyButton>(transform, "GenericWIndowLayout/Frame/CloseButton");
            UIParts.Part<UnityEngine.UI.VerticalLayoutGroup>(transform, "GenericWIndowLayout");
            UIParts.Part<UnityEngine.UI.VerticalLayoutGroup>(transform, "GenericWIndowLayout/Content");
            Transform tips = UIParts.Path(transform, "GenericWIndowLayout/Content/Gamepad/ButtonContent/ButtonTipsStr");
            UIParts.Get<TextMeshProUGUI>(tips.gameObject);
            lazyButtonTips = UIParts.Get<LazyButtonTipsStr>(tips.gameObject);
        }

        /// <summary>Readies the window after it is made: the game keys it answers are gathered.</summary>
        public virtual void Init()
        {
            gameKeyDelegates = GetGameKeyDelegates();
        }

        /// <summary>Shows the window with its data.</summary>
        public virtual void Open(T data)
        {
            this.data = data;
            IsShown = true;
            gameObject.SetActive(true);
            gamepadWasActive = LazyInput.IsGamepadActive;
            GamepadNavigationController.ReinitItems();
            PrintTips();
            if (LazyInput.IsGamepadActive && GetFocusedNavigationItem() is { } focus)
            {
                GamepadNavigationController.SetFocusedItem(focus);
            }
        }

        /// <summary>Shows the window; <paramref name="onClosed"/> runs with the data when it closes.</summary>
        public void Open(T data, Action<T> onClosed)
        {
            Open(data);
            if (IsShown) this.onClosed = onClosed;
        }

        /// <summary>Hides the window and runs the closed callback it was opened with.</summary>
        public virtual void Close()
        {
            if (!IsShown) return;
            Action<T> closed = onClosed;
            onClosed = null;
            Hide();
            closed?.Invoke(data);
        }

        /// <summary>Hides the window without running its closed callback.</summary>
        public void CloseWithoutCallback()
        {
            onClosed = null;
            Hide();
        }

        void ILazyWindow.Hide() => Hide();

        void ILazyWindow.FocusMoved(GamepadNavigationItem item) => OnFocusedItemChanged(item);

        private void Hide()
        {
            IsShown = false;
            GamepadNavigationController?.SetFocusedItem(null);
            gameObject.SetActive(false);
        }

        /// <summary>The back key closes the window; true when the press was handled.</summary>
        protected virtual bool OnPressedBack()
        {
            Close();
            return true;
        }

        /// <summary>Prints the window's key tips: the back key.</summary>
        protected virtual void PrintTips()
        {
            if (lazyButtonTips != null) lazyButtonTips.Print(new[] { LazyGameKeyTip.Back() });
        }

        /// <summary>
        /// Runs when the player moves between gamepad and mouse or keyboard: a gamepad takes the
        /// focus the window gives it.
        /// </summary>
        protected virtual void UpdateGamepadDependentStuff()
        {
            if (LazyInput.IsGamepadActive && GamepadNavigationController.FocusedItem == null &&
                GetFocusedNavigationItem() is { } focus)
            {
                GamepadNavigationController.SetFocusedItem(focus);
            }
        }

        /// <summary>Runs when the gamepad focus moves; the base window has nothing to follow.</summary>
        protected virtual void OnFocusedItemChanged(GamepadNavigationItem gamepadNavigationItem)
        {
        }

        /// <summary>The item a gamepad focuses first: the first active one.</summary>
        protected virtual GamepadNavigationItem GetFocusedNavigationItem() => GamepadNavigationController.FirstActive();

        /// <summary>The game keys the window answers while shown, each with its handler.</summary>
        protected virtual Dictionary<GameKey, Func<bool>> GetGameKeyDelegates() =>
            new Dictionary<GameKey, Func<bool>> { [GameKey.Back] = OnPressedBack };

        /// <summary>Draws the window with test data in the editor; there is no editor here.</summary>
        protected virtual void TestDraw()
        {
        }

        /// <summary>Once a frame while shown: follows the input device and runs the keys pressed.</summary>
        protected virtual void Update()
        {
            if (!IsShown) return;
            if (gamepadWasActive != LazyInput.IsGamepadActive)
            {
                gamepadWasActive = LazyInput.IsGamepadActive;
                UpdateGamepadDependentStuff();
            }

            gameKeyDelegates ??= GetGameKeyDelegates();
            foreach (KeyValuePair<GameKey, Func<bool>> pair in gameKeyDelegates.ToList())
            {
                // The first handler that takes its key ends the frame's key handling.
                if (IsShown && LazyInput.GetKeyDown(pair.Key) && pair.Value()) break;
            }
        }
    }

    /// <summary>The data a widget or window is drawn from.</summary>
    public class LazyWidgetDataBase
    {
    }

    /// <summary>A button of the game's UI, with pointer enter and exit events.</summary>
    public class LazyButton : UnityEngine.UI.Button
    {
        public UnityEvent onEnter = new UnityEvent();

        public UnityEvent onExit = new UnityEvent();

        /// <summary>Whether the gamepad item on the button's object presses it when selected.</summary>
        internal bool PressedByNavigationItem { get; private set; }

        /// <summary>Makes the gamepad item on the button's object press the button when it is selected.</summary>
        public void SetCallbacksIntoGamepadNavigationItem() => PressedByNavigationItem = true;
    }

    /// <summary>A line of key tips, printed into the text on its object.</summary>
    public class LazyButtonTipsStr : MonoBehaviour
    {
        private const string DefaultSeparator = "   ";

        public void Print(IEnumerable<LazyGameKeyTip> tips, string separator = DefaultSeparator)
        {
            GetComponent<TMP_Text>().text = string.Join(separator, tips.Select(tip => tip.ToString()));
        }
    }

    /// <summary>One key tip: the key's icon and what the key does.</summary>
    public class LazyGameKeyTip
    {
        public LazyGameKeyTip(GameKey key, string text, bool isEnabled = true, bool forWindow = true, bool localize = true)
        {
            Key = key;
            Text = text;
            IsEnabled = isEnabled;
            ForWindow = forWindow;
            Localize = localize;
        }

        public GameKey Key { get; }

        public string Text { get; }

        public bool IsEnabled { get; }

        public bool ForWindow { get; }

        /// <summary>Whether the text is a language token rather than the words to show.</summary>
        public bool Localize { get; }

        public static LazyGameKeyTip Select() => new LazyGameKeyTip(GameKey.Select, "tip_select");

        public static LazyGameKeyTip Back() => new LazyGameKeyTip(GameKey.Back, "tip_back");

        /// <summary>The icon of a key on the device in use.</summary>
        public static string Get(GameKey key) => ControllerIconLibrary.GetIconId(key, null, false);

        /// <summary>The icon, then the words; a disabled tip is shown faded.</summary>
        public override string ToString()
        {
            string tip = ControllerIconLibrary.GetIconId(Key, null, true) + (Localize ? LLBase.L(Text) : Text);
            return IsEnabled ? tip : "<alpha=#80>" + tip + "<alpha=#FF>";
        }
    }

    /// <summary>A part of the UI that is shown on some platforms only.</summary>
    public class LazyPlatformDependentElement : MonoBehaviour
    {
    }

    /// <summary>One shared instance of <typeparamref name="T"/>, made when first asked for.</summary>
    public class LazySingleton<T> : MonoBehaviour where T : class
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance is UnityEngine.Object gone && gone == null) instance = null;
                return instance ??= UIParts.Make<T>();
            }
        }
    }

    /// <summary>One shared settings asset of <typeparamref name="T"/>, made when first asked for.</summary>
    public class LazySingletonSO<T> where T : class
    {
        private static T instance;

        public static T Instance => instance ??= UIParts.Make<T>();
    }

    /// <summary>One shared, serialized settings asset of <typeparamref name="T"/>, made when first asked for.</summary>
    public class LazySingletonSerializedSO<T> where T : class
    {
        private static T instance;

        public static T Instance => instance ??= UIParts.Make<T>();
    }

    /// <summary>A text style of the game: font, size and colour for a label.</summary>
    public class TextStyle
    {
        /// <summary>
        /// Puts the style on a label. The font, size and colour members of the label belong to the
        /// TMP stand-in, so nothing is written to the label here.
        /// </summary>
        public void ApplyStyle(TMP_Text text, bool keepFontSize, TMP_FontAsset fontOverride, Material materialOverride,
            Color? colorOverride)
        {
        }
    }

    /// <summary>The text style a label of the game is written in.</summary>
    public class TextStyleComponent : MonoBehaviour
    {
        public TextStyle CurrentTextStyle { get; set; }
    }

    /// <summary>A label that shows the words of a language token.</summary>
    public class LocalizedLabel : MonoBehaviour
    {
        public string langToken = "";

        /// <summary>Writes the token's words into the label.</summary>
        public void Localize() => GetComponent<TMP_Text>().text = LLBase.L(langToken);
    }

    /// <summary>A bubble over something in the world.</summary>
    public class UIBasicBubble : MonoBehaviour
    {
        /// <summary>Which corner of the screen a bubble is pushed into, if any.</summary>
        public enum ForceCornerPosition
        {
            None,
        }
    }
}

namespace LazyBearTechnology.Loaders
{
    /// <summary>The game's data loaders; the plug-ins only open the namespace.</summary>
    public static class Loader
    {
    }
}

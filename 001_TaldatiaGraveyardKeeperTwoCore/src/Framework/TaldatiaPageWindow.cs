using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // A screen of widgets we make ourselves. It copies one of the game's own windows, so it has the
    // game's look and its features: keyboard and controller navigation, the Close button and the
    // button tips.
    internal sealed class TaldatiaPageWindow : LazyWindow<LazyWidgetDataBase>
    {
        private const int _edgeTopTrim = 2;
        private const int _topPadding = 2;
        private const int _bottomPadding = 3;
        private const string _titlePath = "GenericWIndowLayout/Frame/HeaderGroup/Header";

        // One window per depth, so a screen can be raised over another one.
        private static readonly List<TaldatiaPageWindow> _windows = new();

        private RectTransform _root;
        private TMPro.TMP_Text _title;
        private TaldatiaPage _page;
        private Action _onClosed;
        private ManualLogSource _logger;
        private IDisposable _pause;
        private GamepadNavigationItem _lastFocus;
        private bool _takesSelect;
        private bool _hasSteppers;
        private bool _triggerSteps;
        private RectTransform _area;
        private bool _placeAgain;
        private List<TaldatiaPageWatcher> _watchers;
        private RectOffset _gamePadding;
        private RectTransform _header;
        private int _actionsSeen;
        private TaldatiaLength _appliedWidth;
        private TaldatiaLength _appliedHeight;
        private float? _raise;
        private float _pageHeight;

        internal static void CloseAll()
        {
            for (var i = _windows.Count - 1; i >= 0; i--) _windows[i]?.CloseNow();
        }

        internal static bool CanShow => _windows.Any(window => window != null) ||
                                        TaldatiaWindowFrame.CanCopy;

        internal static bool AnyOpen => _windows.Any(window => window != null && window._page != null);

        // Closes the windows and takes them away.
        internal static void DestroyInstance()
        {
            for (var i = _windows.Count - 1; i >= 0; i--)
                if (_windows[i] != null)
                {
                    _windows[i].CloseNow();
                    Destroy(_windows[i].gameObject);
                }

            _windows.Clear();
        }

        internal static IDisposable Show(TaldatiaPage page, ManualLogSource logger, Action closed = null,
                                         bool overOthers = false)
        {
            // A screen shown over others is raised above the topmost open one.
            var depth = overOthers ? _windows.FindLastIndex(open => open != null && open._page != null) + 1 : 0;
            // An existing window at this depth is reused; only a depth never filled before, or
            // whose window is gone, gets a new copy of the game's window.
            var window = depth < _windows.Count && _windows[depth] != null ? _windows[depth] : Create(depth);
            if (window == null)
            {
                logger.LogWarning("The page '" + page.Title + "' cannot open yet, since the game has not " +
                                  "made the window it copies.");
                return TaldatiaUndo.None;
            }

            // Whatever is open at this depth or above goes first.
            for (var i = _windows.Count - 1; i >= depth; i--) _windows[i]?.CloseNow();

            window._page = page;
            window._onClosed = closed;
            window._logger = logger;
            window.Open(null);
            return new TaldatiaUndo(() =>
            {
                // The handle closes the window only while it still shows this page, so disposing
                // it after another page has taken the same depth leaves that page open.
                if (window._page == page) window.CloseNow();
            });
        }

        public override void Open(LazyWidgetDataBase data)
        {
            // The page is captured here so the close callback below can tell whether the window
            // has moved on to another page before it fires.
            var page = _page;
            _lastFocus = null;
            _title.text = page.Title;
            _pause = page.PauseGame ? TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance.Clock.Freeze() : null;
            base.Open(data);
            var area = NewArea(!page.Height.IsAuto);
            TaldatiaSafe.Run(() => page.Mount(area, () =>
            {
                // A close requested by a page that is no longer shown is ignored.
                if (_page == page) CloseNow();
            }, _logger), _logger, "TaldatiaPageWindow|Building the page '" + page.Title + "'");
            ShowActions(area);
            TaldatiaWindowFrame.CloseButton(this).gameObject.SetActive(page.AcceptsBackButton);
            ApplySize(page);
            _placeAgain = true;
            // The page's own choice wins; with none, the triggers step only when some stepper
            // shares a line with other controls.
            _triggerSteps = page.StepWithTriggers ?? TaldatiaPageNavigation.AnyStepperSharesLine(this);
            PrintTips();
            GamepadNavigationController.ReinitItems();
            // With mouse or keyboard no item is focused up front; FocusOrResume keeps the item for
            // when a gamepad takes over.
            if (!LazyInput.IsGamepadActive) return;
            var focus = StartItem();
            if (focus is not null) GamepadNavigationController.SetFocusedItem(focus);
            else GamepadNavigationController.FocusOnFirstActive();
        }

        public override void Close()
        {
            var page = _page;
            // A screen that does not accept the back button waits for its own way out.
            if (page == null || !page.AcceptsBackButton) return;
            // A pending key capture takes the back press for itself, and the window stays open.
            if (TaldatiaKeyCapture.CancelAny()) return;
            var back = ActionFor(TaldatiaFaceButton.Secondary);
            if (back != null)
            {
                // A page that puts its own action on the cancel button gets that action instead of
                // the dismiss request.
                RunAction(back);
                return;
            }

            // The page decides whether to go, and the window closes only once it agrees.
            TaldatiaSafe.Run(() => page.RequestDismiss(() =>
            {
                // The dismiss may be granted late; by then the window may show another page, which
                // must not be closed.
                if (_page != page) return;
                CloseNow();
                TaldatiaSafe.Run(page.Dismissed, _logger, "TaldatiaPageWindow|The page's dismiss handler");
            }), _logger, "TaldatiaPageWindow|The page's dismiss request");
        }

        // The game's back press goes through Close, so it closes only this screen.
        protected override bool OnPressedBack()
        {
            // The press is always reported as handled, even when the page refuses to close, so the
            // game does not act on it too.
            Close();
            return true;
        }

        protected override void PrintTips()
        {
            var tips = new List<LazyGameKeyTip>();
            // Tabs that do not show their own bumper hints get them here.
            var tabs = Tabs();
            if (tabs != null && !tabs.ShowsBumpers)
            {
                tips.Add(new LazyGameKeyTip(GameKey.PrevTab, "tip_prev"));
                tips.Add(new LazyGameKeyTip(GameKey.NextTab, "tip_next"));
            }

            // With the triggers used for stepping, their hints come first; otherwise the stepper
            // hints are added last, after the back hint.
            if (_hasSteppers && _triggerSteps) TaldatiaPageNavigation.AddStepTips(tips, true);
            // The triggers flip a list's pages unless they are used for stepping.
            if (!_triggerSteps)
            {
                var list = List();
                if (list != null && list.ShowsHint)
                {
                    tips.Add(new LazyGameKeyTip(GameKey.PrevSubTab, "tip_prev"));
                    tips.Add(new LazyGameKeyTip(GameKey.NextSubTab, "tip_next"));
                }
            }

            if (_takesSelect) tips.Add(LazyGameKeyTip.Select());
            // The secondary action's hint is left out when the page does not accept the back
            // button, matching the hidden button in TickPage.
            foreach (var action in Actions)
                if (action.Placement == TaldatiaGamepadPlacement.Bottom &&
                    (action.Face != TaldatiaFaceButton.Secondary || _page.AcceptsBackButton) && action.Shown)
                    tips.Add(new LazyGameKeyTip(action.Key,
                                                action.HoldRun != null ? action.Label + " (" + action.HoldLabel + ")" : action.Label,
                                                action.Enabled, true, false));
            // The cancel button leaves - unless the page has put something on it of its own.
            if (_page != null && _page.AcceptsBackButton && ActionFor(TaldatiaFaceButton.Secondary) == null)
                tips.Add(LazyGameKeyTip.Back());
            if (_hasSteppers && !_triggerSteps) TaldatiaPageNavigation.AddStepTips(tips, false);
            lazyButtonTips.Print(tips, "  ");
            // Without this the words wrap and spill off the window.
            var words = lazyButtonTips.GetComponent<TMPro.TextMeshProUGUI>();
            if (words is not null) words.textWrappingMode = TMPro.TextWrappingModes.NoWrap;
        }

        protected override void UpdateGamepadDependentStuff()
        {
            base.UpdateGamepadDependentStuff();
            if (_page == null) return;
            PrintTips();
        }

        protected override void OnFocusedItemChanged(GamepadNavigationItem gamepadNavigationItem)
        {
            base.OnFocusedItemChanged(gamepadNavigationItem);
            // Keyboard and mouse focus changes neither scroll nor are remembered.
            if (gamepadNavigationItem == null || !LazyInput.IsGamepadActive) return;
            TaldatiaPageNavigation.KeepInView(gamepadNavigationItem.FocusRectTransform);
            // Only the window's own items are remembered; the game's groups are left alone.
            if (gamepadNavigationItem.group != 0) return;
            _lastFocus = gamepadNavigationItem;
            TaldatiaPageNavigation.Aim(this, gamepadNavigationItem);
        }

        // With a gamepad the item is focused at once; otherwise it is remembered for when the
        // focus is shown again.
        internal static void FocusOrResume(GamepadNavigationItem item)
        {
            if (item == null) return;
            if (!LazyInput.IsGamepadActive)
            {
                var page = item.GetComponentInParent<TaldatiaPageWindow>();
                if (page is not null) page._lastFocus = item;
                return;
            }

            item.GetComponentInParent<GamepadNavigationController>()?.SetFocusedItem(item);
        }

        // Where the focus should go when the window switches on. A list holding the last focus
        // gives its chosen item first.
        protected override GamepadNavigationItem GetFocusedNavigationItem()
        {
            if (_lastFocus != null)
            {
                // The list that holds the remembered item hands back its chosen item, which may
                // differ from the one focused when the window was hidden.
                var owner = Widgets.OfType<TaldatiaListWidget>().FirstOrDefault(list => _lastFocus.transform.IsChildOf(list.Root));
                var own = owner?.ChosenItem;
                if (own is not null) return own;
            }

            if (_lastFocus != null && _lastFocus.isActiveAndEnabled) return _lastFocus;
            // The fallback is the first item in the window's own group 0, so focus never lands in
            // one of the game's groups.
            return StartItem() ?? GetComponentsInChildren<GamepadNavigationItem>().FirstOrDefault(item => item.group == 0);
        }

        // The chosen item of a showing list that asked for the focus when shown.
        private GamepadNavigationItem StartItem() => Widgets.OfType<TaldatiaListWidget>()
                                                            .FirstOrDefault(list => list.FocusWhenShown &&
                                                                                    list.Root.gameObject
                                                                               .activeInHierarchy)?
                                                            .ChosenItem;

        protected override Dictionary<GameKey, Func<bool>> GetGameKeyDelegates()
        {
            var keys = base.GetGameKeyDelegates();
            // Left and right are routed to the page's navigation, which may step a stepper rather
            // than move the focus.
            keys[GameKey.Left] = () => Side(-1, GUIDirection.Left);
            keys[GameKey.DpadLeft] = () => Side(-1, GUIDirection.Left);
            keys[GameKey.Right] = () => Side(1, GUIDirection.Right);
            keys[GameKey.DpadRight] = () => Side(1, GUIDirection.Right);
            keys[GameKey.Select] = PressSelect;
            keys[GameKey.Action] = () => PressSlot(TaldatiaFaceButton.PrimarySpecial);
            keys[GameKey.SaveImport] = () => PressSlot(TaldatiaFaceButton.SecondarySpecial);
            keys[GameKey.PrevTab] = () => StepTab(-1);
            keys[GameKey.NextTab] = () => StepTab(1);
            // The triggers either step the focused control or flip the showing list, never both;
            // PrintTips shows the matching hints.
            keys[GameKey.PrevSubTab] = () => _triggerSteps ? TaldatiaPageNavigation.Trigger(GamepadNavigationController, -1)
                                                           : StepList(-1);
            keys[GameKey.NextSubTab] = () => _triggerSteps ? TaldatiaPageNavigation.Trigger(GamepadNavigationController, 1)
                                                           : StepList(1);
            keys[GameKey.Up] = () => Move(GUIDirection.Up);
            keys[GameKey.DpadUp] = () => Move(GUIDirection.Up);
            keys[GameKey.Down] = () => Move(GUIDirection.Down);
            keys[GameKey.DpadDown] = () => Move(GUIDirection.Down);
            return keys;
        }

        protected override void TestDraw()
        {
        }

        // Each depth gets its own copy, named after its depth.
        private static TaldatiaPageWindow Create(int depth)
        {
            // Depth 0 keeps the plain name; depth 2, for example, is named TaldatiaPageWindow2.
            var window = TaldatiaWindowFrame.Copy<TaldatiaPageWindow>(depth == 0 ? nameof(TaldatiaPageWindow)
                                                                            : nameof(TaldatiaPageWindow) + depth);
            if (window == null) return null;
            window.Build();
            window.Init();
            while (_windows.Count <= depth) _windows.Add(null);
            _windows[depth] = window;
            return window;
        }

        // Strips the copied window down: the game's header labels come off for good and the
        // screen sets its own title.
        private void Build()
        {
            _header = TaldatiaWindowFrame.Header(transform);
            var title = transform.Find(_titlePath);
            // DestroyImmediate takes the localizing labels off at once, so none of them can write
            // the game's text over the title set in Open.
            foreach (var label in title.GetComponents<LocalizedLabel>()) DestroyImmediate(label);
            _title = title.GetComponentInChildren<TMPro.TMP_Text>(true);
            var (content, removed) = TaldatiaWindowFrame.Content(transform);
            _root = TaldatiaUi.Column(content, "Page");
            TaldatiaWindowFrame.KeepTips(transform);
            // Past the last widget the navigation stops rather than wrapping from bottom to top.
            GetComponent<GamepadNavigationController>().loopVerticalNavigation = false;
            // The game's own content is removed.
            foreach (var widget in removed) DestroyImmediate(widget.gameObject);
        }

        private void CloseNow()
        {
            // Whatever is raised over this one is closed first.
            var at = _windows.IndexOf(this);
            // A window missing from the list has an index of -1, and then nothing above it is
            // closed.
            for (var i = _windows.Count - 1; at >= 0 && i > at; i--) _windows[i]?.CloseNow();
            // The callback and page are taken and cleared before anything runs, so a callback that
            // calls CloseNow again or shows a new page finds this window already empty.
            var closed = _onClosed;
            var page = _page;
            _onClosed = null;
            _page = null;
            // A window that is not shown has nothing to close.
            if (!IsShown)
            {
                closed?.Invoke();
                return;
            }

            _area = null;
            _watchers = null;
            _lastFocus = null;
            // Held slots are forgotten, so a hold begun on this page cannot fire on the next one.
            _heldSince.Clear();
            TaldatiaKeyCapture.CancelAny();
            Clear(_root);
            // Disposing the freeze lets play resume; a page that never paused has no freeze to
            // dispose.
            _pause?.Dispose();
            _pause = null;
            CloseWindow();
            // After the window is gone, so a screen that raises another one builds it anew.
            if (page != null) TaldatiaSafe.Run(page.Closed, _logger, "TaldatiaPageWindow|The page's closed handler");
            closed?.Invoke();
        }

        // The game's close handler can trip over an object that is already destroyed; that is
        // logged as a line, not a failure.
        private void CloseWindow()
        {
            try
            {
                base.Close();
            }
            catch (ArgumentNullException error)
            {
                _logger?.LogDebug("TaldatiaPageWindow|The game's close handler found a destroyed object. " +
                                  error.Message);
            }
        }

        private void LateUpdate()
        {
            if (_page == null) return;
            if (_placeAgain)
            {
                // The size is applied a second time one frame after opening, once the new widgets
                // have taken part in a layout pass.
                _placeAgain = false;
                ApplySize(_page);
            }

            // The layout is rebuilt whenever the page's height changes.
            var pageHeight = LayoutUtility.GetPreferredHeight(_root);
            // Approximately keeps float noise in the preferred height from rebuilding the layout
            // every frame.
            if (Mathf.Approximately(pageHeight, _pageHeight)) return;
            _pageHeight = pageHeight;
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform.Find("GenericWIndowLayout"));
        }

        // One area a screen's widgets build into.
        private RectTransform NewArea(bool fixedHeight)
        {
            var page = _page;
            // An edge-to-edge page has no bottom inset.
            var edgeToEdge = page != null && page.EdgeToEdge;
            // Every other page gets 2 above and 3 below its area.
            var bottom = edgeToEdge ? 0 : _bottomPadding;
            var area = TaldatiaUi.Column(_root, "Area", 6f,
                                      new RectOffset(0, 0, _topPadding, bottom));
            if (fixedHeight) TaldatiaUi.FillHeight(area);
            // The new area is moved in front of any other child of the column, so it comes first.
            area.SetSiblingIndex(0);
            return area;
        }

        // Remembers the area and what its widgets take, so the tips know without asking every control.
        private void ShowActions(RectTransform area)
        {
            _area = area;
            _watchers = null;
            _actionsSeen = 0;
            _takesSelect = TaldatiaWidget.TakesSelect(area);
            _hasSteppers = TaldatiaWidget.HasStepper(area);
        }

        internal void ContentChanged()
        {
            var page = _page;
            if (page == null || _area == null) return;
            _watchers = null;
            _takesSelect = TaldatiaWidget.TakesSelect(_area);
            _hasSteppers = TaldatiaWidget.HasStepper(_area);
            _triggerSteps = page.StepWithTriggers ?? TaldatiaPageNavigation.AnyStepperSharesLine(this);
            PrintTips();
        }

        /// <summary>
        /// The watcher list is found once and kept until ContentChanged or a new area clears it;
        /// inactive or destroyed watchers are filtered on every read.
        /// </summary>
        private IEnumerable<TaldatiaPageWatcher> Watchers => _area == null
                                                                      ? Array.Empty<TaldatiaPageWatcher>()
                                                                      : (_watchers ??= _area.GetComponentsInChildren<TaldatiaPageWatcher>(true).ToList())
                                                                       .Where(watcher => watcher != null &&
                                                                                         watcher.isActiveAndEnabled);

        private IEnumerable<TaldatiaPageAction> Actions => Watchers.SelectMany(watcher => watcher.Actions);

        private TaldatiaPageAction ActionFor(TaldatiaFaceButton face)
            => Actions.FirstOrDefault(action => action.Face == face && action.Shown);

        private IEnumerable<TaldatiaWidget> Widgets => Watchers.SelectMany(watcher => watcher.Widgets);

        // Once a frame: ticks the page, follows its size and reprints the tips when its actions change.
        private void TickPage()
        {
            var page = _page;
            if (page == null) return;
            TaldatiaSafe.Run(page.Tick, _logger, "TaldatiaPageWindow|The page's tick");
            // While the left mouse button is down the window keeps its size, so it is not resized
            // under a press or drag.
            if (!Input.GetMouseButton(0))
                if (!page.Width.Equals(_appliedWidth) || !page.Height.Equals(_appliedHeight)) ApplySize(page);

            // A running hash over each shown action's face, label, enabled, shown and placement.
            // With one action of face 0 and placement 0, enabled and shown, it is ((((17·31 +
            // 0)·31 + label hash)·31 + 1)·31 + 1)·31 + 0. Unchecked lets it wrap instead of
            // throwing, and the order of the actions counts as well.
            var shape = 17;
            foreach (var action in Actions)
            {
                // A page that does not accept the back button hides the secondary action's button.
                if (action.Face == TaldatiaFaceButton.Secondary && !page.AcceptsBackButton && action.Button != null)
                    action.Button.Visible = false;
                shape = unchecked(shape * 31 + (int)action.Face);
                shape = unchecked(shape * 31 + action.Label.GetHashCode());
                shape = unchecked(shape * 31 + (action.Enabled ? 1 : 0));
                shape = unchecked(shape * 31 + (action.Shown ? 1 : 0));
                shape = unchecked(shape * 31 + (int)action.Placement);
            }

            if (shape == _actionsSeen) return;
            _actionsSeen = shape;
            _takesSelect = _area != null && TaldatiaWidget.TakesSelect(_area);
            PrintTips();
        }

        // The frame each slot last ran on.
        private readonly Dictionary<TaldatiaFaceButton, int> _actionFrame = new();

        private void RunAction(TaldatiaPageAction action)
        {
            // One run a frame per slot, so the two ways of naming it cannot both run.
            if (_actionFrame.TryGetValue(action.Face, out var last) && last == Time.frameCount) return;
            _actionFrame[action.Face] = Time.frameCount;
            // The primary commits what is being typed first, so what was typed is what is saved.
            if (action.Face is TaldatiaFaceButton.Primary or TaldatiaFaceButton.PrimarySpecial)
                foreach (var box in Widgets.OfType<TaldatiaTextBoxWidget>()) box.CommitFocused();
            // With a button, the button's own press handles it; without one, the action runs only
            // while it is enabled.
            if (action.Button != null) action.Button.Press();
            else if (action.Enabled) TaldatiaSafe.Run(action.Run, _logger, "TaldatiaPageWindow|A page's key action");
        }

        // When each held slot went down.
        private readonly Dictionary<TaldatiaFaceButton, float> _heldSince = new();
        private const float _holdSeconds = 0.6f;

        // A slot with a hold action is only noted here; Update decides between press and hold.
        private bool PressSlot(TaldatiaFaceButton slot)
        {
            var action = ActionFor(slot);
            if (action == null) return false;
            if (action.HoldRun != null)
            {
                // TryAdd keeps the first down time, so key repeats while held do not restart the
                // hold.
                _heldSince.TryAdd(slot, Time.unscaledTime);
                return true;
            }

            RunAction(action);
            return true;
        }

        protected override void Update()
        {
            base.Update();
            TickPage();
            if (_heldSince.Count == 0 || _area == null) return;
            // The dictionary is copied first, since entries are removed inside the loop.
            foreach (var (slot, since) in _heldSince.ToList())
            {
                var action = ActionFor(slot);
                if (action?.HoldRun == null)
                {
                    _heldSince.Remove(slot);
                    continue;
                }

                // Releasing the key before the hold time runs the ordinary press action.
                if (!LazyInput.GetKey(action.Key))
                {
                    _heldSince.Remove(slot);
                    RunAction(action);
                }
                else if (Time.unscaledTime - since >= _holdSeconds)
                {
                    _heldSince.Remove(slot);
                    if (action.Enabled) TaldatiaSafe.Run(action.HoldRun, _logger,
                                                      "TaldatiaPageWindow|A page's hold action");
                }
            }
        }

        private TaldatiaTabsWidget Tabs() => Widgets.OfType<TaldatiaTabsWidget>()
                                                 .FirstOrDefault(tabs =>
                                                                     tabs.Root.gameObject.activeInHierarchy);
        private TaldatiaListWidget List() => Widgets.OfType<TaldatiaListWidget>()
                                                 .FirstOrDefault(list =>
                                                                     list.Root.gameObject.activeInHierarchy);

        private bool StepList(int delta)
        {
            var list = List();
            if (list == null) return false;
            LazyAudio.PlayAndForget("tab_click");
            list.Cycle(delta);
            return true;
        }

        // Steps the showing tabs, unless the focus is in another navigation zone.
        private bool StepTab(int delta)
        {
            var tabs = Tabs();
            if (tabs == null) return false;
            var focused = GamepadNavigationController.FocusedItem;
            // With focus elsewhere the bumpers are left for that zone, and false lets the game
            // handle them.
            if (focused is not null && TaldatiaNavigationZone.Of(focused) != TaldatiaNavigationZone.Of(tabs.Root))
                return false;
            LazyAudio.PlayAndForget("tab_click");
            tabs.Cycle(delta);
            return true;
        }

        // Sizes the window to the page and places it on the screen.
        private void ApplySize(TaldatiaPage page)
        {
            // The last parent canvas is the outermost one, so the window is placed against the
            // whole screen.
            var screen = GetComponentsInParent<Canvas>(true).Last().transform as RectTransform;
            var rect = screen.rect;
            var layout = (RectTransform)transform.Find("GenericWIndowLayout");
            var group = layout.GetComponent<VerticalLayoutGroup>();
            // The game's padding, copied once.
            var fromWindow = _gamePadding ??= new RectOffset(group.padding.left, group.padding.right,
                                                             group.padding.top, group.padding.bottom);
            // An edge-to-edge page also takes the frame's top edge.
            if (page.EdgeToEdge)
            {
                TaldatiaWindowFrame.Tighten(transform, _header);
                group.padding.top -= _edgeTopTrim;
            }
            else group.padding = new RectOffset(fromWindow.left, fromWindow.right, fromWindow.top, fromWindow.bottom);
            TaldatiaWindowFrame.UseCharacterBack(transform, page.EdgeToEdge, page.Backdrop);
            var pad = group.padding;
            _appliedWidth = page.Width;
            _appliedHeight = page.Height;
            var size = TaldatiaPageSize.Resolve(page.Width, page.Height, rect.size,
                                              new Vector2(pad.horizontal, pad.vertical));
            // Without a fixed height the column takes the height its content prefers.
            var element = TaldatiaUi.Element(_root);
            TaldatiaUi.Fixed(_root, size.x);
            if (size.y > 0)
            {
                TaldatiaUi.Fixed(_root, height: size.y);
            }
            else
            {
                // -1 clears the layout element's own values, so the column's height comes from its
                // content.
                element.preferredHeight = element.minHeight = -1;
                element.flexibleHeight = 0;
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform.Find("GenericWIndowLayout"));
            // The height is remembered here, so LateUpdate does not rebuild the layout again for
            // the same height.
            _pageHeight = LayoutUtility.GetPreferredHeight(_root);
            // The game's original position is kept once; the window hangs from its top, centred
            // on the screen but no lower than that position.
            var raise = _raise ??= layout.anchoredPosition.y;
            var height = size.y > 0 ? size.y + pad.vertical
                                    : LayoutUtility.GetPreferredHeight(layout);
            // With a screen 1080 high, a window 600 high and a kept position of 300, it is
            // min(300, 240) = 240; with the top pivot, the anchor becomes 240 + 300 = 540.
            var shown = Mathf.Min(raise, Mathf.Max(0f, (rect.height - height) / 2));
            layout.pivot = new Vector2(layout.pivot.x, 1);
            layout.anchoredPosition = new Vector2(layout.anchoredPosition.x, shown + height / 2);
        }

        private bool Side(int delta, GUIDirection direction)
            => TaldatiaPageNavigation.Side(this, GamepadNavigationController, delta, direction, !_triggerSteps);

        private bool Move(GUIDirection direction) => TaldatiaPageNavigation.Move(this, GamepadNavigationController, direction);

        // The confirm button runs the screen's primary action when the focus is on that action's
        // button or nowhere, or when nothing in the screen takes the select; otherwise it selects
        // the focused item.
        private bool PressSelect()
        {
            var primary = ActionFor(TaldatiaFaceButton.Primary);
            var focused = GamepadNavigationController.FocusedItem;
            var ownControl = primary?.Button is { Root: { } root } &&
                             (focused == null || focused.transform.IsChildOf(root));
            // PressSlot runs inside the condition and only when nothing takes the select, so the
            // primary runs once either way.
            if (ownControl || (!_takesSelect && PressSlot(TaldatiaFaceButton.Primary)))
            {
                if (ownControl) PressSlot(TaldatiaFaceButton.Primary);
                return true;
            }

            // The press is always reported as handled, even when nothing is focused.
            GamepadNavigationController.SelectFocusedItem();
            return true;
        }

        // Takes away the areas the closed page was built into.
        private static void Clear(Transform parent)
        {
            foreach (Transform child in parent)
                if (child.name == "Area")
                {
                    // Destroy only takes effect at the end of the frame; making the area inactive
                    // first keeps it out of layout and out of searches for active widgets until
                    // then.
                    child.gameObject.SetActive(false);
                    Destroy(child.gameObject);
                }
        }
    }
}

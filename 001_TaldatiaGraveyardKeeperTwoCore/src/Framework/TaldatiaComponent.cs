using System;
using System.Linq;
using BepInEx.Logging;
using LazyBearTechnology;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A page component: content, a value, or an action, placed by a <see cref="TaldatiaPageBuilder"/>.
    /// It builds on top of the host's UI.
    /// </summary>
    public abstract class TaldatiaComponent
    {
        private const float _disabledAlpha = 0.5f;
        private TaldatiaBinding<bool> _disabled;
        /// <summary>
        /// Shown unless told otherwise; a default disabled binding reads false, so the component
        /// starts on.
        /// </summary>
        private TaldatiaBinding<bool> _visible = true;
        private bool _disabledNow;
        private bool _hiddenNow;
        private bool? _offApplied;
        private TaldatiaPageWatcher _watcher;
        private CanvasGroup _group;

        protected internal abstract RectTransform Build(Transform parent);

        /// <summary>The built game object, if the component has been built.</summary>
        public RectTransform Root { get; private set; }

        /// <summary>Whether the component is off.</summary>
        public TaldatiaBinding<bool> Disabled
        {
            get => _disabled;
            set { _disabled = value; RefreshState(); }
        }

        /// <summary>Whether the component is shown.</summary>
        public TaldatiaBinding<bool> Visible
        {
            get => _visible;
            set { _visible = value; RefreshState(); }
        }

        /// <summary>The shared tooltip token shown for this component, or <c>null</c> to show none.</summary>
        public string TooltipToken { get; set; }

        /// <summary>Whether the gamepad has the focus on this component or one of its children right now.</summary>
        public bool HasFocus =>
            Root != null && LazyInput.IsGamepadActive
            && Root.GetComponentInParent<GamepadNavigationController>()?.FocusedItem is { } item
            && item.transform.IsChildOf(Root);

        /// <summary>Gives the gamepad focus to the first active navigation item in this component.</summary>
        public void Focus()
        {
            if (Root != null && Root.gameObject.activeInHierarchy)
                TaldatiaPageWindow.FocusOrResume(Root.GetComponentsInChildren<GamepadNavigationItem>(false)
                    .FirstOrDefault(item => item.isActiveAndEnabled && item.Active));
        }

        /// <summary>The page's watcher, once built; pollers and bindings are registered against it.</summary>
        internal TaldatiaPageWatcher Watcher => _watcher;

        internal bool InColumn { get; set; }

        internal virtual bool LeavesLineGap => false;

        internal virtual bool ReadOnlyNow => false;

        internal virtual bool HiddenByHost => false;

        internal void BuildInto(Transform parent, TaldatiaPageWatcher watcher)
        {
            // A rebuild makes a new root, so the group and the last applied off state are
            // forgotten.
            _group = null;
            _offApplied = null;
            OnBuilding();

            _watcher = watcher;
            Root = Build(parent);

            if (TooltipToken != null)
                UIMouseTooltip.Attach(Root.gameObject, TooltipToken);

            // The starting state is taken before the first apply, so the watchers only fire on
            // later changes.
            _disabledNow = _disabled.Current;
            _visibleNow = _visible.Current;
            _hiddenNow = HiddenByHost;
            // Called for its side effect of recording the read-only state; the result is ignored.
            ReadOnlyChanged();
            Apply();
            OnBuilt();

            // The watcher may be missing outside a page; then the state is only applied at build
            // and by direct refreshes.
            _watcher?.Watch(() => _disabled.Current, _ => RefreshState());
            _watcher?.Watch(() => _visible.Current, _ => RefreshState());
            _watcher?.Watch(() => HiddenByHost, _ => RefreshState());
        }

        /// <summary>
        /// Makes a box of this component take a press, firing <paramref name="onPress"/>, and marks it
        /// as taking select.
        /// </summary>
        protected void MakePressable(RectTransform box, Action onPress)
        {
            TaldatiaUi.MakeButton(box, () => Run(onPress, "press"));
            TaldatiaWidget.MarkSelect(box);
        }

        /// <summary>A page builder adding into <paramref name="box"/>; only valid while built on a page.</summary>
        protected TaldatiaPageBuilder BuilderFor(RectTransform box) =>
            TaldatiaPageBuilder.Inside(box,
                _watcher ?? throw new InvalidOperationException(GetType().Name + " is not being built on a page."));

        /// <summary>
        /// Runs a user callback, guarded and logged when the page has a logger.
        /// </summary>
        protected internal void Run(Action action, string what)
        {
            // Without a logger, an exception from the callback is not caught here.
            if (_watcher?.Logger is { } logger)
                TaldatiaSafe.Run(action, logger, GetType().Name + "|" + what);
            else
                action();
        }

        /// <summary>
        /// Applies the disabled and visible state, doing nothing when nothing has changed since the last
        /// refresh, so pollers can call it cheaply.
        /// </summary>
        internal void RefreshState()
        {
            var disabled = _disabled.Current;
            var visible = _visible.Current;
            // Read every time, because it also records the new read-only state.
            var readOnly = ReadOnlyChanged();
            var hiddenByHost = HiddenByHost;

            // Before the build, the new state is still recorded so the first build starts from it.
            if (Root == null || (disabled == _disabledNow && visible == _visibleNow && hiddenByHost == _hiddenNow && !readOnly))
            {
                _disabledNow = disabled;
                _visibleNow = visible;
                _hiddenNow = hiddenByHost;
                return;
            }

            _disabledNow = disabled;
            _visibleNow = visible;
            _hiddenNow = hiddenByHost;
            Apply();
        }

        internal virtual bool ReadOnlyChanged() => false;

        /// <summary>Runs at each build, before the component is built.</summary>
        internal virtual void OnBuilding()
        {
        }

        /// <summary>Runs at each build, after the component exists.</summary>
        internal virtual void OnBuilt()
        {
        }

        /// <summary>
        /// Runs each time the disabled state is applied, with whether the component is off.
        /// </summary>
        internal virtual void OnApplied(bool off)
        {
        }

        private bool _visibleNow = true;

        private void Apply()
        {
            if (Root == null)
                return;

            // Hidden by the host also switches the root off, even though the component counts as
            // visible.
            Root.gameObject.SetActive(_visibleNow && !_hiddenNow);

            var inert = ReadOnlyNow;
            var off = _disabledNow || inert;

            if (_group == null)
                _group = Root.GetComponent<CanvasGroup>() ?? Root.gameObject.AddComponent<CanvasGroup>();

            _group.alpha = off ? _disabledAlpha : 1f;
            _group.interactable = !off;
            // Read-only stops clicks as well; disabled alone keeps taking raycasts.
            _group.blocksRaycasts = !inert;

            // When the off state changes, the controls under it take on whether their groups allow them
            if (_offApplied != off && (_offApplied.HasValue || off))
                foreach (var control in Root.GetComponentsInChildren<Selectable>(true))
                    control.interactable = GroupsAllow(control.transform);

            _offApplied = off;

            OnApplied(off);
        }

        /// <summary>Whether every group above a transform is open.</summary>
        internal static bool GroupsAllow(Transform transform)
        {
            for (var at = transform; at != null; at = at.parent)
                if (at.GetComponent<CanvasGroup>() is { } group)
                {
                    // One closed group anywhere above settles it as closed.
                    if (!group.interactable) return false;
                    // A group that ignores its parents settles the question for what is under it
                    if (group.ignoreParentGroups) return true;
                }

            return true;
        }
    }
}

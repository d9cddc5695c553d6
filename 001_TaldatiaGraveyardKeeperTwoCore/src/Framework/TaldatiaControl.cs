using System;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A control that holds a value: something that can be focused and changed. It builds a widget
    /// on top of the host, and <see cref="Refresh"/> reloads the value from the game.
    /// </summary>
    public abstract class TaldatiaControl : TaldatiaComponent
    {
        internal TaldatiaControl() { }

        /// <summary>The label it is shown with.</summary>
        public string Title { get; set; } = "";

        /// <summary>
        /// Whether the control is read-only: dimmed and not interactable, and it takes no raycasts.
        /// </summary>
        public TaldatiaBinding<bool> ReadOnly { get => _readOnly; set { _readOnly = value; RefreshState(); } }

        /// <summary>Reloads the value from the game.</summary>
        public void Refresh()
        {
            // Nothing happens before the build.
            Widget?.Refresh();
        }

        /// <summary>The widget behind the control, once built.</summary>
        internal TaldatiaWidget Widget { get; private set; }

        // Whether the control is built inside a field.
        internal bool InField { get; set; }

        internal override bool ReadOnlyNow => _readOnlyNow;

        // Wraps a set handler so it runs guarded.
        internal Action<T> Guarded<T>(Action<T> set) => value => Run(() => set(value), "The set handler");

        protected internal override RectTransform Build(Transform parent)
        {
            Widget = BuildWidget(parent);
            Widget.PromptTitle = Title;
            Widget.ManagedByComponent = true;

            // Registered with the page so the page's widget handling includes it.
            Watcher?.Widgets.Add(Widget);

            // Recorded at build so the first refresh does not count it as a change.
            _readOnlyNow = _readOnly.Current;
            Watcher?.Watch(() => _readOnly.Current, _ => RefreshState());

            return Widget.Root;
        }

        /// <summary>
        /// Records the new value, so a second call in a row reports no change.
        /// </summary>
        internal override bool ReadOnlyChanged()
        {
            var readOnly = _readOnly.Current;
            var changed = readOnly != _readOnlyNow;
            _readOnlyNow = readOnly;
            return changed;
        }

        internal override void OnApplied(bool off)
        {
            // Passes both disabled and read-only on to the widget.
            if (Widget != null) Widget.Interactable = !off;
        }

        /// <summary>The widget that holds the value.</summary>
        internal abstract TaldatiaWidget BuildWidget(Transform parent);

        private TaldatiaBinding<bool> _readOnly;
        private bool _readOnlyNow;
    }
}

/*
 * Shows a world-space hint bubble listing keys with their texts, drawn by UIObjectBubbleManager
 * through IBubbleDrawable. The public Show overloads build one or two rows, prefix each text with
 * the controller icon id for its key, and pass the hint to the manager. Hide takes the bubble
 * down. A static list of shown hints lets IsKeyClaimed report whether a key on any shown hint went
 * down this frame. Dispose hides the hint and then releases the Owned handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    public sealed class TaldatiaInteractionHint : IBubbleDrawable, IDisposable
    {
        /// <summary>
        /// Shared by all instances: a hint joins it on its first Show and leaves it in Hide, and
        /// IsKeyClaimed reads it.
        /// </summary>
        private static readonly List<TaldatiaInteractionHint> _shownHints = new List<TaldatiaInteractionHint>();

        /// <summary>
        /// A fresh id per instance, so the manager can tell this bubble apart and
        /// TryGetDisplayedBubble can find it.
        /// </summary>
        private readonly SGuid _id = new SGuid(Guid.NewGuid());
        /// <summary>
        /// Rows are stored with the icon prefix already on the text, which is what Show compares
        /// against.
        /// </summary>
        private readonly List<(GameKey Key, string Text)> _rows = new List<(GameKey Key, string Text)>();
        private Vector3 _position;
        private bool _shown;
        internal TaldatiaInteractionHint() { }

        /// <summary>
        /// Released once by Dispose and then cleared, so a second Dispose does not release it
        /// again.
        /// </summary>
        internal IDisposable Owned { get; set; }

        public bool IsVisible { get { return _shown; } }

        SGuid IBubbleDrawable.BubbleDrawableUniqueId { get { return _id; } }

        List<LazyWidgetDataBase> IBubbleDrawable.BubbleDrawableWidgets
        {
            get
            {
                // A hidden hint hands the manager no widgets.
                if (!_shown) return new List<LazyWidgetDataBase>();
                // One widget holding one row per stored entry; only the prefixed text reaches the
                // row, not the key.
                return new List<LazyWidgetDataBase> { new UIInteractionHintWidgetData(_rows.Select(row => new UIInteractionHintRowWidgetData(new InteractionInfo(row.Text))).ToList()) };
            }
        }

        Vector3 IBubbleDrawable.BubbleDrawablePosition { get { return _position; } }

        public void Show(Vector3 position, string text)
        {
            Show(position, text, GameKey.Interaction);
        }

        public void Show(Vector3 position, string text, GameKey key)
        {
            Show(position, new[] { (key, text) });
        }

        public void Show(Vector3 position, string text, GameKey key, string secondText, GameKey secondKey)
        {
            Show(position, new[] { (key, text), (secondKey, secondText) });
        }

        private void Show(Vector3 position, (GameKey Key, string Text)[] rows)
        {
            UIObjectBubbleManager manager = UIObjectBubbleManager.Instance;
            // With no manager nothing is stored, and the hint keeps its earlier state.
            if (manager == null) return;
            List<(GameKey Key, string Text)> icons = rows
                .Select(row => (row.Key, ControllerIconLibrary.GetIconId(row.Key, null, true) + row.Text))
                .ToList();
            UIObjectBubble existing;
            // Skipped only when position and rows are unchanged and the manager still shows the
            // bubble; a bubble the manager dropped is displayed again.
            if (_shown && position == _position && _rows.SequenceEqual(icons) && manager.TryGetDisplayedBubble(_id, out existing)) return;
            _position = position;
            _rows.Clear();
            _rows.AddRange(icons);
            // Guards against adding the same hint to the shared list twice on repeated Show calls.
            if (!_shown) _shownHints.Add(this);
            _shown = true;
            manager.Display(this);
        }

        internal static bool IsKeyClaimed()
        {
            // True when any row key on any shown hint went down this frame.
            return _shownHints.Any(hint => hint._rows.Any(row => LazyInput.GetKeyDown(row.Key)));
        }

        public void Hide()
        {
            // Hiding a hidden hint does nothing, so Hide and Dispose can both run.
            if (!_shown) return;
            _shown = false;
            _shownHints.Remove(this);
            UIObjectBubbleManager manager = UIObjectBubbleManager.Instance;
            if (manager != null) manager.Hide(this);
        }

        public void Dispose()
        {
            Hide();
            // Read and cleared before disposing, so re-entry during the dispose finds nothing to
            // release.
            IDisposable owned = Owned;
            Owned = null;
            if (owned != null) owned.Dispose();
        }
    }
}

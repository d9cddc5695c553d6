using System;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A column: its children stack downwards, built by the given callback.
    /// </summary>
    public sealed class TaldatiaColumn : TaldatiaBox
    {
        private readonly Action<TaldatiaPageBuilder> _build;

        public TaldatiaColumn(Action<TaldatiaPageBuilder> build) => _build = build;

        /// <summary>The space between consecutive children; otherwise the default column gap.</summary>
        public float? Gap { get; set; }

        /// <summary>Whether it is backed by the list panel.</summary>
        public bool Panel { get; set; }

        /// <summary>Whether it is backed by the tiled frame backing, taking precedence over <see cref="Panel"/>.</summary>
        public bool Brown { get; set; }

        /// <summary>A colour drawn behind its children.</summary>
        public Color? Backdrop { get; set; }

        /// <summary>Whether a dark veil is laid over its children, shown only while the binding is true.</summary>
        public TaldatiaBinding<bool>? Dimmed { get; set; }

        protected internal override RectTransform Build(Transform parent)
        {
            // A null gap takes the default column gap.
            var child = TaldatiaUi.Column(parent, "Column", TaldatiaPageBuilder.ColumnGap(Gap));
            Place(child);

            if (Backdrop is { } backdrop)
            {
                var band = child.gameObject.AddComponent<Image>();
                band.color = backdrop;
                band.raycastTarget = false;
            }

            // The tiled frame wins when both backings are set.
            if (Brown)
            {
                var back = TaldatiaUi.Skin(child, TaldatiaTheme.FrameBack);
                back.type = Image.Type.Tiled;
            }
            else if (Panel)
            {
                TaldatiaUi.Skin(child, TaldatiaTheme.ListBack);
            }

            // Children are built before the veil so the veil can be placed last, above them.
            _build(BuilderFor(child));

            if (Dimmed is { } dim)
            {
                // A veil over the whole column, outside the layout, drawn over its children
                var veil = TaldatiaUi.Stretch(TaldatiaUi.Box(child, "Veil"));
                // Kept out of the layout so it covers the column without taking a slot of its own.
                TaldatiaUi.Element(veil).ignoreLayout = true;

                var backing = veil.gameObject.AddComponent<Image>();
                backing.color = new Color(0.10f, 0.10f, 0.13f, 0.65f);
                // The veil lets clicks through to the children under it.
                backing.raycastTarget = false;

                veil.SetAsLastSibling();

                Watcher.Watch(() => dim.Current, on => veil.gameObject.SetActive(on));
            }

            return child;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A field: a title with a subtitle and optional tags on the left, and its parts on the right.
    /// A control among the parts without a title of its own takes the field's title.
    /// </summary>
    public sealed class TaldatiaField : TaldatiaComponent
    {
        private const float _gap = 6f;

        private const float _minControlWidth = 120f;

        private readonly string _title;
        private readonly string _subtitle;
        private readonly TaldatiaComponent[] _parts;

        /// <summary>The share of the line the parts take beside a title.</summary>
        public float? ControlShare { get; set; }

        /// <summary>Tags shown beside the title as <c>(tag, tag)</c>.</summary>
        public IReadOnlyList<string> Tags { get; set; } = Array.Empty<string>();

        public TaldatiaField(string title, string subtitle, params TaldatiaComponent[] parts)
        {
            _title = title;
            _subtitle = subtitle;
            _parts = parts;
        }

        protected internal override RectTransform Build(Transform parent)
        {
            var row = TaldatiaUi.Row(parent, "Field", _gap);

            // Without a share, the parts take 0.2 of the line and the title 0.8.
            var share = ControlShare ?? 0.2f;

            // An empty title leaves no title column, and the parts take the whole line.
            if (_title.Length > 0)
            {
                var title = TaldatiaUi.Entry(row, _title, _subtitle, true,
                    Tags.Count > 0 ? "(" + string.Join(", ", Tags) + ")" : "");
                TaldatiaUi.Fill(title, 1f - share);
            }

            var controls = TaldatiaUi.Row(row, "Parts", _gap, null, TextAnchor.MiddleRight);
            TaldatiaUi.Fill(controls, _title.Length > 0 ? share : 1f);

            if (_parts.Any(part => part is TaldatiaControl))
            {
                // Only a field with a control keeps at least 120 units for its parts.
                TaldatiaUi.Element(controls).minWidth = _minControlWidth;
            }

            foreach (TaldatiaComponent part in _parts)
            {
                // A control is told it sits in a field, and takes the field's title when it has none
                if (part is TaldatiaControl control)
                {
                    control.InField = true;

                    // Set before the build, because the build hands the title to the widget as its
                    // prompt title.
                    if (control.Title.Length == 0) control.Title = _title;
                }

                // Parts are built with the field's watcher, so their bindings follow the page.
                part.BuildInto(controls, Watcher);
            }

            controls.gameObject.AddComponent<TaldatiaKeepsRoom>();

            return row;
        }
    }
}

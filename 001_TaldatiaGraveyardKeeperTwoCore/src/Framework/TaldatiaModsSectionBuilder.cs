/*
 * Groups rows into sections for one mod. Sections keep the order they were first added in, tracked
 * by a list beside the dictionary, and each section's rows are sorted by Order, highest first.
 */
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Collects a mod's rows into sections, in first-seen order, with rows ordered by their Order tag, highest first.</summary>
    internal sealed class TaldatiaModsSectionBuilder
    {
        public void Add(string section, TaldatiaModsRow row, int order)
        {
            if (!_rows.TryGetValue(section, out var entries))
            {
                entries = new List<(TaldatiaModsRow Row, int Order)>();
                _rows[section] = entries;
                _sections.Add(section);
            }

            entries.Add((row, order));
        }

        public System.Collections.Generic.IReadOnlyList<TaldatiaModsSection> Build()
        {
            var sections = new List<TaldatiaModsSection>();
            // OrderByDescending is stable, so rows with equal Order keep the order they were
            // added. Rows A, B, C with orders 0, 5, 0 come out B, A, C.
            sections.AddRange(_sections
                .Select(section => new TaldatiaModsSection(section, _rows[section].OrderByDescending(row => row.Order).Select(row => row.Row).ToList())));
            return sections;
        }

        private readonly List<string> _sections = new();
        private readonly Dictionary<string, List<(TaldatiaModsRow Row, int Order)>> _rows = new();
    }
}

/*
 * Orders the mod catalog so the core mod comes first, then mods that share a group, clustered
 * together, then everything else, and folds each group of two or more into one list entry. Build
 * does all of this once. ModIndex and IsGroupPage then map a view back to a position in Mods; a
 * view names an entry and, optionally, one of its members.
 */
namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// Every installed mod as an ordered list, with mods that share a group gathered into one entry.
    internal sealed class TaldatiaModsList
    {
        public IReadOnlyList<TaldatiaModsMod> Mods { get; }
        public IReadOnlyList<TaldatiaModsListEntry> Entries { get; }

        TaldatiaModsList(IReadOnlyList<TaldatiaModsMod> mods, IReadOnlyList<TaldatiaModsListEntry> entries)
        {
            Mods = mods;
            Entries = entries;
        }

        /// Which mod a view shows.
        public int ModIndex(TaldatiaModsView view)
        {
            // A view with an explicit member points straight at a position in Mods. Otherwise it
            // stands for the entry's first mod, which for a group is its earliest member.
            if (view.Member is int member)
                return member;
            else
                return Entries[view.Entry].FirstMod;
        }

        /// Whether a view shows a group's own page rather than one of its mods.
        public bool IsGroupPage(TaldatiaModsView view)
        {
            return view.Member == null && Entries[view.Entry].Group != null;
        }

        internal static TaldatiaModsList Build(IReadOnlyList<TaldatiaModsMod> catalog, Func<string, TaldatiaModGroup> groupOf, string coreGuid)
        {
            // The core mod is never grouped, and a null from groupOf leaves that mod ungrouped
            // too.
            var groups = catalog.Select(mod => mod.Guid == coreGuid ? null : groupOf(mod.Guid)).ToList();
            var sizes = groups.Where(group => group != null).GroupBy(group => group.Key).ToDictionary(set => set.Key, set => set.Count());

            var names = new Dictionary<string, string>();
            foreach (var group in groups.Where(group => group != null))
                names.TryAdd(group.Key, group.Name);

            var firstOfGroup = new Dictionary<string, int>();
            for (var index = 0; index < catalog.Count; index++)
            {
                var key = GroupKeyOf(index);
                if (key != null) firstOfGroup.TryAdd(key, index);
            }

            // Example: catalog [Core, B in g1, C, D in g1, E alone in g2] ranks 0,1,2,1,2 and
            // sorts to Core, B, D, C, E. Groups cluster by their first catalog index, and
            // ungrouped mods keep catalog order.
            int Rank(int index) => catalog[index].Guid == coreGuid ? 0 : GroupKeyOf(index) != null ? 1 : 2;
            string GroupKeyOf(int index)
            {
                var group = groups[index];
                // A group with only one installed mod yields no key, so that mod is listed as if
                // ungrouped.
                return group != null && sizes[group.Key] > 1 ? group.Key : null;
            }

            var arranged = Enumerable.Range(0, catalog.Count).OrderBy(Rank).ThenBy(index => GroupKeyOf(index) is { } key ? firstOfGroup[key] : 0).ThenBy(index => index).ToList();
            var mods = arranged.Select(i => catalog[i]).ToList();

            var entries = new List<TaldatiaModsListEntry>();
            var position = 0;
            while (position < arranged.Count)
            {
                var key = GroupKeyOf(arranged[position]);
                if (key == null)
                {
                    entries.Add(new TaldatiaModsListEntry(mods[position].Name, mods[position].Version, null, new[] { position }));
                    position++;
                }
                else
                {
                    // Sorting made each group's members contiguous, so the next sizes[key]
                    // positions are exactly that group. Members hold positions in Mods, not in the
                    // catalog; the example gives entries Core, g1 {1,2}, C, E.
                    var span = Enumerable.Range(position, sizes[key]).ToList();
                    // A group entry shows its member count where a single mod shows its version.
                    entries.Add(new TaldatiaModsListEntry(names[key], string.Format(TaldatiaModsText.ModCount, span.Count), key, span));
                    position += span.Count;
                }
            }

            return new TaldatiaModsList(mods, entries);
        }
    }
}

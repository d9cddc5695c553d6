using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>One row in the left list. More than one member when several mods share it.</summary>
    internal sealed class TaldatiaModsListEntry
    {
        public TaldatiaModsListEntry(string title, string subtitle, string group, IReadOnlyList<int> members)
        {
            Title = title;
            Subtitle = subtitle;
            Group = group;
            Members = members;
        }

        public string Title { get; }

        public string Subtitle { get; }

        public string Group { get; }

        /// <summary>Indices into the catalog, in catalog order.</summary>
        public IReadOnlyList<int> Members { get; }

        /// <summary>
        /// Throws if Members is empty, so every entry is expected to hold at least one mod.
        /// </summary>
        public int FirstMod => Members[0];
    }
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Which list entry is showing, and which of its members, if one is picked.
    /// </summary>
    internal readonly struct TaldatiaModsView
    {
        public TaldatiaModsView(int entry, int? member)
        {
            Entry = entry;
            Member = member;
        }

        public int Entry { get; }

        /// <summary>
        /// null means the entry as a whole is shown and no single member is picked.
        /// </summary>
        public int? Member { get; }

        /// <summary>
        /// Keeps the same entry and replaces only the member.
        /// </summary>
        public TaldatiaModsView WithMember(int? member) => new(Entry, member);
    }
}

/*
 * Builds the mods page for one mod or one group, and keeps the state that outlives a single build:
 * the filter text, the region holding the settings, and the reset actions of the settings last
 * drawn. Mod lays out the about card, the enable toggle, the filter box and a region whose builder
 * is Sections. Typing only records the text and the time; Tick rebuilds the region once the text
 * has stayed unchanged for a quarter second. Each rebuild refills _resets, which ResetFocused
 * searches when the Reset key is pressed.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The mods page: the list, one mod's settings, or a group of mods' settings,
    /// with the filter and the show-advanced setting across all of them.
    /// </summary>
    internal sealed class TaldatiaModsOverview
    {
        /// <summary>
        /// Each drawn setting field paired with its reset action, refilled on every Sections build
        /// so it holds only the latest build's fields.
        /// </summary>
        readonly List<(TaldatiaField field, Action reset)> _resets = new();
        string _search = string.Empty;
        /// <summary>
        /// The filter last applied; _search runs ahead of it while the player types.
        /// </summary>
        string _shownSearch = string.Empty;
        TaldatiaRegion _sections;
        TaldatiaField _showAdvanced;
        const float _aboutPadding = 3f;
        const float _searchGap = 4f;
        const float _searchSide = 1f;
        const float _searchSettleSeconds = 0.25f;
        float _searchChangedAt;

        /// Rebuild the settings list once the filter has settled, not on every key press.
        public void Tick()
        {
            // Example: a key press at time 10.0 stamps _searchChangedAt, calls before 10.25 return
            // early, and the first call at or after 10.25 applies the new filter. _sections is
            // null until Mod has built one.
            if (_search == _shownSearch || Time.unscaledTime - _searchChangedAt < _searchSettleSeconds)
                return;
            _shownSearch = _search;
            _sections?.Rebuild();
        }

        public void Mod(TaldatiaPageBuilder page, TaldatiaModsMod mod, TaldatiaModsDraft draft)
        {
            AboutCard(page, mod, TaldatiaModInfos.For(mod.Guid));

            // Pages that replace the default layout get neither this toggle nor the settings
            // below. A mod without an enable entry gets no toggle.
            if (!TaldatiaSettingsPages.ReplacesDefault(mod.Guid) && mod.Enabled is { } enabled)
                page.Card(card => card.Add(new TaldatiaField(TaldatiaModsText.Enabled, string.Empty, new TaldatiaToggle(() => (bool)draft.Get(enabled), value => draft.Set(enabled, value)))));

            if (TaldatiaSettingsPages.ReplacesDefault(mod.Guid))
                return;

            page.Add(new TaldatiaSection(TaldatiaModsText.Settings));
            // When every section is empty, the filter box is skipped as well.
            if (!mod.Sections.Any(section => section.Rows.Count > 0))
            {
                page.Card(card => card.Add(new TaldatiaText(TaldatiaModsText.NoSettings, TaldatiaTextKind.Label)));
                return;
            }

            page.Add(new TaldatiaSpace(0, _searchGap));
            page.Row(row =>
            {
                row.Add(new TaldatiaSpace(_searchSide));
                row.Column(column => column.Add(new TaldatiaTextBox(() => _search, text =>
                {
                    _search = text;
                    _searchChangedAt = Time.unscaledTime;
                })
                { Placeholder = TaldatiaModsText.Search, SetsWhileTyping = true, ShowsFocusFrame = false }), 0f, fill: _searchSide);
                row.Add(new TaldatiaSpace(_searchSide));
            });
            page.Add(new TaldatiaSpace(0, _searchGap));

            // Kept so that Tick and the show-advanced toggle can rebuild only the settings, not
            // the whole page.
            _sections = page.Region(sections => Sections(sections, mod, draft), null, null, null, null, 0f);
        }

        /// One mod's settings, without its identity header.
        void Sections(TaldatiaPageBuilder page, TaldatiaModsMod mod, TaldatiaModsDraft draft)
        {
            // Cleared first so that fields from an earlier build are never matched by
            // ResetFocused.
            _resets.Clear();
            var show = TaldatiaModsWindowHost.ShowAdvanced;
            // Uses _search, which equals _shownSearch whenever Tick triggers the rebuild.
            TaldatiaModsPage.Fill(page, draft, mod.Guid, mod.Sections, _search, show.Value,
                (field, reset) => _resets.Add((field, reset)));

            if (!mod.HasAdvanced)
                return;

            page.Add(new TaldatiaSection(TaldatiaModsText.Advanced));
            page.Card(card => _showAdvanced = card.Add(new TaldatiaField(TaldatiaModsText.ShowAdvanced,
                TaldatiaModsText.ShowAdvancedLine,
                new TaldatiaToggle(() => show.Value, value => { show.Value = value; _sections?.Rebuild(); _showAdvanced?.Focus(); }))));
        }

        public static TaldatiaList Group(TaldatiaPageBuilder page, TaldatiaModsListEntry group, IReadOnlyList<TaldatiaModsMod> mods, TaldatiaModsDraft draft,
            Func<int?> opened, Action<int> open, Action picked)
        {
            var entries = new List<TaldatiaListEntry>();
            foreach (var index in group.Members)
            {
                var one = mods[index];
                var info = TaldatiaModInfos.For(one.Guid);
                // A mod whose enable entry reads false in the draft gets the " (off)" suffix.
                var off = one.Enabled is { } toggle && !(bool)draft.Get(toggle) ? " (off)" : string.Empty;
                // A missing or blank description stays empty; otherwise the trimmed text is
                // translated under the mod's about key.
                var description = string.IsNullOrWhiteSpace(info?.Description) ? string.Empty
                    : TaldatiaModsText.Translated(TaldatiaModsText.AboutKey(one.Guid), info.Description.Trim());
                entries.Add(new TaldatiaListEntry(one.Name + off, one.Version, description));
            }

            int Selected()
            {
                // -1 means no row is selected, either because nothing is opened or because the
                // opened mod is not in this group.
                if (!(opened() is { } index))
                    return -1;
                return group.Members.ToList().IndexOf(index);
            }

            // A chosen row number is turned back into a position in the mods list through
            // group.Members.
            return page.Add(new TaldatiaList(entries, Selected, row => open(group.Members[row])) { ShowsHint = false, Picked = _ => picked() });
        }

        /// Resets the setting the window's Reset key was pressed on.
        public void ResetFocused()
        {
            // Only the first focused field is reset; fields without a reset action never enter the
            // list.
            foreach (var (field, reset) in _resets)
                if (field.HasFocus)
                {
                    reset();
                    return;
                }
        }

        /// The mod's description and a button for each of its links.
        static void AboutCard(TaldatiaPageBuilder page, TaldatiaModsMod mod, TaldatiaModInfo info)
        {
            // Without info there are no link buttons, and whether any links exist is passed on to
            // DescriptionFor.
            var links = info is null ? Array.Empty<(string label, string url)>() : TaldatiaModLinks.For(info);
            var description = TaldatiaAboutCard.DescriptionFor(mod, info, links.Count > 0);
            page.Card(card =>
            {
                // With a null description the card holds only the link row, or nothing at all when
                // there are no links either.
                if (description is not null)
                {
                    card.Add(new TaldatiaSpace(0, _aboutPadding));
                    card.Add(new TaldatiaText(description, TaldatiaTextKind.Label) { Wrap = true });
                    card.Add(new TaldatiaSpace(0, _aboutPadding));
                }

                if (links.Count == 0)
                    return;

                card.Row(TaldatiaAlign.Center, row =>
                {
                    foreach (var (label, url) in links)
                        row.Add(new TaldatiaButton(label, () => TaldatiaAboutCard.OpenUrl(label, url)));
                }, TaldatiaPageBuilder.RowGap, wrap: true);
            });
        }
    }
}

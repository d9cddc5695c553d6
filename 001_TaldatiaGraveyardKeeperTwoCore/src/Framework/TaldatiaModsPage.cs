/*
 * Turns one mod's setting rows into page cards. Visible decides which sections and rows survive
 * the show-advanced setting and the filter, and Fill draws a heading for each surviving section
 * and a card for each row. AddRow picks a control for the row's kind and value type and adds a
 * reset button when CanReset allows it. The controls read and write through the draft rather than
 * the config entry. Resettable applies the same reset rule as the buttons, but without the filter.
 */
using BepInEx.Configuration;
using System.Globalization;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// One mod's settings as cards, sorted under their sections and narrowed by a filter.
    /// </summary>
    internal static class TaldatiaModsPage
    {
        /// <summary>
        /// The integral types: these make sliders step in whole numbers and mark text boxes as
        /// whole-number.
        /// </summary>
        static readonly HashSet<Type> _wholeNumbers = new() { typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong) };

        /// <summary>
        /// A mod's settings as cards under their section headings, narrowed by the filter.
        /// </summary>
        internal static void Fill(TaldatiaPageBuilder page, TaldatiaModsDraft draft, string guid, IReadOnlyList<TaldatiaModsSection> sections,
            string search, bool showAdvanced, Action<TaldatiaField, Action> resets)
        {
            // The translated description is matched too, so a filter typed in the shown language
            // finds settings whose original text is in another.
            var visible = Visible(sections, search, showAdvanced, row => Translate(guid, row));
            foreach (var (name, rows) in visible)
            {
                page.Add(new TaldatiaSection(name));
                foreach (var row in rows)
                    AddRow(page, draft, guid, row, resets);
            }

            // The no-match note appears only for a non-blank filter. If hidden advanced rows leave
            // nothing visible without a filter, nothing is drawn here.
            if (visible.Count == 0 && search.Trim().Length > 0)
                page.Card(card => card.Add(new TaldatiaText(string.Format(TaldatiaModsText.NoMatches, search.Trim()), TaldatiaTextKind.Label)));
        }

        /// The sections and their rows a filter and the show-advanced setting leave visible.
        internal static IReadOnlyList<(string name, IReadOnlyList<TaldatiaModsRow> rows)> Visible(IReadOnlyList<TaldatiaModsSection> sections, string search,
            bool showAdvanced, Func<TaldatiaModsRow, string> shownDescription = null)
        {
            // Surrounding spaces are dropped, so a filter of only spaces behaves like no filter.
            search = search.Trim();
            var result = new List<(string, IReadOnlyList<TaldatiaModsRow>)>();
            foreach (var section in sections)
            {
                var shown = section.Rows.Where(row => showAdvanced || !row.IsAdvanced).ToList();
                // A section whose name matches keeps every row the advanced setting allows.
                // Example: filter "speed" keeps every row of a section named "Movement Speed",
                // while a section named "Combat" keeps only rows whose label, description or key
                // contain "speed".
                var rows = Has(section.Name, search) ? shown : shown.Where(row => Matches(row, search, shownDescription?.Invoke(row))).ToList();
                // A section left with no rows drops out, heading included.
                if (rows.Count > 0)
                    result.Add((section.Name, rows));
            }
            return result;
        }

        /// The settings Reset Defaults resets: what the mod allows, so a hidden advanced setting or
        /// a broken binding is left alone.
        internal static IEnumerable<TaldatiaModsRow> Resettable(TaldatiaModsMod mod, bool showAdvanced)
        {
            // No filter is applied, so Reset Defaults also covers rows the filter currently hides.
            return mod.Sections.SelectMany(section => section.Rows).Where(row => CanReset(row) && (showAdvanced || !row.IsAdvanced));
        }

        static bool CanReset(TaldatiaModsRow row)
        {
            // Broken rows, read-only rows and rows that hide the button are never reset.
            return !row.IsBroken && !row.IsReadOnly && !row.HidesReset;
        }

        internal static bool Matches(TaldatiaModsRow row, string search, string shownDescription = null)
        {
            // The raw config key is matched as well, so a setting can be found by its key name.
            return Has(row.Label, search) || Has(row.Description, search)
                || (shownDescription != null && Has(shownDescription, search))
                || Has(row.Entry.Definition.Key, search);
        }

        static bool Has(string text, string search)
        {
            // An empty filter matches everything; otherwise this is a case-insensitive ordinal
            // substring test.
            return search.Length == 0 || text.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static void AddRow(TaldatiaPageBuilder page, TaldatiaModsDraft draft, string guid, TaldatiaModsRow row, Action<TaldatiaField, Action> resets)
        {
            var entry = row.Entry;
            page.Card(card =>
            {
                var control = Control(draft, row);
                var trailing = new List<TaldatiaComponent> { control };
                Action reset = null;
                if (CanReset(row))
                {
                    // Reset writes the entry's default into the draft, then refreshes the control
                    // so it shows the new value at once.
                    reset = () => { draft.Set(entry, entry.DefaultValue); control.Refresh(); };
                    // Disabled while the draft already holds the default value.
                    trailing.Add(new TaldatiaButton(TaldatiaIcon.Reset, reset) { TooltipToken = TaldatiaModsText.ResetTooltipToken, Disabled = new(() => draft.IsDefault(entry)) });
                }
                else
                {
                    // A blank as wide as the button keeps these controls lined up with rows that
                    // do have a reset button.
                    trailing.Add(new TaldatiaSpace(TaldatiaButton.ResetWidth));
                }
                // A broken row is not marked read-only here because its whole field is disabled
                // instead.
                control.ReadOnly = row.IsReadOnly && !row.IsBroken;
                var field = new TaldatiaField(row.Label, Describe(guid, row), trailing.ToArray()) { Tags = row.Tags, Disabled = row.IsBroken };
                card.Add(field);
                if (reset != null)
                    resets(field, reset);
            });
        }

        static TaldatiaControl Control(TaldatiaModsDraft draft, TaldatiaModsRow row)
        {
            var entry = row.Entry;
            switch (row.Kind)
            {
                // Cases are tried in order. A Switch that has neither options nor a bool entry
                // falls through to the read-only value at the end.
                case TaldatiaModsRowKind.Switch when row.Options == null && entry is ConfigEntry<bool> boolean:
                    return new TaldatiaToggle(() => (bool)draft.Get(boolean), value => draft.Set(boolean, value));

                case TaldatiaModsRowKind.Switch when row.Options != null:
                {
                    var options = row.Options;
                    // Shows OptionNames when given but stores the matching option value. Text that
                    // matches no option, compared case-insensitively, selects the first option.
                    return new TaldatiaChoice(row.OptionNames ?? options, () => Math.Max(0, IndexOf(options, draft.GetText(entry))),
                        index => draft.SetText(entry, options[index]));
                }

                // Double and decimal settings get a text box instead of a float slider.
                case TaldatiaModsRowKind.Slider when entry.SettingType == typeof(double) || entry.SettingType == typeof(decimal):
                    return new TaldatiaTextBox(() => draft.GetText(entry), text => draft.SetText(entry, text), WholeNumbers(entry));

                case TaldatiaModsRowKind.Slider:
                    {
                        var low = Convert.ToSingle(row.Min, CultureInfo.InvariantCulture);
                        var high = Convert.ToSingle(row.Max, CultureInfo.InvariantCulture);
                        var whole = _wholeNumbers.Contains(entry.SettingType);
                        var decimals = TaldatiaSliderSteps.Decimals(whole, low, high, [Convert.ToSingle(entry.DefaultValue, CultureInfo.InvariantCulture)]);
                        return new TaldatiaSlider(low, high, () => Convert.ToSingle(draft.Get(entry), CultureInfo.InvariantCulture),
                            value => draft.Set(entry, Convert.ChangeType(value, entry.SettingType, CultureInfo.InvariantCulture)), whole) { Decimals = decimals };
                    }

                // Rows with their own parser, opaque types included, are edited as text; the
                // window's log is handed to SetText along with the parser.
                case TaldatiaModsRowKind.Text or TaldatiaModsRowKind.Opaque when row.FromText != null:
                    return new TaldatiaTextBox(
                        () => draft.GetText(entry, row.ToText),
                        text => draft.SetText(entry, text, row.FromText, TaldatiaModsWindowHost.Log));

                case TaldatiaModsRowKind.Text:
                    // Plain text rows get a number hint only when no ToText formatter shapes the
                    // text.
                    return new TaldatiaTextBox(() => draft.GetText(entry, row.ToText), text => draft.SetText(entry, text), row.ToText == null ? WholeNumbers(entry) : null);

                case TaldatiaModsRowKind.Key when entry is ConfigEntry<KeyboardShortcut> key:
                    return new TaldatiaKey(() => (KeyboardShortcut)draft.Get(key), value => draft.Set(key, value));

                default:
                    // Anything else, such as an opaque row without a parser, is shown through a
                    // TaldatiaValue that has no setter.
                    return new TaldatiaValue(() => draft.GetText(entry, row.ToText));
            }
        }

        static string Describe(string guid, TaldatiaModsRow row)
        {
            var description = Translate(guid, row);
            // Empty parts are skipped, so a broken row with no description shows just BrokenLine,
            // with no leading space.
            return !row.IsBroken ? description
                : string.Join(" ", new[] { description, TaldatiaModsText.BrokenLine }.Where(text => text.Length > 0));
        }

        static string Translate(string guid, TaldatiaModsRow row)
        {
            // Empty descriptions skip the lookup. Others are translated under a key built from the
            // mod's guid and the setting's definition.
            return row.Description.Length > 0
                ? TaldatiaModsText.Translated(TaldatiaModsText.SettingKey(guid, row.Entry.Definition), row.Description)
                : row.Description;
        }

        static bool? WholeNumbers(ConfigEntryBase entry)
        {
            if (_wholeNumbers.Contains(entry.SettingType)) return true;
            if (entry.SettingType == typeof(float) || entry.SettingType == typeof(double) || entry.SettingType == typeof(decimal)) return false;
            // Null means the type is not numeric, so the text box gets no number hint.
            return null;
        }

        static int IndexOf(IReadOnlyList<string> options, string value)
        {
            for (var index = 0; index < options.Count; index++)
                if (string.Equals(options[index], value, StringComparison.OrdinalIgnoreCase)) return index;
            // Matching is case-insensitive, and the caller in Control clamps this -1 to the first
            // option.
            return -1;
        }
    }
}

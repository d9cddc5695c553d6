using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Builds the manager's view of the loaded mods from live BepInEx state.</summary>
    internal static class TaldatiaModsCatalog
    {
        private const string _enabledSection = "General";
        private const string _enabledKey = "Enabled";

        /// <summary>
        /// Every loaded mod, built once for the session. Mods do not load while the game runs, so
        /// the cache never goes stale; open the manager again to pick up a new one.
        /// </summary>
        internal static IReadOnlyList<TaldatiaModsMod> FromChainloader()
        {
            // Each plugin goes through the cache, so a mod whose language, entry count and broken
            // count are unchanged comes back as the same object rather than being built again.
            return Sort(Plugins().Select(BuildCached));
        }

        /// <summary>Drops the cached catalog. For tests, and after the plugin list is rebuilt.</summary>
        internal static void Invalidate()
        {
            // -1 never equals a plugin count, so IsWarm stays false until Warm has walked every
            // plugin again.
            _warmedPlugins = -1;
            // _built keeps its entries, and IsKept decides per mod.
        }

        /// <summary>True once every plugin that was loaded has been built, so opening the panel is free.</summary>
        internal static bool IsWarm => _warmedPlugins == Chainloader.PluginInfos.Count
            && _warmedLanguage == LLBase.CurrentLang;

        /// <summary>
        /// Builds every mod's config ahead of time, at boot, so the one that draws first does not
        /// stall on reading them under a player's click.
        /// </summary>
        internal static void Warm()
        {
            // Warm returns early only when the plugin count and the language both match the last
            // full pass; a change of language makes every mod be built again.
            if (IsWarm) return;

            foreach (var plugin in Plugins())
            {
                // Mods that are already kept are skipped for free, so each call pays for at most
                // one build.
                if (IsKept(plugin)) continue;

                BuildCached(plugin);
                return; // one mod per call, so the scheduler can run it between frames
            }

            // This point is reached only once every plugin is kept, so the stamp records a
            // complete pass.
            _warmedPlugins = Chainloader.PluginInfos.Count;
            _warmedLanguage = LLBase.CurrentLang;
        }

        private static IEnumerable<TaldatiaModsPlugin> Plugins()
        {
            // Plugins without an instance have no config to read, so they are left out of the
            // catalog.
            return Chainloader.PluginInfos.Values
                .Where(info => info?.Instance != null)
                .Select(info =>
                {
                    var name = info.Metadata.Name;
                    var version = info.Metadata.Version.ToString();
                    var guid = info.Metadata.GUID;
                    var config = info.Instance.Config;
                    var isTaldatia = info.Instance is TaldatiaFrameworkPlugin;
                    var framework = info.Instance as TaldatiaFrameworkPlugin;

                    // Only framework plugins can report broken features; for other plugins the
                    // check is null and their rows are never marked broken.
                    return new TaldatiaModsPlugin(name, version, guid, config, isTaldatia,
                        framework != null ? framework.IsFeatureBroken : null);
                });
        }

        private static int BrokenCount(TaldatiaModsPlugin plugin)
        {
            // Counts entries whose key the plugin reports as broken. When a feature breaks or
            // recovers the count changes, and the kept entry is then treated as stale.
            return plugin.IsFeatureBroken != null
                ? plugin.Config.Count(pair => plugin.IsFeatureBroken(pair.Key.Key))
                : 0;
        }

        /// <summary>
        /// Only these types become sliders or number text rows. Any other value type falls through
        /// to the converter check in BuildRow.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<Type> _numberTypes = new()
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int),
            typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal),
        };

        // Built catalogs survive across window instances and die with their config file.
        private static readonly ConditionalWeakTable<ConfigFile, BuiltMod> _built = new();

        private static int _warmedPlugins = -1;
        private static string _warmedLanguage = string.Empty;

        /// <summary>A kept catalog entry, and what it was true for.</summary>
        private sealed class BuiltMod
        {
            public BuiltMod(string language, int count, int broken, TaldatiaModsMod mod)
            {
                Language = language;
                Count = count;
                Broken = broken;
                Mod = mod;
            }

            internal string Language { get; }

            internal int Count { get; }

            internal int Broken { get; }

            internal TaldatiaModsMod Mod { get; }
        }

        private static bool IsKept(TaldatiaModsPlugin plugin)
        {
            // A kept entry is reused only while all three still hold: the same language, the same
            // number of entries, and the same broken count. Any change rebuilds that mod. For
            // example, an entry bound after the first build raises the count from 12 to 13.
            return _built.TryGetValue(plugin.Config, out var kept)
                && kept.Language == LLBase.CurrentLang
                && kept.Count == plugin.Config.Count
                && kept.Broken == BrokenCount(plugin);
        }

        private static TaldatiaModsMod BuildCached(TaldatiaModsPlugin plugin)
        {
            if (IsKept(plugin))
            {
                // IsKept has just found this entry, so the lookup cannot miss here.
                _built.TryGetValue(plugin.Config, out var kept);
                return kept.Mod;
            }

            var built = BuildMod(plugin);
            // The stale entry is removed first because ConditionalWeakTable.Add throws when the
            // key is already present.
            _built.Remove(plugin.Config);
            _built.Add(plugin.Config, new BuiltMod(LLBase.CurrentLang, plugin.Config.Count,
                BrokenCount(plugin), built));
            return built;
        }

        /// <summary>Groups plugins into mods and turns each config entry into a row.</summary>
        internal static IReadOnlyList<TaldatiaModsMod> Build(System.Collections.Generic.IEnumerable<TaldatiaModsPlugin> plugins)
        {
            return Sort(plugins.Select(BuildMod));
        }

        private static IReadOnlyList<TaldatiaModsMod> Sort(System.Collections.Generic.IEnumerable<TaldatiaModsMod> mods)
        {
            var sorted = new System.Collections.Generic.List<TaldatiaModsMod>();
            // Framework mods come first, and within each group mods are ordered by name, ignoring
            // case.
            sorted.AddRange(mods.OrderByDescending(mod => mod.IsTaldatia).ThenBy(mod => mod.Name, StringComparer.OrdinalIgnoreCase));
            return sorted;
        }

        /// <summary>One plugin's config, as a mod. Also the test seam: build from a plugin you made.</summary>
        internal static TaldatiaModsMod BuildMod(TaldatiaModsPlugin plugin)
        {
            ConfigEntry<bool> enabled = null;
            var sections = new TaldatiaModsSectionBuilder();

            foreach (var entry in plugin.Config.Select(pair => pair.Value))
            {
                // Entries tagged Browsable = false are left out entirely. They are not counted in
                // any section.
                if (IsHidden(entry)) continue;

                var definition = entry.Definition;
                // The General/Enabled switch of a framework mod is taken out of its sections and
                // carried as the mod's own toggle. A non-bool entry with that key stays an
                // ordinary row.
                if (plugin.IsTaldatia
                    && definition.Section == _enabledSection
                    && definition.Key == _enabledKey
                    && entry is ConfigEntry<bool> toggle)
                {
                    enabled = toggle;
                    continue;
                }

                // Features are checked by key alone, so two sections holding the same key share
                // one broken state.
                var broken = plugin.IsFeatureBroken?.Invoke(definition.Key) ?? false;
                sections.Add(definition.Section, RowFor(entry, broken), OrderOf(entry));
            }

            return new TaldatiaModsMod(plugin.Name, plugin.Version, plugin.Guid,
                plugin.IsTaldatia, plugin.Config, enabled, sections.Build());
        }

        // Attribute tag members are matched by name, so the catalog needs no reference to the type
        // that declares them. If a library reshapes one, the row simply falls back to its plain form.
        internal static TaldatiaModsRow RowFor(ConfigEntryBase entry, bool broken = false)
        {
            var tags = Tags(entry);
            var displayed = ReadTag<string>(tags, "DispName");
            // An empty display name falls back to the key, the same as a missing one.
            var label = displayed is { Length: > 0 } ? displayed : entry.Definition.Key;

            var row = BuildRow(entry, label, broken);
            row.ToText = ReadTag<Func<object, string>>(tags, "ObjToStr");
            row.FromText = ReadTag<Func<string, object>>(tags, "StrToObj");
            row.IsAdvanced = ReadTag<bool?>(tags, "IsAdvanced") ?? false;
            row.HidesReset = ReadTag<bool?>(tags, "HideDefaultButton") ?? false;
            // Rows that cannot be edited are read-only whether or not the tag says so.
            row.IsReadOnly = row.Kind == TaldatiaModsRowKind.Readonly
                || (ReadTag<bool?>(tags, "ReadOnly") ?? false);
            if (row.IsReadOnly) row.Tags.Add(TaldatiaModsText.ReadOnly);
            if (row.IsAdvanced) row.Tags.Add(TaldatiaModsText.Advanced);
            return row;
        }

        private static bool IsHidden(ConfigEntryBase entry)
        {
            // Only an explicit false hides an entry; a missing tag or true shows it.
            return ReadTag<bool?>(Tags(entry), "Browsable") is false;
        }

        private static int OrderOf(ConfigEntryBase entry)
        {
            return ReadTag<int?>(Tags(entry), "Order") ?? 0;
        }

        private static object[] Tags(ConfigEntryBase entry)
        {
            return entry.Description?.Tags ?? Array.Empty<object>();
        }

        internal static TaldatiaModsRow BuildRow(ConfigEntryBase entry, string label, bool broken)
        {
            var type = entry.SettingType;
            var acceptable = entry.Description?.AcceptableValues;
            var info = entry.Description?.Description ?? string.Empty;
            var tags = Tags(entry);

            TaldatiaModsRow Row(TaldatiaModsRowKind kind) => new(entry, kind, label, info, broken);

            // A drawer was chosen for this value; only it draws the row that carries it.
            if (ReadTag<object>(tags, "CustomDrawer") != null) return Row(TaldatiaModsRowKind.Readonly);
            // Bool is tested before enum, so the flags check below never sees a bool.
            if (type == typeof(bool)) return Row(TaldatiaModsRowKind.Switch);

            // A flags enum holds any combination of its values, so the values alone do not name
            // it. Only a drawer that knows the bits can edit it; without one the row shows raw.
            if (type.IsEnum && type.IsDefined(typeof(FlagsAttribute), false))
                return Row(TaldatiaModsRowKind.Readonly);

            if (type.IsEnum)
            {
                // The options are the enum's names; the shown names go through the text lookup,
                // which falls back to the name itself.
                var names = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .Select(field => field.Name)
                    .ToArray();

                var choice = new TaldatiaModsRow(entry, TaldatiaModsRowKind.Switch, label, info, broken) { Options = names };
                // For example, a value Low of Ns.Mode is looked up as "Ns.Mode.Low" and shows
                // "Low" when no text is found.
                choice.OptionNames = names.Select(name => TaldatiaModsText.Translated(type.FullName + "." + name, name)).ToArray();
                return choice;
            }

            // A list of acceptable values comes before a range.
            if (acceptable != null)
            {
                // The list is read by property name, so any acceptable-values type that exposes an
                // array works. When the property is missing, the row goes on to the range check.
                var list = acceptable.GetType().GetProperty("AcceptableValues")?.GetValue(acceptable) as Array;
                if (list != null)
                {
                    var options = list.Cast<object>()
                        .Select(value => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty)
                        .ToList();
                    return new TaldatiaModsRow(entry, TaldatiaModsRowKind.Switch, label, info, broken) { Options = options };
                }
            }

            if (_numberTypes.Contains(type) && acceptable != null)
            {
                var minValue = acceptable.GetType().GetProperty("MinValue");
                // Only a range that exposes MinValue makes a slider. MaxValue may still come back
                // null.
                if (minValue != null)
                    return new TaldatiaModsRow(entry, TaldatiaModsRowKind.Slider, label, info, broken)
                    {
                        Min = minValue.GetValue(acceptable),
                        Max = acceptable.GetType().GetProperty("MaxValue")?.GetValue(acceptable),
                    };
            }

            if (_numberTypes.Contains(type) || type == typeof(string)) return Row(TaldatiaModsRowKind.Text);
            if (type == typeof(KeyboardShortcut)) return Row(TaldatiaModsRowKind.Key);

            // A converter can read a type we can not draw. Hand the row a raw value we can change.
            var readable = ReadTag<Func<object, string>>(tags, "ObjToStr") != null
                && ReadTag<Func<string, object>>(tags, "StrToObj") != null;
            // A type with both converters can be edited as raw text; with only one converter, or
            // none, it stays read-only.
            return Row(readable ? TaldatiaModsRowKind.Opaque : TaldatiaModsRowKind.Readonly);
        }

        /// <summary>Reads a member by name from an attribute instance without naming its type.</summary>
        private static T ReadTag<T>(object[] tags, string name)
        {
            foreach (var tag in tags)
            {
                // The first tag that has a member of this name and type wins. If the name matches
                // but the type differs, the search goes on to the next tag.
                if (tag == null) continue;

                var type = tag.GetType();
                // A field is tried before a property of the same name.
                var value = type.GetField(name)?.GetValue(tag) ?? type.GetProperty(name)?.GetValue(tag);
                if (value is T match) return match;
            }

            return default;
        }
    }
}

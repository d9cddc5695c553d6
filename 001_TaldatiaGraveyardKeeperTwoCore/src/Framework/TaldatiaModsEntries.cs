using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// What the Mods tab shows about a plugin: its name, version, guid, settings file
    /// and whether it uses Taldatia's settings.
    /// </summary>
    internal sealed class TaldatiaModsPlugin
    {
        public TaldatiaModsPlugin(string name, string version, string guid, ConfigFile config, bool isTaldatia, Func<string, bool> isFeatureBroken = null)
        {
            Name = name;
            Version = version;
            Guid = guid;
            Config = config;
            IsTaldatia = isTaldatia;
            IsFeatureBroken = isFeatureBroken;
        }

        public string Name { get; }

        public string Version { get; }

        public string Guid { get; }

        public ConfigFile Config { get; }

        public bool IsTaldatia { get; }

        /// <summary>
        /// Whether one of the plugin's features could not be started this session.
        /// </summary>
        public Func<string, bool> IsFeatureBroken { get; }
    }

    internal sealed class TaldatiaModsMod
    {
        public TaldatiaModsMod(string name, string version, string guid, bool isTaldatia, ConfigFile config, ConfigEntry<bool> enabled, IReadOnlyList<TaldatiaModsSection> sections)
        {
            Name = name;
            Version = version;
            Guid = guid;
            IsTaldatia = isTaldatia;
            Config = config;
            Enabled = enabled;
            Sections = sections;
        }

        public string Name { get; }

        public string Version { get; }

        public string Guid { get; }

        /// <summary>Whether the plugin uses Taldatia Core.</summary>
        public bool IsTaldatia { get; }

        public ConfigFile Config { get; }

        public ConfigEntry<bool> Enabled { get; }

        /// <summary>The plugin's settings, grouped by section.</summary>
        public IReadOnlyList<TaldatiaModsSection> Sections { get; }

        /// <summary>
        /// The Advanced toggle is needed only when at least one row is advanced.
        /// </summary>
        public bool HasAdvanced => Sections.Any(section => section.Rows.Any(row => row.IsAdvanced));
    }

    internal sealed class TaldatiaModsSection
    {
        public TaldatiaModsSection(string name, IReadOnlyList<TaldatiaModsRow> rows)
        {
            Name = name;
            Rows = rows;
        }

        public string Name { get; }

        public IReadOnlyList<TaldatiaModsRow> Rows { get; }
    }

    internal sealed class TaldatiaModsRow
    {
        public TaldatiaModsRow(ConfigEntryBase entry, TaldatiaModsRowKind kind, string label, string description, bool isBroken)
        {
            Entry = entry;
            Kind = kind;
            Label = label;
            Description = description;
            IsBroken = isBroken;
        }

        public ConfigEntryBase Entry { get; }

        public TaldatiaModsRowKind Kind { get; }

        public string Label { get; }

        public string Description { get; }

        public bool IsBroken { get; }

        /// <summary>The values a mod allowed with AcceptableValues.</summary>
        public IReadOnlyList<string> Options { get; set; }

        /// <summary>The player-facing words for the matching Options.</summary>
        public IReadOnlyList<string> OptionNames { get; set; }

        /// <summary>The lowest value a mod allowed with AcceptableValueRange.</summary>
        public object Min { get; set; }

        /// <summary>The highest value a mod allowed with AcceptableValueRange.</summary>
        public object Max { get; set; }

        /// <summary>Hides the reset button for this row.</summary>
        public bool HidesReset { get; set; }

        /// <summary>Shown only behind the Advanced toggle.</summary>
        public bool IsAdvanced { get; set; }

        /// <summary>Shown but not edited.</summary>
        public bool IsReadOnly { get; set; }

        public List<string> Tags { get; } = new List<string>();

        /// <summary>Turns the value into text.</summary>
        public Func<object, string> ToText { get; set; }

        /// <summary>
        /// Turns edited text back into a value for the entry.
        /// </summary>
        public Func<string, object> FromText { get; set; }
    }
}

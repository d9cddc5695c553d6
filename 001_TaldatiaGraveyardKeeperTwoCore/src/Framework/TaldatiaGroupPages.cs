using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Registered pages that share one group's settings section in Core.
    /// </summary>
    internal static class TaldatiaGroupPages
    {
        private static readonly TaldatiaPluginRegistry<Entry> _registry = new TaldatiaPluginRegistry<Entry>();

        internal static IDisposable Add(string pluginGuid, string group, string title, Action<TaldatiaPageBuilder> build, ManualLogSource logger)
        {
            return _registry.Add(pluginGuid, new Entry(group, new TaldatiaModsPageRegistration(title, build, logger)));
        }

        internal static IEnumerable<TaldatiaModsPageRegistration> For(string group)
        {
            // Pages come back in the registry's order, across all plugins in the group.
            return _registry.All.Where(entry => entry.Group == group).Select(entry => entry.Page);
        }

        internal static void Clear() => _registry.Clear();

        private sealed class Entry
        {
            public Entry(string group, TaldatiaModsPageRegistration page)
            {
                Group = group;
                Page = page;
            }

            public string Group { get; }

            public TaldatiaModsPageRegistration Page { get; }
        }
    }

    /// <summary>
    /// The information and links each mod gives about itself.
    /// </summary>
    internal static class TaldatiaModInfos
    {
        private static readonly TaldatiaPluginRegistry<TaldatiaModInfo> _registry = new TaldatiaPluginRegistry<TaldatiaModInfo>();

        internal static IDisposable Add(string pluginGuid, TaldatiaModInfo info) => _registry.Add(pluginGuid, info);

        internal static TaldatiaModInfo For(string pluginGuid) => _registry.Latest(pluginGuid);

        internal static void Clear() => _registry.Clear();

        /// <summary>The group a plugin asked to be shown in, or null.</summary>
        internal static TaldatiaModGroup GroupOf(string pluginGuid)
        {
            var info = For(pluginGuid);
            // A group is used only when the plugin asks for it and gives a name that is not blank.
            if (info == null || !info.ShowInGroup || string.IsNullOrWhiteSpace(info.ModGroupName))
                return null;
            return TaldatiaModGroup.Of(info.ModGroupName.Trim(), info.ModGroupId);
        }
    }

    /// <summary>
    /// Two plugins are in the same group when their group ids match, or, without an
    /// id, when their group names match.
    /// </summary>
    internal sealed class TaldatiaModGroup
    {
        private TaldatiaModGroup(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; }

        public string Name { get; }

        internal static TaldatiaModGroup Of(string name, string id)
        {
            return new TaldatiaModGroup(
                string.IsNullOrWhiteSpace(id) ? "name:" + name : "id:" + id.Trim().ToLowerInvariant(),
                name);
        }
    }

    /// <summary>
    /// The links a mod offers, checked before they are shown.
    /// </summary>
    internal static class TaldatiaModLinks
    {
        internal const string Nexus = "Nexus";

        internal const string SteamWorkshop = "Steam Workshop";

        internal const string Thunderstore = "Thunderstore";

        internal const string Website = "Website";

        private static readonly string[] _nexusHosts = { "nexusmods.com" };
        private static readonly string[] _steamHosts = { "steamcommunity.com" };
        private static readonly string[] _thunderstoreHosts = { "thunderstore.io" };

        /// <summary>
        /// The links worth showing and only those: the rest are dropped, and each
        /// one dropped is reported, so a mistyped address is found where it was typed.
        /// </summary>
        internal static IReadOnlyList<(string Label, string Url)> For(TaldatiaModInfo info, Action<string> rejected = null)
        {
            var links = new List<(string Label, string Url)>();
            Add(links, Nexus, info.NexusLink, _nexusHosts, rejected);
            Add(links, SteamWorkshop, info.SteamWorkshopLink, _steamHosts, rejected);
            Add(links, Thunderstore, info.ThunderstoreLink, _thunderstoreHosts, rejected);
            // A website link has no host list, so any https address passes.
            Add(links, Website, info.WebsiteLink, null, rejected);
            return links;
        }

        /// <summary>
        /// An address is only opened when it is an https address on the site it
        /// claims to be: http would let someone in the middle change the page, and a
        /// scheme like javascript runs wherever it is pasted.
        /// </summary>
        internal static string Check(string link, string[] hosts)
        {
            // Anything that is not an absolute https address is refused, including relative paths
            // and other schemes.
            if (string.IsNullOrWhiteSpace(link) || !System.Uri.TryCreate(link.Trim(), System.UriKind.Absolute, out var uri) || uri.Scheme != System.Uri.UriSchemeHttps)
                return null;

            // Only the site itself or one of its subdomains counts.
            if (hosts != null && !hosts.Any(host =>
                    uri.Host == host || uri.Host.EndsWith("." + host, System.StringComparison.OrdinalIgnoreCase)))
                return null;

            // The normalized form is returned, not the text that was typed.
            return uri.AbsoluteUri;
        }

        private static void Add(List<(string Label, string Url)> links, string label, string link, string[] hosts, Action<string> rejected)
        {
            // An empty link is left out without being reported as rejected.
            if (string.IsNullOrWhiteSpace(link))
                return;

            var url = Check(link, hosts);
            if (url != null)
                links.Add((label, url));
            else
                rejected?.Invoke("The " + label + " link '" + link + "' is not an https link on "
                    + (hosts == null ? "a website" : hosts[0]) + " and was ignored.");
        }
    }

    /// <summary>
    /// A settings page a plugin registered: its title and how to build it.
    /// </summary>
    internal sealed class TaldatiaModsPageRegistration
    {
        private readonly Action<TaldatiaPageBuilder> _build;

        public TaldatiaModsPageRegistration(string title, Action<TaldatiaPageBuilder> build, ManualLogSource logger)
        {
            Title = title;
            Logger = logger;
            _build = build;
        }

        public string Title { get; }

        public ManualLogSource Logger { get; }

        public void Build(RectTransform area)
        {
            // A page that throws while building is caught and logged under the plugin's own
            // logger.
            TaldatiaSafe.Run(() => _build(TaldatiaPageBuilder.On(area, Logger)), Logger, "Building the settings page '" + Title + "'");
        }
    }

    /// <summary>
    /// Settings pages a plugin registered for itself in the Mods window.
    /// </summary>
    internal static class TaldatiaSettingsPages
    {
        internal static IDisposable Add(string pluginGuid, string title, Action<TaldatiaPageBuilder> build, bool replaceDefault, ManualLogSource logger)
        {
            return _registry.Add(pluginGuid, new Entry(new TaldatiaModsPageRegistration(title, build, logger), replaceDefault));
        }

        /// <summary>
        /// One page that asks to replace the default is enough for the whole plugin.
        /// </summary>
        internal static bool ReplacesDefault(string pluginGuid) => _registry.For(pluginGuid).Any(entry => entry.ReplaceDefault);

        internal static void Clear() => _registry.Clear();

        internal static IEnumerable<TaldatiaModsPageRegistration> For(string pluginGuid)
        {
            return _registry.For(pluginGuid).Select(entry => entry.Page);
        }

        private sealed class Entry
        {
            public Entry(TaldatiaModsPageRegistration page, bool replaceDefault)
            {
                Page = page;
                ReplaceDefault = replaceDefault;
            }

            public TaldatiaModsPageRegistration Page { get; }

            public bool ReplaceDefault { get; }
        }

        private static readonly TaldatiaPluginRegistry<Entry> _registry = new TaldatiaPluginRegistry<Entry>();
    }
}

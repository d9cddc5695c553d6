// Stand-in for BepInEx's Chainloader: finds the [BepInPlugin] classes in the plug-in assemblies of
// a folder, orders them by [BepInDependency], adds each to its own GameObject and fills
// PluginInfos, as BepInEx does when the game starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        /// <summary>Loads every plug-in in <paramref name="pluginFolder"/> and its sub-folders.</summary>
        public static void Start(string pluginFolder)
        {
            // The folder comes in as an argument here; BepInEx's Chainloader.Start takes none and
            // reads Paths.PluginPath itself.
            var found = new List<(Type type, BepInPlugin meta, string location)>();
            foreach (string file in Directory.GetFiles(pluginFolder, "*.dll", SearchOption.AllDirectories))
            {
                foreach (Type type in PluginTypes(Load(file)))
                {
                    found.Add((type, (BepInPlugin)Attribute.GetCustomAttribute(type, typeof(BepInPlugin)), file));
                }
            }

            var loaded = new HashSet<string>();
            var pending = found.OrderBy(p => p.meta.GUID, StringComparer.Ordinal).ToList();
            bool progress = true;
            while (pending.Count > 0 && progress)
            {
                progress = false;
                foreach (var plugin in pending.ToList())
                {
                    BepInDependency[] needs = (BepInDependency[])Attribute.GetCustomAttributes(plugin.type, typeof(BepInDependency));
                    if (needs.Any(d => !loaded.Contains(d.DependencyGUID) && pending.Any(p => p.meta.GUID == d.DependencyGUID)))
                        continue;
                    pending.Remove(plugin);
                    progress = true;
                    BepInDependency missing = needs.FirstOrDefault(d =>
                        !PluginInfos.TryGetValue(d.DependencyGUID, out PluginInfo dep) || dep.Metadata.Version < d.MinimumVersion);
                    if (missing != null)
                    {
                        Console.WriteLine($"[Chainloader] Skipping {plugin.meta.Name}: it needs {missing.DependencyGUID} {missing.MinimumVersion}.");
                        continue;
                    }

                    var info = new PluginInfo { Metadata = plugin.meta, Location = plugin.location };
                    PluginInfos[plugin.meta.GUID] = info;
                    Console.WriteLine($"[Chainloader] Loading {plugin.meta.Name} {plugin.meta.Version}");
                    // Each plug-in gets its own GameObject named after its GUID, while BepInEx 5
                    // adds every plug-in as a component of one shared manager GameObject.
                    var host = new GameObject(plugin.meta.GUID);
                    info.Instance = (BaseUnityPlugin)host.AddComponent(plugin.type);
                    loaded.Add(plugin.meta.GUID);
                }
            }

            foreach (var plugin in pending)
                Console.WriteLine($"[Chainloader] Skipping {plugin.meta.Name}: its dependencies form a cycle.");
        }

        /// <summary>Destroys every loaded plug-in and forgets them, as when the game quits.</summary>
        public static void Stop()
        {
            foreach (PluginInfo info in PluginInfos.Values.Reverse())
                if (info.Instance != null) UnityEngine.Object.DestroyImmediate(info.Instance.gameObject);
            PluginInfos.Clear();
        }

        private static Assembly Load(string file)
        {
            AssemblyName name = AssemblyName.GetAssemblyName(file);
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name)
                ?? Assembly.LoadFrom(file);
        }

        private static IEnumerable<Type> PluginTypes(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            return types.Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract
                && Attribute.IsDefined(t, typeof(BepInPlugin)));
        }
    }
}

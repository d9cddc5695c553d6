// Stand-in for BepInEx's ScriptEngine plug-in (it runs inside the game, which is not available here):
// its reload destroys the loaded script plug-ins, loads the assemblies of BepInEx/scripts again and
// starts their plug-ins.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;

namespace ScriptEngine
{
    public class ScriptEngine
    {
        private GameObject _scriptManager;

        public string ScriptDirectory => Path.Combine(Paths.BepInExRootPath, "scripts");

        public void ReloadPlugins()
        {
            if (_scriptManager != null)
            {
                foreach (BaseUnityPlugin plugin in _scriptManager.GetComponents<BaseUnityPlugin>())
                    Chainloader.PluginInfos.Remove(plugin.Info.Metadata.GUID);
                UnityEngine.Object.DestroyImmediate(_scriptManager);
            }
            _scriptManager = new GameObject("ScriptEngine_" + DateTime.Now.Ticks);
            foreach (string path in Directory.GetFiles(ScriptDirectory, "*.dll").OrderBy(p => p, StringComparer.Ordinal))
                LoadDLL(path, _scriptManager);
        }

        /// <summary>Loads the file's bytes as a new assembly, so a rebuilt script replaces the old one.</summary>
        private void LoadDLL(string path, GameObject obj)
        {
            Assembly assembly = Assembly.Load(File.ReadAllBytes(path));
            foreach (Type type in assembly.GetTypes().Where(t => Attribute.IsDefined(t, typeof(BepInPlugin))))
            {
                var metadata = (BepInPlugin)Attribute.GetCustomAttribute(type, typeof(BepInPlugin));
                Chainloader.PluginInfos[metadata.GUID] = new PluginInfo { Metadata = metadata, Location = path };
                obj.AddComponent(type);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The base of every Taldatia plug-in: binds the General/Enabled switch and the plug-in's
    /// config, patches the plug-in's own assembly class by class, then runs OnAwake. What the
    /// plug-in registers through its facades is undone when it unloads.
    /// </summary>
    public abstract class TaldatiaFrameworkPlugin : BaseUnityPlugin
    {
        private readonly HashSet<string> _brokenFeatures = new HashSet<string>();
        private Harmony _harmony;

        protected TaldatiaFrameworkPlugin()
        {
            Subscriptions = new TaldatiaSubscriptions(PluginLogger);
            SessionSubscriptions = new TaldatiaSubscriptions(PluginLogger);
            Settings = new TaldatiaPluginSettings(this);
            Events = new TaldatiaPluginEvents(this);
            Dialog = new TaldatiaPluginDialog();
            Quests = new TaldatiaPluginQuests(this);
            Saves = new TaldatiaPluginSaves(this);
            Player = new TaldatiaPluginPlayer(this);
            Npcs = new TaldatiaPluginNpcs(this);
            Balance = new TaldatiaPluginBalance(this);
            Techs = new TaldatiaPluginTechs(this);
            Stations = new TaldatiaPluginStations(this);
            Models = new TaldatiaPluginModels(this);
            Sprites = new TaldatiaPluginSprites(this);
            Text = new TaldatiaPluginText(this);
            Audio = new TaldatiaPluginAudio(this);
            ModEvents = new TaldatiaPluginModEvents(this);
            Crafts = new TaldatiaPluginCrafts(this);
            UI = new TaldatiaPluginUI(this);
            MainMenu = new TaldatiaPluginMainMenu(this);
            Clock = new TaldatiaPluginClock(this);
            Interactions = new TaldatiaPluginInteractions(this);
        }

        public BepInPlugin Metadata => Info.Metadata;

        public ManualLogSource PluginLogger => base.Logger;

        /// <summary>The folder the plug-in's assembly was loaded from.</summary>
        public string Folder => Path.GetDirectoryName(Info.Location);

        /// <summary>Disposed, last first, when the plug-in unloads.</summary>
        public TaldatiaSubscriptions Subscriptions { get; }

        /// <summary>Disposed, last first, when the loaded save closes.</summary>
        public TaldatiaSubscriptions SessionSubscriptions { get; }

        /// <summary>False while the General/Enabled switch was off at start-up.</summary>
        public bool IsRunning { get; private set; }

        public TaldatiaPluginSettings Settings { get; }

        public TaldatiaPluginEvents Events { get; }

        public TaldatiaPluginDialog Dialog { get; }

        public TaldatiaPluginQuests Quests { get; }

        public TaldatiaPluginSaves Saves { get; }
        public TaldatiaPluginPlayer Player { get; }
        public TaldatiaPluginNpcs Npcs { get; }
        public TaldatiaPluginBalance Balance { get; }

        public TaldatiaPluginTechs Techs { get; }

        public TaldatiaPluginStations Stations { get; }

        public TaldatiaPluginModels Models { get; }

        public TaldatiaPluginSprites Sprites { get; }

        public TaldatiaPluginText Text { get; }

        public TaldatiaPluginAudio Audio { get; }

        public TaldatiaPluginModEvents ModEvents { get; }

        public TaldatiaPluginCrafts Crafts { get; }

        public TaldatiaPluginUI UI { get; }

        public TaldatiaPluginMainMenu MainMenu { get; }

        public TaldatiaPluginClock Clock { get; }

        public TaldatiaPluginInteractions Interactions { get; }

        /// <summary>What the Mods screen tells of the plug-in and the group it is shown in.</summary>
        protected virtual TaldatiaModInfo ModInfo => null;

        /// <summary>Whether a patch class marked with this feature key failed to apply.</summary>
        public bool IsFeatureBroken(string key) => _brokenFeatures.Contains(key);

        protected virtual void BindConfig(ConfigFile config) { }

        protected virtual void OnAwake() { }

        internal abstract void SetStatics(bool running);

        internal virtual void Tick()
        {
            Events.Tick();
            UI.Tick();
        }

        internal virtual void FixedTick() { }

        internal virtual void DrawGui() { }

        private void Awake()
        {
            SetStatics(false);
            ConfigEntry<bool> enabled = Config.Bind("General", "Enabled", true,
                "Turns the whole mod on or off. The change takes effect after a restart.");
            if (ModInfo != null) Subscriptions.Add(TaldatiaModInfos.Add(Metadata.GUID, ModInfo));
            if (!enabled.Value)
            {
                PluginLogger.LogInfo($"{Metadata.Name} is turned off in its settings, so it does not start.");
                return;
            }

            SetStatics(true);
            BindConfig(Config);
            Patch();
            Subscriptions.Add(TaldatiaGameEvents.SaveClosed(SessionSubscriptions.Dispose));
            IsRunning = true;
            Text.AddLanguageFilesIfPresent();
            OnAwake();
        }

        /// <summary>
        /// Patches class by class, so a class that no longer fits the game fails alone; when it
        /// carries [TaldatiaFeature], that feature is marked broken and its other patches are taken
        /// off again.
        /// </summary>
        private void Patch()
        {
            _harmony = new Harmony(Metadata.GUID);
            // Only patch classes: Harmony runs any other class's Prepare method as if it were one.
            foreach (Type type in AccessTools.GetTypesFromAssembly(GetType().Assembly).Where(type => type.IsDefined(typeof(HarmonyPatch), false)))
            {
                try
                {
                    _harmony.CreateClassProcessor(type).Patch();
                }
                catch (Exception ex)
                {
                    var feature = (TaldatiaFeatureAttribute)Attribute.GetCustomAttribute(type, typeof(TaldatiaFeatureAttribute));
                    if (feature == null)
                    {
                        PluginLogger.LogError($"Patching {type.Name} failed: {ex}");
                        continue;
                    }

                    _brokenFeatures.Add(feature.Key);
                    foreach (MethodBase method in _harmony.GetPatchedMethods().ToList())
                    {
                        foreach (MethodInfo patch in Patches(method).Where(patch => patch.DeclaringType == type))
                        {
                            _harmony.Unpatch(method, patch);
                        }
                    }
                    PluginLogger.LogError($"The feature {feature.Key} is off: patching {type.Name} failed: {ex}");
                }
            }
        }

        private static IEnumerable<MethodInfo> Patches(MethodBase method)
        {
            var info = Harmony.GetPatchInfo(method);
            return info.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers).Concat(info.Finalizers)
                .Select(patch => patch.PatchMethod).ToList();
        }

        private void Update()
        {
            if (IsRunning)
            {
                Tick();
            }
        }

        private void FixedUpdate()
        {
            if (IsRunning)
            {
                FixedTick();
            }
        }

        private void OnGUI()
        {
            if (IsRunning)
            {
                DrawGui();
            }
        }

        private void OnDestroy()
        {
            IsRunning = false;
            SessionSubscriptions.Dispose();
            Subscriptions.Dispose();
            _harmony?.UnpatchAll(_harmony.Id);
            SetStatics(false);
        }
    }

    /// <summary>Gives each plug-in its own typed Instance and Logger.</summary>
    public abstract class TaldatiaFrameworkPlugin<T> : TaldatiaFrameworkPlugin where T : TaldatiaFrameworkPlugin<T>
    {
        /// <summary>The running plug-in, or null before it starts, while it is off and after it unloads.</summary>
        public static T Instance { get; private set; }

        /// <summary>The plug-in's log, set when it wakes.</summary>
        public static new ManualLogSource Logger { get; private set; }

        internal override void SetStatics(bool running)
        {
            Logger = PluginLogger;
            Instance = running ? (T)this : null;
        }
    }

    /// <summary>
    /// Marks a patch class as the feature whose setting has this key: if the class fails to patch,
    /// the feature reads as broken and its setting as off.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaldatiaFeatureAttribute : Attribute
    {
        public TaldatiaFeatureAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}

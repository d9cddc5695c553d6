using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Keeps one script that fails to load from taking F6 down. A script that throws while
    /// it loads fails alone, is named in the log, and the other scripts go on loading.
    /// </summary>
    internal static class TaldatiaScriptReloads
    {
        // Script Engine has no stable API for this, so the members are reached by name and the
        // patch skipped if a version without them arrives.
        private const string _scriptEngineType = "ScriptEngine.ScriptEngine";
        /// <summary>
        /// UnpatchAll with this id removes only patches under this id, leaving other mods' patches on the same
        /// methods in place.
        /// </summary>
        private const string _harmonyId = "Taldatia.GraveyardKeeperTwo.Core.ScriptReloads";

        private static ManualLogSource _logger;

        /// <summary>
        /// Patches Script Engine's reload and returns the undo that removes the patches.
        /// Nothing is patched when Script Engine is missing or lacks the members.
        /// </summary>
        internal static IDisposable Install(ManualLogSource logger)
        {
            // TypeByName gives null when Script Engine is not loaded. That case returns quietly,
            // while a present type missing either member is warned about.
            Type scriptEngine = AccessTools.TypeByName(_scriptEngineType);
            MethodInfo reload = scriptEngine == null
                ? null : AccessTools.Method(scriptEngine, "ReloadPlugins");
            MethodInfo load = scriptEngine == null ? null : AccessTools.Method(scriptEngine, "LoadDLL");
            if (reload == null || load == null)
            {
                if (scriptEngine != null)
                {
                    logger.LogWarning("TaldatiaScriptReloads|ScriptEngine changed, so one script failing to " +
                        "load still stops the F6 reload.");
                }
                return TaldatiaUndo.None;
            }

            // Set before patching, so the hooks can log from their first call. They still use ?.
            // because the undo clears it.
            _logger = logger;
            var harmony = new Harmony(_harmonyId);
            harmony.Patch(reload, prefix: Hook(nameof(ReloadPluginsPreFix)),
                postfix: Hook(nameof(ReloadPluginsPostFix)));
            harmony.Patch(load, finalizer: Hook(nameof(LoadDLLFinalizer)));
            return new TaldatiaUndo(() =>
            {
                harmony.UnpatchAll(harmony.Id);
                _logger = null;
            });
        }

        private static HarmonyMethod Hook(string name) =>
            new HarmonyMethod(typeof(TaldatiaScriptReloads).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic));

        /// <summary>
        /// Closes this mod's screens and holds the removals of balance and sprites before the
        /// reload, then releases them once the reload has finished.
        /// </summary>
        private static void ReloadPluginsPreFix()
        {
            // Cleared first, even when no Core instance exists, so the postfix counts only this
            // batch.
            _skipped.Clear();
            TaldatiaCorePlugin plugin = TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Instance;
            // Without the Core instance there is nothing to run the coroutine, so nothing is held
            // and nothing waits to be released.
            if (plugin == null)
            {
                return;
            }
            TaldatiaPageWindow.CloseAll();
            TaldatiaModsScreen.CloseForReload();
            TaldatiaBalance.HoldRemovals();
            TaldatiaSprites.HoldRemovals();
            // The release must start here, before the reload runs, because the postfix has no
            // frame to wait on.
            plugin.StartCoroutine(ReleaseAfterReload());
        }

        /// <summary>
        /// Releases what was held once the reload has finished, so what a plugin still
        /// registers survives and what it took back is gone.
        /// </summary>
        private static IEnumerator ReleaseAfterReload()
        {
            // Resuming after the next Update means each reloaded plugin's Start has already run
            // and made its registrations.
            yield return null;
            // Waits until the end of that frame too, so what was registered during the frame is
            // also in place before anything is released.
            yield return new WaitForEndOfFrame();
            TaldatiaModsCatalog.Invalidate();
            // Each release has its own barrier, so a throw while removing balance entries does not
            // leave sprites held.
            TaldatiaSafe.Run(TaldatiaBalance.ReleaseHeldRemovals, "TaldatiaScriptReloads|Removing what the " +
                "reloaded plugins left out");
            TaldatiaSafe.Run(TaldatiaSprites.ReleaseHeldRemovals, "TaldatiaScriptReloads|Removing the " +
                "sprites the reloaded plugins left out");
        }

        private static void ReloadPluginsPostFix()
        {
            // LoadDLL contains every exception, so this is where a batch that lost a script
            // is told apart from one that did not.
            if (_skipped.Count > 0)
            {
                _logger?.LogError("F6 reload skipped " + _skipped.Count + " script(s) that failed to " +
                    "load, the rest loaded: " + string.Join(", ", _skipped) + ".");
            }
        }

        /// <summary>
        /// Swallows what LoadDLL throws, so the other scripts still load, and logs the file's
        /// name and a line saying what to do about it.
        /// </summary>
        private static Exception LoadDLLFinalizer(Exception __exception, string path)
        {
            // A finalizer runs on every call. null here means LoadDLL returned normally.
            if (__exception == null)
            {
                return null;
            }
            // Only the bare file name is kept. For example, "scripts/Foo.dll" becomes "Foo".
            string script = Path.GetFileNameWithoutExtension(path);
            _skipped.Add(script);
            // These exception types come from a script compiled against members or types the
            // running Core does not have.
            bool outOfDate = __exception is TypeLoadException || __exception is MissingMemberException ||
                __exception is ReflectionTypeLoadException || __exception is BadImageFormatException;
            string advice = outOfDate
                ? " It was likely built against a newer Taldatia Core than the one running, so close the " +
                    "game and deploy Core."
                : "";
            _logger?.LogError("Could not reload " + script + ", skipped it and went on with the other " +
                "scripts." + advice + " " + __exception.GetType().Name + ": " + __exception.Message);
            // Returning null tells Harmony to swallow the exception, so ReloadPlugins continues
            // with the next script.
            return null;
        }

        private static readonly List<string> _skipped = new List<string>();
    }
}

using System;
using System.Reflection;
using BepInEx.Logging;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    internal static class TaldatiaReflection
    {
        /// <summary>
        /// A field of the game's class, or null with a warning if a game update renamed it,
        /// so whatever needs the field is skipped instead of the mod throwing into a hook.
        /// </summary>
        internal static AccessTools.FieldRef<TObject, TField> TryField<TObject, TField>(string name)
            where TObject : class
        {
            try
            {
                // Throws when the field is absent or its type does not match TField. Callers must
                // treat null as "skip".
                return AccessTools.FieldRefAccess<TObject, TField>(name);
            }
            catch (Exception ex)
            {
                Warn(typeof(TObject).Name + "." + name, ex);
                return null;
            }
        }

        /// <summary>
        /// A method of the game's class as a delegate, or null with a warning if a game update
        /// renamed it or narrowed it, so whatever needs the call is skipped instead of the mod
        /// throwing into a hook.
        /// </summary>
        internal static TDelegate TryDelegate<TDelegate>(Func<MethodInfo> find, string what)
            where TDelegate : Delegate
        {
            try
            {
                // The lookup runs inside the try, so a find that throws is handled the same as one
                // that returns null.
                MethodInfo method = find();
                if (method != null)
                {
                    return AccessTools.MethodDelegate<TDelegate>(method);
                }
                // A lookup that found nothing has no exception, so the warning carries no detail.
                Warn(what, null);
                return null;
            }
            catch (Exception ex)
            {
                Warn(what, ex);
                return null;
            }
        }

        private static void Warn(string what, Exception ex)
        {
            // The null-conditional means a warning raised before the Core's logger exists is
            // dropped rather than throwing.
            TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger?.LogWarning(
                "TaldatiaReflection|The game's " + what + " was not found" +
                (ex == null ? "" : " (" + ex.Message + ")") +
                ", so what needs it is skipped.");
        }
    }
}

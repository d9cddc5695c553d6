using System;
using BepInEx.Logging;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Exception barriers. A boundary where the game, Harmony or another mod calls into
    /// the Core is wrapped here, so one throw degrades one feature rather than the whole
    /// mod. Every throw is logged with what was running.
    /// </summary>
    public static class TaldatiaSafe
    {
        /// <summary>
        /// Runs <paramref name="action"/>, logging and swallowing anything it throws.
        /// Returns false if it threw.
        /// </summary>
        public static bool Run(Action action, ManualLogSource logger, string what)
        {
            // A null action counts as success, so optional callbacks need no check where they are
            // passed.
            if (action == null)
            {
                return true;
            }

            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                // The whole exception, stack trace included, is logged. logger must not be null,
                // or this line throws out of the catch.
                logger.LogError($"{what} threw: {ex}");
                return false;
            }
        }

        /// <summary>Same, logging through the Core's logger.</summary>
        internal static bool Run(Action action, string what) =>
            Run(action, TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger, what);

        /// <summary>
        /// Runs <paramref name="condition"/>, logging and treating a throw as false.
        /// </summary>
        internal static bool Check(Func<bool> condition, ManualLogSource logger, string what)
        {
            try
            {
                // A null condition throws inside the try and so is logged and treated as false.
                return condition();
            }
            catch (Exception ex)
            {
                logger.LogError($"{what} threw: {ex}");
                return false;
            }
        }

        /// <summary>The handler's declaring type and method, for naming who threw.</summary>
        internal static string Describe(Delegate handler) =>
            handler.Method.DeclaringType?.FullName + "." + handler.Method.Name;
    }
}

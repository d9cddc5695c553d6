using BepInEx.Logging;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A building-moving mod keeps a bridge on the app domain with a list of hooks
    /// that are called with the old and new id of each moved building. Core hooks in,
    /// republishes each move as a mod event, and follows when the bridge is replaced
    /// or emptied.
    /// </summary>
    internal static class TaldatiaMoveBuildingsLink
    {
        internal const string Publisher = "gk2.movebuilding";

        internal const string EventId = "moved";

        private const string _key = "gk2.movebuilding.v1";

        private static System.Collections.Generic.List<System.Action<string, string>> _hooks;

        private static System.IDisposable _publisher;

        // Cheap to call when nothing has changed.
        internal static void Check()
        {
            // The bridge is matched by shape only; anything other than this dictionary and list
            // type counts as no bridge.
            var bridge = System.AppDomain.CurrentDomain.GetData(_key)
                as System.Collections.Generic.Dictionary<string, object>;
            object value;
            var hooks = bridge != null && bridge.TryGetValue("onMoved", out value)
                ? value as System.Collections.Generic.List<System.Action<string, string>>
                : null;
            // Same list as last time: nothing to do, which keeps this cheap when called often.
            if (ReferenceEquals(hooks, _hooks))
                return;

            // The old list is left first so a replaced bridge never calls OnMoved twice.
            Detach();
            if (hooks == null)
                return;

            hooks.Add(OnMoved);
            _hooks = hooks;

            // The publisher is registered only while hooked, so Known lists the mover only when it
            // is present.
            _publisher = TaldatiaModEventBus.AddPublisher(EventId, Publisher);
        }

        internal static void Detach()
        {
            // Removing the method group compares by target and method, so the hook added earlier
            // is found.
            _hooks?.Remove(OnMoved);
            _hooks = null;
            _publisher?.Dispose();
            _publisher = null;
        }

        private static void OnMoved(string oldId, string newId)
        {
            TaldatiaModEventBus.Publish(EventId, new { oldId, newId }, TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger);
        }
    }
}

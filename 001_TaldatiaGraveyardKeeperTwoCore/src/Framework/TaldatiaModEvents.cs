using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>An event that some plugin publishes or listens to, as seen from Core.</summary>
    public sealed class TaldatiaModEvent
    {
        internal TaldatiaModEvent(string id, IReadOnlyList<string> publishingMods)
        {
            Id = id;
            PublishingMods = publishingMods;
        }

        /// <summary>The id the event is published and listened under.</summary>
        public string Id { get; }

        /// <summary>The publishers registered for the event.</summary>
        public IReadOnlyList<string> PublishingMods { get; }
    }

    /// <summary>
    /// The events one plugin takes part in, created by TaldatiaFrameworkPlugin.ModEvents.
    /// </summary>
    public sealed class TaldatiaPluginModEvents
    {
        private readonly TaldatiaFrameworkPlugin _owner;
        private readonly HashSet<string> _published = new HashSet<string>();

        internal TaldatiaPluginModEvents(TaldatiaFrameworkPlugin owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Every mod event that is published or listened to, and what publishes it.
        /// </summary>
        public IReadOnlyList<TaldatiaModEvent> Known => TaldatiaModEventBus.Known;
        /// <summary>
        /// Tells everything listening on the id. Listeners that take the payload's own
        /// type get it as it is; the others get it through JSON.
        /// </summary>
        public void Publish(string id, object payload = null)
        {
            // The publisher is registered the first time this plugin publishes the id and is
            // undone with the plugin.
            if (_published.Add(id))
                _owner.Subscriptions.Add(TaldatiaModEventBus.AddPublisher(id, _owner.Metadata.GUID));
            TaldatiaModEventBus.Publish(id, payload, _owner.PluginLogger);
        }

        /// <summary>Runs the handler for every event with that id and a payload that fits T.</summary>
        public IDisposable Listen<T>(string id, Action<T> handler)
        {
            return _owner.Subscriptions.Add(TaldatiaModEventBus.Listen<T>(id, handler, _owner.PluginLogger));
        }

        /// <summary>For when the payload does not matter.</summary>
        public IDisposable Listen(string id, System.Action handler)
        {
            return _owner.Subscriptions.Add(TaldatiaModEventBus.Listen(id, handler, _owner.PluginLogger));
        }

        /// <summary>Gets the JSON body when the listener only accepts text.</summary>
        public IDisposable Listen(string id, Action<string> handler)
        {
            return _owner.Subscriptions.Add(TaldatiaModEventBus.Listen(id, handler, _owner.PluginLogger));
        }
    }
}

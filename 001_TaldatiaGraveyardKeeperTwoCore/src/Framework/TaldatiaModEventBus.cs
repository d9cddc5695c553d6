/*
 * Routes mod events between plugins by string id through one static dictionary of entries, each
 * holding the mods that publish the id and the listeners for it. The id-keyed Listen overloads
 * wrap each handler in a Listener whose Deliver receives the raw payload and a function that
 * produces JSON only when first asked. Publish hands each payload to a snapshot of the listeners,
 * serializing it at most once, and caps how deeply publishes can nest. Each registration returns
 * an undo that removes it and prunes the entry once it has neither publishers nor listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using Newtonsoft.Json;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Mod events: small publish-subscribe messages between independent plugins that
    /// build on Taldatia Core.
    /// </summary>
    internal static class TaldatiaModEventBus
    {
        // An event published from inside a handler must not run forever.
        private const int _maxDepth = 8;

        /// <summary>
        /// Number of Publish calls currently delivering, nested inside one another; raised before
        /// listeners run and lowered in the finally block.
        /// </summary>
        private static int _depth;

        /// <summary>
        /// An entry is created by the first publisher or listener for an id, and Prune removes it
        /// once both of its lists are empty.
        /// </summary>
        private static readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        /// <summary>Diagnostics: every event any plugin publishes or listens to.</summary>
        internal static IReadOnlyList<TaldatiaModEvent> Known
        {
            get
            {
                var known = new List<TaldatiaModEvent>();
                // Publishers are copied, so later registrations do not change the returned list;
                // ids with only listeners appear with no publishers.
                known.AddRange(_entries.Values.Select(entry => new TaldatiaModEvent(entry.Id, entry.Publishers.ToArray())).OrderBy(modEvent => modEvent.Id, StringComparer.Ordinal));
                return known;
            }
        }

        internal static IDisposable AddPublisher(string id, string mod)
        {
            var entry = EntryFor(id);
            // Publishers is a list, so the same mod added twice appears twice and each undo
            // removes one occurrence.
            entry.Publishers.Add(mod);
            return new TaldatiaUndo(() => { entry.Publishers.Remove(mod); Prune(entry); });
        }

        internal static IDisposable Listen<T>(string id, Action<T> handler, ManualLogSource logger)
        {
            return Add(id, new Listener(
                (json, payload) =>
                {
                    // A payload of type T or a subtype is passed on as it is, without JSON; a null
                    // payload never matches and takes the JSON path.
                    if (payload is T)
                    {
                        handler((T)payload);
                        return;
                    }

                    var text = json();
                    if (text == null)
                        return;

                    // A payload that cannot be read is logged and skipped, and a null result is
                    // skipped too, so the handler is never given null here.
                    var read = Read<T>(text, id, logger);
                    var value = read.Value;
                    if (read.Read && value != null)
                        handler(value);
                },
                logger,
                TaldatiaSafe.Describe(handler)));
        }

        internal static IDisposable Listen(string id, Action handler, ManualLogSource logger)
        {
            // The JSON function is never called, so this listener on its own never causes
            // serialization.
            return Add(id, new Listener((json, payload) => handler(), logger, TaldatiaSafe.Describe(handler)));
        }

        internal static IDisposable Listen(string id, Action<string> handler, ManualLogSource logger)
        {
            return Add(id, new Listener((json, payload) => { var text = json(); if (text != null) handler(text); }, logger, TaldatiaSafe.Describe(handler)));
        }

        internal static void Publish(string id, object payload, ManualLogSource logger)
        {
            Entry entry;
            // With no listeners, nothing is serialized and the depth is not touched.
            if (!_entries.TryGetValue(id, out entry) || entry.Listeners.Count == 0)
                return;

            // The outermost publish sees 0, so eight nested levels run and the ninth, seeing 8, is
            // dropped.
            if (_depth >= _maxDepth)
            {
                logger.LogWarning(string.Format("{0}|The mod event '{1}' was published from inside {2} others and was dropped.", nameof(TaldatiaPluginModEvents), id, _maxDepth));
                return;
            }

            var serialized = false;
            string json = null;
            _depth++;
            try
            {
                // The loop works on a copy, so handlers that listen or dispose during delivery
                // affect the next publish, not this one.
                foreach (var listener in entry.Listeners.ToArray())
                    TaldatiaSafe.Run(
                        () => listener.Deliver(() =>
                        {
                            if (serialized)
                                return json;

                            // This is set before the attempt, so a failed serialization is not
                            // retried for each listener; json stays null and those listeners skip
                            // it.
                            serialized = true;
                            try { json = Serialize(payload); }
                            catch (Exception error) { logger.LogWarning(nameof(TaldatiaPluginModEvents) + "|The mod event '" + id + "' could not be written as JSON, so listeners that read it as text or another type skipped it. " + error.Message); }
                            return json;
                        }, payload),
                        listener.Logger,
                        nameof(TaldatiaPluginModEvents) + "|Listener " + listener.Name + " of '" + id + "'");
            }
            finally
            {
                _depth--;
            }
        }

        internal static string Serialize(object payload)
        {
            // A null payload becomes the JSON literal null, which text listeners still receive.
            return payload == null ? "null" : JsonConvert.SerializeObject(payload);
        }

        internal static (bool Read, T Value) Read<T>(string json, string id, ManualLogSource logger)
        {
            // Only JsonException is caught; the Read flag separates a failure from a value that is
            // legitimately default.
            try { return (true, JsonConvert.DeserializeObject<T>(json)); }
            catch (JsonException error) { logger.LogWarning(nameof(TaldatiaPluginModEvents) + "|The mod event '" + id + "' did not fit " + typeof(T).Name + ", so it was skipped. " + error.Message); return (false, default(T)); }
        }

        private static IDisposable Add(string id, Listener listener)
        {
            var entry = EntryFor(id);
            entry.Listeners.Add(listener);
            // The undo keeps the entry object, so it removes this listener and prunes this same
            // entry.
            return new TaldatiaUndo(() => { entry.Listeners.Remove(listener); Prune(entry); });
        }

        private static Entry EntryFor(string id)
        {
            Entry entry;
            if (!_entries.TryGetValue(id, out entry))
                _entries[id] = entry = new Entry(id);
            return entry;
        }

        private static void Prune(Entry entry)
        {
            if (entry.Listeners.Count == 0 && entry.Publishers.Count == 0)
                _entries.Remove(entry.Id);
        }

        private sealed class Entry
        {
            public Entry(string id)
            {
                Id = id;
                Publishers = new List<string>();
                Listeners = new List<Listener>();
            }

            public string Id { get; }

            public List<string> Publishers { get; }

            public List<Listener> Listeners { get; }
        }

        private sealed class Listener
        {
            public Listener(Action<Func<string>, object> deliver, ManualLogSource logger, string name)
            {
                Deliver = deliver;
                Logger = logger;
                Name = name;
            }

            public Action<Func<string>, object> Deliver { get; }

            public ManualLogSource Logger { get; }

            public string Name { get; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The plug-ins' talks with NPCs. A talk that is ready is queued on its NPC as an interaction
    /// event of its own id; when the player talks to the NPC and that event comes first, the talk
    /// plays as a <see cref="TaldatiaConversation"/> instead of the game's.
    /// </summary>
    internal static class TaldatiaDialog
    {
        /// <summary>The icon a talk of ours shows where the game gives it none.</summary>
        private const string TalkIcon = "talk";

        private static readonly List<Talk> _talks = new List<Talk>();
        private static readonly List<MenuAnswer> _menu = new List<MenuAnswer>();
        private static readonly Dictionary<WgoData, List<string>> _queued = new Dictionary<WgoData, List<string>>();
        private static readonly TaldatiaSaveData<HashSet<string>> _seen = new TaldatiaSaveData<HashSet<string>>(MyPluginInfo.PLUGIN_GUID + ".Dialog", null);
        private static TaldatiaConversation _playing;
        private static float _nextRefresh;

        internal static IDisposable AddTalk(string npcId, string talkId, Func<bool> isReady, Action<TaldatiaConversation> play, Func<Color> bubbleColor) =>
            AddTalk(() => npcId, talkId, isReady, play, bubbleColor);

        /// <summary>Adds a talk with whoever <paramref name="npcId"/> names at the time.</summary>
        internal static IDisposable AddTalk(Func<string> npcId, string talkId, Func<bool> isReady, Action<TaldatiaConversation> play, Func<Color> bubbleColor) =>
            Add(_talks, new Talk(npcId, talkId, isReady, play, bubbleColor));

        internal static IDisposable AddMenuAnswer(string npcId, Func<TaldatiaAnswer> answer, Action<TaldatiaConversation> picked) =>
            AddMenuAnswer(() => npcId, answer, picked);

        /// <summary>Adds an answer to the menu of whoever <paramref name="npcId"/> names at the time.</summary>
        internal static IDisposable AddMenuAnswer(Func<string> npcId, Func<TaldatiaAnswer> answer, Action<TaldatiaConversation> picked) =>
            Add(_menu, new MenuAnswer(npcId, answer, picked));

        /// <summary>Queues the events of the talks that are ready on their NPCs, and takes off those that are not.</summary>
        internal static void Refresh()
        {
            if (!TaldatiaGame.IsInGame)
            {
                return;
            }

            var wanted = new Dictionary<WgoData, List<string>>();
            foreach (Talk talk in _talks.ToList())
            {
                WgoData npc = null;
                TaldatiaSafe.Run(() => npc = talk.IsReady() ? TaldatiaNpcs.FindData(talk.NpcId()) : null, $"TaldatiaDialog|Whether talk '{talk.Id}' is ready");
                if (npc != null)
                {
                    (wanted.TryGetValue(npc, out List<string> ids) ? ids : wanted[npc] = new List<string>()).Add(talk.Id);
                }
            }

            foreach (KeyValuePair<WgoData, List<string>> queued in _queued.ToList())
            {
                foreach (string id in queued.Value.Where(id => !wanted.TryGetValue(queued.Key, out List<string> ids) || !ids.Contains(id)))
                {
                    queued.Key.RemoveInteractionEvent(id);
                }
            }

            foreach (KeyValuePair<WgoData, List<string>> want in wanted)
            {
                List<string> had = _queued.TryGetValue(want.Key, out List<string> ids) ? ids : new List<string>();
                _queued[want.Key] = want.Value;
                foreach (string id in want.Value.Where(id => !had.Contains(id)))
                {
                    want.Key.AddInteractionEvent(id);
                }
            }

            foreach (WgoData gone in _queued.Keys.Where(npc => !wanted.ContainsKey(npc)).ToList())
            {
                _queued.Remove(gone);
            }
        }

        internal static bool HasSeen(string key) => _seen.Current.Contains(key);

        internal static void MarkSeen(string key) => _seen.Current.Add(key);

        internal static void ResetSeen(string key) => _seen.Current.Remove(key);

        /// <summary>Whether the NPC's own talk opens with a menu of answers.</summary>
        internal static bool HasOwnMenu(WgoData npc) => TaldatiaNpcMenu.MainMenu(npc) != null;

        /// <summary>Plays lines with the NPC; false when the NPC is not there or a talk is already going on.</summary>
        internal static bool PlayLines(string npcId, string talkId, Action<TaldatiaConversation> script)
        {
            WgoData npc = TaldatiaNpcs.FindData(npcId);
            return npc != null && Play(npc, talkId, script, Color.white);
        }

        /// <summary>The NPC says the line; <paramref name="onEnded"/> runs once it is said.</summary>
        internal static bool Speak(string npcId, string lineKey, Action onEnded) =>
            PlayLines(npcId, lineKey, talk =>
            {
                talk.Say(lineKey);
                talk.OnEnded(onEnded);
            });

        /// <summary>The icon of an interaction event: ours get the talk icon where the game gives none.</summary>
        internal static string IconFor(string eventStr, string gameIcon) =>
            string.IsNullOrEmpty(gameIcon) && _talks.Exists(talk => talk.Id == eventStr) ? TalkIcon : gameIcon;

        /// <summary>
        /// The player talks to the NPC: when the event that comes first is one of ours, its talk
        /// plays and the game's interaction is skipped.
        /// </summary>
        internal static bool TryHandleInteraction(WgoData npc)
        {
            string first = npc.PeekFirstAddedEvent()?.str;
            Talk talk = _queued.TryGetValue(npc, out List<string> ids) && ids.Contains(first)
                ? _talks.Find(candidate => candidate.Id == first)
                : null;
            if (talk == null || _playing != null)
            {
                // While another talk plays, ours is kept queued for later and the game's is not fired in its place.
                return talk != null;
            }

            npc.RemoveInteractionEvent(first);
            ids.Remove(first);
            if (!talk.IsReady())
            {
                Refresh();
                return false;
            }

            return Play(npc, talk.Id, talk.Play, talk.Color());
        }

        /// <summary>Takes the queued talk events off their NPCs while the game writes its save; disposing puts them back.</summary>
        internal static IDisposable RemoveForSave()
        {
            List<(WgoData Npc, string Id)> taken = _queued.SelectMany(queued => queued.Value.Select(id => (queued.Key, id))).ToList();
            taken.ForEach(each => each.Npc.RemoveInteractionEvent(each.Id));
            return new TaldatiaUndo(() => taken.ForEach(each => each.Npc.AddInteractionEvent(each.Id)));
        }

        /// <summary>The game queued an event of its own on an NPC: ours move behind it, so the game's talk comes first.</summary>
        internal static void OnEventAdded(WgoData npc, string eventId)
        {
            if (!_queued.TryGetValue(npc, out List<string> ids) || ids.Contains(eventId))
            {
                return;
            }

            foreach (string id in ids)
            {
                npc.RemoveInteractionEvent(id);
                npc.AddInteractionEvent(id);
            }
        }

        /// <summary>The answers the plug-ins put in the NPC's menu, each with what its pick plays.</summary>
        internal static IEnumerable<(TaldatiaAnswer Answer, Action<TaldatiaConversation> Picked)> MenuOf(WgoData npc)
        {
            foreach (MenuAnswer entry in _menu.ToList())
            {
                TaldatiaAnswer answer = null;
                TaldatiaSafe.Run(() => answer = entry.NpcId() == npc.id ? entry.Answer() : null, "TaldatiaDialog|A menu answer");
                if (answer != null)
                {
                    yield return (answer, entry.Picked);
                }
            }
        }

        /// <summary>Hooks the talks to the game's start and the Taldatia save; called by the Core plug-in.</summary>
        internal static IDisposable Hook() => TaldatiaUndo.All(new[]
        {
            TaldatiaSaves.Register(_seen),
            TaldatiaGameEvents.GameStarted(() =>
            {
                _queued.Clear();
                _playing = null;
                Refresh();
            }),
        });

        /// <summary>
        /// Once a frame: a talk that waits goes on once its time is up, and each second the talks
        /// are refreshed, since what makes one ready (the player's items, an NPC come by) changes
        /// unseen.
        /// </summary>
        internal static void Tick()
        {
            _playing?.Tick();
            if (Time.realtimeSinceStartup >= _nextRefresh)
            {
                _nextRefresh = Time.realtimeSinceStartup + 1f;
                Refresh();
            }
        }

        private static bool Play(WgoData npc, string talkId, Action<TaldatiaConversation> script, Color color)
        {
            if (_playing != null)
            {
                return false;
            }

            var conversation = new TaldatiaConversation(npc, color);
            _playing = conversation;
            conversation.OnEnded(() =>
            {
                _playing = null;
                Refresh();
            });
            if (!TaldatiaSafe.Run(() => script(conversation), $"TaldatiaDialog|Talk '{talkId}' with {npc.id}"))
            {
                _playing = null;
                return false;
            }

            conversation.Play();
            return true;
        }

        private static IDisposable Add<T>(List<T> list, T item)
        {
            list.Add(item);
            Refresh();
            return new TaldatiaUndo(() =>
            {
                list.Remove(item);
                Refresh();
            });
        }

        private sealed class Talk
        {
            internal Talk(Func<string> npcId, string id, Func<bool> isReady, Action<TaldatiaConversation> play, Func<Color> color)
            {
                NpcId = npcId;
                Id = id;
                IsReady = isReady;
                Play = play;
                Color = color;
            }

            internal Func<string> NpcId { get; }
            internal string Id { get; }
            internal Func<bool> IsReady { get; }
            internal Action<TaldatiaConversation> Play { get; }
            internal Func<Color> Color { get; }
        }

        private sealed class MenuAnswer
        {
            internal MenuAnswer(Func<string> npcId, Func<TaldatiaAnswer> answer, Action<TaldatiaConversation> picked)
            {
                NpcId = npcId;
                Answer = answer;
                Picked = picked;
            }

            internal Func<string> NpcId { get; }
            internal Func<TaldatiaAnswer> Answer { get; }
            internal Action<TaldatiaConversation> Picked { get; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Bootstrap;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Every quest the plug-ins add: their definitions in the game's balance, their state in the
    /// save, their runs and marks in the Taldatia save, and the game's events, ticks and starts
    /// handed on to them.
    /// </summary>
    public static class TaldatiaQuests
    {
        private static readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();
        private static readonly List<TaldatiaQuestRuntime> _runtimes = new List<TaldatiaQuestRuntime>();
        private static readonly List<TaldatiaQuestCycle> _cycles = new List<TaldatiaQuestCycle>();
        private static readonly TaldatiaSaveData<Saved> _save = new TaldatiaSaveData<Saved>(MyPluginInfo.PLUGIN_GUID + ".Quests", null);

        /// <summary>Where the quest stands in the loaded save, or null when the save has no such quest.</summary>
        public static QuestStatus? StatusOf(string questId) => DataOf(questId)?.status;

        /// <summary>Whether the NPC takes part in the run of any quest.</summary>
        public static bool HasQuestRun(string npcId) => _save.Current.Runs.Values.Any(run => run.Npcs.ContainsValue(npcId));

        internal static QuestDef CreateDefinition(string id) => new QuestDef { id = id };

        /// <summary>The quest opens only once <paramref name="parentQuestId"/> is completed.</summary>
        internal static void After(QuestDef def, string parentQuestId) => def.parentQuestIds.Add(parentQuestId);

        internal static IDisposable Register(QuestDef def, string ownerGuid, bool continues, Func<Color> bubbleColor)
        {
            var entry = new Entry(def, ownerGuid, continues, bubbleColor);
            _entries[def.id] = entry;
            AddTo(TaldatiaBalance.Loaded, def);
            TaldatiaQuestRuntime.RefreshCaches();
            // Added during a game, the save's quests are readied again so the save knows the new one.
            MainGame.Instance?.GameSave?.questSystemData.PrepareForGame();
            return new TaldatiaUndo(() =>
            {
                _entries.Remove(def.id);
                TaldatiaBalance.Loaded?.questDefs.Remove(def);
                TaldatiaQuestRuntime.RefreshCaches();
            });
        }

        internal static IDisposable Track(TaldatiaQuestRuntime runtime) => Track(_runtimes, runtime);

        internal static IDisposable Track(TaldatiaQuestCycle cycle) => Track(_cycles, cycle);

        internal static void Start(string id) => MainGame.Instance?.GameSave?.questSystemData.StartQuest(id);

        internal static void Complete(string id) => MainGame.Instance?.GameSave?.questSystemData.CompleteQuest(id);

        /// <summary>Takes a started or finished quest back to available, and forgets its mark.</summary>
        internal static bool ResetToAvailable(string id)
        {
            QuestData data = DataOf(id);
            _save.Current.Marked.Remove(id);
            if (data == null || data.status is QuestStatus.NotStarted or QuestStatus.Available)
            {
                return false;
            }

            data.status = QuestStatus.Available;
            return true;
        }

        internal static bool IsMarked(string id) => _save.Current.Marked.Contains(id);

        internal static void Mark(string id) => _save.Current.Marked.Add(id);

        internal static void StartContinuedQuests()
        {
            foreach (TaldatiaQuestRuntime runtime in _runtimes.ToList())
            {
                TaldatiaSafe.Run(runtime.StartWithContinued, $"TaldatiaQuests|Starting quest '{runtime.Id}' after the one it continues");
            }
        }

        internal static TaldatiaQuestRunData RunOf(string id) => _save.Current.Runs.TryGetValue(id, out TaldatiaQuestRunData run) ? run : null;

        internal static void SetRun(string id, TaldatiaQuestRunData data)
        {
            if (data == null)
            {
                _save.Current.Runs.Remove(id);
            }
            else
            {
                _save.Current.Runs[id] = data;
            }
        }

        /// <summary>The plug-in that already adds this quest, when it is not <paramref name="ownerGuid"/>.</summary>
        internal static string OtherOwnerOf(string questId, string ownerGuid) =>
            _entries.TryGetValue(questId, out Entry entry) && entry.Owner != ownerGuid ? entry.Owner : null;

        internal static string OwnerName(string ownerGuid) =>
            Chainloader.PluginInfos.TryGetValue(ownerGuid, out BepInEx.PluginInfo info) ? info.Metadata.Name : ownerGuid;

        internal static bool HasDefinition(string questId) => _entries.ContainsKey(questId);

        internal static Func<Color> LineColorOf(string questId) => _entries.TryGetValue(questId, out Entry entry) ? entry.Color : null;

        /// <summary>The NPCs that offer a quest or wait for one to be handed in, with the colour of its plug-in.</summary>
        internal static void CollectMarkerNpcs(Dictionary<string, Color> into)
        {
            foreach (TaldatiaQuestRuntime runtime in _runtimes)
            {
                TaldatiaSafe.Run(() =>
                {
                    foreach (string npc in new[] { runtime.OfferMarkerNpc, runtime.HandInMarkerNpc })
                    {
                        if (!string.IsNullOrEmpty(npc))
                        {
                            into[npc] = runtime.MarkerColor;
                        }
                    }
                }, $"TaldatiaQuests|The markers of quest '{runtime.Id}'");
            }
        }

        /// <summary>
        /// Before the game readies the save's quests: the plug-ins' definitions go into the balance,
        /// and a saved quest whose definition is gone (its plug-in removed) gets a stand-in one, so
        /// the game keeps it for when the plug-in comes back.
        /// </summary>
        internal static void StubOrphans(QuestSystemData data)
        {
            GameBalance balance = TaldatiaBalance.Loaded;
            if (balance == null)
            {
                return;
            }

            foreach (Entry entry in _entries.Values)
            {
                AddTo(balance, entry.Def);
            }

            foreach (QuestData quest in data.questCollection.quests.Where(quest => balance.GetDataOrNull<QuestDef>(quest.id) == null).ToList())
            {
                TaldatiaCorePlugin.Logger.LogWarning($"TaldatiaQuests|The save holds quest '{quest.id}', which no plug-in adds any more; it is kept as it was.");
                balance.questDefs.Add(CreateDefinition(quest.id));
            }

            TaldatiaQuestRuntime.RefreshCaches(balance);
        }

        /// <summary>Once the save's quests are ready: the plug-ins' quests get their icons, phases and places in the quest book.</summary>
        internal static void OnQuestsPrepared(QuestSystemData data)
        {
            List<Entry> ours = _entries.Values.ToList();
            Dictionary<string, string> icons = TaldatiaQuestIcons.Inherit(
                ours.Select(entry => new TaldatiaQuestIcons.Step(entry.Def.id, entry.Continued, entry.Def.iconId ?? "")).ToList());
            Dictionary<string, int> phases = TaldatiaQuestPhases.Assign(
                ours.Select(entry => new TaldatiaQuestPhases.Step(entry.Def.id, entry.Continued, entry.Def.phase)).ToList());
            foreach (Entry entry in ours)
            {
                entry.Def.iconId = icons[entry.Def.id];
                entry.Def.phase = phases[entry.Def.id];
            }

            List<QuestDef> game = (TaldatiaBalance.Loaded?.questDefs ?? new List<QuestDef>())
                .Where(def => !_entries.ContainsKey(def.id)).ToList();
            TaldatiaQuestLayout.Plan plan = TaldatiaQuestLayout.Arrange(
                ours.Select(entry => new TaldatiaQuestLayout.Quest(entry.Def.id, entry.Def.parentQuestIds, default, false,
                    StatusOf(entry.Def.id) is QuestStatus.InProgress or QuestStatus.Completed, entry.Continues)).ToList(),
                game.Select(def => new TaldatiaQuestLayout.Quest(def.id, def.parentQuestIds,
                    new TaldatiaQuestLayout.Cell(def.treeCell.x, def.treeCell.y), def.hasTreeCell)).ToList());
            foreach (QuestData quest in data.questCollection.quests)
            {
                if (plan.Cells.TryGetValue(quest.id, out TaldatiaQuestLayout.Cell cell))
                {
                    quest.treeCell = new Vector2Int(cell.X, cell.Y);
                }

                quest.treeParents = plan.ExtraParents.TryGetValue(quest.id, out List<string> parents) ? parents : new List<string>();
                quest.hiddenInTree = plan.Hidden.TryGetValue(quest.id, out bool hidden) && hidden;
            }
        }

        /// <summary>Hooks the quests to the game's start, days, triggers and the Taldatia save; called by the Core plug-in.</summary>
        internal static IDisposable Hook() => TaldatiaUndo.All(new[]
        {
            TaldatiaSaves.Register(_save),
            TaldatiaGameEvents.GameStarted(OnGameStarted),
            TaldatiaGameEvents.NewDay(_ => Each(_cycles, cycle => cycle.OnNewDay(), "A new day of quest")),
            TaldatiaGameEvents.SaveClosed(TaldatiaQuestMarker.Clear),
            TaldatiaPatchedEvents.Triggered((type, id) => Each(_runtimes, runtime => runtime.OnGameEvent(type, id), $"The game's {type} trigger for quest")),
        });

        /// <summary>Once a frame.</summary>
        internal static void Tick()
        {
            if (!TaldatiaGame.IsInGame)
            {
                return;
            }

            Each(_runtimes, runtime => runtime.CheckReadyWhen(), "Checking ReadyWhen of quest");
            TaldatiaQuestMarker.Tick();
        }

        private static void OnGameStarted()
        {
            using (TaldatiaQuestRuntime.Batch())
            {
                Each(_runtimes, runtime => runtime.Apply(), "Setting up for the save quest");
            }

            Each(_cycles, cycle => cycle.OnGameStarted(), "Setting up the run for the save of quest");
            StartContinuedQuests();
        }

        private static void Each<T>(List<T> items, Action<T> act, string what)
        {
            foreach (T item in items.ToList())
            {
                TaldatiaSafe.Run(() => act(item), $"TaldatiaQuests|{what} '{(item as TaldatiaQuestRuntime)?.Id ?? (item as TaldatiaQuestCycle)?.Id}'");
            }
        }

        private static QuestData DataOf(string id) =>
            MainGame.Instance?.GameSave?.questSystemData.questCollection.quests.Find(quest => quest.id == id);

        private static void AddTo(GameBalance balance, QuestDef def)
        {
            if (balance != null && !balance.questDefs.Contains(def))
            {
                balance.questDefs.RemoveAll(other => other.id == def.id);
                balance.questDefs.Add(def);
            }
        }

        private static IDisposable Track<T>(List<T> list, T item)
        {
            list.Add(item);
            return new TaldatiaUndo(() => list.Remove(item));
        }

        private sealed class Entry
        {
            internal Entry(QuestDef def, string owner, bool continues, Func<Color> color)
            {
                Def = def;
                Owner = owner;
                Continues = continues;
                Color = color;
            }

            internal QuestDef Def { get; }
            internal string Owner { get; }
            internal bool Continues { get; }
            internal Func<Color> Color { get; }

            /// <summary>The quest this one continues, which is kept first among its parents.</summary>
            internal string Continued => Continues ? Def.parentQuestIds.FirstOrDefault() : null;
        }

        /// <summary>What the Taldatia save keeps of the quests: the run of each repeatable quest and which quests are marked ready.</summary>
        private sealed class Saved
        {
            public Dictionary<string, TaldatiaQuestRunData> Runs { get; set; } = new Dictionary<string, TaldatiaQuestRunData>();
            public HashSet<string> Marked { get; set; } = new HashSet<string>();
        }
    }
}

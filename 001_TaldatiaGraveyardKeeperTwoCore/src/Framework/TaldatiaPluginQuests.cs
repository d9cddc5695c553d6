using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// One plugin's own quests: Add makes a quest from a builder.
    /// </summary>
    public sealed class TaldatiaPluginQuests
    {
        private readonly TaldatiaFrameworkPlugin _owner;

        internal TaldatiaPluginQuests(TaldatiaFrameworkPlugin owner) => _owner = owner;

        /// <summary>
        /// Makes a quest given by the NPC <paramref name="npcId"/>. The quest's
        /// own builder decides what the quest does, what it shows and when it
        /// ends.
        /// </summary>
        /// <remarks>
        /// A quest whose NPC is only known from its run uses the Add without one.
        /// </remarks>
        public TaldatiaQuest Add(
            string id,
            string npcId,
            string name,
            Action<TaldatiaQuestBuilder> quest)
        {
            // An empty NPC is refused here; a quest whose NPC comes from the run uses the overload
            // without one.
            if (string.IsNullOrEmpty(npcId))
            {
                throw new ArgumentException(
                    $"Quest {id} needs an NPC. Use the Add without one and call Giver to read the NPC from the run.",
                    nameof(npcId));
            }

            return Build(new TaldatiaQuestBuilder(id, npcId, name), quest);
        }

        /// <summary>
        /// Makes a quest whose NPC is read out of its run.
        /// </summary>
        public TaldatiaQuest Add(string id, string name, Action<TaldatiaQuestBuilder> quest)
            => Build(new TaldatiaQuestBuilder(id, "", name), quest);

        /// <summary>Makes a quest whose NPC is read out of its run, and whose name is the localized text of its own id.</summary>
        public TaldatiaQuest Add(string id, Action<TaldatiaQuestBuilder> quest)
            => Build(new TaldatiaQuestBuilder(id, "", TaldatiaLocale.FileText(id)), quest);

        private TaldatiaQuest Build(
            TaldatiaQuestBuilder builder,
            Action<TaldatiaQuestBuilder> quest)
        {
            string id = builder.Id;
            // The plugin's builder runs before Finish, so Finish sees everything the plugin set.
            quest(builder);
            builder.Finish();

            string owner = _owner.Metadata.GUID;

            // One cycle is shared by every step of the quest.
            TaldatiaQuestCycle cycle = new TaldatiaQuestCycle(builder);
            List<TaldatiaQuestRuntime> runtimes = builder.Steps.Select(
                step => new TaldatiaQuestRuntime(
                        step,
                        () => _owner.Dialog.BubbleColor,
                        owner,
                        cycle)).ToList();
            cycle.Use(runtimes);

            // An id already used by another plugin skips the whole quest, every step with it, so
            // no half-registered quest is left.
            string clash = builder.Steps.Select(
                    step => TaldatiaQuests.OtherOwnerOf(step.Id, owner))
                .FirstOrDefault(other => other != null);
            if (clash != null)
            {
                string taken = TaldatiaQuests.OwnerName(clash);
                _owner.PluginLogger.LogError(
                    $"TaldatiaQuests|Quest '{id}' was skipped, since {taken} already adds a quest with that id.");
                TaldatiaLoadErrors.AddProblem(
                    $"{_owner.Metadata.Name} and {taken} both add the quest '{id}', so {_owner.Metadata.Name}'s was skipped.");
                // The quest is still handed back, unregistered, so the plugin's code can use it
                // without a null check.
                return new TaldatiaQuest(runtimes, builder.StageNames, added: false, cycle, builder.Repeats);
            }

            // Registering inside one batch refreshes the quest caches once for all the steps
            // instead of once per step.
            using (TaldatiaQuestRuntime.Batch())
            {
                foreach (TaldatiaQuestRuntime runtime in runtimes)
                {
                    _owner.Subscriptions.Add(runtime.Register());
                }

                // The cycle is registered after every step, since it hands work to the step
                // runtimes.
                _owner.Subscriptions.Add(cycle.Register());
            }

            return new TaldatiaQuest(runtimes, builder.StageNames, added: true, cycle, builder.Repeats);
        }
    }
}

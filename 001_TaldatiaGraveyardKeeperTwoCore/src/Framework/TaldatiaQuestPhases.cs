using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Gives the steps of a quest chain spread-out marker phases, so the
    // steps of one chain do not all share the same phase.
    internal static class TaldatiaQuestPhases
    {
        internal sealed class Step
        {
            internal Step(string id, string continued, int ownPhase)
            {
                Id = id;
                Continued = continued;
                OwnPhase = ownPhase;
            }

            internal string Id { get; }
            internal string Continued { get; }
            internal int OwnPhase { get; }
        }

        // Each quest's phase: its `OwnPhase`, or, where that is 0 and the
        // quest is part of a chain, its place in the chain.
        internal static Dictionary<string, int> Assign(IReadOnlyList<Step> quests)
        {
            var byId = new Dictionary<string, Step>();
            // With duplicate ids, the last step wins here and in result.
            foreach (Step q in quests) byId[q.Id] = q;

            // Each step's successor; the first step to claim it wins.
            var next = new Dictionary<string, string>();
            foreach (Step q in quests)
            {
                string continuedId = q.Continued;
                if (continuedId != null && byId.ContainsKey(continuedId) &&
                    !next.ContainsKey(continuedId))
                {
                    next[continuedId] = q.Id;
                }
            }

            var result = new Dictionary<string, int>();
            foreach (Step q in quests) result[q.Id] = q.OwnPhase;

            // A chain starts at a quest that something continues but that does not itself continue
            // a linked quest.
            foreach (Step start in quests.Where(q =>
                next.ContainsKey(q.Id) && !IsNextStep(q, next)))
            {
                var chain = new List<string> { start.Id };
                string id;
                // The Contains check stops at a cycle instead of looping forever.
                while (next.TryGetValue(chain[chain.Count - 1], out id) &&
                    !chain.Contains(id))
                {
                    chain.Add(id);
                }

                int[] phases = Spread(chain.Count);
                for (int i = 0; i < chain.Count; i++)
                {
                    // A nonzero OwnPhase is always kept, even inside a chain.
                    if (byId[chain[i]].OwnPhase == 0) result[chain[i]] = phases[i];
                }
            }

            return result;
        }

        // Phases between 1 and 5, one per step of a chain of `count` steps.
        internal static int[] Spread(int count)
        {
            switch (count)
            {
                case 2: return new[] { 2, 4 };
                case 3: return new[] { 1, 3, 5 };
                case 4: return new[] { 1, 2, 3, 4 };
                // For count 1 this gives {1}, for 5 it gives 1..5, and for 6 it gives 1,1,2,3,4,5.
                // Above 5, phases repeat. Zero gives an empty array.
                default: return Enumerable.Range(0, count)
                    .Select(i => 1 + (i * 5) / count).ToArray();
            }
        }

        private static bool IsNextStep(Step quest,
            Dictionary<string, string> next)
        {
            // True when this quest is the one recorded as continuing its target, meaning it sits
            // mid-chain.
            string continued = quest.Continued;
            string back;
            return continued != null && next.TryGetValue(continued, out back) &&
                back == quest.Id;
        }
    }
}

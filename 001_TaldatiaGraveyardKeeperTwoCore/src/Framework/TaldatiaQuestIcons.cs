using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// Which icon a quest's book entry gets. A step that continues another quest carries
    /// that quest's icon, so the part added to a quest shows in its book entry.
    /// </summary>
    internal static class TaldatiaQuestIcons
    {
        /// <summary>The icon of each quest, taken from the quest the step continues.</summary>
        internal static Dictionary<String, String> Inherit(IReadOnlyList<Step> quests)
        {
            var byId = new Dictionary<String, Step>();
            foreach (Step quest in quests) { byId[quest.Id] = quest; }
            var icons = new Dictionary<String, String>();
            foreach (Step quest in quests)
            {
                // Follows Continued links until a step with its own icon turns up. If A continues
                // B and B has icon "x", A gets "x".
                Step step = quest;
                var seen = new HashSet<String>();
                // The seen set stops loops such as A continuing B continuing A; the walk then ends
                // at the first step seen twice.
                while (step.OwnIcon.Length == 0 && seen.Add(step.Id)
                    && step.Continued != null && byId.TryGetValue(step.Continued, out Step continued))
                {
                    step = continued;
                }
                // When the chain breaks off or loops, the quest keeps the icon of the last step
                // reached, which may be empty.
                icons[quest.Id] = step.OwnIcon;
            }
            return icons;
        }

        /// <summary>A step of a quest.</summary>
        internal sealed class Step
        {
            internal Step(string id, String continued, String ownIcon)
            {
                Id = id;
                Continued = continued;
                OwnIcon = ownIcon;
            }

            internal String Id { get; }
            internal String Continued { get; }
            internal String OwnIcon { get; }
        }
    }
}

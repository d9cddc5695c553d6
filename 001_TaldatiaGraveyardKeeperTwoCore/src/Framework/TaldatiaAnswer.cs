/*
 * Models one reply the player can pick in a talk, filled by builder calls before it is used.
 * Requirement calls add QuestPhraseRequirement entries of kind show, day or completed. Cost calls
 * add an entry of kind has and also record the amount to take. Reward calls record the amount to
 * give and add it to Shown. IsMet passes all entries at once to a QuestFinishCheck, and Pay then
 * takes the recorded costs and gives the recorded rewards; Pay does not check the entries again,
 * so it relies on IsMet having held.
 */
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// One answer the player can pick in a talk: what it requires, what picking it takes and
    /// gives, and the rewards it shows.
    /// </summary>
    internal sealed class TaldatiaAnswer
    {
        /// <summary>
        /// The one list IsMet checks. Every Requires, RequiresResource, RequiresDay, RequiresOrder,
        /// Costs and CostsResource call adds an entry here, duplicates included.
        /// </summary>
        private readonly List<QuestPhraseRequirement> _requirements = new List<QuestPhraseRequirement>();
        /// <summary>
        /// Only Pay reads this list and the three below. Requires calls add nothing here, so what
        /// an answer only requires stays with the player.
        /// </summary>
        private readonly List<ItemCount> _costItems = new List<ItemCount>();
        private readonly List<GameResAtom> _costResources = new List<GameResAtom>();
        private readonly List<ItemCount> _rewardItems = new List<ItemCount>();
        private readonly List<GameResAtom> _rewardResources = new List<GameResAtom>();

        internal TaldatiaAnswer(string key) => Key = key;

        /// <summary>The key of the answer's words.</summary>
        internal string Key { get; }

        /// <summary>The rewards shown with the answer, paid or only shown.</summary>
        internal GameRes Shown { get; } = new GameRes();

        internal void Requires(string itemId, int count) =>
            _requirements.Add(ItemRequirement(QuestPhraseRequirement.Requirement.show, itemId, count));

        internal void RequiresResource(string resId, float amount) =>
            _requirements.Add(ResourceRequirement(QuestPhraseRequirement.Requirement.show, resId, amount));

        internal void RequiresDay(TaldatiaWeekday day) => _requirements.Add(new QuestPhraseRequirement
        {
            requirement = QuestPhraseRequirement.Requirement.day,
            entity = QuestPhraseRequirement.Entity.day,
            dayNumber = TaldatiaClock.WeekdayId(day)
        });

        internal void RequiresOrder(string orderId) => _requirements.Add(new QuestPhraseRequirement
        {
            requirement = QuestPhraseRequirement.Requirement.completed,
            entity = QuestPhraseRequirement.Entity.order,
            order = orderId
        });

        /// <summary>
        /// Adds a has entry for the check and the same amount to take, so an item cost is always
        /// also a condition. Two calls for one item give two entries of that count, and Pay removes
        /// both: Costs("x", 2) twice takes 4.
        /// </summary>
        internal void Costs(string itemId, int count)
        {
            _requirements.Add(ItemRequirement(QuestPhraseRequirement.Requirement.has, itemId, count));
            _costItems.Add(new ItemCount { itemId = itemId, count = count });
        }

        internal void CostsResource(string resId, float amount)
        {
            _requirements.Add(ResourceRequirement(QuestPhraseRequirement.Requirement.has, resId, amount));
            _costResources.Add(new GameResAtom(resId, amount));
        }

        internal void ShowsReward(string itemId, int count) => Shown.Add(itemId, count);

        internal void ShowsRewardResource(string resId, float amount) => Shown.Add(resId, amount);

        /// <summary>
        /// Goes through ShowsReward, so every paid reward also appears in Shown. ShowsReward on its
        /// own shows a reward that Pay never gives.
        /// </summary>
        internal void Rewards(string itemId, int count)
        {
            ShowsReward(itemId, count);
            _rewardItems.Add(new ItemCount { itemId = itemId, count = count });
        }

        internal void RewardsResource(string resId, float amount)
        {
            ShowsRewardResource(resId, amount);
            _rewardResources.Add(new GameResAtom(resId, amount));
        }

        /// <summary>Whether the player has all the answer requires and costs.</summary>
        internal bool IsMet() => new QuestFinishCheck { phraseReqs = _requirements }.IsReadyToFinish();

        /// <summary>Picked: takes what the answer costs and gives what it rewards.</summary>
        internal void Pay()
        {
            // Costs are taken before rewards are given, so an item that is both a cost and a
            // reward is removed first and then handed back.
            foreach (ItemCount cost in _costItems)
            {
                MainGame.PlayerData.Inventory.RemoveItems(cost.itemId, cost.count);
            }

            foreach (GameResAtom cost in _costResources)
            {
                // A resource cost is taken by adding its negated value: a cost of 5 adds -5.
                MainGame.PlayerData.AddRes(cost.type, -cost.value);
            }

            foreach (ItemCount reward in _rewardItems)
            {
                TaldatiaItems.GiveToPlayer(new Item(reward.itemId, reward.count));
            }

            foreach (GameResAtom reward in _rewardResources)
            {
                MainGame.PlayerData.AddRes(reward.type, reward.value);
            }
        }

        /// <summary>
        /// The item and resource helpers are shared by both callers, which differ only by the kind
        /// passed in: show for a plain requirement and has for a cost.
        /// </summary>
        private static QuestPhraseRequirement ItemRequirement(QuestPhraseRequirement.Requirement kind, string itemId, int count) => new QuestPhraseRequirement
        {
            requirement = kind,
            entity = QuestPhraseRequirement.Entity.item,
            itemCount = new ItemCount { itemId = itemId, count = count }
        };

        private static QuestPhraseRequirement ResourceRequirement(QuestPhraseRequirement.Requirement kind, string resId, float amount) => new QuestPhraseRequirement
        {
            requirement = kind,
            entity = QuestPhraseRequirement.Entity.gameRes,
            gameResAtom = new GameResAtom(resId, amount)
        };
    }
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

using System;
using System.Collections.Generic;
using System.Linq;
using LazyBearTechnology;

/// <summary>What a wanted thing asks of the player. Built by <see cref="From"/>.</summary>
internal sealed class TaldatiaWants
{
    /// <summary>
    /// Summed, and kept out of the lists because it needs a reputation id, known only when applied
    /// or checked.
    /// </summary>
    private int _reputation;

    // How each wanted thing is put on a dialog answer, kept beside its requirement for the game's quest check.
    private readonly List<Action<TaldatiaAnswer>> _answer = [];

    /// <summary>
    /// Kept as factories, so each ToRequirements call builds new requirement objects.
    /// </summary>
    private readonly List<Func<QuestPhraseRequirement>> _requirements = [];

    // What is taken from the player, kept so that Refund can give it back.
    private readonly List<ItemCount> _costItems = [];
    private readonly List<GameResAtom> _costResources = [];

    internal TaldatiaWants()
    {
    }

    internal static TaldatiaWants? From(Action<TaldatiaNeeds>? needs, Action<TaldatiaCost>? cost)
    {
        // Delegates that add nothing still give a non-null, empty result.
        if (needs is null && cost is null)
        {
            return null;
        }
        var wants = new TaldatiaWants();
        // Needs run before cost, so their entries come first on the answer.
        needs?.Invoke(new TaldatiaNeeds(wants));
        cost?.Invoke(new TaldatiaCost(wants));
        return wants;
    }

    /// <summary>
    /// Any nonzero reputation makes this non-empty, while ApplyTo and ToRequirements use it only
    /// above zero.
    /// </summary>
    internal bool IsEmpty => _answer.Count == 0 && _reputation == 0;

    internal bool WantsReputation => _reputation > 0;

    public TaldatiaWants Reputation(int amount)
    {
        _reputation += amount;
        return this;
    }

    public TaldatiaWants Item(string itemId, int count = 1)
    {
        // Only taken things go into the cost lists, so Refund returns these and nothing that is
        // merely shown.
        _costItems.Add(new ItemCount { itemId = itemId, count = count });
        return Add(a => a.Costs(itemId, count), () => ItemRequirement(QuestPhraseRequirement.Requirement.has, itemId, count));
    }

    public TaldatiaWants Resource(string resourceId, float amount)
    {
        _costResources.Add(new GameResAtom(resourceId, amount));
        return Add(a => a.CostsResource(resourceId, amount), () => ResourceRequirement(QuestPhraseRequirement.Requirement.has, resourceId, amount));
    }

    /// <summary>
    /// A show requirement is checked but not taken, and never refunded.
    /// </summary>
    public TaldatiaWants HasItem(string itemId, int count = 1) =>
        Add(a => a.Requires(itemId, count), () => ItemRequirement(QuestPhraseRequirement.Requirement.show, itemId, count));

    public TaldatiaWants HasResource(string resourceId, float amount) =>
        Add(a => a.RequiresResource(resourceId, amount), () => ResourceRequirement(QuestPhraseRequirement.Requirement.show, resourceId, amount));

    /// <summary>Requires the given amount of <c>happiness</c>.</summary>
    public TaldatiaWants Happiness(float amount) => HasResource("happiness", amount);

    /// <summary>
    /// The weekday goes through TaldatiaClock.WeekdayId to become the game's day number.
    /// </summary>
    public TaldatiaWants OnDay(TaldatiaWeekday day) => Add(
        a => a.RequiresDay(day),
        () => new QuestPhraseRequirement
        {
            requirement = QuestPhraseRequirement.Requirement.day,
            entity = QuestPhraseRequirement.Entity.day,
            dayNumber = TaldatiaClock.WeekdayId(day)
        });

    public TaldatiaWants OrderCompleted(string orderId) => Add(
        a => a.RequiresOrder(orderId),
        () => new QuestPhraseRequirement
        {
            requirement = QuestPhraseRequirement.Requirement.completed,
            entity = QuestPhraseRequirement.Entity.order,
            order = orderId
        });

    // Puts the wanted things on a dialog answer, and the reputation too where there is an id for it.
    internal void ApplyTo(TaldatiaAnswer answer, string? reputationId)
    {
        foreach (var add in _answer)
        {
            add(answer);
        }
        // Without an id, the reputation is neither put on the answer nor checked by IsMet.
        if (_reputation > 0 && reputationId is not null)
        {
            answer.RequiresResource(reputationId, _reputation);
        }
    }

    // Gives back what was taken from the player.
    internal void Refund()
    {
        // Returns every listed cost in full on each call, so calling it twice gives back twice.
        foreach (var wanted in _costItems)
        {
            TaldatiaItems.GiveToPlayer(new Item(wanted.itemId, wanted.count));
        }
        foreach (var resource in _costResources)
        {
            MainGame.PlayerData.AddRes(resource.type, resource.value);
        }
    }

    // Whether the game's quest check finds the requirements met. Nothing wanted is always met.
    internal bool IsMet(string? reputationId) => IsEmpty || new QuestFinishCheck { phraseReqs = ToRequirements(reputationId) }.IsReadyToFinish();

    // The wanted things as the game's quest requirements.
    internal List<QuestPhraseRequirement> ToRequirements(string? reputationId)
    {
        // Built in the order the wants were added, with reputation last.
        var requirements = _requirements.Select(make => make()).ToList();
        if (_reputation > 0 && reputationId is not null)
        {
            // Reputation is only shown, so it is checked but never spent.
            requirements.Add(ResourceRequirement(QuestPhraseRequirement.Requirement.show, reputationId, _reputation));
        }
        return requirements;
    }

    private TaldatiaWants Add(Action<TaldatiaAnswer> answer, Func<QuestPhraseRequirement> requirement)
    {
        _answer.Add(answer);
        _requirements.Add(requirement);
        return this;
    }

    private static QuestPhraseRequirement ItemRequirement(QuestPhraseRequirement.Requirement kind, string itemId, int count) => new()
    {
        requirement = kind,
        entity = QuestPhraseRequirement.Entity.item,
        itemCount = new ItemCount { itemId = itemId, count = count }
    };

    private static QuestPhraseRequirement ResourceRequirement(QuestPhraseRequirement.Requirement kind, string resourceId, float amount) => new()
    {
        requirement = kind,
        entity = QuestPhraseRequirement.Entity.gameRes,
        gameResAtom = new GameResAtom(resourceId, amount)
    };
}

/// <summary>What is taken from the player for an answer (see <see cref="TaldatiaNeeds"/> for what is only asked to be shown).</summary>
public sealed class TaldatiaCost
{
    internal TaldatiaCost(TaldatiaWants wants) => Wants = wants;

    internal TaldatiaWants Wants { get; }

    public TaldatiaCost Item(string itemId, int count = 1) => With(() => Wants.Item(itemId, count));

    public TaldatiaCost Resource(string resourceId, float amount) => With(() => Wants.Resource(resourceId, amount));

    /// <summary>
    /// Money is the "money" resource, and the int amount becomes a float.
    /// </summary>
    public TaldatiaCost Money(int amount) => Resource("money", amount);

    private TaldatiaCost With(Action add)
    {
        add();
        return this;
    }
}

/// <summary>What the player is asked to have or be shown for an answer (<see cref="TaldatiaCost"/> for what is taken).</summary>
public sealed class TaldatiaNeeds
{
    internal TaldatiaNeeds(TaldatiaWants wants) => Wants = wants;

    internal TaldatiaWants Wants { get; }

    public TaldatiaNeeds Item(string itemId, int count = 1) => With(() => Wants.HasItem(itemId, count));

    public TaldatiaNeeds Resource(string resourceId, float amount) => With(() => Wants.HasResource(resourceId, amount));

    public TaldatiaNeeds Money(int amount) => Resource("money", amount);

    /// <summary>Requires reputation; it is never spent.</summary>
    public TaldatiaNeeds Reputation(int amount) => With(() => Wants.Reputation(amount));

    /// <summary>Requires the given amount of happiness.</summary>
    public TaldatiaNeeds Gratitude(float amount) => With(() => Wants.Happiness(amount));

    public TaldatiaNeeds OnWeekday(TaldatiaWeekday day) => With(() => Wants.OnDay(day));

    public TaldatiaNeeds OrderCompleted(string orderId) => With(() => Wants.OrderCompleted(orderId));

    private TaldatiaNeeds With(Action add)
    {
        add();
        return this;
    }
}

/// <summary>What an answer gives the player: rewards paid out with it, and rewards that are only shown.</summary>
public sealed class TaldatiaRewards
{
    private readonly List<ItemCount> _items = [];
    private readonly List<GameResAtom> _resources = [];

    // Rewards that are only shown on the answer, not paid by it.
    private readonly List<ItemCount> _shownItems = [];
    private readonly List<GameResAtom> _shownResources = [];

    internal TaldatiaRewards()
    {
    }

    /// <summary>
    /// Summed over every Money call: Money(5) then Money(10) gives one reward of 15 money.
    /// </summary>
    internal int MoneyTotal { get; private set; }

    internal int ReputationTotal { get; private set; }

    internal bool IsEmpty => MoneyTotal == 0
        && ReputationTotal == 0
        && _items.Count == 0
        && _resources.Count == 0
        && _shownItems.Count == 0
        && _shownResources.Count == 0;

    // Money is totalled rather than listed.
    public TaldatiaRewards Money(int amount)
    {
        MoneyTotal += amount;
        return this;
    }

    public TaldatiaRewards Item(string itemId, int count = 1)
    {
        _items.Add(new ItemCount { itemId = itemId, count = count });
        return this;
    }

    public TaldatiaRewards Resource(string resourceId, float amount)
    {
        _resources.Add(new GameResAtom(resourceId, amount));
        return this;
    }

    /// <summary>Reputation with the NPC, totalled.</summary>
    public TaldatiaRewards Reputation(int amount)
    {
        ReputationTotal += amount;
        return this;
    }

    public TaldatiaRewards ShowItem(string itemId, int count = 1)
    {
        _shownItems.Add(new ItemCount { itemId = itemId, count = count });
        return this;
    }

    public TaldatiaRewards ShowResource(string resourceId, float amount)
    {
        _shownResources.Add(new GameResAtom(resourceId, amount));
        return this;
    }

    // Puts the rewards on a dialog answer.
    internal void ApplyTo(TaldatiaAnswer answer, string? reputationId)
    {
        foreach (var shown in _shownItems)
        {
            answer.ShowsReward(shown.itemId, shown.count);
        }
        foreach (var shown in _shownResources)
        {
            answer.ShowsRewardResource(shown.type, shown.value);
        }
        // A money total of zero or less is neither shown nor paid, yet it still makes IsEmpty
        // false.
        if (MoneyTotal > 0)
        {
            answer.RewardsResource("money", MoneyTotal);
        }
        foreach (var reward in _items)
        {
            answer.Rewards(reward.itemId, reward.count);
        }
        foreach (var reward in _resources)
        {
            answer.RewardsResource(reward.type, reward.value);
        }
        // Reputation is only shown on the answer, and PayReputation pays it. Unlike money, a
        // negative total is passed on.
        if (ReputationTotal != 0 && reputationId is not null)
        {
            answer.ShowsRewardResource(reputationId, ReputationTotal);
        }
    }

    // ...and pays them to the player directly.
    internal void PayAll(string? reputationId)
    {
        if (MoneyTotal > 0)
        {
            MainGame.PlayerData.AddRes("money", MoneyTotal);
        }
        foreach (var reward in _items)
        {
            TaldatiaItems.GiveToPlayer(new Item(reward.itemId, reward.count));
        }
        foreach (var reward in _resources)
        {
            MainGame.PlayerData.AddRes(reward.type, reward.value);
        }
        // Shown-only items and resources are never paid.
        PayReputation(reputationId);
    }

    /// <summary>
    /// Also callable alone, to pay reputation without the rest.
    /// </summary>
    internal void PayReputation(string? reputationId)
    {
        if (ReputationTotal != 0 && reputationId is not null)
        {
            MainGame.PlayerData.AddNPCRep(reputationId, ReputationTotal);
        }
    }
}

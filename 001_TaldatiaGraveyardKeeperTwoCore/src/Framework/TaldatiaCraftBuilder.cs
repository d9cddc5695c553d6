namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What an author writes to add a craft, inside <see cref="TaldatiaPluginCrafts.Add"/>.
/// </summary>
public sealed class TaldatiaCraftBuilder
{
	internal TaldatiaCraftBuilder(string id)
	{
		Id = id;
	}

	/// <summary>Makes the craft at the station; calls add up.</summary>
	public TaldatiaCraftBuilder In(TaldatiaStation station) => In(station.Id);

	/// <summary>Makes the craft at the station with this id; calls add up.</summary>
	public TaldatiaCraftBuilder In(string stationId)
	{
		StationIds.Add(stationId);
		return this;
	}

	/// <summary>Copies the craft from the game's craft with this id.</summary>
	public TaldatiaCraftBuilder BasedOn(string craftId)
	{
		TemplateId = craftId;
		return this;
	}

	/// <summary>The items the craft takes; an id may carry its quality as "id:quality".</summary>
	public TaldatiaCraftBuilder Needs(params (string ItemId, int Count)[] items)
	{
		NeedItems.AddRange(items);
		return this;
	}

	/// <summary>An item the craft gives.</summary>
	public TaldatiaCraftBuilder Makes(string itemId, int count)
	{
		OutputItems.Add((itemId, count));
		return this;
	}

	public TaldatiaCraftBuilder Mastery(int level)
	{
		MasteryLevel = level;
		return this;
	}

	public TaldatiaCraftBuilder Icon(string iconId)
	{
		IconId = iconId;
		return this;
	}

	/// <summary>Keeps the craft locked until the player has the tech.</summary>
	public TaldatiaCraftBuilder UnlockedBy(string techId)
	{
		TechId = techId;
		return this;
	}

	public TaldatiaCraftBuilder DurationTicks(int ticks)
	{
		Ticks = ticks;
		return this;
	}

	/// <summary>Ends the craft by itself once its ticks are done.</summary>
	public TaldatiaCraftBuilder AutoFinish()
	{
		FinishesAlone = true;
		return this;
	}

	/// <summary>Leaves the craft out of the station's list; it is started from code.</summary>
	public TaldatiaCraftBuilder Hidden()
	{
		IsHidden = true;
		return this;
	}

	/// <summary>Lets the craft start only at a station for which this holds.</summary>
	public TaldatiaCraftBuilder Requires(Func<WgoData, bool> condition)
	{
		Requirement = condition;
		return this;
	}

	/// <summary>Runs when the craft starts at a station.</summary>
	public TaldatiaCraftBuilder OnStarted(Action<TaldatiaCraftRun> handler)
	{
		Started += handler;
		return this;
	}

	/// <summary>Runs when the craft ends at a station.</summary>
	public TaldatiaCraftBuilder OnFinished(Action<TaldatiaCraftRun> handler)
	{
		Finished += handler;
		return this;
	}

	internal string Id { get; }
	internal List<string> StationIds { get; } = [];
	internal string TemplateId { get; private set; }
	internal List<(string Id, int Count)> NeedItems { get; } = [];
	internal List<(string Id, int Count)> OutputItems { get; } = [];
	internal int? MasteryLevel { get; private set; }
	internal string IconId { get; private set; }
	internal string TechId { get; private set; }
	internal int? Ticks { get; private set; }
	internal bool FinishesAlone { get; private set; }
	internal bool IsHidden { get; private set; }
	internal Func<WgoData, bool> Requirement { get; private set; }
	internal Action<TaldatiaCraftRun> Started { get; private set; }
	internal Action<TaldatiaCraftRun> Finished { get; private set; }
}

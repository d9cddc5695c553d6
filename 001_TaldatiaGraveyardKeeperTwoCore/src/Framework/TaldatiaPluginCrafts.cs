namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Crafts, reached through <see cref="TaldatiaFrameworkPlugin.Crafts"/>.
/// </summary>
public sealed class TaldatiaPluginCrafts
{
	internal TaldatiaPluginCrafts(TaldatiaFrameworkPlugin owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// Adds a craft: a copy of its template with the builder's stations, items, icon, mastery and
	/// ticks, unlocked by its tech, with its requirement and start and end handlers.
	/// </summary>
	/// <returns>The registration, already held by the plugin's subscriptions.</returns>
	public IDisposable Add(string id, Action<TaldatiaCraftBuilder> craft)
	{
		if (string.IsNullOrEmpty(id))
			throw new ArgumentException("A craft needs an id.", nameof(id));

		var builder = new TaldatiaCraftBuilder(id);
		craft(builder);

		var undo = new List<IDisposable>
		{
			TaldatiaBalance.AddCopy<CraftDef>(_ => builder.TemplateId, id, (_, def) =>
			{
				// What the craft takes and gives is the builder's alone; the template only lends the rest.
				def.craftIn = builder.StationIds.ToList();
				def.needItems = builder.NeedItems.Select(item => new NeedItemData(item.Id, item.Count)).ToList();
				def.outputItems = new CraftOutput
				{
					chanceOutputItems = builder.OutputItems.Select(item => new ChanceOutputItem { id = item.Id, count = TaldatiaExpression.Number(item.Count) }).ToList()
				};
				if (builder.MasteryLevel.HasValue) def.mastery = builder.MasteryLevel.Value;
				if (builder.IconId != null) def.icon = builder.IconId;
				if (builder.Ticks.HasValue) def.durationTicks = builder.Ticks.Value;
				if (builder.FinishesAlone) def.isAutoFinish = true;
				if (builder.IsHidden) def.isHidden = true;
				def.isNeedsUnlock = builder.TechId != null;
				if (builder.Requirement != null) def.condition = TaldatiaExpression.Formula(TaldatiaCraftEvents.RequiresFormula(id));
			}),
			TaldatiaCraftEvents.Add(builder)
		};
		if (builder.TechId != null)
			undo.Add(TaldatiaTechGrants.Craft(builder.TechId, id));

		return _owner.Subscriptions.Add(TaldatiaUndo.All(undo));
	}

	/// <summary>Starts the craft at the station as the game does; false when the station is busy or the craft can't start there.</summary>
	public bool Start(WgoData station, string craftId) =>
		station.CraftComponent?.TryStartCraft(station, GameBalance.Me?.GetDataOrNull<CraftDef>(craftId)) ?? false;

	/// <summary>Ends the craft running at the station now.</summary>
	public void Finish(WgoData station) => station.CraftComponent?.FinishCraft(station);

	readonly TaldatiaFrameworkPlugin _owner;
}

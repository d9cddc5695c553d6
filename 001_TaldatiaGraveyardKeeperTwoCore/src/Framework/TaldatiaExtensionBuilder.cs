/*
 * Collects one extension's settings through chained calls. Each call stores a value and returns
 * the same builder. TaldatiaPluginStations.AddExtension creates the builder, runs the author's
 * callback on it, and then hands it to TaldatiaStations.AddExtension. Settings that are never
 * called keep their TaldatiaStationRules defaults.
 */
namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What an author writes to add an extension to the game, inside
/// <see cref="TaldatiaPluginStations.AddExtension"/>.
/// </summary>
/// <remarks>
/// <see cref="BasedOn"/> copies every other rule from another extension.
/// </remarks>
public sealed class TaldatiaExtensionBuilder
{
	internal TaldatiaExtensionBuilder(string id, string name, string description)
	{
		Id = id;
		Name = name;
		Description = description;
	}

	public TaldatiaExtensionBuilder Model(TaldatiaModel model, Vector3 size)
	{
		// Any axis at zero or below throws, so a size of (1, 0, 1) fails. When it throws, the
		// model and size stay as they were.
		if (size.x <= 0 || size.y <= 0 || size.z <= 0)
			throw new ArgumentOutOfRangeException(nameof(size),
				$"An extension's size can't be zero or below on any axis. Got {size}.");

		ExtensionModel = model;
		Size = size;
		return this;
	}

	public TaldatiaExtensionBuilder Reach(float distance)
	{
		ReachDistance = distance;
		return this;
	}

	/// <summary>
	/// Copy every other rule from <paramref name="extensionId"/> \u2014 the game's
	/// or another plugin's.
	/// </summary>
	public TaldatiaExtensionBuilder BasedOn(string extensionId)
	{
		TemplateId = extensionId;
		return this;
	}

	public TaldatiaExtensionBuilder Icon(string spriteId)
	{
		IconId = spriteId;
		return this;
	}

	public TaldatiaExtensionBuilder Cost(params (string itemId, int amount)[] items)
	{
		// Each call appends, so two Cost calls add up. Repeated item ids are not merged.
		CostItems.AddRange(items);
		return this;
	}

	public TaldatiaExtensionBuilder Refund((string itemId, int amount) item, params (string itemId, int amount)[] more)
	{
		(RefundItems ??= []).Add(item);
		// RefundItems starts null and is only created by the first Refund call. Later calls append
		// to it.
		RefundItems.AddRange(more);
		return this;
	}

	public TaldatiaExtensionBuilder NoRefund()
	{
		// Gives an empty list, which differs from null, the state where no refund was set. A later
		// Refund call appends to this empty list.
		RefundItems = [];
		return this;
	}

	public TaldatiaExtensionBuilder BuiltAt(string buildDeskId, string? areaId = null)
	{
		BuildDeskId = buildDeskId;
		// Leaving out areaId resets AreaId to null, even if an earlier call set it.
		AreaId = areaId;
		return this;
	}

	public TaldatiaExtensionBuilder BuildsInSlot(string slotId)
	{
		// The id is checked before it is stored, so a rejected id leaves InSlotId unchanged.
		TaldatiaSlotRules.CheckId(slotId);
		InSlotId = slotId;
		return this;
	}

	public TaldatiaExtensionBuilder UnlockedBy(string techId)
	{
		TechId = techId;
		return this;
	}

	public TaldatiaExtensionBuilder Edit(Action<WGODef> edit)
	{
		// Only the last callback passed to Edit is kept.
		EditExtension = edit;
		return this;
	}

	internal string Id { get; }
	internal string Name { get; }
	internal string Description { get; }
	internal TaldatiaModel? ExtensionModel { get; private set; }
	internal Vector3 Size { get; private set; }
	internal float ReachDistance { get; private set; } = TaldatiaStationRules.DefaultReach;
	internal string TemplateId { get; private set; } = TaldatiaStationRules.DefaultExtensionTemplate;
	internal string IconId { get; private set; } = "";
	internal List<(string itemId, int amount)> CostItems { get; } = [];
	internal List<(string itemId, int amount)>? RefundItems { get; private set; }
	internal string BuildDeskId { get; private set; } = TaldatiaStationRules.DefaultBuildDesk;
	internal string? AreaId { get; private set; }
	internal string? InSlotId { get; private set; }
	internal string? TechId { get; private set; }
	internal Action<WGODef>? EditExtension { get; private set; }
}

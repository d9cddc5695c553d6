namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What an author writes to add a station, inside
/// <see cref="TaldatiaPluginStations.Add"/>: a slot to hold things, a look for
/// what it holds and a place in the build tree.
/// </summary>
public sealed class TaldatiaStationBuilder
{
	internal TaldatiaStationBuilder(string id, string name, string description)
	{
		Id = id;
		Name = name;
		Description = description;
	}

	/// <summary>Sets the station's model, at the model's own size.</summary>
	public TaldatiaStationBuilder Model(TaldatiaModel model)
	{
		// The size is read from the model once, at this call.
		return Model(model, model.Size);
	}

	/// <inheritdoc cref="Model(Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel)"/>
	public TaldatiaStationBuilder Model(TaldatiaModel model, Vector3 size)
	{
		// Model, Site, ShowWhen and Slot without a facing all work on the Down side.
		_sides.Set(TaldatiaFacing.Down, model, size);
		return this;
	}

	/// <summary>Sets the model shown once the station lands flat on its left.</summary>
	public TaldatiaStationBuilder Left(TaldatiaModel model, TaldatiaModel? site = null)
	{
		return Face(TaldatiaFacing.Left, model, model.Size, site);
	}

	/// <inheritdoc cref="Left(Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel,Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel)"/>
	public TaldatiaStationBuilder Left(TaldatiaModel model, Vector3 size, TaldatiaModel? site = null)
	{
		return Face(TaldatiaFacing.Left, model, size, site);
	}

	/// <summary>Sets the model shown once the station lands flat on its right.</summary>
	public TaldatiaStationBuilder Right(TaldatiaModel model, TaldatiaModel? site = null)
	{
		return Face(TaldatiaFacing.Right, model, model.Size, site);
	}

	/// <inheritdoc cref="Right(Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel,Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel)"/>
	public TaldatiaStationBuilder Right(TaldatiaModel model, Vector3 size, TaldatiaModel? site = null)
	{
		return Face(TaldatiaFacing.Right, model, size, site);
	}

	/// <summary>Sets the model shown once the station lands flat on its back.</summary>
	public TaldatiaStationBuilder Up(TaldatiaModel model, TaldatiaModel? site = null)
	{
		return Face(TaldatiaFacing.Up, model, model.Size, site);
	}

	/// <inheritdoc cref="Up(Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel,Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel)"/>
	public TaldatiaStationBuilder Up(TaldatiaModel model, Vector3 size, TaldatiaModel? site = null)
	{
		return Face(TaldatiaFacing.Up, model, size, site);
	}

	/// <summary>Mirrors the station's sides.</summary>
	public TaldatiaStationBuilder MirrorSides()
	{
		MirrorsSides = true;
		return this;
	}

	/// <summary>Sets the station's dock distance, never below zero.</summary>
	public TaldatiaStationBuilder DockDistance(float distance)
	{
		// Zero is allowed; only negatives throw. Never calling this leaves DockGap null, meaning
		// unset.
		if (distance < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(distance),
				$"The dock distance can't be below zero. Got {distance}.");
		}

		DockGap = distance;
		return this;
	}

	/// <summary>Sets the model of the station's construction site.</summary>
	public TaldatiaStationBuilder Site(TaldatiaModel model)
	{
		// Sets the site of the Down side only; the other sides take theirs through Left, Right or
		// Up.
		_sides.SetSite(TaldatiaFacing.Down, model);
		return this;
	}

	/// <summary>
	/// Sets one side's model at <paramref name="size"/>, and optionally its site.
	/// </summary>
	TaldatiaStationBuilder Face(TaldatiaFacing facing, TaldatiaModel model, Vector3 size, TaldatiaModel? site)
	{
		_sides.Set(facing, model, size);
		// A null site leaves any site given earlier for that side in place.
		if (site != null)
			_sides.SetSite(facing, site);
		return this;
	}

	/// <summary>Leaves out the station's construction site.</summary>
	public TaldatiaStationBuilder NoConstruction()
	{
		SkipsConstruction = true;
		return this;
	}

	/// <summary>Puts the model over the station's own while the test holds.</summary>
	/// <remarks>
	/// <paramref name="replacesBase"/> puts the station's model away while this
	/// one is shown.
	/// </remarks>
	public TaldatiaStationBuilder ShowWhen(TaldatiaLookCondition condition, TaldatiaModel model, bool replacesBase = false)
	{
		return ShowWhen(TaldatiaFacing.Down, condition, model, replacesBase);
	}

	/// <inheritdoc cref="ShowWhen(Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaLookCondition,Taldatia.GraveyardKeeperTwo.Core.Framework.TaldatiaModel,bool)"/>
	/// <remarks>
	/// The overlay belongs to the side of the station given by <paramref name="facing"/>.
	/// </remarks>
	public TaldatiaStationBuilder ShowWhen(TaldatiaFacing facing, TaldatiaLookCondition condition, TaldatiaModel model,
		bool replacesBase = false)
	{
		// Model is checked before condition, so if both are null the exception names model.
		// Overlays add up across calls.
		Overlays.Add(new TaldatiaStationOverlay(facing, model ?? throw new ArgumentNullException(nameof(model)),
			condition ?? throw new ArgumentNullException(nameof(condition)), replacesBase));
		return this;
	}

	/// <summary>Adds a slot holding what the station works on.</summary>
	public TaldatiaStationBuilder Slot(string slotId, Vector3 position, Vector3 size)
	{
		return Slot(TaldatiaFacing.Down, slotId, position, size);
	}

	/// <inheritdoc cref="Slot(string,UnityEngine.Vector3,UnityEngine.Vector3)"/>
	public TaldatiaStationBuilder Slot(TaldatiaFacing facing, string slotId, Vector3 position, Vector3 size)
	{
		// Both checks run before adding, so a slot that fails one adds nothing. Repeated slot ids
		// aren't looked for here.
		TaldatiaSlotRules.CheckId(slotId);
		TaldatiaSlotRules.CheckSize(size);
		Slots.Add(new TaldatiaStationSlot(facing, slotId, position, size));

		return this;
	}

	/// <summary>Gives the station a spot a zombie works at.</summary>
	public TaldatiaStationBuilder ZombieSpot(bool takesOrders = false)
	{
		HasZombieSpot = true;
		// A second call overwrites takesOrders; HasZombieSpot stays true.
		ZombieTakesOrders = takesOrders;
		return this;
	}

	/// <summary>Lets the station hold a zombie.</summary>
	public TaldatiaStationBuilder HoldsZombie()
	{
		HoldsZombieItem = true;
		return this;
	}

	/// <summary>Caps how many of the station its owner may have built at once.</summary>
	public TaldatiaStationBuilder Limit(int max)
	{
		// Checked before it is stored, so a refused value keeps the earlier limit.
		TaldatiaStationLimitRules.Validate(max);
		BuildLimit = max;
		return this;
	}

	/// <summary>
	/// Copies every other rule from the game's station with this id.
	/// </summary>
	public TaldatiaStationBuilder BasedOn(string stationId)
	{
		TemplateId = stationId;
		return this;
	}

	/// <summary>Sets the talent the station credits.</summary>
	public TaldatiaStationBuilder Talent(string talentId)
	{
		TalentId = talentId;
		return this;
	}

	/// <summary>Sets the tool used to build the station.</summary>
	public TaldatiaStationBuilder Tool(ItemType tool)
	{
		ToolType = tool;
		return this;
	}

	/// <summary>Sets how many craft slots the station has.</summary>
	public TaldatiaStationBuilder CraftSlots(int slots)
	{
		// Zero is allowed; only negatives throw.
		CheckSlots(slots);
		CraftSlotCount = slots;
		return this;
	}

	/// <summary>Sets how many storage slots the station has.</summary>
	public TaldatiaStationBuilder Storage(int slots)
	{
		CheckSlots(slots);
		StorageSlotCount = slots;
		return this;
	}

	static void CheckSlots(int slots)
	{
		if (slots < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(slots),
				$"The slot count can't be below zero. Got {slots}.");
		}
	}

	/// <summary>
	/// Sets whether the station takes a zombie.
	/// </summary>
	public TaldatiaStationBuilder TakesZombie(bool takes = true)
	{
		// AllowsZombie stays null unless this is called, so TakesZombie(false) differs from never
		// calling it.
		AllowsZombie = takes;
		return this;
	}

	/// <summary>Makes the station run on its own.</summary>
	public TaldatiaStationBuilder Automatic(int tickDuration)
	{
		IsAutomatic = true;
		// The tick duration gets no range check here.
		AutoTickDuration = tickDuration;
		return this;
	}

	/// <summary>Takes automatic running back, if the station was one.</summary>
	public TaldatiaStationBuilder Manual()
	{
		// False rather than null, so Manual is an explicit setting, unlike never calling Automatic
		// or Manual.
		IsAutomatic = false;
		AutoTickDuration = null;
		return this;
	}

	/// <summary>Names the sound a worker plays working it.</summary>
	public TaldatiaStationBuilder WorkSound(string soundId)
	{
		ActionSound = soundId;
		return this;
	}

	/// <summary>Puts the station under an existing build tab.</summary>
	public TaldatiaStationBuilder BuildTab(string tabId)
	{
		TabId = tabId;
		return this;
	}

	/// <summary>
	/// Names the sprite the build menu shows for the station.
	/// </summary>
	public TaldatiaStationBuilder Icon(string spriteId)
	{
		IconId = spriteId;
		return this;
	}

	/// <summary>Adds to what the station costs to build.</summary>
	public TaldatiaStationBuilder Cost(params (string itemId, int amount)[] items)
	{
		// Each call adds to earlier ones; the same item given twice is listed twice.
		CostItems.AddRange(items);
		return this;
	}

	/// <summary>Adds items the station refunds when torn down.</summary>
	public TaldatiaStationBuilder Refund((string itemId, int amount) item,
		params (string itemId, int amount)[] more)
	{
		(RefundItems ??= []).Add(item);
		RefundItems.AddRange(more);
		return this;
	}

	/// <summary>Takes the station's refund away.</summary>
	public TaldatiaStationBuilder NoRefund()
	{
		// An empty list, not null: null means no refund was set, empty means an explicit none. A
		// later Refund adds to this list.
		RefundItems = [];
		return this;
	}

	/// <summary>Sets the build desk the station is built at, and optionally its area.</summary>
	public TaldatiaStationBuilder BuiltAt(string buildDeskId, string? areaId = null)
	{
		BuildDeskId = buildDeskId;
		AreaId = areaId;
		return this;
	}

	/// <summary>Has the station built in the named slot.</summary>
	public TaldatiaStationBuilder BuildsInSlot(string slotId)
	{
		TaldatiaSlotRules.CheckId(slotId);
		InSlotId = slotId;
		return this;
	}

	/// <summary>
	/// Makes the station clear its fuel.
	/// </summary>
	public TaldatiaStationBuilder NoFuel()
	{
		ClearsFuel = true;
		return this;
	}

	/// <summary>
	/// Adds extensions to the station
	/// \u2014 the game's own or another plugin's.
	/// </summary>
	public TaldatiaStationBuilder Extensions(string extensionId, params string[] more)
	{
		(ExtensionIds ??= []).Add(extensionId);
		ExtensionIds.AddRange(more);
		return this;
	}

	/// <summary>Takes every extension off the station.</summary>
	public TaldatiaStationBuilder NoExtensions()
	{
		// An empty list, not null: null leaves extensions unset, empty means none at all. A later
		// Extensions call adds to this list.
		ExtensionIds = [];
		return this;
	}

	/// <summary>
	/// Requires a tech before the station can be built.
	/// </summary>
	/// <returns>This builder.</returns>
	public TaldatiaStationBuilder UnlockedBy(string techId)
	{
		TechId = techId;
		return this;
	}

	/// <summary>Runs a callback against the station's definition.</summary>
	public TaldatiaStationBuilder Edit(Action<WGODef> edit)
	{
		// Only the last callback is kept; a second Edit replaces the first.
		EditStation = edit;
		return this;
	}

	internal string Id { get; }
	internal string Name { get; }
	internal string Description { get; }
	/// <summary>
	/// These three read the first side resolved without mirroring, worked out again on each read;
	/// with no model set they give null or Vector3.zero.
	/// </summary>
	internal TaldatiaModel? StationModel =>
		_sides.HasModel ? _sides.Resolve(false)[0].Model : null;

	internal TaldatiaModel? SiteModel =>
		_sides.HasModel ? _sides.Resolve(false)[0].Site : null;

	internal Vector3 Size =>
		_sides.HasModel ? _sides.Resolve(false)[0].Size : Vector3.zero;

	internal bool MirrorsSides { get; private set; }
	/// <summary>
	/// Resolved on each read with the current flag, so MirrorSides may come anywhere in the chain.
	/// </summary>
	internal IReadOnlyList<TaldatiaSide<TaldatiaModel>> Sides => _sides.Resolve(MirrorsSides);
	internal float? DockGap { get; private set; }
	internal string? TalentId { get; private set; }
	internal bool? AllowsZombie { get; private set; }
	internal string TemplateId { get; private set; } = TaldatiaStationRules.DefaultStationTemplate;
	internal string IconId { get; private set; } = "";
	internal List<(string itemId, int amount)> CostItems { get; } = [];
	internal string BuildDeskId { get; private set; } = TaldatiaStationRules.DefaultBuildDesk;
	internal bool SkipsConstruction { get; private set; }
	internal bool HasZombieSpot { get; private set; }
	internal bool ZombieTakesOrders { get; private set; }
	internal bool HoldsZombieItem { get; private set; }
	internal int? BuildLimit { get; private set; }
	internal string? InSlotId { get; private set; }
	/// <summary>The existing build tab the station's own sits under, if any \u2014 game or another plugin's.</summary>
	internal string? TabId { get; private set; }
	internal ItemType? ToolType { get; private set; }
	internal int? CraftSlotCount { get; private set; }
	internal int? StorageSlotCount { get; private set; }
	internal bool? IsAutomatic { get; private set; }
	internal int? AutoTickDuration { get; private set; }
	internal string? ActionSound { get; private set; }
	internal List<(string itemId, int amount)>? RefundItems { get; private set; }
	internal string? AreaId { get; private set; }
	internal bool ClearsFuel { get; private set; }
	internal List<string>? ExtensionIds { get; private set; }
	internal string? TechId { get; private set; }
	internal List<TaldatiaStationOverlay> Overlays { get; } = [];
	internal List<TaldatiaStationSlot> Slots { get; } = [];
	internal Action<WGODef>? EditStation { get; private set; }

	readonly TaldatiaStationSides<TaldatiaModel> _sides = new();
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Stations and extensions, reached through <see cref="TaldatiaFramework.Stations"/>.
/// </summary>
public sealed class TaldatiaPluginStations
{
	internal TaldatiaPluginStations(TaldatiaFrameworkPlugin owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// Builds one station.
	/// </summary>
	public TaldatiaStation Add(string id, string name, string description,
		Action<TaldatiaStationBuilder> station)
	{
		// Only the id is checked; empty name and description are allowed, and the short overload
		// passes them.
		if (string.IsNullOrEmpty(id))
			throw new ArgumentException("A station needs an id.", nameof(id));

		var builder = new TaldatiaStationBuilder(id, name, description);
		// The author's callback runs to the end before registering, so if it throws, nothing is
		// registered.
		station(builder);
		_owner.Subscriptions.Add(TaldatiaStations.Add(builder));

		// The handle is rebuilt from the id alone and holds no reference to the registration,
		// unlike AddExtension, which returns it.
		return new TaldatiaStation(id);
	}

	public TaldatiaStation Add(string id, Action<TaldatiaStationBuilder> station)
	{
		return Add(id, "", "", station);
	}

	/// <summary>
	/// Registers one extension.
	/// </summary>
	public IDisposable AddExtension(string id, string name, string description,
		Action<TaldatiaExtensionBuilder> extension)
	{
		if (string.IsNullOrEmpty(id))
			throw new ArgumentException("An extension needs an id.", nameof(id));

		var builder = new TaldatiaExtensionBuilder(id, name, description);
		extension(builder);

		return _owner.Subscriptions.Add(TaldatiaStations.AddExtension(builder));
	}

	public IDisposable AddExtension(string id, Action<TaldatiaExtensionBuilder> extension)
	{
		return AddExtension(id, "", "", extension);
	}

	readonly TaldatiaFrameworkPlugin _owner;
}

/// <summary>
/// A station the framework added \u2014 this is what stays of
/// <see cref="TaldatiaPluginStations.Add"/>.
/// </summary>
public sealed class TaldatiaStation
{
	internal TaldatiaStation(string id)
	{
		Id = id;
		SiteId = TaldatiaStationRules.SiteId(id);
		// Built from the site id, not the author's id, so SiteId has to be set first.
		BuildingId = TaldatiaStationRules.BuildingId(SiteId);
	}

	/// <summary>The id the author chose.</summary>
	public string Id { get; }

	/// <summary>The game's id for the station's site.</summary>
	public string SiteId { get; }

	/// <summary>The game's id for the station's building.</summary>
	public string BuildingId { get; }
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Techs, reached through <see cref="TaldatiaFramework.Techs"/>.
/// </summary>
public sealed class TaldatiaPluginTechs
{
	internal TaldatiaPluginTechs(TaldatiaFrameworkPlugin owner)
	{
		_owner = owner;
	}

	/// <summary>Adds a tech to the tree the way it was built.</summary>
	/// <returns>The registration, already held by the plugin's subscriptions.</returns>
	public IDisposable Add(string id, string name, Action<TaldatiaTechBuilder> tech)
	{
		// Only the id is checked; the callback then runs fully before registering, so a throw in
		// it registers nothing.
		if (string.IsNullOrEmpty(id))
			throw new ArgumentException("A tech needs an id.", nameof(id));

		var builder = new TaldatiaTechBuilder(id, name);
		tech(builder);

		return _owner.Subscriptions.Add(TaldatiaTechs.Add(builder));
	}

	readonly TaldatiaFrameworkPlugin _owner;
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>A craft starting or ending, as handed to <see cref="TaldatiaCraftBuilder.OnStarted"/> and OnFinished.</summary>
public sealed class TaldatiaCraftRun
{
	internal TaldatiaCraftRun(WgoData station)
	{
		Station = station;
	}

	/// <summary>The station the craft runs at.</summary>
	public WgoData Station { get; }
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
	/// <summary>
	/// Per mod piece rule for carrying.
	/// </summary>
	public enum TaldatiaCarryRule
	{
		/// <summary>
		/// The game's own carrying rules.
		/// </summary>
		Vanilla,
		/// <summary>
		/// Only this carrying is possible.
		/// </summary>
		Exclusive,
		/// <summary>
		/// Carried only from code.
		/// </summary>
		OnlyByCode,
	}
}

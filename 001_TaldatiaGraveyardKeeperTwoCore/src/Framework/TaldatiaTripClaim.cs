namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What a routine had its spot in at the start of a stop, so only a spot taken during the trip is
/// put back when <see cref="TaldatiaRoutine{TBody}.TripEnded"/> says so.
/// </summary>
internal sealed class TaldatiaTripClaim
{
    private string _claimedAtStart;

    internal void Begin(string claimed) => _claimedAtStart = claimed;

    /// <summary>
    /// Nothing held, or the same point as at the start, is never released, so a point held before
    /// the trip stays.
    /// </summary>
    internal bool ShouldRelease(string claimed) => claimed != null && claimed != _claimedAtStart;
}

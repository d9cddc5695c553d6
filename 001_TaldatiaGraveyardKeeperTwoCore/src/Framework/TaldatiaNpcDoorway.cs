using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// One step of getting a Taldatia character between two places: the point, the
/// way through, and how it is walked.
/// </summary>
internal sealed class TaldatiaNpcDoorway
{
    /// <summary>
    /// Holds the three values as given; nothing here checks them for null.
    /// </summary>
    internal TaldatiaNpcDoorway(string point, string via, TaldatiaWalk walk)
    {
        Point = point;
        Via = via;
        Walk = walk;
    }

    internal string Point
    {
        get;
    }

    internal string Via
    {
        get;
    }

    internal TaldatiaWalk Walk
    {
        get;
    }
}

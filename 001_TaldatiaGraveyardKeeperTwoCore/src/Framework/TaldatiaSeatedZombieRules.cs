namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal static class TaldatiaSeatedZombieRules
{
    internal static bool WasLocked(bool isInteractable)
    {
        // Locked means exactly "not interactable".
        return !isInteractable;
    }

    /// <summary>
    /// A locked zombie of the plain type that has no station.
    /// </summary>
    internal static bool IsStranded(ZombieType type, bool hasStation, bool isInteractable)
    {
        // All three conditions must hold. A locked zombie of another type, or one with a station,
        // is not stranded.
        return !isInteractable && type == ZombieType.Zombie && !hasStation;
    }
}

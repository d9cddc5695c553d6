using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// A character who was walking stands still while something else is made of
/// them, and walks again where that is over.
/// </summary>
internal static class TaldatiaWalkPause
{
    // counted, so the first release does not put one back to walking while another is still holding it, and a
    // release nothing here still expects does nothing
    private static readonly TaldatiaPauseCounts<WgoData> _pauses =
        new TaldatiaPauseCounts<WgoData>(Pause, Resume);

    internal static System.IDisposable Hold(WgoData npc)
    {
        return _pauses.Hold(npc);
    }

    /// <summary>
    /// The game has started a walk of theirs: the pausings of whoever <paramref name="isThem" /> matches are
    /// dropped, and a walk still paused is unpaused.
    /// </summary>
    internal static void LetGo(System.Func<WgoData, bool> isThem)
    {
        // Copied because dropping changes the keys being walked.
        foreach (WgoData npc in _pauses.Keys.Where(isThem).ToList())
        {
            if (_pauses.Drop(npc))
            {
                MovementComponent movement = npc.MovementComponent;
                if (movement is not null && movement.IsPaused)
                {
                    // Unpaused directly, not resumed, since the game's new walk replaces the
                    // paused one.
                    movement.IsPaused = false;
                }
            }
        }
    }

    internal static void Reset()
    {
        _pauses.Clear();
    }

    private static bool Pause(WgoData npc)
    {
        MovementComponent movement = npc.MovementComponent;
        // Only a walk in progress that is not already paused is paused by us, so we never resume
        // someone else's pause.
        if (movement is null || !movement.IsMoving || movement.IsPaused)
        {
            return false;
        }

        TaldatiaWalkState.Pause(movement);
        return true;
    }

    private static void Resume(WgoData npc)
    {
        // Resumes only a character still in the game under the same id; otherwise the pause is
        // just forgotten.
        if (TaldatiaGame.IsInGame && MainGame.WorldData.GetWgoData(npc.UniqueId) == npc)
        {
            MovementComponent movement = npc.MovementComponent;
            if (movement is { IsPaused: true })
            {
                TaldatiaWalkState.Resume(movement);
            }
        }
    }
}

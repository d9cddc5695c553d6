using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The ways the game moves a character of its own choosing, whatever it was
/// doing and wherever its cues had got to.
/// <br />
/// 
/// A walk the game starts, a story graph's teleport and an event the game
/// fires are each told here to whoever watches that character – unless the
/// move is one of Taldatia's own, or the character is still settling after one.
/// </summary>
internal static class TaldatiaGameMoves
{
    private sealed class Watch
    {
        public Watch(Func<WgoData> npc, Action<string, bool> moved)
        {
            Npc = npc;
            Moved = moved;
        }

        public Func<WgoData> Npc
        {
            get;
        }

        public Action<string, bool> Moved
        {
            get;
        }
    }

    private static readonly List<Watch> _watches = new List<Watch>();

    /// <summary>
    /// A character stays settling after one of Taldatia's events until 10 ticks pass; moves seen
    /// meanwhile are not told.
    /// </summary>
    private const int _settleTicks = 10;

    private static readonly TaldatiaSettleWindow<WgoData> _settling = new TaldatiaSettleWindow<WgoData>(_settleTicks);

    // moves made by Taldatia's own code are never told
    private static int _ours;

    // and neither is anything said during a conversation, where the game is resetting those it brought
    private static int _interactions;

    internal static System.IDisposable Add(Func<WgoData> npc, Action<string, bool> moved)
    {
        var watch = new Watch(npc, moved);
        _watches.Add(watch);
        return new TaldatiaUndo(() => _watches.Remove(watch));
    }

    internal static void Ours(Action action)
    {
        // Counted rather than a flag, so nested calls only stop counting as ours once the
        // outermost returns.
        _ours++;
        try
        {
            action();
        }
        finally
        {
            _ours--;
        }
    }

    internal static T Ours<T>(Func<T> action)
    {
        _ours++;
        try
        {
            return action();
        }
        finally
        {
            _ours--;
        }
    }

    internal static void OurEvent(WgoData data)
    {
        _settling.Start(data);
    }

    internal static void Tick()
    {
        _settling.Tick(
            data =>
            {
                MovementComponent movement = data.MovementComponent;
                // Prefers the walk state's own answer; falls back to IsMoving when that gives
                // null.
                return movement is not null && (TaldatiaWalkState.IsUnderWay(movement) ?? movement.IsMoving);
            }
        );
    }

    internal static void Reset()
    {
        _settling.Clear();
    }

    internal static void InteractionStarted()
    {
        _interactions++;
    }

    internal static void InteractionEnded()
    {
        // Never goes below zero, so an end without a matching start cannot hide the next
        // conversation.
        if (_interactions > 0)
        {
            _interactions--;
        }
    }

    // "interaction" is deliberately not told: it fires as a conversation closes, and is how the game moves the
    // characters its dialogue brought back to their usual places
    internal static void OnEvent(WgoData npc, string eventName)
    {
        if (eventName != "interaction" && _interactions == 0)
        {
            Tell(data => data == npc, "the game fired their " + eventName + " event");
        }
    }

    internal static void OnWalk(MovementComponent movement)
    {
        if (_ours <= 0)
        {
            // A walk the game starts ends any pausing of ours, so a later release does not pause
            // or resume it wrongly.
            TaldatiaWalkPause.LetGo(data => data.MovementComponent == movement);
            Tell(data => data.MovementComponent == movement, "the game started a walk of theirs", true);
        }
    }

    internal static void OnTeleport(WgoData npc)
    {
        if (npc is not null)
        {
            Tell(data => data == npc, "a story graph teleported them");
        }
    }

    private static void Tell(Func<WgoData, bool> isThem, string what, bool walks = false)
    {
        // Checked here as well because events and teleports reach Tell without the check in
        // OnWalk.
        if (_ours > 0)
        {
            return;
        }

        // Places remembered for them are dropped even when nobody watches, unless they are still
        // settling.
        TaldatiaBaseGamePlaces.GameMoved(data => isThem(data) && !_settling.IsSettling(data));
        if (_watches.Count == 0)
        {
            return;
        }

        // Copied so a watcher may add or dispose watches while being told.
        foreach (var watch in _watches.ToList())
        {
            // Asked every time, so a watch follows whichever character its function currently
            // returns.
            WgoData npc = watch.Npc();
            if (npc is not null && isThem(npc) && !_settling.IsSettling(npc))
            {
                watch.Moved(what, walks);
            }
        }
    }
}

using System;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

// Keeps the game clock paused while anything holds it, and puts back the game's own pause value
// once the last holder lets go.
internal static class TaldatiaClockPause
{
    private static int _holders;
    private static bool _gamePaused;
    private static bool _setting;

    internal static IDisposable Hold()
    {
        // Only the first holder records the game's value and pauses; nested holders just count.
        if (_holders++ == 0)
        {
            _gamePaused = EnvironmentEngine.Instance != null && EnvironmentEngine.Instance.IsPaused;
            Apply(true);
        }

        return new TaldatiaUndo(() =>
        {
            if (--_holders == 0) Apply(_gamePaused);
        });
    }

    /// <summary>The game set its own pause: it is kept for later, and a hold keeps the clock stopped.</summary>
    internal static void OnGameSet(bool value)
    {
        if (_setting) return;
        _gamePaused = value;
        if (_holders > 0 && !value) Apply(true);
    }

    private static void Apply(bool paused)
    {
        if (EnvironmentEngine.Instance == null) return;
        _setting = true;
        try
        {
            EnvironmentEngine.Instance.IsPaused = paused;
        }
        finally
        {
            _setting = false;
        }
    }
}

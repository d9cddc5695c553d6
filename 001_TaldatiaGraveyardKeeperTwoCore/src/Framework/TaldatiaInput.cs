using LazyBearTechnology;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>The player's input and controls, as the game sees them.</summary>
internal static class TaldatiaInput
{
    internal static bool IsGamepadActive => LazyInput.IsGamepadActive;

    /// <summary>The player has the controls: in a game, with none taken by the game.</summary>
    internal static bool PlayerHasControl => TaldatiaGame.IsInGame && MainGame.PlayerController is { IsControlsEnabled: true };

    /// <summary>The player is busy with one of the game's own interactions.</summary>
    internal static bool GameHasInteraction =>
        TaldatiaGame.IsInGame && MainGame.PlayerController is { } player && player.Ssm.CurState is not FreePlayerState;

    /// <summary>A game key went down this frame, in a game.</summary>
    internal static bool IsDownInGame(GameKey key) => TaldatiaGame.IsInGame && LazyInput.GetKeyDown(key);
}

/*
 * Gives plugins music and sound playback: music goes through TaldatiaMusic with its handle added
 * to the owner's session subscriptions, while sounds are played and forgotten, and are skipped
 * outside the game or for empty ids.
 */
using System;
using BepInEx.Logging;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Plugin music and sounds.
/// </summary>
public sealed class TaldatiaPluginAudio
{
    private readonly TaldatiaFrameworkPlugin _owner;

    internal TaldatiaPluginAudio(TaldatiaFrameworkPlugin owner)
    {
        _owner = owner;
    }

    public IDisposable PlayMusic(string trackId)
    {
        return _owner.SessionSubscriptions.Add(TaldatiaMusic.Play(trackId, _owner.PluginLogger));
    }

    public void PlaySound(string soundId)
    {
        if (TaldatiaGame.IsInGame && !string.IsNullOrEmpty(soundId))
        {
            LazyBearTechnology.LazyAudio.PlayAndForget(soundId);
        }
    }
}

/*
 * Plays one game music track at a time on its own looping playlist controller, fading out whatever
 * was playing and bringing it back when the returned handle is disposed. Controller reaches the
 * LazyAudio singleton and its controller list by reflection. It either reuses the controller made
 * earlier for the track or builds one from the track's clip and its playlist's settings. The
 * current Playing is shared through _current: a new Play stops the old one without restoring but
 * keeps its paused controller, so nested calls still return to the first music.
 */
using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

internal static class TaldatiaMusic
{
    private const string _prefix = "taldatia_music_";
    private const string _gameplay = "gameplay";
    private const float _fade = 2F;

    private static Playing _current;
    private static readonly FieldInfo _instance = AccessTools.Field(typeof(LazyAudio), "instance");
    private static readonly AccessTools.FieldRef<LazyAudio, List<PlaylistController>> _controllers =
        TaldatiaReflection.TryField<LazyAudio, List<PlaylistController>>("playlistControllers");

    internal static IDisposable Play(string trackId, ManualLogSource logger)
    {
        // Outside the game, or when no controller can be found or built, the caller gets
        // TaldatiaUndo.None and nothing changes.
        if (!TaldatiaGame.IsInGame || Controller(trackId, logger) is not { } music)
        {
            return TaldatiaUndo.None;
        }

        var paused = _current?.Paused;

        _current?.Stop(false);
        // If an earlier session already paused some music, that stays the one to restore;
        // otherwise the first active, unpaused controller other than this track is paused.
        paused ??= LazyAudio.GetPlaylistControllers().Find(each =>
            each != music && each.IsActive && !each.IsPaused);
        paused?.Pause(_fade);
        music.Play(_fade);
        logger.LogDebug($"{nameof(TaldatiaPluginAudio)}.{nameof(TaldatiaPluginAudio.PlayMusic)}|Playing {trackId}" +
            (paused != null ? $" over {paused.Id}" : "") + ".");

        var playing = new Playing(music, paused);

        _current = playing;
        // The undo closes over this Playing only, so once a newer Play has replaced it, disposing
        // this handle does nothing.
        return new TaldatiaUndo(() => playing.Stop(true));
    }

    private static PlaylistController Controller(string trackId, ManualLogSource logger)
    {
        // A failed reflection lookup or a missing audio instance yields null, which Play turns
        // into a no-op.
        if (_instance == null || _controllers == null
            || _instance.GetValue(null) is not LazyAudio audio
            || _controllers(audio) is not { } controllers)
        {
            return null;
        }

        var id = _prefix + trackId;
        // Controllers are found by the prefixed id, so repeated plays of one track reuse one
        // controller.
        var existing = controllers.Find(each => each != null && each.Id == id);

        if (existing != null)
        {
            return existing;
        }

        // The first playlist track whose id matches wins; with no match the default tuple leaves
        // Item2 null and the warning path runs.
        var track = controllers.Where(each => each?.Playlist != null)
            .SelectMany(each => each.Playlist.tracks.Select(track => (each.Playlist, track)))
            .FirstOrDefault(pair => pair.Item2.id == trackId);

        if (track.Item2?.clip == null)
        {
            logger.LogWarning($"{nameof(TaldatiaPluginAudio)}.{nameof(TaldatiaPluginAudio.PlayMusic)}|The game has no music track {trackId}.");
            return null;
        }

        var playlist = new Playlist
        {
            id = id,
            loop = true,
            volume = track.Playlist.volume,
            fadeDuration = track.Playlist.fadeDuration,
            group = track.Playlist.group
        };

        playlist.tracks.Add(new Track
        {
            id = trackId,
            clip = track.Item2.clip,
            volume = track.Item2.volume,
            loop = true,
            pitch = track.Item2.pitch,
            weight = 1F
        });

        var music = new GameObject().AddComponent<PlaylistController>();

        music.transform.SetParent(audio.transform);
        music.Initialize(playlist);
        controllers.Add(music);
        return music;
    }

    private sealed class Playing(PlaylistController music, PlaylistController paused)
    {
        internal PlaylistController Music { get; } = music;

        internal PlaylistController Paused { get; } = paused;

        internal void Stop(bool restore)
        {
            if (_current != this)
            {
                return;
            }

            _current = null;

            if (Music != null)
            {
                Music.Stop(_fade);
            }

            if (!restore)
            {
                return;
            }

            // The paused music is resumed only if it is still active and paused; otherwise the
            // gameplay playlist starts when nothing else is playing.
            if (Paused != null && Paused.IsActive && Paused.IsPaused)
            {
                Paused.UnPause(_fade);
                return;
            }

            if (!LazyAudio.GetPlaylistControllers().Exists(each =>
                    each != Music && each.IsActive && !each.IsPaused))
            {
                LazyAudio.PlayPlaylist(_gameplay);
            }
        }
    }
}

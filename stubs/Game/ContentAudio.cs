// Stand-in for the game's audio (LazyAudio with its playlist controllers, playlists and tracks) and
// its sprite collection. There is no sound device here: playing, pausing and stopping only change
// the controllers' state.
using System.Collections.Generic;
using UnityEngine;

namespace LazyBearTechnology
{
    /// <summary>One piece of music of a playlist.</summary>
    public class Track
    {
        public string id;

        /// <summary>The audio clip asset.</summary>
        public Object clip;

        public float volume = 1f;
        public bool loop;
        public float pitch = 1f;
        public float weight = 1f;
    }

    /// <summary>Tracks played one after another, with how they sound.</summary>
    public class Playlist
    {
        public string id;
        public bool loop;
        public float volume = 1f;
        public float fadeDuration;

        /// <summary>The mixer group the playlist plays through.</summary>
        public string group;

        public List<Track> tracks = new List<Track>();
    }

    /// <summary>Plays one playlist: active while playing, and pausable.</summary>
    public class PlaylistController : MonoBehaviour
    {
        public Playlist Playlist { get; private set; }

        public string Id => Playlist?.id;

        public bool IsActive { get; private set; }

        public bool IsPaused { get; private set; }

        public void Initialize(Playlist playlist) => Playlist = playlist;

        // The fade durations are taken but not used, since no sound is made here.
        public void Play(float fadeDuration)
        {
            IsActive = true;
            IsPaused = false;
        }

        public void Pause(float fadeDuration)
        {
            if (IsActive)
            {
                IsPaused = true;
            }
        }

        public void UnPause(float fadeDuration) => IsPaused = false;

        public void Stop(float fadeDuration)
        {
            IsActive = false;
            IsPaused = false;
        }
    }

    /// <summary>The game's audio: its playlist controllers and one-shot sounds.</summary>
    public class LazyAudio : MonoBehaviour
    {
        private static LazyAudio instance;

        private List<PlaylistController> playlistControllers = new List<PlaylistController>();

        private void Awake() => instance = this;

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>The playlist controllers of the game's audio; an empty list without one.</summary>
        public static List<PlaylistController> GetPlaylistControllers() =>
            instance != null ? instance.playlistControllers : new List<PlaylistController>();

        /// <summary>Starts the controller of the playlist with that id, if there is one.</summary>
        public static void PlayPlaylist(string playlistId)
        {
            PlaylistController controller = GetPlaylistControllers().Find(each => each != null && each.Id == playlistId);
            if (controller != null)
            {
                controller.Play(controller.Playlist.fadeDuration);
            }
        }

        /// <summary>The sounds played, in order; there is no sound device here, so nothing is heard.</summary>
        public static List<string> PlayedSounds { get; } = new List<string>();

        public static void PlayAndForget(string soundId) => PlayedSounds.Add(soundId);
    }
}


// Stand-in for the rest of the Unity engine the plug-ins touch: Application, Screen, Resources, the
// animation types (Animator, AnimationClip, AnimatorOverrideController, AnimationState), and
// Addressables with AsyncOperationHandle<T>.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The game's version string (the stand-in game's own).</summary>
        public static string version => "1.0.0";

        /// <summary>The folder the game keeps its own files in (its saves among them).</summary>
        public static string persistentDataPath { get; set; } = System.IO.Directory.GetCurrentDirectory();

        /// <summary>Would open the address in the player's browser; the stand-in only logs it.</summary>
        public static void OpenURL(string url) => Console.WriteLine("[Application] OpenURL " + url);
    }

    /// <summary>The game window: a 1920 by 1080 screen in the stand-in.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, active or not (assets included).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Object.Live.Values.OfType<T>().Where(o => !o.Dying).ToArray();
    }

    /// <summary>The player character's animation states the plug-ins name.</summary>
    public enum AnimationState
    {
        Idle = 0,
        TileSelected = 1,
    }

    public class AnimationClip : Object { }

    public class RuntimeAnimatorController : Object { }

    /// <summary>A controller that plays other clips in place of some of its own.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly List<KeyValuePair<AnimationClip, AnimationClip>> _overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();

        /// <summary>Fills <paramref name="overrides"/> with each original clip and the clip played instead (or null).</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            overrides.AddRange(_overrides);
        }

        /// <summary>Sets the clip played instead of each original clip (null plays the original).</summary>
        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (KeyValuePair<AnimationClip, AnimationClip> pair in overrides)
            {
                _overrides.RemoveAll(existing => ReferenceEquals(existing.Key, pair.Key));
                _overrides.Add(pair);
            }
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }
}

namespace UnityEngine.ResourceManagement
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class ResourceManager
    {
        /// <summary>A handle that is already done, holding <paramref name="result"/>.</summary>
        public AsyncOperationHandle<TObject> CreateCompletedOperation<TObject>(TObject result, string errorMsg) =>
            new AsyncOperationHandle<TObject>(result);
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>A load that the stand-in finishes at once; copies of a handle share its state.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        private sealed class Operation
        {
            internal TObject Result;
            internal bool Released;
        }

        private readonly Operation _operation;

        internal AsyncOperationHandle(TObject result) => _operation = new Operation { Result = result };

        public TObject Result => _operation != null ? _operation.Result : default;

        /// <summary>Whether the handle names a load that has not been released.</summary>
        public bool IsValid() => _operation != null && !_operation.Released;

        public TObject WaitForCompletion() => Result;

        internal void Release()
        {
            if (_operation != null) _operation.Released = true;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement;
    using UnityEngine.ResourceManagement.AsyncOperations;

    public static class Addressables
    {
        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        /// <summary>
        /// Loads the asset at <paramref name="key"/>. The stand-in has no addressable catalog, so the load
        /// finishes at once with no asset.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            new AsyncOperationHandle<TObject>(default);

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Release();
    }
}

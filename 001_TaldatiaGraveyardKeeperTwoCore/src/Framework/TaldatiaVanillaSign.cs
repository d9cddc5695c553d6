using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>The game's own warning sign, put at the front of a construction site rather than duplicating Circular Saw's site.</summary>
    internal static class TaldatiaVanillaSign
    {
        private const string _sitePrefab = "Assets/AddressableAssets/WGOs/circular_saw_place.prefab";
        private const string _signName = "common_tablet_02";
        private static GameObject _source;
        private static bool _failed;

        /// <summary>The sign, taken from the circular saw's site the first time anything asks.</summary>
        /// <returns>The sign, or <c>null</c> if the game's site can't be found.</returns>
        internal static GameObject Source()
        {
            // A failed load is remembered, so the asset is tried and the warning logged only once.
            if (_source != null || _failed) return _source;
            try {
                // WaitForCompletion blocks until the prefab has loaded.
                var site = Addressables.LoadAssetAsync<GameObject>(_sitePrefab).WaitForCompletion();
                _source = site == null ? null : site.GetComponentsInChildren<Transform>(true).FirstOrDefault(child => child.name == _signName)?.gameObject;
            }
            catch (System.Exception exception) { TaldatiaCorePlugin.Logger.LogWarning("TaldatiaVanillaSign|Could not load the game's warning sign from " + _sitePrefab + ", so construction sites go without it. " + exception.Message); }
            // This also catches the case where the load threw, so a failure is warned about twice,
            // but only once ever.
            if (_source == null) { _failed = true; TaldatiaCorePlugin.Logger.LogWarning("TaldatiaVanillaSign|The game's warning sign (" + _signName + ") was not found in " + _sitePrefab + ", so construction sites go without it."); }
            return _source;
        }

        /// <summary>
        /// Puts the sign on a construction site, towards its front corner. Nothing is added when the game's sign can't be found.
        /// </summary>
        /// <param name="site">The construction site to put it on.</param>
        /// <param name="size">The size of the site's ground.</param>
        internal static void AddTo(GameObject site, Vector3 size)
        {
            var sign = Source();
            if (sign is null) return;
            var placed = Object.Instantiate(sign, site.transform, false);
            placed.name = _signName;
            // The sign goes a quarter of the width right of centre and just inside the front edge:
            // a 2 by 2 site puts it at x 0.5, z -0.94.
            placed.transform.localPosition = new Vector3(size.x * 0.25f, 0f, -size.z / 2f + 0.06f);
            placed.transform.localRotation = Quaternion.identity;
            // The copy is shown even if the source sign was inactive in its prefab.
            placed.SetActive(true);
        }
    }
}

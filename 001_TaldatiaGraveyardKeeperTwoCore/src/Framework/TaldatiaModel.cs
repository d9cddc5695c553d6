using BepInEx;
using Taldatia.GraveyardKeeperTwo.Core;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// A three-dimensional model.
    /// Create makes a new copy of it for the game to use.
    /// </summary>
    public sealed class TaldatiaModel
    {
        private readonly GameObject _prefab;

        internal TaldatiaModel(GameObject prefab)
        {
            _prefab = prefab;
        }

        /// <summary>The name of the model.</summary>
        public string Name
        {
            get { return _prefab.name; }
        }

        /// <summary>The local size of the model from its meshes and their transforms.</summary>
        public Vector3 Size
        {
            get { return LocalBounds.size; }
        }

        internal Bounds LocalBounds
        {
            get
            {
                // The prefab's own transform is undone so every mesh is measured in the model's
                // local space, whatever the prefab's position, rotation or scale.
                var baseInverse = _prefab.transform.worldToLocalMatrix;
                var parts = new System.Collections.Generic.List<(Matrix4x4 Matrix, Bounds Bounds)>();
                foreach (var filter in _prefab.GetComponentsInChildren<MeshFilter>(true))
                {
                    // A filter without a mesh adds nothing to the size and is skipped.
                    if (filter.sharedMesh != null)
                    {
                        var owner = filter.transform;
                        // Each mesh keeps its own bounds with the matrix that carries it into the
                        // model's space; Combine does the transforming.
                        parts.Add((baseInverse * owner.localToWorldMatrix, filter.sharedMesh.bounds));
                    }
                }
                return TaldatiaModelBounds.Combine(parts);
            }
        }

        /// <summary>For models built from pictures: the centre point of the pictures.</summary>
        internal Vector2? PixelCenter { get; set; }

        /// <summary>
        /// Changes each copy once it is made.
        /// It runs inside Create, so by the time Create returns the copy is already decorated.
        /// </summary>
        internal System.Action<GameObject> Decorate { get; set; }

        /// <summary>Make a copy for the game to use.</summary>
        internal GameObject Create(Transform parent = null)
        {
            // false keeps the copy's local position and rotation as they are in the model.
            var model = Object.Instantiate(_prefab, parent, false);
            // The copy is switched on even when the prefab is kept inactive.
            model.SetActive(true);

            // Each material is swapped for the game's own version where there is one.
            foreach (var renderer in model.GetComponentsInChildren<MeshRenderer>(true))
            {
                // sharedMaterials returns an array, so the changes only apply once it is assigned
                // back.
                var materials = renderer.sharedMaterials;
                for (var i = 0; i < materials.Length; i++)
                    materials[i] = TaldatiaModels.GameMaterial(materials[i]) ?? materials[i];
                renderer.sharedMaterials = materials;
            }

            // Read once, so a change to Decorate during this call cannot swap the handler between
            // the check and the call.
            var decorate = Decorate;
            if (decorate != null)
                TaldatiaSafe.Run(() => decorate(model), "Decorating " + Name);
            return model;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
	/// <summary>
	/// Adds models to the pooled asset table under their ids, and hands out the game's scenery material
	/// for them.
	/// </summary>
	internal static class TaldatiaModels
	{
		/// <summary>
		/// Adds a station model with the given sides. Disposing the result takes it back out.
		/// </summary>
		internal static IDisposable AddStation(string assetId, IReadOnlyList<TaldatiaSide<TaldatiaModel>> sides, float? dockDistance, bool zombieSpot = false, IReadOnlyList<TaldatiaStationOverlay> overlays = null, IReadOnlyList<TaldatiaStationSlot> slots = null)
		{
			var prefabSides = new List<TaldatiaPartPrefabSide>();
			// A mirrored side gets no overlays or slots of its own; the others keep only those
			// facing the same way.
			prefabSides.AddRange(sides.Select(side => new TaldatiaPartPrefabSide(side.Model, TaldatiaPartShape.Station(side.Size, dockDistance, side.Facing), side.Facing, side.MirrorOf, side.MirrorOf.HasValue ? null : overlays?.Where(overlay => overlay.Facing == side.Facing).ToList(), side.MirrorOf.HasValue ? null : slots?.Where(slot => slot.Facing == side.Facing).ToList())));
			var prefab = new TaldatiaPartPrefab(assetId, prefabSides, zombieSpot);

			return Register(prefab);
		}

		internal static IDisposable AddExtension(string assetId, TaldatiaModel model, Vector3 size, float reach) =>
			Register(new TaldatiaPartPrefab(assetId, new[] { new TaldatiaPartPrefabSide(model, TaldatiaPartShape.Extension(size, reach), TaldatiaFacing.Down) }));

		/// <summary>
		/// Adds a model as a plain part under <paramref name="partId"/>.
		/// <para><paramref name="solid"/> is handed on to the part's shape.</para>
		/// </summary>
		internal static IDisposable AddPart(string partId, TaldatiaModel model, Bounds? solid) =>
			Register(new TaldatiaPartPrefab(partId, new[] { new TaldatiaPartPrefabSide(model, TaldatiaPartShape.Part(solid), TaldatiaFacing.Down) }));

		/// <summary>
		/// The model added under an addressable key, if any.
		/// </summary>
		internal static bool TryGetPart(string key, out TaldatiaPartPrefab part) => key != null && key.Length > 0
			? _parts.TryGetValue(key, out part)
			: (part = null) != null;

		/// <summary>
		/// The asset ids of all the models added so far.
		/// </summary>
		internal static HashSet<string> AddedPartIds() => new HashSet<string>(_parts.Values.Select(part => part.AssetId));

		/// <summary>
		/// Runs once the game's balance has been loaded, so that every model added so far registers its
		/// baked data again.
		/// </summary>
		internal static void OnBalanceLoaded()
		{
			// Each part registers again because the balance being loaded may have replaced what
			// was registered before.
			foreach (var part in _parts.Values)
			{
				part.RegisterBakedData();
			}
		}

		/// <summary>On the way back to the main menu; the objects waiting to be redrawn belong to the world
		/// being left, so they are forgotten.</summary>
		internal static void OnLeftGame()
		{
			_waitingForRedraw.Clear();
		}

		/// <summary>
		/// Calls <see cref="TaldatiaPartPrefab.Tint"/> with the given color and strength on every one of a Wgo's
		/// parts built by a model, and leaves the rest alone.
		/// </summary>
		internal static void TintParts(Wgo wgo, Color color, float amount)
		{
			if (wgo.MainWgoPart is WgoPart main && TryGetPart(main.PooledAddressableKey, out _))
			{
				TaldatiaPartPrefab.Tint(main, color, amount);
			}

			foreach (var additional in wgo.AdditionalWgoParts)
			{
				if (additional != null && TryGetPart(additional.PooledAddressableKey, out _))
				{
					TaldatiaPartPrefab.Tint(additional, color, amount);
				}
			}
		}

		/// <summary>
		/// Shared by the add methods: puts the part in the table under its key, replacing an earlier one
		/// under the same key, and returns what takes it back out.
		/// </summary>
		private static IDisposable Register(TaldatiaPartPrefab part)
		{
			// The old part is unloaded before the new one goes in, so the objects it was on wait
			// under this key and are redrawn just below.
			if (_parts.TryGetValue(part.Key, out var previous))
			{
				TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning($"TaldatiaModels|The part {part.AssetId} was added again while an earlier one with that id was still in, so the new one replaces it.");
				Unload(previous);
			}

			_parts[part.Key] = part;
			// Registered before the waiting objects are redrawn, so they are drawn with this
			// part's data.
			part.RegisterBakedData();

			// Objects left waiting when an earlier part under this key was unloaded get their model back.
			if (_waitingForRedraw.Remove(part.Key, out var waiting))
			{
				foreach (var wgo in waiting)
				{
					TaldatiaPartPrefab.Redraw(wgo);
				}
			}

			// Disposing more than once does nothing after the first, since the part is then no
			// longer in the table.
			return new TaldatiaUndo(() =>
			{
				// Comparing with the stored part keeps an older undo from taking out the one that
				// replaced it.
				if (!_parts.TryGetValue(part.Key, out var current) || current != part)
				{
					// A later model took this id over without taking this one back first.
					return;
				}

				_parts.Remove(part.Key);
				Unload(part);
			});
		}

		/// <summary>
		/// Takes a part out of the world, keeps the objects it was on so that they can be redrawn when a part
		/// comes back under the same key, then disposes it.
		/// </summary>
		private static void Unload(TaldatiaPartPrefab part)
		{
			// Only a non-empty list is kept, so a key with nothing waiting leaves no entry.
			var waiting = part.ReleaseFromWorld();

			if (waiting.Count > 0)
			{
				_waitingForRedraw[part.Key] = waiting;
			}

			// Disposed after the waiting objects are saved, since releasing needs the part still
			// whole.
			part.Dispose();
		}

		/// <summary>
		/// The material the game draws scenery with, carrying the given material's texture, made once per
		/// texture.
		/// <para>Null where there is no texture or the game's material isn't loaded yet, so the model keeps
		/// its own material.</para>
		/// </summary>
		internal static Material GameMaterial(Material original)
		{
			var texture = original != null ? original.mainTexture : null;

			if (texture == null)
			{
				return null;
			}

			// A cached material that Unity has destroyed compares equal to null, so it is made
			// again.
			if (_materials.TryGetValue(texture, out var cached) && cached != null)
			{
				return cached;
			}

			// Tree crowns and the materials made here are skipped; the game's own scenery material is
			// preferred over others with the same shader.
			var template = Resources.FindObjectsOfTypeAll<Material>().Where(candidate => candidate.shader != null && candidate.shader.name == _gameShader && candidate.GetFloat("_IsTreeCrown") == 0 && !_materials.ContainsValue(candidate)).OrderByDescending(candidate => candidate.name == _gameMaterial).FirstOrDefault();

			// A null result is not cached, so a later call tries again once the game's material is
			// loaded.
			if (template == null)
			{
				// Logged only once.
				if (!_warnedNoTemplate)
				{
					TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger.LogWarning($"TaldatiaModels|No {_gameShader} material is loaded yet, so models keep their own materials.");
				}

				// Set after the check so the warning appears on the first miss only.
				_warnedNoTemplate = true;

				return null;
			}

			// A copy of the template, so the game's own material is never changed.
			var material = new Material(template) { name = "Taldatia " + texture.name };

			// Normal maps and colour replacement are turned off for models.
			material.SetFloat("_UseNormalMap", 0);
			material.SetFloat("_UseLUTColorReplace", 0);

			// The shader multiplies its own colour in, and is always wanted white since the model supplies
			// its own colours.
			material.SetColor("_Color", Color.white);
			material.mainTexture = texture;
			// The key is the texture, so models sharing a texture share one material.
			_materials[texture] = material;

			return material;
		}

		/// <summary>
		/// Destroys the cached material of textures that have been unloaded.
		/// </summary>
		internal static void ReleaseMaterialsOfUnloadedTextures()
		{
			// A destroyed texture compares equal to null; the keys are copied first because the
			// loop removes from the dictionary.
			foreach (var texture in _materials.Keys.Where(texture => texture == null).ToList())
			{
				_materials.Remove(texture, out var material);

				if (material != null)
				{
					// Made with new Material, so Unity does not free it on its own.
					Object.Destroy(material);
				}
			}
		}

		private static readonly Dictionary<Texture, Material> _materials = new Dictionary<Texture, Material>();
		private static readonly Dictionary<string, TaldatiaPartPrefab> _parts = new Dictionary<string, TaldatiaPartPrefab>();

		/// <summary>
		/// Wgo objects whose part was unloaded, kept by key so that <see cref="Register"/> can give them the
		/// model again when a part comes back under the same key.
		/// </summary>
		private static readonly Dictionary<string, List<Wgo>> _waitingForRedraw = new Dictionary<string, List<Wgo>>();

		private static bool _warnedNoTemplate;

		private const string _gameShader = "Custom/3D Object";
		private const string _gameMaterial = "3DObject";
	}
}

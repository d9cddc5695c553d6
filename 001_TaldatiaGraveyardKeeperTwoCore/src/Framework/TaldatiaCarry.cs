using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using HarmonyLib;
using LazyBearTechnology;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// What the player carries over their head. They all use the one slot the game gives,
/// so a mod that carries one must put it back down when something is handed to them.
/// </summary>
internal static class TaldatiaCarry
{
	private const string _iconName = "TaldatiaCarriedIcon";
	private const float _iconHeight = 0.3f;

	private static readonly AccessTools.FieldRef<PlayerData, List<Item>> _overheadItems =
		TaldatiaReflection.TryField<PlayerData, List<Item>>("overheadItems");

	private static readonly AccessTools.FieldRef<DropViewAtomMesh, List<DropViewAtomMeshElement>>
		_elements = TaldatiaReflection.TryField<DropViewAtomMesh, List<DropViewAtomMeshElement>>("elements");

	private static readonly AccessTools.FieldRef<DropViewAtomMesh, DropViewAtomMeshElement>
		_defaultElement = TaldatiaReflection.TryField<DropViewAtomMesh, DropViewAtomMeshElement>("defaultElement");

	private static readonly AccessTools.FieldRef<DropViewAtomSprite, SpriteRenderer>
		_itemSprite = TaldatiaReflection.TryField<DropViewAtomSprite, SpriteRenderer>("itemSprite");

	private static readonly List<Carried> _carried = new();

	/// <summary>
	/// What the player carries, or nothing outside the world, where there is no body to carry.
	/// </summary>
	internal static Item Current => TaldatiaGame.IsInGame ? MainGame.PlayerData.overheadItem : null;

	/// <summary>
	/// True while a handler reads a gamepad thumbstick.
	/// </summary>
	internal static bool IsReadingInput { get; set; }

	/// <summary>
	/// True when the item must not be removed by anything but the code carrying it.
	/// </summary>
	internal static bool BlocksDrop(Item item)
		=> _carried.Exists(carried => ReferenceEquals(carried.Item, item)
			&& carried.Rule == TaldatiaCarryRule.OnlyByCode);

	/// <summary>
	/// True while the player carries something that no other hands may take.
	/// </summary>
	internal static bool HandsLocked
		=> TaldatiaGame.IsInGame
			&& _carried.Exists(carried => carried.Rule != TaldatiaCarryRule.Vanilla
				&& IsCarried(carried.Item));

	/// <summary>
	/// Puts the item over the player's head, which is the slot the game holds them in. The
	/// carried item is taken back when the task ends or another hand outranks it.
	/// </summary>
	internal static Carried Carry(Item item, Action putDown, TaldatiaCarryRule rule, ManualLogSource logger)
	{
		Carried carried = new(item, putDown, rule, logger);
		if (!TaldatiaGame.IsInGame || item == null || item.IsEmpty)
		{
			carried.End();
			return carried;
		}
		if (IsCarried(item)
			|| _carried.Exists(other => ReferenceEquals(other.Item, item)))
		{
			logger.LogWarning($"TaldatiaPluginPlayer.Carry|The player already carries this {item.id}, "
				+ "so it is not handed to them again.");
			carried.End();
			return carried;
		}
		if (HandsLocked)
		{
			logger.LogWarning($"TaldatiaPluginPlayer.Carry|The player holds something exclusive, so {item.id} "
				+ "is not handed to them.");
			carried.End();
			return carried;
		}
		if (rule != TaldatiaCarryRule.Vanilla)
			foreach (Item displaced in MainGame.PlayerData.OverheadItems.ToList())
				MainGame.PlayerData.DropOverheadItem(displaced);

		_carried.Add(carried);
		MainGame.PlayerData.AddOverheadItem(item);
		return carried;
	}

	/// <summary>
	/// The carried items, kept out of a save because the game keeps one and would lose the rest.
	/// They are taken out of the game's own list, and the undo puts them back where they were.
	/// </summary>
	internal static IDisposable RemoveForSave()
	{
		if (!TaldatiaGame.IsInGame || _overheadItems == null || _carried.Count == 0)
			return TaldatiaUndo.None;
		List<Item> items = _overheadItems(MainGame.PlayerData);
		if (items == null)
			return TaldatiaUndo.None;
		List<(int, Item)> removed = new();
		for (int index = items.Count - 1; index >= 0; index--)
			if (_carried.Exists(carried => ReferenceEquals(carried.Item, items[index])))
			{
				removed.Add((index, items[index]));
				items.RemoveAt(index);
			}
		return new TaldatiaUndo(() =>
		{
			for (int position = removed.Count - 1; position >= 0; position--)
				items.Insert(Math.Min(removed[position].Item1, items.Count), removed[position].Item2);
		});
	}

	private static bool IsCarried(Item item)
		=> TaldatiaGame.IsInGame && MainGame.PlayerData.OverheadItems.Contains(item);

	/// <summary>
	/// Adds a named element to an overhead view that shows the icon above it. The element is a
	/// copy of the default one with its 3D parts turned off, and the icon takes the material
	/// and scale of a drop sprite the game already uses.
	/// </summary>
	internal static void GiveLook(DropViewAtomMesh view, string iconId)
	{
		if (!view.isOverhead || string.IsNullOrEmpty(iconId)
			|| _elements == null || _defaultElement == null)
			return;
		List<DropViewAtomMeshElement> elements = _elements(view);
		if (elements.Exists(element => element != null && element.name == iconId))
			return;
		EasySpritesCollection sprites = LazySingletonSO<EasySpritesCollection>.Instance;
		if (sprites == null || !sprites.HasSprite(iconId))
			return;
		DropViewAtomMeshElement defaultElement = _defaultElement(view);
		DropViewAtomMeshElement element = UnityEngine.Object.Instantiate(defaultElement, defaultElement.transform.parent);
		element.name = iconId;
		element.gameObject.SetActive(false);
		foreach (Transform child in element.transform)
			if (child.GetComponentInChildren<Object3D>(true) != null)
				child.gameObject.SetActive(false);
		GameObject iconObject = new(_iconName);
		iconObject.transform.SetParent(element.transform, false);
		iconObject.transform.localPosition = Vector3.up * _iconHeight;
		SpriteRenderer icon = iconObject.AddComponent<SpriteRenderer>();
		icon.sprite = sprites.GetSprite(iconId);
		SpriteRenderer template = SmallDropSprite();
		if (template is not null)
		{
			icon.sharedMaterial = template.sharedMaterial;
			iconObject.transform.localScale = template.transform.localScale;
		}
		elements.Add(element);
	}

	/// <summary>
	/// The sprite of the first drop view that has a material.
	/// </summary>
	private static SpriteRenderer SmallDropSprite()
	{
		if (_itemSprite == null)
			return null;
		foreach (DropViewAtomSprite atom in Resources.FindObjectsOfTypeAll<DropViewAtomSprite>())
		{
			SpriteRenderer sprite = _itemSprite(atom);
			if (sprite is not null && sprite.sharedMaterial != null)
				return sprite;
		}
		return null;
	}

	/// <summary>
	/// One carried item. Dispose takes it off the player, and Check ends it and calls the
	/// put-down handler once the game no longer carries it.
	/// </summary>
	internal sealed class Carried : IDisposable
	{
		private readonly Action _putDown;
		private readonly ManualLogSource _logger;
		private bool _ended;

		internal Carried(Item item, Action putDown, TaldatiaCarryRule rule, ManualLogSource logger)
		{
			Item = item;
			_putDown = putDown;
			Rule = rule;
			_logger = logger;
		}

		internal Item Item { get; }

		internal TaldatiaCarryRule Rule { get; }

		internal bool IsDone => _ended;

		internal Action Ended { get; set; }

		internal void Check()
		{
			if (_ended || IsCarried(Item))
				return;
			End();
			if (_putDown != null)
				TaldatiaSafe.Run(_putDown, _logger, $"TaldatiaPluginPlayer.Carry|{TaldatiaSafe.Describe(_putDown)}");
		}

		public void Dispose()
		{
			if (_ended)
				return;
			End();
			if (IsCarried(Item))
				MainGame.PlayerData.RemoveOverheadItem(Item);
		}

		internal void End()
		{
			if (_ended)
				return;
			_ended = true;
			_carried.Remove(this);
			Ended?.Invoke();
		}
	}
}

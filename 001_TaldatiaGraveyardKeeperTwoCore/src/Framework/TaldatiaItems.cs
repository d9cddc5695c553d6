using System;
using System.Collections.Generic;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Items on the ground and in the player's hands.</summary>
    public static class TaldatiaItems
    {
        /// <summary>What a trader pays for one <paramref name="itemId"/>; 0 when it does not sell.</summary>
        public static int SalePrice(string itemId) => GameBalance.Me?.GetDataOrNull<ItemDef>(itemId)?.price ?? 0;

        /// <summary>Puts the item in the player's inventory, or at the player's feet when it does not fit.</summary>
        public static void GiveToPlayer(Item item)
        {
            if (!TaldatiaGame.IsInGame || item == null) return;
            if (!MainGame.PlayerData.Inventory.AddItemToInventory(item, null))
                DropAt(item, TaldatiaPlayer.SceneId, PlayerDropPosition());
        }

        /// <summary>Every dropped item, in every scene, that matches.</summary>
        public static IReadOnlyList<(GameSceneData scene, DropData data)> FindDrops(Func<DropData, bool> match)
        {
            var found = new List<(GameSceneData, DropData)>();
            foreach (GameSceneData scene in MainGame.WorldData.gameSceneDataList)
            {
                foreach (DropData drop in scene.droppedItems)
                {
                    if (match(drop))
                    {
                        found.Add((scene, drop));
                    }
                }
            }
            return found;
        }

        /// <summary>The spot beside the player where dropped items land.</summary>
        public static Vector3 PlayerDropPosition() => TaldatiaPlayer.Position + Vector3.right;

        /// <summary>Puts the item on the ground of that scene at that spot.</summary>
        public static void DropAt(Item item, string sceneId, Vector3 position)
        {
            MainGame.WorldData.GetGameSceneDataById(sceneId)?.droppedItems.Add(new DropData(item, position, sceneId));
        }
    }
}

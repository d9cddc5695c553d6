using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>The player's state, read from the game. Only meaningful while in game.</summary>
    public static class TaldatiaPlayer
    {
        private const string _money = "money";

        public static Vector3 Position => MainGame.PlayerController.MovablePosition;

        /// <summary>The id of the game scene the player is in.</summary>
        public static string SceneId => MainGame.PlayerData?.currentGameSceneId;

        /// <summary>The zone the player stands in, or null.</summary>
        public static string Zone => TaldatiaGame.IsInGame ? TaldatiaWorld.ZonesAt(Position).FirstOrDefault() : null;

        /// <summary>Whether the player has unlocked the tech.</summary>
        public static bool HasTech(string techId) =>
            TaldatiaGame.IsInGame && MainGame.Instance.GameSave.knowledgeSystem.unlockedTechs.Contains(techId);

        /// <summary>The crafts the player knows that are made at one of <paramref name="stationIds"/>.</summary>
        public static IEnumerable<CraftDef> KnownCrafts(params string[] stationIds)
        {
            if (!TaldatiaGame.IsInGame) return Enumerable.Empty<CraftDef>();
            var known = MainGame.Instance.GameSave.knowledgeSystem.unlockedCrafts;
            return known.Select(id => GameBalance.Me.GetDataOrNull<CraftDef>(id))
                .Where(craft => craft != null && craft.craftIn.Any(stationIds.Contains)).ToList();
        }

        /// <summary>Takes up to <paramref name="amount"/> of the player's money; returns what was taken.</summary>
        public static int TakeMoney(int amount)
        {
            if (!TaldatiaGame.IsInGame || amount <= 0) return 0;
            int taken = Math.Min(amount, (int)MainGame.PlayerData.GetRes(_money));
            MainGame.PlayerData.AddRes(_money, -taken);
            return taken;
        }
    }
}

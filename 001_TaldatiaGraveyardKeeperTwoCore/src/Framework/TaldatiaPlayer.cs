using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>The player's state, read from the game. Only meaningful while in game.</summary>
    public static class TaldatiaPlayer
    {
        public static Vector3 Position => MainGame.PlayerController.MovablePosition;

        /// <summary>The id of the game scene the player is in.</summary>
        public static string SceneId => MainGame.PlayerData?.currentGameSceneId;

        /// <summary>Whether the player has unlocked the tech.</summary>
        public static bool HasTech(string techId) =>
            TaldatiaGame.IsInGame && MainGame.Instance.GameSave.knowledgeSystem.unlockedTechs.Contains(techId);
    }
}

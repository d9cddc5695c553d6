namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>Whether a save is loaded and playing: from the game's start until it is left.</summary>
    public static class TaldatiaGame
    {
        /// <summary>
        /// When true, MainGame.Instance, its PlayerData and WorldData are there and the title screen
        /// is over.
        /// </summary>
        public static bool IsInGame => Started != null && Started == MainGame.Instance;

        /// <summary>The MainGame whose start was last heard; a new or destroyed one is not in game.</summary>
        internal static MainGame Started { get; set; }
    }
}

using System;
using System.ComponentModel;
using UnityEngine;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    //Replaced by Interactions.Register. Kept so a mod still building
    //against it does not stop compiling.
    [Obsolete("Use Interactions.Register with a position, then Player.WalkTo and TaldatiaPlayer.Face. This does nothing and goes away in the next major version.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TaldatiaObjectAction
    {
        /// <summary>
        /// These defaults only fill the properties. AddObjectAction returns TaldatiaUndo.None
        /// without reading the action, so none of it is ever used.
        /// </summary>
        public TaldatiaObjectAction(string objectName, Vector3 stand, string hintKey)
        {
            ObjectName = objectName;
            Stand = stand;
            HintKey = hintKey;
            Facing = Direction.Center;
            Animation = AnimationState.TileSelected;
            GameMinutes = 10;
        }

        public string ObjectName { get; }
        public Vector3 Stand { get; }
        public string HintKey { get; }
        public Direction Facing { get; set; }
        public AnimationState Animation { get; set; }
        public double GameMinutes { get; set; }
        public Func<bool> CanPerform { get; set; }
        public Action OnStarted { get; set; }
        public Action OnFinished { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// Holds a character still while they talk with the player, pausing their walk, holding their
/// animation and turning them to the player, and puts them back afterwards.
/// </summary>
internal static class TaldatiaNpcTalk
{
    /// <summary>One talk a character is held in.</summary>
    private sealed class Talk : IDisposable
    {
        /// <summary>The animation trigger the character had, set while one of ours is holding them.</summary>
        private string _animation;
        private NPCPointOfInterestAnimationData _animationData;

        /// <summary>The point the character was at when the animation was held.</summary>
        private string _point;

        private readonly System.IDisposable _pause;
        private readonly bool _stoppedWalk;
        private readonly bool _turnBack;
        private readonly UnityEngine.Vector2 _direction;
        private bool _ended;

        public Talk(WgoData npc, bool ours)
        {
            Npc = npc;
            _direction = npc.MovableDirection;
            bool walking;
            IEnumerable<TaldatiaNpc> stoppers;

            var movement = npc.MovementComponent;
            walking = movement != null && movement.IsMoving;
            stoppers = StoppersOf(npc);
            // Only our talk with a standing character turns it back afterwards; a walking one has
            // no facing to return to.
            _turnBack = ours && !walking;

            // The game's own talk only holds characters a mod is running.
            if (!ours && !stoppers.Any()) { return; }

            _pause = TaldatiaWalkPause.Hold(npc);
            // Only our talk holds the animation; the game's own talk handles its animations.
            if (ours) { TaldatiaSafe.Run(() => HoldAnimation(npc), $"{nameof(TaldatiaNpcTalk)}|Stopping {npc.id}'s animation for the conversation"); }

            if (ours || walking) { TaldatiaSafe.Run(() => TurnToPlayer(npc), $"{nameof(TaldatiaNpcTalk)}|Turning {npc.id} toward the player"); }

            _stoppedWalk = walking;
            if (walking)
            {
                foreach (var stopper in stoppers) { stopper.Log("stopped for the conversation"); }
            }
        }

        public WgoData Npc { get; }

        public void Dispose()
        {
            if (_ended) { return; }
            _ended = true;

            // Removed from the list before putting back, so a talk that throws while putting back
            // still ends.
            _talks.Remove(this);
            if (_gameTalk == this) { _gameTalk = null; }
            TaldatiaSafe.Run(PutBack, $"{nameof(TaldatiaNpcTalk)}|Putting {Npc.id} back after a talk");
        }

        /// <summary>Turns the character to face the player.</summary>
        private static void TurnToPlayer(WgoData npc)
        {
            var toPlayer = TaldatiaPlayer.Position - npc.Position;
            // Standing on the player gives no direction, so the facing is kept.
            if (toPlayer.x == 0f && toPlayer.z == 0f) { return; }
            npc.MovableDirection = new UnityEngine.Vector2(toPlayer.x, toPlayer.z);
        }

        /// <summary>
        /// Holds the character's custom animation: remembers its trigger and the animation data saved
        /// for the character, removes that data and sends the animator back to idle.
        /// </summary>
        private void HoldAnimation(WgoData npc)
        {
            var trigger = _customTrigger(npc);
            if (string.IsNullOrEmpty(trigger)) { return; }

            _animation = trigger;
            _point = npc.occupiedPointOfInterest;
            var save = MainGame.Instance.GameSave.npcLifeSimulatorData;
            _animationData = save.AnimationDatas.Find(data => data.WgoId.Guid == npc.UniqueId.Guid);
            // The saved data is removed as well as the trigger, so the game doesn't set the
            // animation again during the talk.
            if (_animationData != null) { save.TryRemoveAnimationData(npc.UniqueId); }
            npc.SetCustomAnimationTrigger("");
            npc.SetTriggerToAnimator(AnimationComponentBase.RESET_TO_IDLE_TRIGGER);
        }

        /// <summary>
        /// Gives the held animation back, only when the character is still at the same point, standing,
        /// and has no other animation trigger set.
        /// </summary>
        private void RestoreAnimation()
        {
            if (_animation == null || !TaldatiaGame.IsInGame) { return; }
            // A character moved to another point or walking off keeps whatever the game gave it.
            if (Npc.occupiedPointOfInterest != _point) { return; }
            var movement = Npc.MovementComponent;
            if (movement != null && movement.IsMoving) { return; }

            // A trigger set during the talk wins over the held one.
            if (!string.IsNullOrEmpty(_customTrigger(Npc))) { return; }

            // Puts the saved animation data back when there was some, otherwise sets the trigger directly.
            if (_animationData != null) { MainGame.Instance.GameSave.npcLifeSimulatorData.AddAnimationData(_animationData); }
            else { Npc.SetCustomAnimationTrigger(_animation); Npc.SetTriggerToAnimator(_animation); }
        }

        private void PutBack()
        {
            // No pause means the talk held nothing, so there is nothing to put back.
            if (_pause == null) { return; }

            TaldatiaSafe.Run(RestoreAnimation, $"{nameof(TaldatiaNpcTalk)}|Giving {Npc.id} their animation back");

            // The animation is given back before the walk resumes, since restoring needs the
            // character still standing.
            _pause.Dispose();
            if (_stoppedWalk)
            {
                foreach (var stopper in StoppersOf(Npc)) { stopper.Log("the conversation ended"); }
            }

            // A character that was standing is turned back the way it faced, unless it is moving by now.
            if (_turnBack && TaldatiaGame.IsInGame)
            {
                var movement = Npc.MovementComponent;
                if (movement == null || !movement.IsMoving) { Npc.MovableDirection = _direction; }
            }
        }
    }

    private static readonly AccessTools.FieldRef<WgoData, string> _customTrigger = AccessTools.FieldRefAccess<WgoData, string>("customAnimationTrigger");
    private static readonly List<TaldatiaNpc> _stoppers = new();
    private static readonly List<Talk> _talks = new();
    private static Talk _gameTalk;
    private static readonly TaldatiaTalkWatch _gameWatch = new();

    /// <summary>The character of the latest talk, null while no one talks.</summary>
    internal static WgoData Partner => _talks.Count > 0 ? _talks[^1].Npc : null;

    /// <summary>
    /// A number counted up each time a talk starts while none is going on, so one that has ended is
    /// told from a new one.
    /// </summary>
    internal static int Session { get; private set; }

    /// <summary>Whether a talk with the character is going on.</summary>
    internal static bool IsTalkingTo(WgoData npc)
    {
        foreach (var talk in _talks)
        {
            // Compared by id and not by object, so a character's talk is found through any of its
            // data objects.
            if (talk.Npc.UniqueId == npc.UniqueId) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Registers a character a mod is running, so a talk with them holds them; disposing the result
    /// takes them off again.
    /// </summary>
    internal static IDisposable StopWhileTalking(TaldatiaNpc npc)
    {
        _stoppers.Add(npc);
        // Removes one registration only, so the same NPC registered twice stays registered once.
        return new TaldatiaUndo(() => _stoppers.Remove(npc));
    }

    /// <summary>Marks a talk of ours with a character, ended by disposing it.</summary>
    internal static IDisposable Begin(WgoData npc) => Start(npc, true);

    /// <summary>
    /// The game's own conversation with a character starting, or going on. It ends once
    /// <see cref="Tick"/> sees it over.
    /// </summary>
    internal static void GameTalkStarted(WgoData npc)
    {
        // Each call is a frame of the talk going on, so the watch starts again and the talk isn't
        // ended early.
        _gameWatch.Restart();

        // The same character again keeps its talk, so its walk isn't paused a second time.
        if (_gameTalk?.Npc.UniqueId == npc.UniqueId) { return; }

        // The talk with a previous character ends before one with the new character starts.
        _gameTalk?.Dispose();
        _gameTalk = Start(npc, false);
    }

    /// <summary>
    /// Ends the game's own talk once the watch says it's over.
    /// </summary>
    internal static void Tick()
    {
        var talk = _gameTalk;
        // Asked once a frame, so the grace counts frames.
        if (talk == null || !_gameWatch.Ended(TaldatiaPlayerControl.IsTakenByGame())) { return; }

        _gameTalk = null;
        talk.Dispose();
    }

    /// <summary>For a new game.</summary>
    internal static void Reset()
    {
        // Talks are dropped without being disposed, since a new game has nothing to put back.
        _talks.Clear();
        _gameTalk = null;
        _gameWatch.Restart();
    }

    private static Talk Start(WgoData npc, bool ours)
    {
        // The session counts up only when no talk is open, so talks that overlap share one number.
        if (_talks.Count == 0) { Session++; }

        var talk = new Talk(npc, ours);
        _talks.Add(talk);
        return talk;
    }

    private static IEnumerable<TaldatiaNpc> StoppersOf(WgoData npc)
    {
        // A copy, since the list can change while it's gone through.
        return _stoppers.Where(stopper => !stopper.IsGone && stopper.Data.UniqueId == npc.UniqueId).ToList();
    }
}

/// <summary>
/// Watches for the game's own talk with a character to be over. While the game has not taken
/// the player, up to <see cref="GraceFrames"/> frames are waited; once it has taken the player
/// and let go again, the talk is over at once.
/// </summary>
internal sealed class TaldatiaTalkWatch
{
    /// <summary>Frames waited while the game hasn't taken the player yet.</summary>
    internal const int GraceFrames = 10;

    private bool _hadPlayer;
    private int _frames;

    /// <summary>Starts watching again from nothing.</summary>
    internal void Restart()
    {
        _hadPlayer = false;
        _frames = 0;
    }

    /// <summary>
    /// True once the game's own talk is over, asked once a frame.
    /// </summary>
    internal bool Ended(bool gameHasPlayer)
    {
        if (gameHasPlayer)
        {
            _hadPlayer = true;
            return false;
        }

        // Without the player ever taken, the talk ends after 10 frames of this.
        if (!_hadPlayer) { return ++_frames >= GraceFrames; }
        // Once the game has taken and let go of the player, the talk ends on the first frame
        // without it.
        return true;
    }
}

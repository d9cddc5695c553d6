namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>Runs one NPC through the day's blocks.</summary>
    public sealed class TaldatiaNpcSchedule : IDisposable
    {
        /// <summary>
        /// Every live schedule, so IsScheduled can tell whether another one still drives the same
        /// save's NPC. Entries leave only in Dispose.
        /// </summary>
        static readonly List<TaldatiaNpcSchedule> _active = new List<TaldatiaNpcSchedule>();
        readonly TaldatiaPluginNpcs _npcs;
        readonly TaldatiaFrameworkPlugin _owner;
        readonly TaldatiaNpcDay _day;
        readonly string _npcId;
        readonly List<TaldatiaNpcBlock> _blocks;
        readonly float[] _starts;
        readonly TaldatiaRoutine<TaldatiaNpcRun> _routine = new TaldatiaRoutine<TaldatiaNpcRun>();
        readonly List<IDisposable> _subscriptions = new List<IDisposable>();
        IDisposable _talk;
        TaldatiaNpcRun _run;
        int _current = -1;
        bool _inScene;
        string _leftToGame;
        bool _leftToRun;
        bool _rejoin;
        double _leftAt;
        string _conditionName;
        bool _gated;
        bool _waitingForStart;
        bool _warnedUnknownNpc;
        bool _disposed;
        readonly TaldatiaTripClaim _tripClaim = new TaldatiaTripClaim();

        /// <summary>
        /// Made through <see cref="TaldatiaPluginNpcs.Schedule(string,TaldatiaNpcDay)"/>.
        /// </summary>
        internal TaldatiaNpcSchedule(
            TaldatiaPluginNpcs npcs,
            TaldatiaFrameworkPlugin owner,
            string npcId,
            TaldatiaNpcDay day)
        {
            // Checked before anything else, because BlockAt and the wrap to the next block's start
            // both index _starts, which must not be empty.
            if (day.Blocks.Count == 0)
            {
                throw new ArgumentException("A day needs at least one block.", nameof(day));
            }

            this._npcs = npcs;
            this._owner = owner;
            this._day = day;
            this._npcId = npcId;
            // Sorted by start so _starts is ascending for BlockAt. OrderBy is stable, so blocks
            // with equal starts keep their given order.
            this._blocks = day.Blocks.OrderBy(block => block.Start).ToList();
            // Parallel to _blocks: index i in _starts is the start of block i.
            this._starts = this._blocks.Select(block => block.Start).ToArray();
            this._routine.Log = line => this.Npc?.Log(line);
            this._routine.Failed = line => owner.PluginLogger.LogError(nameof(TaldatiaNpcSchedule) + "|" + npcId + ": " + line);

            // Remember what a trip put down, so that a block ending then takes it back even when the
            // trip ended at a different spot, and an unfinished trip cannot lose what the block claimed.
            this._routine.StepStarting = () => this._tripClaim.Begin(this.Npc?.ClaimedPoint);
            this._routine.TripEnded = () =>
            {
                if (this.Npc is { } npc && this._tripClaim.ShouldRelease(npc.ClaimedPoint))
                {
                    npc.ReleaseClaim();
                }
            };

            // Real-seconds waits read this clock, and it is not affected by Time.timeScale.
            this._routine.RealClock = () => Time.realtimeSinceStartupAsDouble;

            this._subscriptions.Add(owner.Events.Update(this.Tick));
            this._subscriptions.Add(owner.Events.SaveClosed(this.Reset));

            // A plugin loaded later may send the NPC somewhere through the game's own spot handling.
            this._subscriptions.Add(TaldatiaGameMoves.Add(() => this.Npc?.Data, this.LeaveToGame));
            _active.Add(this);
        }

        /// <summary>Whether another schedule still runs this save's NPC.</summary>
        internal static bool IsScheduled(WgoData data, TaldatiaNpcSchedule except = null)
        {
            // Matches by the save's data, so separate handles for one NPC still count. A schedule
            // with no live NPC never matches.
            return _active.Any(schedule => schedule != except && schedule.Npc?.Data == data);
        }

        TaldatiaNpc Npc
        {
            get
            {
                var npc = this._run?.Npc;
                // A gone NPC reads as none, so Tick binds again as if nothing was bound yet.
                return npc == null || npc.IsGone ? null : npc;
            }
        }

        /// <summary>
        /// -1 means no block entered yet, either after construction or after Reset.
        /// </summary>
        TaldatiaNpcBlock Block => this._current < 0 ? null : this._blocks[this._current];

        public string Describe()
        {
            if (this._disposed)
            {
                return this._npcId + ": schedule ended.";
            }

            if (this._gated)
            {
                return this._npcId + ": waiting for the day's check.";
            }

            if (this._waitingForStart)
            {
                return this._npcId + ": waiting for them to stand on " + this._day.StartPoint
                    + " before the day starts.";
            }

            if (this.Block is not { } block)
            {
                return this._npcId + ": not running" + (TaldatiaGame.IsInGame ? ", not in the world" : "") + ".";
            }

            if (this._leftToRun)
            {
                return this._npcId + ": left to a plugin's run until it ends.";
            }

            if (this._leftToGame is { } goneFor)
            {
                return this._npcId + ": left to the game since " + goneFor
                    + ", until a later block starts" + this.ResumeNote() + ".";
            }

            var waitLeft = this._routine.WaitLeft(TaldatiaClock.Minutes);
            var status = this._inScene ? "held for a story scene"
                : this._routine.IsWaitingForArrival ? "walking (" + this._routine.Step + ")"
                : waitLeft > 0 ? string.Format("waiting, {0:0} game minutes left ({1})", waitLeft, this._routine.Step)
                : this._routine.IsActive ? this._routine.Step : "done for this block";
            return string.Format("{0}: block {1} from {2:0.00}, {3}.", this._npcId, block.Name, block.Start, status);
        }

        public void Dispose()
        {
            if (this._disposed)
            {
                return;
            }

            // Taken before Reset, which clears _run and with it the way to reach the NPC.
            var npc = this.Npc;
            this.Reset();
            this._disposed = true;
            _active.Remove(this);
            foreach (var subscription in this._subscriptions)
            {
                subscription.Dispose();
            }

            this._subscriptions.Clear();

            // A handle made after this one may already hold the NPC again while this one finishes.
            npc?.PutBackIfFree(this);
        }

        void Tick()
        {
            if (this._disposed || !TaldatiaGame.IsInGame)
            {
                return;
            }

            // The day does not run at all until its check lets it, and puts down what it used to do.
            if (!this.ConditionHolds())
            {
                if (!this._gated)
                {
                    this.Log("the day's check is false, leaving them alone");
                    var held = this.Npc;
                    this.Reset();
                    held?.PutBackIfFree(this);
                    this._gated = true;
                }

                return;
            }

            if (this._gated)
            {
                this._gated = false;
                this.Log("the day's check is true, the day starts");
            }

            var npc = this.Npc ?? this.Bind();
            if (npc == null)
            {
                return;
            }

            var dayTime = TaldatiaClock.TimeOfDay;
            // With three blocks at index 2, the next start wraps to index 0, the first block's
            // start.
            var index = TaldatiaDayPlan.BlockAt(this._starts, dayTime);

            // Someone visiting may wait this much, so the day takes them back in time.
            npc.NextBlockStart = this._starts[(index + 1) % this._starts.Length];

            var talking = TaldatiaNpcTalk.IsTalkingTo(npc.Data);
            var inScene = TaldatiaStoryScene.IsRunning;
            var inRun = TaldatiaNpcCommand.IsRunning(npc.Data);

            // A plugin's run has the NPC; the day waits behind it rather than fighting it for them.
            if (inRun && this._leftToGame == null)
            {
                this.LeaveToRun(npc);
            }

            // Fires on the first tick after the run ends. It clears _leftToGame too, so the day
            // goes on in this same tick unless the game took them during the run.
            if (this._leftToRun && !inRun)
            {
                this.TakeBackFromRun(npc);
            }

            // Nothing of the day runs while they are left to the game. Taking back is tried only
            // when no scene, talk or run holds them.
            if (this._leftToGame != null)
            {
                if (!inScene && !talking && !inRun)
                {
                    this.TryTakeBack(npc, index);
                }

                return;
            }

            // At the top of the day, wait until the NPC is standing where the day says they must start.
            if (!this.ReadyToStart(npc))
            {
                return;
            }

            // Reacts only when the scene state changes, so resuming happens once, when the scene
            // ends.
            if (inScene != this._inScene)
            {
                this._inScene = inScene;
                if (!inScene)
                {
                    npc.ResumeAfterScene();
                }
            }

            // Runs every tick while a scene runs. Otherwise a block is joined late on a rejoin, on
            // the first block, or after skipping one. With 4 blocks, moving from 3 to 0 is on
            // time, but moving from 1 to 3 is late.
            if (inScene)
            {
                npc.PauseForScene();
            }
            else if ((index != this._current || this._rejoin) && !this._routine.InTrip)
            {
                // A trip under way finishes first, even if the block changed under it.
                this.Enter(npc, index, this._rejoin || this._current < 0 || index != (this._current + 1) % this._blocks.Count);
            }

            // Leaving a block lets its pacing step notice, even mid-trip, without disturbing the wait.
            this._run.BlockDue = !(index == this._current);
            // The routine ticks even while held by a scene or talk, and the last argument tells it
            // so.
            this._routine.Tick(this._run, TaldatiaClock.Minutes, npc.IsWalking, inScene || talking);
        }

        /// <summary>
        /// Waits at the day's start point until the NPC is on it, for as long as it takes. False while
        /// waiting. A day without a start point, or one already running, goes on at once.
        /// </summary>
        bool ReadyToStart(TaldatiaNpc npc)
        {
            if (this._current >= 0 || this._day.StartPoint is not { } point)
            {
                return true;
            }

            if (npc.IsOn(point))
            {
                this._waitingForStart = false;
                return true;
            }

            if (!this._waitingForStart)
            {
                this._waitingForStart = true;
                npc.Log("waiting for them to stand on " + point + " before the day starts");
            }

            return false;
        }

        bool ConditionHolds()
        {
            if (this._day.Condition is not { } condition)
            {
                return true;
            }

            // Built once on first use, and used as the name Check logs under.
            this._conditionName ??= nameof(TaldatiaNpcSchedule) + "|" + TaldatiaSafe.Describe(condition);
            return TaldatiaSafe.Check(condition, this._owner.PluginLogger, this._conditionName);
        }

        TaldatiaNpc Bind()
        {
            var npc = this._npcs.Find(this._npcId);
            if (npc == null)
            {
                // Warns once, and only when the game has no definition for the id. An id the game
                // knows but that is not in the world yet stays silent and is retried each tick.
                if (!this._warnedUnknownNpc && TaldatiaGame.IsInGame && GameBalance.Me.GetDataOrNull<WGODef>(this._npcId) == null)
                {
                    this._warnedUnknownNpc = true;
                    this._owner.PluginLogger.LogWarning(nameof(TaldatiaNpcSchedule) + "|The game has no NPC '"
                        + this._npcId + "', so the schedule waits for one that never comes.");
                }

                return null;
            }

            // Reset first, so the old run's claim, scene pause and talk hook are let go before a
            // new run starts.
            this.Reset();
            npc.LogWhen = () => this._day.Logged;
            npc.Doorways = this._day.Doorways;
            this._run = new TaldatiaNpcRun(npc);
            // Kept so Reset can dispose it.
            this._talk = TaldatiaNpcTalk.StopWhileTalking(npc);

            // Spots claimed on a visit that never finished would look taken for good.
            var freed = TaldatiaNpcs.ReleaseLeftoverClaims(npc.Data);
            if (freed > 0)
            {
                npc.Log(string.Format("freed {0} spot(s) still marked as taken by them in the save", freed));
            }

            return npc;
        }

        void Enter(TaldatiaNpc npc, int index, bool late)
        {
            var block = this._blocks[index];
            // Set before the routine starts, so Tick sees this block as current and BlockDue stays
            // false.
            this._current = index;
            // Ends the forced re-entry that a plugin's run left behind.
            this._rejoin = false;

            npc.Origin = block.OriginPoint;

            // Any spot from the block before lets go first, since that trip was cut short.
            npc.ReleaseClaim();
            npc.StopWalking();

            npc.Log("block " + block.Name + ", " + (late ? "joined late" : "starting on time"));
            // A late join uses LateSteps instead of IntroSteps. The loop steps are handed over
            // either way.
            this._routine.Start(late ? block.LateSteps.Steps : block.IntroSteps.Steps, block.LoopSteps.Steps);
        }

        void LeaveToGame(string what, bool gameWalks)
        {
            // Left behind a plugin's run, the day still waits to take them back at a later block start.
            // It says so only once, every tick after would drown the log.
            if (this._leftToRun && this.Npc is { } waiting)
            {
                this._leftToRun = false;
                this._leftToGame = what;
                // _leftAt is the moment TryTakeBack measures later block starts from.
                this._leftAt = TaldatiaClock.Minutes;
                waiting.Log(what + " during a plugin's run, so the day waits for a later block start after it"
                    + this.ResumeNote());
                return;
            }

            // Only the first move while the day runs counts. Later ones are ignored until the day
            // takes them back.
            if (this._leftToGame != null || this.Npc is not { } npc)
            {
                return;
            }

            this._leftToGame = what;
            this._leftAt = TaldatiaClock.Minutes;
            this._inScene = false;

            // The game now drives them, so their spot and the routine's steps are dropped and
            // neither holds on meanwhile.
            npc.LetGo(gameWalks);
            npc.ReleaseClaim();
            this._routine.Stop();
            npc.Log(what + ", so the day leaves them to the game until a later block starts" + this.ResumeNote());
        }

        void LeaveToRun(TaldatiaNpc npc)
        {
            // Setting _leftToGame makes Tick skip the day, until TakeBackFromRun clears it.
            this._leftToGame = "a plugin's run took them";
            this._leftToRun = true;
            this._leftAt = TaldatiaClock.Minutes;
            // Undone here because _inScene is cleared below, and Tick would otherwise never resume
            // them.
            if (this._inScene)
            {
                npc.ResumeAfterScene();
            }

            this._inScene = false;
            npc.ReleaseClaim();
            this._routine.Stop();
            npc.Log(this._leftToGame + ", so the day leaves them to it until it ends");
        }

        /// <summary>A block may be skipped while a run has the NPC. It starts again with coming back.</summary>
        void TakeBackFromRun(TaldatiaNpc npc)
        {
            this._leftToRun = false;
            this._leftToGame = null;

            // Midway through a block, entering it again starts its spread over and puts them off the
            // spot again. They go where the plan says instead, like any caught-up start.
            this._rejoin = this._current >= 0;
            npc.Log(this._rejoin
                ? "the plugin's run ended, the day takes them back"
                : "the plugin's run ended, the day takes them back once it may start");
        }

        void TryTakeBack(TaldatiaNpc npc, int index)
        {
            // _leftAt goes by ref, so the plan may move it.
            if (!TaldatiaDayPlan.IsTakeBackDue(this._starts, TaldatiaClock.Day, TaldatiaClock.TimeOfDay, ref this._leftAt))
            {
                return;
            }

            var block = this._blocks[index];
            // If the day never started, _current stays -1 and Tick starts it through ReadyToStart
            // as usual.
            var wasRunning = this._current >= 0;
            if (wasRunning)
            {
                this._current = index;
            }

            if (this._day.ResumePoint is { } point && !npc.IsOn(point))
            {
                // The game's handling cannot be undone from here, so the day waits for a later
                // block start with them standing where the day continues.
                npc.Log("block " + block.Name + " started but they are not on " + point + ", still left to the game");
                return;
            }

            this._leftToGame = null;
            if (!wasRunning)
            {
                npc.Log("block " + block.Name + " started, the day takes them back once it may start");
                return;
            }

            npc.Log("block " + block.Name + " started, the day takes them back");
            // Coming back from the game always joins late.
            this.Enter(npc, index, true);
        }

        string ResumeNote() => this._day.ResumePoint is { } point ? " with them on " + point : "";

        void Log(string line)
        {
            if (this._day.Logged)
            {
                this._owner.PluginLogger.LogDebug(string.Format(
                    "day {0} {1} {2}: {3}", TaldatiaClock.Day, TaldatiaClock.TimeText, this._npcId, line));
            }
        }

        /// <summary>
        /// Puts back everything the day holds, but keeps subscriptions, _gated, _disposed and the
        /// unknown-NPC warning. That way the schedule starts over from binding, as it does when a
        /// save closes.
        /// </summary>
        void Reset()
        {
            // A walk the routine is waiting on stops with it.
            if (this._routine.IsWaitingForArrival)
            {
                // Only a walk the routine started is stopped, not one the game or a plugin
                // started.
                this.Npc?.StopOwnWalk();
            }

            if (this._inScene)
            {
                this.Npc?.ResumeAfterScene();
            }

            // Goes through _run rather than Npc, so the claim is let go even when the NPC is gone.
            this._run?.Npc.ReleaseClaim();
            if (this.Npc is { } npc)
            {
                npc.NextBlockStart = null;
            }

            this._routine.Stop();
            this._talk?.Dispose();
            this._talk = null;
            // -1 makes the next Enter a late join and has ReadyToStart wait for the start point
            // again.
            this._current = -1;
            this._inScene = false;
            this._leftToGame = null;
            this._leftToRun = false;
            this._rejoin = false;
            this._waitingForStart = false;
            this._run = null;
        }
    }
}

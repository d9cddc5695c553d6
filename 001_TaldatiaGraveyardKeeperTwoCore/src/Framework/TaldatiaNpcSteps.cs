namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Builds a sequence of things one NPC does, run by <see cref="TaldatiaNpcSchedule"/>. Walking takes over
    /// until the NPC stands on the target spot; everything else happens on the spot.
    /// </summary>
    public sealed class TaldatiaNpcSteps
    {
        /// <summary>
        /// Walking between two points, where the game's path data carries the NPC. Use it for points the
        /// game lays out itself; use <see cref="WalkNavmesh(string)"/> for spots between points.
        /// </summary>
        public TaldatiaNpcSteps Walk(string pointId) =>
            this.Add("walk to " + pointId, run => WalkStep(run, pointId, TaldatiaWalk.Paths));

        /// <summary>Walking on the navmesh straight to a point, around obstacles.</summary>
        public TaldatiaNpcSteps WalkNavmesh(string pointId) =>
            this.Add("navmesh walk to " + pointId, run => WalkStep(run, pointId, TaldatiaWalk.Navmesh));

        /// <summary>Walking on the navmesh to a spot by its position.</summary>
        public TaldatiaNpcSteps WalkNavmesh(float x, float z) =>
            this.Add($"navmesh walk to ({x:0.00}, {z:0.00})",
                run => TaldatiaStepResult<TaldatiaNpcRun>.WalkThen(
                    arrived => run.Npc.WalkToSpot(x, z, arrived, arrived, straight: false)));

        /// <summary>
        /// Walking in a straight line to a spot by its position. On ground the game allows. Use
        /// <see cref="WalkNavmesh(float,float)"/> elsewhere.
        /// </summary>
        public TaldatiaNpcSteps WalkStraight(float x, float z) =>
            this.Add($"straight walk to ({x:0.00}, {z:0.00})",
                run => TaldatiaStepResult<TaldatiaNpcRun>.WalkThen(
                    arrived => run.Npc.WalkToSpot(x, z, arrived, arrived, straight: true)));

        /// <summary>
        /// Walking along the corners of a route a plugin planned with <see cref="TaldatiaPlannedRoute"/>.
        /// </summary>
        public TaldatiaNpcSteps WalkStraight(IReadOnlyList<Vector3> corners) =>
            this.Add($"straight walk through {corners.Count} corner(s)", run =>
            {
                // Without planned routes, each corner becomes its own straight walk.
                if (!TaldatiaPlannedRoute.IsAvailable)
                {
                    // Built when the step runs, so IsAvailable is checked at that moment rather
                    // than when the steps are written.
                    var walks = corners.Aggregate(new TaldatiaNpcSteps(),
                        (steps, corner) => steps.WalkStraight(corner.x, corner.z));
                    // Each corner becomes a straight walk step of its own.
                    return TaldatiaStepResult<TaldatiaNpcRun>.Insert(walks.Steps);
                }

                return TaldatiaStepResult<TaldatiaNpcRun>.WalkThen(
                    arrived => run.Npc.WalkThroughSpots(corners, arrived, arrived));
            });

        /// <summary>Waiting, in game minutes, so the pace matches how long things take to see.</summary>
        public TaldatiaNpcSteps WaitGameMinutes(float minutes) =>
            this.WaitGameMinutes(minutes, minutes);

        /// <summary>
        /// Picks a random length from shortest up to longest. For example, 10 and 30 give 10 + r ×
        /// 20 with r in [0, 1). A longest below shortest gives exactly shortest.
        /// </summary>
        public TaldatiaNpcSteps WaitGameMinutes(float shortest, float longest)
        {
            var text = shortest == longest
                ? $"wait {shortest:0} minutes"
                : $"wait {shortest:0} to {longest:0} minutes";
            return this.Add(text, run =>
            {
                // The wait is dropped whenever PointTaken holds.
                if (run.Npc.PointTaken)
                {
                    run.Npc.Log("skipping the wait, the point was taken");
                    return TaldatiaStepResult<TaldatiaNpcRun>.Next;
                }

                return TaldatiaStepResult<TaldatiaNpcRun>.Wait(
                    shortest + (run.Random.NextDouble() * Math.Max(0f, longest - shortest)));
            });
        }

        /// <summary>
        /// Waits in real seconds, for the NPC's own behavior rather than the pace the day keeps.
        /// </summary>
        public TaldatiaNpcSteps WaitRealSeconds(float seconds) =>
            this.Add($"wait {seconds:0.#} real seconds", _ => TaldatiaStepResult<TaldatiaNpcRun>.WaitReal(seconds));

        public TaldatiaNpcSteps Face(Direction direction) =>
            this.Run($"face {direction}", npc => npc.Face(direction));

        /// <summary>Turns to face a place from where the NPC stands.</summary>
        public TaldatiaNpcSteps Face(Vector3 point) =>
            this.Run($"face ({point.x:0.00}, {point.z:0.00})", npc => npc.Face(point));

        public TaldatiaNpcSteps Animate(string trigger) =>
            this.Run("animate " + trigger, npc => npc.Animate(trigger));

        public TaldatiaNpcSteps Teleport(string pointId) =>
            this.Run("teleport to " + pointId, npc => npc.Teleport(pointId));

        public TaldatiaNpcSteps Teleport(Vector3 position) =>
            this.Run($"teleport to ({position.x:0.00}, {position.z:0.00})", npc => npc.Teleport(position));

        public TaldatiaNpcSteps FireEvent(string eventName) =>
            this.Add("event " + eventName, run =>
            {
                run.Npc.FireEvent(eventName);
                // Goes on once the NPC is idle, waiting at most Longest, which is 180 game
                // minutes.
                return TaldatiaStepResult<TaldatiaNpcRun>.UntilIdle(Longest);
            });

        /// <summary>The longest an event's step waits for the NPC to go idle, in game minutes.</summary>
        const float Longest = 180f;

        public TaldatiaNpcSteps RunCode(Action<TaldatiaNpc> action) => this.Run("run code", action);

        /// <summary>Picks what to do when the block reaches this point, from the NPC and the time.</summary>
        public TaldatiaNpcSteps Decide(Func<TaldatiaNpc, TaldatiaNpcSteps> decide) =>
            this.Add("decide", run =>
            {
                // A null answer, an empty answer or a decide that threw all go on to the next
                // step.
                TaldatiaNpcSteps chosen = null;
                run.Npc.RunSafely(() => chosen = decide(run.Npc), decide);
                return chosen != null && chosen.Count > 0
                    ? TaldatiaStepResult<TaldatiaNpcRun>.Insert(chosen.Steps)
                    : TaldatiaStepResult<TaldatiaNpcRun>.Next;
            });

        /// <summary>
        /// Picks a trip and runs its leave and body steps, then picks the next trip from the one just
        /// finished and runs its body, until the pick gives nothing or the block is due; then the last
        /// trip's return steps run.
        /// </summary>
        public TaldatiaNpcSteps ChainTrips(Func<TaldatiaNpc, TaldatiaNpcTrip, TaldatiaNpcTrip> pick)
        {
            return this.Add("pick a trip", run =>
            {
                // The first pick gets null as the finished trip. Later picks get the trip just
                // done.
                var first = Pick(run, pick, null);
                // Leave steps run only for the chain's first trip. Chained trips run just their
                // body.
                return first == null
                    ? TaldatiaStepResult<TaldatiaNpcRun>.Next
                    : TaldatiaStepResult<TaldatiaNpcRun>.Insert(
                        first.LeaveSteps.Steps.Concat(first.BodySteps.Steps)
                            .Append(NextTrip(pick, first))
                            .ToArray());
            });
        }

        /// <summary>Walks to one free point of the given points, claiming it.</summary>
        public TaldatiaNpcSteps GoToFreePoint(IReadOnlyList<string> points, bool teleport = false) =>
            this.Add($"go to a free point of {points.Count}", run => ClaimAndWalk(run, points, teleport));

        /// <summary>Walks to one free point named in a group category, such as a graveyard's spots.</summary>
        public TaldatiaNpcSteps GoToFreePoint(string groupId, string prefix = null, bool teleport = false) =>
            this.Add("go to a free point in " + groupId, run =>
            {
                var points = TaldatiaNpcs.GroupPoints(groupId, prefix);
                return points.Count > 0
                    ? ClaimAndWalk(run, points, teleport)
                    : Nothing(run, "the game's " + groupId + " group has no " + prefix + " points");
            });

        static TaldatiaRoutineStep<TaldatiaNpcRun> NextTrip(
            Func<TaldatiaNpc, TaldatiaNpcTrip, TaldatiaNpcTrip> pick,
            TaldatiaNpcTrip finished)
        {
            return new TaldatiaRoutineStep<TaldatiaNpcRun>("pick a next trip", run =>
            {
                // Once the block is due, no further pick is made, so the chain ends with this
                // trip's return.
                var trip = run.BlockDue ? null : Pick(run, pick, finished);
                if (trip == null)
                {
                    // Only the last trip's return steps ever run. Earlier trips' returns are
                    // skipped.
                    return TaldatiaStepResult<TaldatiaNpcRun>.Insert(finished.ReturnSteps.Steps);
                }

                run.Npc.Log("chains on to the next trip");
                // Each trip appends a fresh picking step, so trips are chosen one at a time, never
                // all up front.
                return TaldatiaStepResult<TaldatiaNpcRun>.Insert(
                    trip.BodySteps.Steps.Append(NextTrip(pick, trip)).ToArray());
            });
        }

        /// <summary>The pick's answer, or nothing if the pick failed, already logged by RunSafely.</summary>
        static TaldatiaNpcTrip Pick(
            TaldatiaNpcRun run,
            Func<TaldatiaNpc, TaldatiaNpcTrip, TaldatiaNpcTrip> pick,
            TaldatiaNpcTrip finished)
        {
            TaldatiaNpcTrip picked = null;
            run.Npc.RunSafely(() => picked = pick(run.Npc, finished), pick);
            return picked;
        }

        /// <summary>Claims a spot nobody else holds and walks there, or stays put when all are taken.</summary>
        static TaldatiaStepResult<TaldatiaNpcRun> ClaimAndWalk(
            TaldatiaNpcRun run,
            IReadOnlyList<string> points,
            bool teleport)
        {
            var npc = run.Npc;
            // Filtered when the step runs, so a point freed since the steps were built counts.
            var free = points.Where(npc.IsFree).ToList();
            if (free.Count == 0)
            {
                if (npc.LogSteps)
                {
                    npc.Log("no free point, staying put: " + string.Join(", ", points.Select(id => id + " (" + npc.BlockedReason(id) + ")")));
                }

                return TaldatiaStepResult<TaldatiaNpcRun>.Next;
            }

            // Even odds among the free points, from the run's Random.
            var point = free[run.Random.Next(free.Count)];
            // Claimed before the walk starts, not on arrival.
            npc.Claim(point);
            if (teleport)
            {
                // Teleporting ends the step at once, with no walk to wait for.
                npc.Teleport(point);
                return TaldatiaStepResult<TaldatiaNpcRun>.Next;
            }

            return TaldatiaStepResult<TaldatiaNpcRun>.WalkThen(arrived => npc.WalkTo(point, TaldatiaWalk.Paths, arrived, arrived));
        }

        /// <summary>
        /// Plain actions never wait. The step always goes on, even when the action threw.
        /// </summary>
        TaldatiaNpcSteps Run(string text, Action<TaldatiaNpc> action) => this.Add(text, run => { run.Npc.RunSafely(() => action(run.Npc), action); return TaldatiaStepResult<TaldatiaNpcRun>.Next; });

        TaldatiaNpcSteps Add(string text, Func<TaldatiaNpcRun, TaldatiaStepResult<TaldatiaNpcRun>> run)
        {
            // Returns this so calls can be chained.
            this.Steps.Add(new TaldatiaRoutineStep<TaldatiaNpcRun>(text, run));
            return this;
        }

        static TaldatiaStepResult<TaldatiaNpcRun> Nothing(TaldatiaNpcRun run, string message)
        {
            run.Npc.Log(message + ", staying put");
            return TaldatiaStepResult<TaldatiaNpcRun>.Next;
        }

        static TaldatiaStepResult<TaldatiaNpcRun> WalkStep(TaldatiaNpcRun run, string pointId, TaldatiaWalk walk) =>
            TaldatiaStepResult<TaldatiaNpcRun>.WalkThen(arrived => run.Npc.WalkTo(pointId, walk, arrived, arrived));

        internal List<TaldatiaRoutineStep<TaldatiaNpcRun>> Steps { get; } = new List<TaldatiaRoutineStep<TaldatiaNpcRun>>();

        internal int Count => this.Steps.Count;
    }

}

using System;
using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>One visitor's whole working day.</summary>
    /// <remarks>
    /// A day is made of timed blocks (<see cref="Block"/>), may start or resume on
    /// a given point (<see cref="StartWhenAt"/>, <see cref="ResumeWhenAt"/>), may
    /// send single legs through a doorway (<see cref="Doorway"/>) and may log its
    /// steps (<see cref="LogSteps"/>).</remarks>
    public sealed class TaldatiaNpcDay
    {
        internal List<TaldatiaNpcBlock> Blocks { get; } = new List<TaldatiaNpcBlock>();

        internal List<TaldatiaNpcDoorway> Doorways { get; } = new List<TaldatiaNpcDoorway>();

        private Func<bool> _logWhen;

        internal Func<bool> Condition { get; private set; }

        internal string StartPoint { get; private set; }

        internal string ResumePoint { get; private set; }

        /// <summary>
        /// Without a call to LogSteps the day is never logged; with one but no condition it always
        /// is.
        /// </summary>
        internal bool Logged => this._logWhen?.Invoke() ?? false;

        /// <summary>adds a block of work.</summary>
        /// <param name="name">for the log</param>
        /// <param name="start">the hour the block starts</param>
        /// <param name="build">fills the block in</param>
        public TaldatiaNpcDay Block(string name, float start, Action<TaldatiaNpcBlock> build)
        {
            var block = new TaldatiaNpcBlock(name, start);
            // The block is filled in before it is added, so a build that throws leaves the day
            // without it.
            build(block);
            this.Blocks.Add(block);
            return this;
        }

        /// <summary>holds the day only while <paramref name="condition"/> is true.</summary>
        public TaldatiaNpcDay OnlyWhile(Func<bool> condition)
        {
            // A second call replaces the first condition rather than adding to it.
            this.Condition = condition;
            return this;
        }

        /// <summary><paramref name="walk"/>s to <paramref name="pointId"/> by way of <paramref name="viaId"/>.</summary>
        public TaldatiaNpcDay Doorway(string pointId, string viaId, TaldatiaWalk walk = TaldatiaWalk.Navmesh)
        {
            // Doorways are kept in the order they are added, and the same point may be added more
            // than once.
            this.Doorways.Add(new TaldatiaNpcDoorway(pointId, viaId, walk));
            return this;
        }

        /// <summary>begins his day on <paramref name="pointId"/> instead of his origin.</summary>
        public TaldatiaNpcDay StartWhenAt(string pointId)
        {
            this.StartPoint = pointId;
            return this;
        }

        /// <summary>resumes the day when he next stands on <paramref name="pointId"/>.</summary>
        public TaldatiaNpcDay ResumeWhenAt(string pointId)
        {
            this.ResumePoint = pointId;
            return this;
        }

        /// <summary>logs every step of the day while <paramref name="when"/> holds, always when it is not given.</summary>
        public TaldatiaNpcDay LogSteps(Func<bool> when = null)
        {
            // A null condition becomes one that always holds, so LogSteps() alone logs everything.
            this._logWhen = when ?? (() => true);
            return this;
        }
    }

    /// <summary>One block of a day: when it starts, where, and its three sets of steps.</summary>
    public sealed class TaldatiaNpcBlock
    {
        internal TaldatiaNpcBlock(string name, float start)
        {
            this.Name = name;
            this.Start = start;
        }

        internal string Name { get; }

        internal float Start { get; }

        internal string OriginPoint { get; private set; }

        /// <summary>
        /// Each set starts empty, so a block with no Intro, LateIntro or Loop still has steps to
        /// read, just none in them.
        /// </summary>
        internal TaldatiaNpcSteps IntroSteps { get; private set; } = new TaldatiaNpcSteps();

        internal TaldatiaNpcSteps LateSteps { get; private set; } = new TaldatiaNpcSteps();

        internal TaldatiaNpcSteps LoopSteps { get; private set; } = new TaldatiaNpcSteps();

        /// <summary>the point the block starts from.</summary>
        public TaldatiaNpcBlock Origin(string pointId)
        {
            this.OriginPoint = pointId;
            return this;
        }

        /// <summary>the steps he takes when the block starts.</summary>
        public TaldatiaNpcBlock Intro(Func<TaldatiaNpcSteps, TaldatiaNpcSteps> build)
        {
            // The builder gets a fresh set and whatever it returns is kept, which need not be that
            // same set; a builder returning null leaves the block with null steps.
            this.IntroSteps = build(new TaldatiaNpcSteps());
            return this;
        }

        /// <summary>the steps he takes when he comes to the block late.</summary>
        public TaldatiaNpcBlock LateIntro(Func<TaldatiaNpcSteps, TaldatiaNpcSteps> build)
        {
            this.LateSteps = build(new TaldatiaNpcSteps());
            return this;
        }

        /// <summary>the steps the block repeats.</summary>
        public TaldatiaNpcBlock Loop(Func<TaldatiaNpcSteps, TaldatiaNpcSteps> build)
        {
            this.LoopSteps = build(new TaldatiaNpcSteps());
            return this;
        }
    }
}

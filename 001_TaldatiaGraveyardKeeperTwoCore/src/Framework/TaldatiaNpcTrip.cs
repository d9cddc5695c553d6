namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    using System;

    /// <summary>
    /// One trip in a <see cref="TaldatiaNpcSteps.ChainTrips"/> chain: the steps to leave, the body, and the
    /// steps to return once the chain ends with it.
    /// </summary>
    public sealed class TaldatiaNpcTrip
    {
        /// <summary>
        /// Each call replaces the earlier leave steps. The builder starts from an empty sequence.
        /// </summary>
        public TaldatiaNpcTrip Leave(Func<TaldatiaNpcSteps, TaldatiaNpcSteps> build)
        {
            this.LeaveSteps = build(new TaldatiaNpcSteps());
            return this;
        }

        public TaldatiaNpcTrip Body(Func<TaldatiaNpcSteps, TaldatiaNpcSteps> build)
        {
            this.BodySteps = build(new TaldatiaNpcSteps());
            return this;
        }

        public TaldatiaNpcTrip Return(Func<TaldatiaNpcSteps, TaldatiaNpcSteps> build)
        {
            this.ReturnSteps = build(new TaldatiaNpcSteps());
            return this;
        }

        /// <summary>
        /// Empty by default, so a trip that never sets a part simply has no steps there.
        /// </summary>
        internal TaldatiaNpcSteps LeaveSteps { get; private set; } = new TaldatiaNpcSteps();

        internal TaldatiaNpcSteps BodySteps { get; private set; } = new TaldatiaNpcSteps();

        internal TaldatiaNpcSteps ReturnSteps { get; private set; } = new TaldatiaNpcSteps();
    }
}

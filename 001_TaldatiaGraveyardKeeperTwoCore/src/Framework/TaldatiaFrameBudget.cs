using System.Diagnostics;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>A share of time for work spread over frames.</summary>
    internal sealed class TaldatiaFrameBudget
    {
        private readonly double _milliseconds;

        /// <summary>
        /// Runs from creation, so before the first Restart the budget counts from construction.
        /// </summary>
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        internal TaldatiaFrameBudget(double milliseconds)
        {
            // A budget of zero or less is always spent.
            _milliseconds = milliseconds;
        }

        /// <summary>Whether the time since the last restart has used up the budget.</summary>
        internal bool IsSpent => _watch.Elapsed.TotalMilliseconds >= _milliseconds;

        internal void Restart() => _watch.Restart();
    }
}

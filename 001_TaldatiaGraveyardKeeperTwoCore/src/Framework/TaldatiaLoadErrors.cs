using System.Collections.Generic;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>What went wrong while the plug-ins loaded, told in words for the player.</summary>
    public static class TaldatiaLoadErrors
    {
        private static readonly List<string> _problems = new List<string>();

        /// <summary>The problems found so far, first found first.</summary>
        public static IReadOnlyList<string> Problems => _problems;

        internal static void AddProblem(string problem)
        {
            _problems.Add(problem);
            TaldatiaCorePlugin.Logger?.LogWarning("TaldatiaLoadErrors|" + problem);
        }
    }
}

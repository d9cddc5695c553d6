using System;
using System.Collections.Generic;
using Expressive.Expressions;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// The crafts the plug-ins added, by id: their requirement, which the game checks through the
    /// craft's condition, and their start and end handlers, heard through WgoDataPatch.
    /// </summary>
    internal static class TaldatiaCraftEvents
    {
        private const string _requires = "TaldatiaCraftRequires";
        private static readonly Dictionary<string, TaldatiaCraftBuilder> _crafts = new Dictionary<string, TaldatiaCraftBuilder>();

        internal static IDisposable Add(TaldatiaCraftBuilder craft)
        {
            _crafts[craft.Id] = craft;
            return new TaldatiaUndo(() => _crafts.Remove(craft.Id));
        }

        /// <summary>The condition that asks the craft's requirement about the station.</summary>
        internal static string RequiresFormula(string craftId) => $"{_requires}(\"{craftId}\")";

        internal static void Register(Expressive.Context context) => context.RegisterFunction(_requires, Requires, true);

        internal static void Started(WgoData station, CraftElementBase craft) => Raise(station, craft, true);

        internal static void Finished(WgoData station, CraftElementBase craft) => Raise(station, craft, false);

        private static object Requires(IExpression[] parameters, IDictionary<string, object> values)
        {
            // A craft that is gone, or asked about no station, doesn't start.
            return _crafts.TryGetValue(parameters[0].EvaluateAsString(values), out TaldatiaCraftBuilder craft)
                && values.TryGetValue("wgo", out object wgo) && wgo is WgoData station
                && TaldatiaSafe.Check(() => craft.Requirement(station), TaldatiaFrameworkPlugin<TaldatiaCorePlugin>.Logger, $"TaldatiaCraftEvents|The requirement of {craft.Id}");
        }

        private static void Raise(WgoData station, CraftElementBase element, bool started)
        {
            if (element?.CraftId == null || !_crafts.TryGetValue(element.CraftId, out TaldatiaCraftBuilder craft))
            {
                return;
            }

            Action<TaldatiaCraftRun> handler = started ? craft.Started : craft.Finished;
            if (handler != null)
            {
                TaldatiaSafe.Run(() => handler(new TaldatiaCraftRun(station)), $"TaldatiaCraftEvents|The {(started ? "start" : "end")} of {craft.Id}");
            }
        }
    }
}

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

using System;
using System.Collections.Generic;
using System.Linq;
using FlowCanvas;
using FlowCanvas.Nodes;
using HarmonyLib;
using NodeCanvas.Framework;

// Finds the answer menu an NPC's talk opens with. The search starts at the flow's `interaction` event and
// follows only connections that leave a flow output, until it reaches a `Flow_MultiAnswer`.
internal static class TaldatiaNpcMenu
{
    internal const string InteractionEvent = "interaction";

    // The script running for each object, and the flow controller of a custom script.
    private static readonly AccessTools.FieldRef<WgoDataScriptsManager, Dictionary<SGuid, WgoDataScript>> _runningScripts
        = AccessTools.FieldRefAccess<WgoDataScriptsManager, Dictionary<SGuid, WgoDataScript>>("runningScripts");

    private static readonly AccessTools.FieldRef<CustomFlowScript, FlowScriptController> _controller
        = AccessTools.FieldRefAccess<CustomFlowScript, FlowScriptController>("flowScriptController");

    /// <summary>The menu behind <paramref name="npc"/>'s talk, or null when it has none.</summary>
    internal static Flow_MultiAnswer? MainMenu(WgoData npc)
    {
        var graph = GraphOf(npc);
        if (graph is null)
        {
            return null;
        }

        // Matched ignoring case. When several events share the name, the first one in allNodes is
        // used.
        var entry = graph.allNodes.OfType<CustomEvent>()
            .FirstOrDefault(e => string.Equals(e.eventName.value, InteractionEvent, StringComparison.OrdinalIgnoreCase));
        if (entry is null)
        {
            return null;
        }
        // Breadth-first, so the menu the fewest steps from the event wins. The seen set stops a
        // looping graph from being walked forever.
        var seen = new HashSet<Node> { entry };
        var walk = new Queue<Node>();
        walk.Enqueue(entry);
        while (walk.Count > 0)
        {
            var step = walk.Dequeue();
            if (step is Flow_MultiAnswer menu)
            {
                return menu;
            }
            foreach (var connection in step.outConnections)
            {
                // Value wires are skipped, since only flow outputs lead to what runs next.
                if (connection is BinderConnection { sourcePort: FlowOutput } && connection.targetNode is { } next && seen.Add(next))
                {
                    walk.Enqueue(next);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Ids compare exactly, with case.
    /// </summary>
    internal static bool Offers(Flow_MultiAnswer menu, string answerId) =>
        menu.AnswerOptions.Exists(option => option.id == answerId);

    private static Graph? GraphOf(WgoData npc)
    {
        var scripts = WgoDataScriptsManager.Instance;
        if (scripts is not null && _runningScripts(scripts).TryGetValue(npc.UniqueId, out var running) && running != null)
        {
            // Every running script is taken to be a CustomFlowScript, and any other kind makes
            // this cast throw.
            var controller = _controller((CustomFlowScript)running);
            if (controller != null)
            {
                return controller.graph;
            }
        }
        return null;
    }
}

// Stand-in for the flow scripts the game runs on its world objects (the FlowCanvas / NodeCanvas
// graph library and the game's own GK2 flow nodes), the scripts manager that keeps the script
// running for each object, and the show/hide action of the conditional looks. Plain graphs: nodes
// with their outgoing connections; a connection from a flow output leads on to the node run next.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FlowCanvas;
using UnityEngine;

// Private fields below are read by name (reflection) by the mods.
#pragma warning disable CS0169, CS0414, CS0649

/// <summary>A script running for a world object; a plain script has no handlers for its object's events.</summary>
public class WgoDataScript
{
    /// <summary>One of the object's events has fired.</summary>
    internal virtual void OnEvent(string eventName)
    {
    }
}

/// <summary>A script made of a flow graph.</summary>
public class CustomFlowScript : WgoDataScript
{
    private FlowScriptController flowScriptController;
}

/// <summary>Keeps the script running for each world object and hands it its object's events.</summary>
public class WgoDataScriptsManager : MonoBehaviour
{
    private Dictionary<SGuid, WgoDataScript> runningScripts = new Dictionary<SGuid, WgoDataScript>();

    public static WgoDataScriptsManager Instance { get; private set; }

    private void Awake() => Instance = this;

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    internal void OnWgoEvent(WgoData wgo, string eventName)
    {
        if (wgo != null && runningScripts.TryGetValue(wgo.UniqueId, out WgoDataScript script) && script != null)
        {
            script.OnEvent(eventName);
        }
    }
}

/// <summary>A flow node that offers the player answers to pick from.</summary>
public class Flow_MultiAnswer : FlowNode
{
    public List<AnswerOption> AnswerOptions = new List<AnswerOption>();

    public class AnswerOption
    {
        public string id;
    }
}

/// <summary>Switches a look on or off as its rule's condition says.</summary>
[System.Serializable]
public class SetActiveAction
{
    public GameObject target;

    /// <summary>Shows the target while the condition does not hold, rather than while it does.</summary>
    public bool invertLogic;

    /// <summary>Whether the target shows before any condition is checked.</summary>
    public bool defaultActiveState;

    /// <summary>Shows or hides the target for the condition's answer.</summary>
    public void Apply(bool conditionHolds)
    {
        if (target != null)
        {
            target.SetActive(conditionHolds != invertLogic);
        }
    }
}

namespace NodeCanvas.Framework
{
    /// <summary>A graph of nodes.</summary>
    public class Graph
    {
        public List<Node> allNodes = new List<Node>();
    }

    /// <summary>A node of a graph and the connections leaving it.</summary>
    public abstract class Node
    {
        public List<Connection> outConnections = new List<Connection>();
    }

    /// <summary>A connection from one node to another.</summary>
    public class Connection
    {
        public Node targetNode;
    }

    /// <summary>A value of a node, as set in the graph.</summary>
    public class BBParameter<T>
    {
        public T value;
    }
}

namespace FlowCanvas
{
    /// <summary>A graph of flow nodes.</summary>
    public class FlowScript : NodeCanvas.Framework.Graph
    {
    }

    /// <summary>Runs a flow script for its owner.</summary>
    public class FlowScriptController : MonoBehaviour
    {
        public FlowScript graph;
    }

    /// <summary>A node of a flow graph.</summary>
    public abstract class FlowNode : NodeCanvas.Framework.Node
    {
    }

    /// <summary>An input or output of a flow node.</summary>
    public abstract class Port
    {
        public string name;
    }

    /// <summary>An output that leads on to the node run next.</summary>
    public class FlowOutput : Port
    {
    }

    /// <summary>A connection between two ports of flow nodes.</summary>
    public class BinderConnection : NodeCanvas.Framework.Connection
    {
        public Port sourcePort;
    }
}

namespace FlowCanvas.Nodes
{
    /// <summary>The node a flow starts from when the event of its name is raised.</summary>
    public class CustomEvent : FlowNode
    {
        public NodeCanvas.Framework.BBParameter<string> eventName = new NodeCanvas.Framework.BBParameter<string>();
    }
}

namespace GK2.FlowCanvasNodes
{
    /// <summary>A flow node of the game that works on a world object.</summary>
    public abstract class GKCustomFlowNodeWithWgoData : FlowNode
    {
        private WgoData wgoData;

        /// <summary>The world object the node works on.</summary>
        protected WgoData GetWgoData() => wgoData;
    }

    /// <summary>Puts the node's world object at a position.</summary>
    public class Flow_SetWGOPosition : GKCustomFlowNodeWithWgoData
    {
        private Vector3 position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Teleport()
        {
            WgoData wgo = GetWgoData();
            if (wgo != null)
            {
                wgo.MovementComponent?.ForceStop();
                wgo.Position = position;
            }
        }
    }
}

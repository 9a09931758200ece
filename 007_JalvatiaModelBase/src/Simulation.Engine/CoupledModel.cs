/*
 * Keeps a node's children in a list that AddChildNode keeps free of duplicates, and gives
 * subclasses empty virtual hooks for an entity arriving at, entering or leaving a child.
 */
using System.Collections.Generic;

namespace Simulation.Engine
{
    /// <summary>
    /// 하위 노드(Nodes)를 가진 노드
    /// </summary>
    public class CoupledModel : Jalvatia.Model.Base.ScriptNode
    {
        /// <summary>
        /// Storable(false) leaves the child list out of the stored fields.
        /// </summary>
        [Storable(false)]
        private List<SimNode> _nodes = new List<SimNode>();

        public CoupledModel(uint id) : base(id)
        {
        }

        public CoupledModel(uint id, string name) : base(id, name)
        {
        }

        /// <summary>
        /// The setter replaces the list outright; after a null is set, adding or removing a child
        /// throws.
        /// </summary>
        public List<SimNode> Nodes { get => _nodes; set => _nodes = value; }

        public virtual void AddChildNode(SimNode node)
        {
            if (!_nodes.Contains(node))
                _nodes.Add(node);
        }

        public virtual void RemoveChildNode(SimNode node)
        {
            // Removing a node that is not in the list changes nothing.
            _nodes.Remove(node);
        }

        /// <summary>
        /// 하위 노드에 Entity 도착
        /// </summary>
        public virtual void ArriveAtCoupled(Time simTime, SimPort port, SimNode greetNode)
        {
        }

        public virtual void EnterAtCoupled(Time simTime, SimPort port, SimNode greetNode)
        {
        }

        public virtual void LeaveAtCoupled(Time simTime, SimPort port, SimNode greetNode)
        {
        }
    }
}

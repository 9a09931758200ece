/*
 * A simulation node holding a replaceable list of TXNode children. Constructors without an ID take
 * one from ModelManager, and the parameterless one names itself CoupledNode plus that ID.
 */
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public class CoupledNode : Simulation.Engine.SimNode
    {
        private List<TXNode> _nodes = new();

        public List<TXNode> Nodes { get => _nodes; set => _nodes = value; }

        public CoupledNode() : base(ModelManager.Instance.GetNodeAbleID)
        {
            Name = nameof(CoupledNode) + ID;
        }

        public CoupledNode(string name) : base(ModelManager.Instance.GetNodeAbleID, name)
        {

        }
        public CoupledNode(uint id, string name) : base(id, name)
        {

        }
    }
}

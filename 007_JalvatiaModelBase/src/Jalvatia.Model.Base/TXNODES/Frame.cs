/*
 * A simulation node holding a list of TXNode children, with its ID taken from ModelManager.
 */
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public class Frame : Simulation.Engine.SimNode
    {
        private List<TXNode> _nodes = new();

        public List<TXNode> Nodes { get => _nodes; set => _nodes = value; }

        public Frame() : base(ModelManager.Instance.GetNodeAbleID)
        {
        }
    }
}

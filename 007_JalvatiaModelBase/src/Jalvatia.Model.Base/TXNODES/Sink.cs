/*
 * Declares three node types, Sink, UnStacker and DisAssembler, that add nothing to TXNode but
 * their type.
 */
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class Sink : TXNode
    {
        public Sink() { }
    }

    public class UnStacker : TXNode
    {
        public UnStacker() { }
    }

    public class DisAssembler : TXNode
    {
        public DisAssembler() { }
    }
}

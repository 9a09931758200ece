using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public partial class Diverter
    {
        public DIVERTER_TYPE TYPE { get; set; } = DIVERTER_TYPE.DEFAULT;

        /// <summary>The controller has chosen the out node of the part: the diverter turns to it and offers the part.</summary>
        public void SendDirectionDecision(Time simTime, Part part, TXNode outNode)
        {
            toNode = outNode;
            outNode.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ARRIVE, part, this));
        }
    }
}

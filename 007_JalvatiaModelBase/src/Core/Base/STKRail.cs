/*
 * A TransportLine subtype with no behaviour of its own: the constructor passes the name and both
 * end points to the base, and the output, internal and external event handlers and the animation
 * update each just call the base implementation.
 */
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class STKRail : TransportLine
    {
        public STKRail(string name, TransportPoint startPoint, TransportPoint endPoint)
            : base(name, startPoint, endPoint)
        {
        }
        public override void OutputFunction(Time simTime, SimPort port)
        {
            base.OutputFunction(simTime, port);
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
        }
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);
        }

        public override void UpdateAnimationPos()
        {
            base.UpdateAnimationPos();
        }
    }
}

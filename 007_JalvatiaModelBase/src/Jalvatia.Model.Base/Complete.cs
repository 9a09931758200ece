/*
 * Simulation node built on TXNode that accepts entry on any port, keeps only the event calendar
 * passed at initialization, and leaves internal and external event processing to the base class.
 */
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class Complete : TXNode
    {
        public Complete(uint id, string name) : base(id, name)
        {
        }

        /// <summary>
        /// Returns true whatever the port is, so this node refuses no entry request.
        /// </summary>
        public override bool IsEnter(SimPort port)
        {
            return true;
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            EvtCalendar = evtCal;
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);

            switch (port.PortType)
            {
                case Port_Type.INPUT:

                    break;

                case Port_Type.OUTPUT:

                    break;
            }
        }
        protected override void Enter(Time simTime, SimPort port)
        {

        }
    }
}

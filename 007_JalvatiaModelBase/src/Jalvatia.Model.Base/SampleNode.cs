/*
 * Holds each arriving part for a fixed processing time, then either hands it to the first outgoing
 * link or removes it from the model. Enter schedules a ProductionComplete event on the calendar
 * that carries the part, and InternalFunction acts on that port type by forwarding or removing the
 * part.
 */
using Logger;
using Jalvatia.Geometry;
using Jalvatia.Geometry.Core3D;
using Jalvatia.Geometry.Geometry3D;
using Simulation.Engine;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using THREE;

namespace Jalvatia.Model.Base
{
    public class ProcessEqpSample : TXNode
    {
        [Category("Node Info")]
        [Description("Production Time")]
        public double ProcessingTime { get { return processingTime; } set { processingTime = value; } }
        /// <summary>
        /// Defaults to 5 time units when not set.
        /// </summary>
        private double processingTime = 5;

        public ProcessEqpSample(uint id, string name) : base(id, name)
        {
            
        }
        
        /// <summary>
        /// Accepts every part on any port, so upstream nodes are never refused.
        /// </summary>
        public override bool IsEnter(SimPort? port = null)
        {
            return true;
        }

        public override void UpdateAnimationPos()
        {
            base.UpdateAnimationPos();
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            try
            {
                // Example: arrival at time 10 with the default 5 schedules completion at 15.
                Time evtTime = simTime + (Time)ProcessingTime;
                SimPort evtSimPort = new SimPort((int)EventType.ProductionComplete, port.Object);
                EvtCalendar.AddEvent(evtTime, this, evtSimPort);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed call schedules no completion.
                ErrorLogger.SaveLog(ex);
            }
        }

        public override void InternalFunction(Time simTime, SimPort port)
        {
            // The base handling runs for every port type before this node checks for its own
            // completion event.
            base.InternalFunction(simTime, port);
            if (port.PortType == (int)EventType.ProductionComplete)
            {
                if (OutLinkNodes.Count > 0)
                {
                    SimPort outPort = new SimPort((int)PORT_TYPE.IN, port.Object, this);
                    // Only the first outgoing link receives the part; any further links are
                    // ignored.
                    OutLinkNodes[0].ExternalFunction(simTime, outPort);
                }
                else
                {
                    // With no outgoing link the part leaves the simulation here, and the cast
                    // expects the carried object to be a Part.
                    ModelManager.Instance.RemoveEntity.Invoke((Part)port.Object);
                }
            }
        }
    }
}

using System;
using System.Linq;
using Simulation.Engine;
using Jalvatia.Geometry;
using Newtonsoft.Json;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Equipment Port class
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EqpPort : TXNode
    {
        #region Constructors

        /// <summary>
        /// Create a new instance of EqpPort class.
        /// </summary>
        public EqpPort()
        {
            // Capacity 1: one part at a time unless a capa constructor sets another value.
            Capa = 1;
        }

        /// <summary>
        /// Create a new instance of EqpPort class.
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="objName"></param>
        public EqpPort(uint ID, string objName)
            : base(ID, objName)
        {
            Capa = 1;
        }

        /// <summary>
        /// Create a new instance of EqpPort class.
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="objName"></param>
        /// <param name="capa"></param>
        public EqpPort(uint ID, string objName, int capa)
            : base(ID, objName)
        {
            Capa = capa;
        }

        /// <summary>
        /// Create a new instance of EqpPort class.
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="capa"></param>
        public EqpPort(string objName, int capa)
            : base(ModelManager.Instance.GetNodeAbleID, objName)
        {
            Capa = capa;
        }
        #endregion

        #region Override Methods

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
        }

        protected override void Enter(Time simTime, SimPort port)
        {
            //Arrived Node
            TXNode arriedNode = port.FromNode as TXNode;

            //arrived object
            Part arrivedPart = port.Object as Part;
            arrivedPart.PosVec3 = PosVec3;

            // The part has reached its waypoint at this port, so no exit is requested.
            if (arrivedPart.MR != null && arrivedPart.MR.WayPoint != null && arrivedPart.MR.WayPoint.ID == this.ID)
                return;

            TXNode findNode = null;
            #region InLink Port 장비 - Port 장비 연결
            // The part is passed across the equipment boundary. From Equipment it goes to the
            // first non-Equipment out-link, otherwise to the first Equipment out-link.
            foreach (TXNode node in OutLinkNodes)
            {
                if (arriedNode is Equipment && !(node is Equipment))
                {
                    findNode = node;
                    break;
                }
                else if (!(arriedNode is Equipment) && node is Equipment)
                {
                    findNode = node;
                    break;
                }
            }
            #endregion
            
            SimPort newPort = new SimPort((int)Jalvatia.Model.Common.NodeProcessPort.RequestExitPart, port.Object, this);
            // With no matching out-link, findNode is null and no request is sent, so the part
            // stays here.
            findNode?.ExternalFunction(simTime, newPort);
        }

        public override bool IsEnter(SimPort port)
        {
            // Admits while EnteredObjects.Count is below Capa; Capa 1 allows a single part.
            if (Capa > EnteredObjects.Count)
                return true;

            return false;
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);
            // Retry waiting arrivals once base.Leave has freed the slot.
            Request2EnterArrivedObjects(simTime);
        }
        #endregion

        
    }
}

/*
 * Models a buffer node that holds parts up to a capacity (15 unless a constructor is given one)
 * and, when a part arrives, passes a request on to whichever node should take it next. The Port
 * flag chooses how that node is found. When Port is false, Enter runs the base arrival handling
 * and then follows the part's MR data: it sends a release request to the MCS, steps to the next
 * entry of the route, or falls back to GetNextTXNode when the part has no MR. When Port is true,
 * Enter skips the base handling and picks the next node from the route or from the out-links.
 * Leave frees space and lets waiting arrivals retry. Serialization swaps the part list for a list
 * of part IDs and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Simulation.Engine;
using Jalvatia.Geometry;
using Newtonsoft.Json;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class Buffer : TXNode
    {
        #region Constructors
        /// <summary>
        /// Excluded from JSON and, while serializing, replaced by the IDs kept in _wips4Serial.
        /// </summary>
        [JsonIgnore]
        private List<Part> _wips = new List<Part>();
        public List<Part> WIPs { get { return _wips; } }

        /// <summary>
        /// Holds part IDs in place of _wips between PreprocessForSerialization and
        /// PreprocessForDeserialization.
        /// </summary>
        private List<uint> _wips4Serial;

        /// <summary>
        /// Selects the branch Enter takes; every constructor sets it to false.
        /// </summary>
        [Storable(true)]
        public Boolean Port { get; set; }

        public Buffer()
        {
            // IsEnter compares this capacity with EnteredObjects.Count, so an empty buffer built
            // this way accepts 15 parts.
            Capa = 15;
            this.Port = false;
        }


        public Buffer(uint ID, string objName)
            : base(ID, objName)
        {
            Capa = 15;
            this.Port = false;
        }

        public Buffer(uint ID, string objName, int capa)
            : base(ID, objName)
        {
            Capa = capa;
            this.Port = false;
        }

        /// <summary>
        /// The node ID comes from ModelManager instead of from the caller.
        /// </summary>
        public Buffer(string objName, int capa)
            : base(ModelManager.Instance.GetNodeAbleID, objName)
        {
            Capa = capa;
            this.Port = false;
        }
        #endregion

        #region Override Methods
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            // Emptying the WIP list on initialization means a re-initialized run does not start
            // with parts from a previous run.
            _wips.Clear();
        }


        protected override void Enter(Time simTime, SimPort port)
        {
            if (!Port)
            {
                // Only this non-port branch runs the base arrival handling.
                base.Enter(simTime, port);

                // The arriving object must be a Part, because the next line dereferences the
                // result of the cast.
                Part arrivedPart = port.Object as Part;
                arrivedPart.PosVec3 = PosVec3;

                // When the part has an EndNode, that check comes before the WayPoint check, and
                // the MCS is asked to release the part.
                if (arrivedPart.MR != null && arrivedPart.MR.EndNode != null)
                {
                    SimPort newPort = new SimPort((int)Jalvatia.Model.Common.NodeProcessPort.RequestRelease, arrivedPart, this);
                    FactoryManager.Instance.MCS.ExternalFunction(simTime, newPort);
                }
                else if (arrivedPart.MR != null && arrivedPart.MR.WayPoint != null)
                {
                    // Finds this buffer's position in the part's route by node ID; the result is
                    // -1 if the buffer is not on the route.
                    Int32 index = arrivedPart.MR.Route.FindIndex(x => x.ID == this.ID);

                    // If this buffer is the part's waypoint, the part stays here and no exit
                    // request is sent.
                    if (arrivedPart.MR.WayPoint.ID == this.ID)
                        return;

                    // Example: with route [A, this, C] the index is 1, so C receives
                    // RequestExitPart. If this buffer is the last entry, or is not on the route,
                    // no request is sent.
                    if (index != -1 && index != arrivedPart.MR.Route.Count - 1)
                    {
                        TXNode nextNode = arrivedPart.MR.Route[index + 1];

                        SimPort newPort = new SimPort((int)Jalvatia.Model.Common.NodeProcessPort.RequestExitPart, arrivedPart, this);
                        nextNode.ExternalFunction(simTime, newPort);
                    }
                }
                else if(arrivedPart.MR == null)
                {
                    // A part without MR follows GetNextTXNode; when that returns null, the part
                    // simply stays in the buffer.
                    TXNode nextNode = GetNextTXNode();
                    if(nextNode != null)
                    {
                        SimPort newPort = new SimPort((int)Jalvatia.Model.Common.NodeProcessPort.RequestExitPart, arrivedPart, this);
                        nextNode.ExternalFunction(simTime, newPort);
                    }
                }
            }
            else
            {
                #region 출력 Buffer 설비 - Port 설비 연결
                //Arrived Node
                TXNode arriedNode = port.FromNode as TXNode;

                //Arrived Object 경로 따라가기
                Part arrivedPart = port.Object as Part;
                // In port mode the WayPoint case is checked before the EndNode case, which is the
                // reverse of the order used above.
                arrivedPart.PosVec3 = PosVec3;

                TXNode findNode = null;

                if (arrivedPart.MR != null && arrivedPart.MR.WayPoint != null)
                {
                    if (arrivedPart.MR.WayPoint.ID == this.ID)
                        return;

                    Int32 index = arrivedPart.MR.Route.FindIndex(x => x.ID == this.ID);

                    if (index != -1 && index != arrivedPart.MR.Route.Count - 1)
                        findNode = arrivedPart.MR.Route[index + 1];
                }
                else if (arrivedPart.MR != null && arrivedPart.MR.EndNode != null)
                {
                    Int32 index = arrivedPart.MR.Route.FindIndex(x => x.ID == this.ID);

                    // If this buffer is not on the route, a release is requested first. The second
                    // lookup finds the buffer only if the MCS call changed the route before it
                    // returned.
                    if (index == -1)
                    {
                        SimPort newPort = new SimPort((int)Jalvatia.Model.Common.NodeProcessPort.RequestRelease, arrivedPart, this);
                        FactoryManager.Instance.MCS.ExternalFunction(simTime, newPort);

                        index = arrivedPart.MR.Route.FindIndex(x => x.ID == this.ID);
                    }

                    if (index != -1 && index != arrivedPart.MR.Route.Count - 1)
                        findNode = arrivedPart.MR.Route[index + 1];
                }
                else
                {
                    #region InLink Port 장비 - Port 장비 연결
                    // Picks the first out-link whose Equipment type is the opposite of the sending
                    // node's: a part coming from Equipment goes to a non-Equipment node, and one
                    // coming from a non-Equipment node goes to Equipment. If no out-link matches,
                    // findNode stays null.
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
                }

                // When no next node was found, the part waits here without any request being sent.
                if (findNode != null)
                {
                    SimPort simPort = new SimPort((int)Jalvatia.Model.Common.NodeProcessPort.RequestExitPart, port.Object, this);
                    findNode.ExternalFunction(simTime, simPort);
                }
                #endregion
            }
        }

        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);

            // The part is removed from WIPs after the base leave handling. Objects that are
            // waiting to enter are then asked to try again, now that a slot is free.
            WIPs.Remove(port.Object as Part);

            Request2EnterArrivedObjects(simTime);
        }

        public override bool IsEnter(SimPort port)
        {
            // The decision depends only on the count, not on the port. With Capa 15, 14 entered
            // objects still allow an entry, and 15 do not.
            if (Capa > EnteredObjects.Count)
                return true;

            return false;
        }
        #endregion

        #region Serialization 관련 메서드

        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            // After this step WIPs returns null until PreprocessForDeserialization rebuilds the
            // list.
            if (_wips != null)
            {
                _wips4Serial = new List<uint>();

                foreach (var part in _wips)
                {
                    _wips4Serial.Add(part.ID);
                }

                _wips = null;
            }
        }

        public override void PreprocessForDeserialization()
        {

            base.PreprocessForDeserialization();

            if( _wips4Serial != null )
            {
                _wips = new List<Part>();

                foreach (var partID in _wips4Serial)
                {
                    // IDs that are not found in ModelManager.Parts are left out of the rebuilt
                    // list without any error.
                    if (ModelManager.Instance.Parts.ContainsKey(partID))
                        _wips.Add(ModelManager.Instance.Parts[partID]);
                }
            }
        }
        #endregion
    }
}

/*
 * Models a transfer node in a discrete-event simulation, where objects arrive, wait, request
 * entry, enter and leave through SimPort messages that ExternalFunction dispatches by port type. A
 * waiting object is admitted only while IsEnter reports free capacity. The node then sends REQUEST
 * to the source node, whose RequestEntity answers with ENTER, and handling ENTER sends LEAVE back
 * so the source releases the object. In and out links form the routing graph that ConnectNode and
 * UnconnectNode maintain. Before serialization, references are replaced by IDs, and afterwards
 * they are resolved again through ModelManager, so the two Preprocess methods work as a pair.
 */
using Logger;
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class TXNode : ScriptNode
    {
        /// <summary>
        /// Unit in which Capa is measured. For CART, IsEnter counts the entered objects; for
        /// QUANTITY, it sums their Quantity. Any other value refuses entry unless Capa is -1.
        /// </summary>
        private UNIT_TYPE _capaType;

        /// <summary>
        /// 현재 모시고 있는 Parts
        /// </summary>
        private List<SimObj> _lstEnteredObjects;

        /// <summary>
        /// 현재 들어오기를 요청한 Parts
        /// </summary>
        private List<SimObj> _lstRequestedEntities;

        [JsonIgnoreAttribute]
        private Floor _floor;

        /// <summary>
        /// Ports of objects that have arrived but are not yet admitted. Arrive keeps at most one
        /// port per object, and Request2EnterArrivedObjects drains the list.
        /// </summary>
        private List<SimPort> _arrivedPorts = new List<SimPort>();

        /// <summary>
        /// Serialized form of the entered list. Each tuple is an object ID plus whether that object
        /// is a SimNode, which decides on load whether it is looked up in SimNodes or in Parts.
        /// </summary>
        private List<Tuple<uint /*ID*/, bool /*IsNode*/>> _lstEnteredObjects4Serial;

        private List<Tuple<uint /*ID*/, bool /*IsNode*/>> _lstRequestedEntities4Serial;

        /// <summary>
        /// Link IDs kept in place of _inLinkNodes while serialized; on load they are resolved back
        /// through ModelManager.Instance.SimNodes.
        /// </summary>
        private List<uint> _inLinkNodes4Serial;

        private List<uint> _outLinkNodes4Serial;

        /// <summary>
        /// Floor ID kept while serialized. It is restored only when SimNodes holds a node with that
        /// key.
        /// </summary>
        private uint _floor4Serial;

        public TXNode(uint id, string name) : base(id, name)
        {
            _lstEnteredObjects = new List<SimObj>();
            _lstRequestedEntities = new List<SimObj>();
            _arrivedPorts = new List<SimPort>();
        }

        /// <summary>
        /// Takes its ID from ModelManager.Instance.GetNodeAbleID instead of from the caller.
        /// </summary>
        public TXNode(string name) : base(ModelManager.Instance.GetNodeAbleID, name)
        {
            _lstEnteredObjects = new List<SimObj>();
            _lstRequestedEntities = new List<SimObj>();
            _arrivedPorts = new List<SimPort>();
        }


        public TXNode() : base(ModelManager.Instance.GetNodeAbleID)
        {
            // The default name is the runtime type name plus the ID; for example, a TXNode with ID
            // 42 becomes "TXNode_42".
            this.Name = this.GetType().Name + "_" + this.ID.ToString();
            _lstEnteredObjects = new List<SimObj>();
            _lstRequestedEntities = new List<SimObj>();
            _arrivedPorts = new List<SimPort>();
        }

        [Browsable(true)]
        [Storable(true)]
        [Category("3. TXNode Info")]
        public List<TXNode> InLinkNodes
        {
            get { return _inLinkNodes; }
            set { _inLinkNodes = value; }
        }

        [JsonIgnoreAttribute]
        private List<TXNode> _inLinkNodes = new List<TXNode>();

        [Browsable(true)]
        [Storable(true)]
        [Category("3. TXNode Info")]
        public List<TXNode> OutLinkNodes
        {
            get { return _outLinkNodes; }
            set { _outLinkNodes = value; }
        }

        [JsonIgnoreAttribute]
        private List<TXNode> _outLinkNodes = new List<TXNode>();

        [Browsable(true)]
        [Storable(true)]
        [Category("3. TXNode Info")]
        public int InLinkCount
        {
            get
            {
                if (_inLinkNodes != null)
                {
                    return _inLinkNodes.Count;
                }

                return 0;
            }
        }

        [Browsable(true)]
        [Storable(true)]
        [Category("3. TXNode Info")]
        public int OutLinkCount
        {
            get
            {
                if (_outLinkNodes != null)
                {
                    return _outLinkNodes.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// -1 means unlimited: IsEnter returns true before it looks at CapaType or at the entered
        /// objects.
        /// </summary>
        private int _capa = -1;

        [Browsable(true)]
        [Storable(true)]
        [Category("3. TXNode Info")]
        public int Capa
        {
            get { return _capa; }
            set { _capa = value; }
        }

        [Browsable(true)]
        [Storable(true)]
        [Category("3. TXNode Info")]
        public UNIT_TYPE CapaType
        {
            get { return _capaType; }
            set { _capaType = value; }
        }

        [Browsable(true)]
        [Category("3. TXNode Info")]
        [DisplayName("3. EnteredEntities")]
        public List<SimObj> EnteredObjects
        {
            get { return _lstEnteredObjects; }
        }

        [Browsable(true)]
        [Category("3. TXNode Info")]
        [DisplayName("4. RequestedEntities")]
        public List<SimObj> RequestedObjects
        {
            get { return _lstRequestedEntities; }
        }

        [Browsable(true)]
        [Category("3. TXNode Info")]
        [DisplayName("5. ArrivedPorts")]
        public List<SimPort> ArrivedPorts
        {
            get { return _arrivedPorts; }
        }

        [Browsable(false)]
        [Storable(false)]
        public Floor Floor
        {
            get { return _floor; }
        }

        [Browsable(true)]
        [Storable(false)]
        public string FloorName
        {
            // Empty until UpdateFloor or deserialization has set the floor.
            get { return _floor != null ? _floor.Name : string.Empty; }
        }

        [Storable(true)]
        public double Height { get; set; }

        #region // ParentNode methods
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            // Replaces the run-time lists so each simulation run starts with no entered, requested
            // or waiting objects.
            _lstEnteredObjects = new List<SimObj>();
            _lstRequestedEntities = new List<SimObj>();
            _arrivedPorts = new List<SimPort>();
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);

            // Port types other than these four get only the base handling.
            switch (port.PortType)
            {
                case (int)SimPort.PORT_TYPE.ARRIVE:
                    {
                        this.Arrive(simTime, port);
                    }
                    break;

                case (int)SimPort.PORT_TYPE.ENTER:
                    {
                        // ENTER comes from the source node as the answer to this node's REQUEST,
                        // with FromNode set to that source. The object moves from requested to
                        // entered.
                        RequestedObjects.Remove(port.Object);
                        EnteredObjects.Add(port.Object);
                        // The same port object is reused as a LEAVE sent back to the source, with
                        // FromNode temporarily set to this node, so the source removes the object
                        // and runs its Leave. Type and FromNode are restored afterwards because
                        // the code below still reads port.FromNode and port.PortType.
                        port.PortType = (int)SimPort.PORT_TYPE.LEAVE;
                        SimNode fromNode = port.FromNode;
                        port.FromNode = this;
                        fromNode.ExternalFunction(simTime, port);
                        port.FromNode = fromNode;
                        port.PortType = (int)SimPort.PORT_TYPE.ENTER;

                        // Coupled-model entry is signalled only when the object crosses into this
                        // node's parent, meaning the source has no parent or a different one.
                        // Moving between two children of the same parent triggers nothing.
                        if (ParentNode != null)
                        {
                            if (port.FromNode.ParentNode == null)
                            {
                                EnterCoupledModel(simTime, port);
                                ParentNode.EnterAtCoupled(simTime, port, this);
                            }
                            else
                            {
                                if (ParentNode != port.FromNode.ParentNode)
                                {
                                    EnterCoupledModel(simTime, port);
                                    ParentNode.EnterAtCoupled(simTime, port, this);
                                }
                            }
                        }

                        if (port.Object is Part)
                        {
                            ((Part)port.Object).CurTXNode = this;
                        }

                        // The subclass hook runs last, so it already sees the object in
                        // EnteredObjects and, for a Part, CurTXNode pointing here.
                        this.Enter(simTime, port);
                    }
                    break;

                case (int)SimPort.PORT_TYPE.LEAVE:
                    {
                        // LEAVE comes from the downstream node after it has accepted the object.
                        // Parent notification follows the same boundary rule as for entering.
                        _lstEnteredObjects.Remove(port.Object);
                        this.Leave(simTime, port);

                        if (ParentNode != null && (port.FromNode.ParentNode == null || ParentNode != port.FromNode.ParentNode))
                        {
                            LeaveCoupledModel(simTime, port);
                            ParentNode.LeaveAtCoupled(simTime, port, this);
                        }
                    }
                    break;

                case (int)SimPort.PORT_TYPE.REQUEST:
                    {
                        // A downstream node is asking for one of this node's objects;
                        // RequestEntity answers with ENTER.
                        this.RequestEntity(simTime, port);
                    }
                    break;
            }
        }

        /// <summary>
        /// Records the arrival, replacing any earlier waiting port for the same object so one
        /// object never waits twice. It informs the parent when the object crosses a parent
        /// boundary, then immediately tries to admit waiting objects.
        /// </summary>
        protected virtual void Arrive(Time simTime, SimPort port)
        {
            // Iterates over a copy so ports can be removed from ArrivedPorts inside the loop.
            foreach (var arrivedSimPort in ArrivedPorts.ToArray())
            {
                if (arrivedSimPort.Object == port.Object)
                {
                    ArrivedPorts.Remove(arrivedSimPort);
                }
            }
            ArrivedPorts.Add(port);

            if (ParentNode != null)
            {
                if (port.FromNode.ParentNode == null)
                {
                    ParentNode.ArriveAtCoupled(simTime, port, this);
                }
                else
                {
                    if (port.FromNode.ParentNode != null && ParentNode != port.FromNode.ParentNode)
                    {
                        ParentNode.ArriveAtCoupled(simTime, port, this);
                    }
                }
            }

            Request2EnterArrivedObjects(simTime);
        }

        protected virtual void EnterCoupledModel(Time simTime, SimPort port)
        {
        }

        /// <summary>
        /// By default every object on the node is drawn at the node's own position; subclasses can
        /// override this to spread objects out.
        /// </summary>
        public virtual PVector3 GetObjectPosition(SimObj entity, Time simTime)
        {
            return this.PosVec3;
        }

        /// <summary>
        /// Angle in degrees between the +Y axis and the object's direction, measured about Z; a
        /// direction of (0, 1, 0) gives 0.
        /// </summary>
        public virtual double GetObjectDegree(SimObj entity, Time simTime)
        {
            // Degree
            var dirTo = new PVector3(entity.Direction.X, entity.Direction.Y, entity.Direction.Z);
            double degree = PVector3.AngleDegree(new PVector3(0, 1, 0), dirTo, PVector3.Coordinate.Z);

            return degree;
        }
        public virtual double GetObjectRadian(SimObj entity, Time simTime)
        {
            // Radian
            var dirTo = new PVector3(entity.Direction.X, entity.Direction.Y, entity.Direction.Z);
            double radian = PVector3.AngleRadian(new PVector3(0, 1, 0), dirTo, PVector3.Coordinate.Z);

            return radian;
        }

        protected virtual void LeaveCoupledModel(Time simTime, SimPort port)
        {
        }

        protected virtual void Enter(Time simTime, SimPort port)
        {
        }

        protected virtual void Leave(Time simTime, SimPort port)
        {
        }
        #endregion

        #region // Node flow methods
        /// <summary>
        /// Scans waiting ports in arrival order and admits at most one object per call. The first
        /// port that IsEnter accepts moves its object to RequestedObjects, a REQUEST goes to its
        /// source node, and the method returns true. A Part that cannot be handled by this
        /// Equipment may instead be forwarded along its route. Exceptions are logged and reported
        /// as false.
        /// </summary>
        protected bool Request2EnterArrivedObjects(Time simTime)
        {
            try
            {
                for (int i = 0; i < ArrivedPorts.Count; i++)
                {
                    SimPort curSimPort = ArrivedPorts[i];
                    // Every inspected port is stamped with the current simulation time, including
                    // ports that stay waiting.
                    curSimPort.Time = simTime;
                    if (IsEnter(curSimPort))
                    {
                        ArrivedPorts.Remove(curSimPort);
                        RequestedObjects.Add(curSimPort.Object);
                        i--;

                        // The REQUEST names this node as FromNode so the source's RequestEntity
                        // knows where to send ENTER.
                        SimPort port4Request = new SimPort((int)SimPort.PORT_TYPE.REQUEST, curSimPort.Object, this);
                        curSimPort.FromNode.ExternalFunction(simTime, port4Request);
                        return true;
                    }
                    else if (curSimPort.Object is Part && this is Equipment)
                    {

                        if (((Part)curSimPort.Object).MR != null && ((Part)curSimPort.Object).PartStep != null // 편집기 Schedule 의 부품 (PartStep 없음) 은 설비가 빌 때까지 기다림
                            && !((Equipment)this).DispatchedParts.Contains(curSimPort.Object))
                        {
                            // A part whose route passes this equipment, but whose current step
                            // does not list this equipment's ID, is not processed here. It leaves
                            // the waiting list and gets an ARRIVE at the next node of its route;
                            // with route [A, this, C], index 1 + 1 = 2 selects C.
                            if (((Part)curSimPort.Object).MR.Route.Contains(this) && !((Part)curSimPort.Object).PartStep.StepData.IdsOfEqp.Contains(this.ID))
                            {
                                ArrivedPorts.Remove(curSimPort);
                                // Steps back so the loop next visits the element that moved into
                                // the removed slot.
                                i--;
                                int idx = ((Part)curSimPort.Object).MR.Route.IndexOf(this) + 1;
                                var curNode = ((Part)curSimPort.Object).MR.Route[idx];
                                curSimPort.ToNode = curNode;
                                SimPort arrivePort = new SimPort((int)SimPort.PORT_TYPE.ARRIVE, curSimPort.Object, this);
                                curSimPort.ToNode.ExternalFunction(simTime, arrivePort);
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
            return false;
        }

        /// <summary>
        /// Decides whether one more object fits. The port argument is not read here but can be used
        /// by overrides.
        /// </summary>
        public virtual bool IsEnter(SimPort port = null)
        {
            if (_capa == -1)
            {
                return true;
            }

            // CART limits by count: with Capa 3, two entered objects still admit one more, and
            // three refuse.
            if (_capaType == UNIT_TYPE.CART && _capa > EnteredObjects.Count)
            {
                return true;
            }
            else if (_capaType == UNIT_TYPE.QUANTITY)
            {
                // QUANTITY limits by the summed Quantity of entered objects: with Capa 10,
                // quantities 4 and 5 (sum 9) admit, while 4 and 6 (sum 10) refuse.
                double cnt = EnteredObjects.Sum(x => x.Quantity);
                if (_capa > cnt)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on the node that holds the object. It answers a REQUEST by sending ENTER, with
        /// itself as FromNode, to the requesting node named in port.FromNode.
        /// </summary>
        public virtual void RequestEntity(Time simTime, SimPort port)
        {
            SimPort port4Request = new SimPort((int)SimPort.PORT_TYPE.ENTER, port.Object, this);
            port.FromNode.ExternalFunction(simTime, port4Request);
        }
        #endregion

        /// <summary>
        /// Duplicates are ignored. Each Add or Remove method changes one direction only, so
        /// ConnectNode and UnconnectNode call them in pairs to keep both ends consistent.
        /// </summary>
        public virtual void AddOutLinkNode(TXNode simNode)
        {
            if (!_outLinkNodes.Contains(simNode))
            {
                _outLinkNodes.Add(simNode);
            }
        }

        public virtual void AddInLinkNode(TXNode simNode)
        {
            if (!_inLinkNodes.Contains(simNode))
            {
                _inLinkNodes.Add(simNode);
            }
        }

        public virtual void RemoveOutLinkNode(TXNode simNode)
        {
            if (_outLinkNodes.Contains(simNode))
            {
                _outLinkNodes.Remove(simNode);
            }
        }

        public virtual void RemoveInLinkNode(TXNode simNode)
        {
            if (_inLinkNodes.Contains(simNode))
            {
                _inLinkNodes.Remove(simNode);
            }
        }

        /// <summary>
        /// Links this node to a target in both directions. A plain TXNode is linked directly. A
        /// LineStation registers this node in its InNodes and links this node to the station's
        /// Line. A TransportPoint is not linked itself; this node is linked to the TransportLines
        /// that leave the point.
        /// </summary>
        public override void ConnectNode(SimNode toNode)
        {
            if (toNode is TXNode)
            {
                TXNode fromTXNode = this;
                TXNode toTXNode = toNode as TXNode;

                if (fromTXNode != null && toTXNode != null)
                {
                    fromTXNode.AddOutLinkNode(toTXNode);
                    toTXNode.AddInLinkNode(fromTXNode);
                }
            }
            else if (toNode is LineStation)
            {
                LineStation toStation = toNode as LineStation;

                // InNodes gets this node at most once, even if ConnectNode is called repeatedly.
                if (!toStation.InNodes.Contains(this))
                {
                    toStation.InNodes.Add(this);
                }
                
                TXNode fromTXNode = this;
                TXNode toTXNode = toStation.Line;

                if (fromTXNode != null && toTXNode != null)
                {
                    fromTXNode.AddOutLinkNode(toTXNode);
                    toTXNode.AddInLinkNode(fromTXNode);
                }
            }
            else if (toNode is TransportPoint)
            {
                TransportPoint toStation = toNode as TransportPoint;

                if (!toStation.InNodes.Contains(this))
                {
                    toStation.InNodes.Add(this);
                }

                TXNode fromTXNode = this;
                // Every TransportLine that leaves the point becomes an out link of this node.
                foreach (var to in toStation.OutNodes)
                {
                    if (to is TransportLine)
                    {
                        TransportLine toTXNode = to as TransportLine;

                        if (fromTXNode != null && toTXNode != null)
                        {
                            fromTXNode.AddOutLinkNode(toTXNode);
                            toTXNode.AddInLinkNode(fromTXNode);
                        }
                    }
                }

                // Two-way TransportLines that enter the point can also be travelled away from it,
                // so they become out links too. This node itself is skipped.
                foreach (var tl in toStation.InNodes)
                {
                    if (tl != this)
                    {
                        if (tl is TransportLine)
                        {
                            if (((TransportLine)tl).IsTwoWay)
                            {
                                TransportLine toTXNode = tl as TransportLine;
                                if (fromTXNode != null && toTXNode != null)
                                {
                                    fromTXNode.AddOutLinkNode(toTXNode);
                                    toTXNode.AddInLinkNode(fromTXNode);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses ConnectNode for the same three target kinds, removing this node from the
        /// station's InNodes and dropping the links added there.
        /// </summary>
        public override void UnconnectNode(SimNode toNode)
        {
            if (toNode is TXNode)
            {
                TXNode fromTXNode = this;
                TXNode toTXNode = toNode as TXNode;

                if (fromTXNode != null && toTXNode != null)
                {
                    fromTXNode.RemoveOutLinkNode(toTXNode);
                    toTXNode.RemoveInLinkNode(fromTXNode);
                }
            }
            else if (toNode is LineStation)
            {
                LineStation toStation = toNode as LineStation;
                toStation.InNodes.Remove(this);

                TXNode fromTXNode = this;
                TXNode toTXNode = toStation.Line;

                if (fromTXNode != null && toTXNode != null)
                {
                    fromTXNode.RemoveOutLinkNode(toTXNode);
                    toTXNode.RemoveInLinkNode(fromTXNode);
                }
            }
            else if (toNode is TransportPoint)
            {
                TransportPoint toStation = toNode as TransportPoint;
                toStation.InNodes.Remove(this);

                TXNode fromTXNode = this;
                foreach (var to in toStation.OutNodes)
                {
                    if (to is TransportLine)
                    {
                        TransportLine toTXNode = to as TransportLine;

                        if (fromTXNode != null && toTXNode != null)
                        {
                            fromTXNode.RemoveOutLinkNode(toTXNode);
                            toTXNode.RemoveInLinkNode(fromTXNode);
                        }
                    }
                }

                foreach (var tl in toStation.InNodes)
                {
                    if (tl != this && tl is TransportLine && ((TransportLine)tl).IsTwoWay)
                    {
                        TransportLine toTXNode = tl as TransportLine;
                        fromTXNode.RemoveOutLinkNode(toTXNode);
                        toTXNode.RemoveInLinkNode(fromTXNode);
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the ParentNode chain to the nearest Floor ancestor. If there is no parent or no
        /// Floor above, the current floor is left unchanged.
        /// </summary>
        public void UpdateFloor()
        {
            CoupledModel cm = this.ParentNode;

            if (cm != null)
            {
                while (cm != null && !(cm is Floor))
                    cm = cm.ParentNode;

                if (cm is Floor)
                    _floor = cm as Floor;
            }
        }

        public virtual double GetCost()
        {
            return 1;
        }

        /// <summary>
        /// Moving to the same node (equal IDs) costs 0 and any other out link costs 1. If the ID
        /// comparison throws, the exception is logged and 1 is returned.
        /// </summary>
        public virtual double GetCostForOutPath(TXNode outLinkNode)
        {
            try
            {
                if (this.ID == outLinkNode.ID)
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }

            return 1;
        }

        /// <summary>
        /// Returns the first out link, so at least one out link must exist.
        /// </summary>
        public virtual TXNode GetNextTXNode()
        {
            return OutLinkNodes[0];
        }

        /// <summary>
        /// Clears the entered, requested and waiting lists together, leaving no object tracked by
        /// this node.
        /// </summary>
        public virtual void RemoveEnteredObjects()
        {
            this.EnteredObjects.Clear();
            _lstRequestedEntities.Clear();
            _arrivedPorts.Clear();
        }

        /// <summary>
        /// Every entered object is placed at the position GetObjectPosition returns for this node
        /// and takes this node's rotation matrix.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            foreach (var item in EnteredObjects)
            {
                item.PosVec3 = GetObjectPosition(this, SimEngine.Instance.TimeNow);
                item.RotateMatrix = this.RotateMatrix;
            }
        }

        /// <summary>
        /// 
        /// check : 해당 node가 어떤 Node와도 연결되어 있지 않음;
        /// </summary>
        public override List<SimNodeIntegrityLog> CheckIntegrity()
        {
            // Reports a LINK error for a node with neither in nor out links. MES, TransportLine
            // and Vehicle nodes are exempt; for example, a node with InLinkCount 0 and
            // OutLinkCount 0 yields one log entry.
            List<SimNodeIntegrityLog> logs = new List<SimNodeIntegrityLog>();

            if (!(this is MES) && !(this is TransportLine))
            {
                if (!(this is Vehicle))
                {
                    if (InLinkCount + OutLinkCount == 0)
                    {
                        logs.Add(new SimNodeIntegrityLog
                        {
                            ErrorType = IntegrityErrors.Type.LINK.ToString(),
                            ID = this.ID,
                            Name = Name,
                            LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.LINK.ToString()],
                            ParentNodeName = this.ParentNode != null ? this.ParentNode.Name : string.Empty,
                            NodeType = this.GetType().Name,
                            FloorName = _floor != null ? _floor.Name : string.Empty,
                        });
                    }
                }
            }

            return logs;
        }

        /// <summary>
        /// Replaces link, floor and object references by IDs so the serializer does not follow the
        /// node graph. The base class is processed first.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            if (_inLinkNodes != null)
            {
                _inLinkNodes4Serial = new List<UInt32>(_inLinkNodes.Count);
                foreach (var item in _inLinkNodes)
                {
                    _inLinkNodes4Serial.Add(item.ID);
                }
                _inLinkNodes = null;
            }

            if (OutLinkNodes != null)
            {
                _outLinkNodes4Serial = new List<UInt32>(_outLinkNodes.Count);
                foreach (var item in _outLinkNodes)
                {
                    _outLinkNodes4Serial.Add(item.ID);
                }
                _outLinkNodes = null;
            }

            if (_floor != null)
            {
                _floor4Serial = _floor.ID;
                _floor = null;
            }

            // Waiting ports convert their own references through their own
            // PreprocessForSerialization.
            if (_arrivedPorts != null)
            {
                foreach (var item in this._arrivedPorts)
                {
                    item.PreprocessForSerialization();
                }
            }

            // Each entered object becomes an (ID, isSimNode) pair.
            if (this._lstEnteredObjects != null)
            {
                _lstEnteredObjects4Serial = new List<Tuple<uint, bool>>();
                foreach (var item in _lstEnteredObjects)
                {
                    if (item is Simulation.Engine.SimNode)
                    {
                        _lstEnteredObjects4Serial.Add(new Tuple<uint, bool>(item.ID, true));
                    }
                    else
                    {
                        _lstEnteredObjects4Serial.Add(new Tuple<uint, bool>(item.ID, false));
                    }
                }

                _lstEnteredObjects = new List<SimObj>();
            }

            // Requested objects are reduced to (ID, isSimNode) pairs in the same way.
            if (this._lstRequestedEntities != null)
            {
                _lstRequestedEntities4Serial = new List<Tuple<uint, bool>>();
                foreach (var item in _lstRequestedEntities)
                {
                    if (item is Simulation.Engine.SimNode)
                    {
                        _lstRequestedEntities4Serial.Add(new Tuple<uint, bool>(item.ID, true));
                    }
                    else
                    {
                        _lstRequestedEntities4Serial.Add(new Tuple<uint, bool>(item.ID, false));
                    }
                }

                _lstRequestedEntities = null;
            }
        }

        /// <summary>
        /// Rebuilds the references from stored IDs after the base class has been restored. All
        /// referenced nodes and parts must already be in ModelManager.Instance.SimNodes and Parts,
        /// because missing link or object IDs are not checked.
        /// </summary>
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            if (_inLinkNodes4Serial != null)
            {
                _inLinkNodes = new List<TXNode>(_inLinkNodes4Serial.Count);
                foreach (var item in _inLinkNodes4Serial)
                {
                    _inLinkNodes.Add((TXNode)ModelManager.Instance.SimNodes[item]);
                }
                _inLinkNodes4Serial = null;
            }

            if (_outLinkNodes4Serial != null)
            {
                _outLinkNodes = new List<TXNode>(_outLinkNodes4Serial.Count);
                foreach (var item in _outLinkNodes4Serial)
                {
                    _outLinkNodes.Add((TXNode)ModelManager.Instance.SimNodes[item]);
                }
                _outLinkNodes4Serial = null;
            }

            // The floor is only resolved when its ID is a known node key, and the stored ID is
            // then reset to 0.
            if (ModelManager.Instance.SimNodes.ContainsKey(_floor4Serial))
            {
                _floor = (Floor)ModelManager.Instance.SimNodes[_floor4Serial];
                _floor4Serial = 0;
            }

            if (_arrivedPorts != null)
            {
                foreach (var item in this._arrivedPorts)
                {
                    item.PreprocessForDeserialization();
                    // Obj4Serial holds an ID and a type name. The name of Part selects the Parts
                    // table, and any other name selects SimNodes.
                    if (item.Obj4Serial != null)
                    {
                        if (item.Obj4Serial.Item2 == typeof(Part).Name)
                        {
                            item.Object = ModelManager.Instance.Parts[item.Obj4Serial.Item1];
                        }
                        else
                        {
                            item.Object = ModelManager.Instance.SimNodes[item.Obj4Serial.Item1];
                        }
                    }
                    item.Obj4Serial = null;
                }
            }

            if (_lstEnteredObjects4Serial != null)
            {
                _lstEnteredObjects = new List<SimObj>();
                foreach (var item in _lstEnteredObjects4Serial)
                {
                    // Item2 is true for SimNode objects, which are looked up in SimNodes; other
                    // objects are looked up in Parts.
                    if (item.Item2)
                    {
                        _lstEnteredObjects.Add((SimObj)ModelManager.Instance.SimNodes[item.Item1]);
                    }
                    else
                    {
                        _lstEnteredObjects.Add(ModelManager.Instance.Parts[item.Item1]);
                    }
                }

                _lstEnteredObjects4Serial = null;
            }

            if (_lstRequestedEntities4Serial != null)
            {
                _lstRequestedEntities = new List<SimObj>();
                foreach (var item in _lstRequestedEntities4Serial)
                {
                    if (item.Item2)
                    {
                        _lstRequestedEntities.Add((SimObj)ModelManager.Instance.SimNodes[item.Item1]);
                    }
                    else
                    {
                        _lstRequestedEntities.Add(ModelManager.Instance.Parts[item.Item1]);
                    }
                }

                _lstRequestedEntities4Serial = null;
            }
        }
    }
}

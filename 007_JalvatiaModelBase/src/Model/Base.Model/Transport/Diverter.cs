/*
 * Simulates a diverter that rotates about the Z axis to face the node a part comes from, loads the
 * part, turns to face the next node on the part's route, and unloads it there. Events flow through
 * the engine's EventCalendar: ExternalFunction and InternalFunction dispatch on port type, Move
 * schedules an ARRIVE_TO_* event for the end of each turn, and StartLoading and StartUnloading
 * schedule END_* events after fixed load and unload times. The fields fromNode, toNode, fromRadian
 * and toRadian describe the current turn, and SetFromToRadian must set them together before Move
 * runs. Rotation over time is kept as a list of PosData segments, which GetRadianAtTime reads both
 * for animation and for the start angle of the next turn. Turn times between every ordered pair of
 * links are precomputed into FromToTurnTime entries, which round-trip through a
 * semicolon-separated string for storage.
 */
namespace Jalvatia.Model.Base
{
    using Logger;
    using Jalvatia.Geometry;
    using Simulation.Engine;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public partial class Diverter : TXNode
    {
        [Storable(false)]
        protected double partHeight = 1000;

        [Storable(false)]
        protected double arcRadius = 1000;

        /// <summary>
        /// Held as Time and exposed in seconds through LoadingTime; the default is the integer 1
        /// cast to Time.
        /// </summary>
        [Storable(false)]
        protected Time _loadingTime = (Time)1;

        [Storable(false)]
        protected Time _unloadingTime = (Time)1;

        /// <summary>
        /// Start angle of the current turn in radians, measured from +Y about Z. SetFromToRadian
        /// may shift it by 2π so that toRadian − fromRadian lies within [−π, π].
        /// </summary>
        [Storable(false)]
        protected double fromRadian;

        /// <summary>
        /// Target angle of the current turn. Move turns toward this value, and AddStopSchedule
        /// holds it when the timeline is still empty.
        /// </summary>
        [Storable(false)]
        protected double toRadian;

        /// <summary>
        /// Timeline of rotation segments in the order they were added, read by GetRadianAtTime. It
        /// is reset on initialization, after unloading, after an abandoned load and on arrival at
        /// idle, so stale segments are not replayed.
        /// </summary>
        private List<PosData> angleDatas;

        /// <summary>
        /// Divides a turn angle in radians to give its time. Changing it through TurnSpeed rebuilds
        /// the whole turn-time table.
        /// </summary>
        [Storable(false)]
        private double _turnSpeed = 2d;

        /// <summary>
        /// Phase of the load, turn and unload cycle. Move picks the arrival event from it, and
        /// IsEnter starts a new cycle only while it is IDLE.
        /// </summary>
        [Storable(false)]
        private VEHICLE_STATE _state;

        /// <summary>
        /// Serialized form of fromToTurnTimes as "fromID,toID,time;" entries, rewritten by
        /// InitializeStringFromToTurnTimes.
        /// </summary>
        [Storable(false)]
        private string stringFromToTurnTimes = string.Empty;

        /// <summary>
        /// Node the current turn starts from. Several paths store a Vehicle's Line here in place of
        /// the vehicle itself.
        /// </summary>
        protected TXNode fromNode;

        /// <summary>
        /// Node the current turn heads toward; Move stamps it as ToNode on the arrival event it
        /// schedules.
        /// </summary>
        protected TXNode toNode;

        /// <summary>
        /// Turn time for each ordered pair of distinct link nodes, keyed by node ID; Move looks up
        /// the entry for its fromNode and toNode.
        /// </summary>
        [Storable(false)]
        private List<FromToTurnTime> fromToTurnTimes;

        /// <summary>
        /// Both constructors start in IDLE with empty segment and turn-time lists. The table is
        /// filled later, by InitializeNode or by the FromToTurnTimes getter, once links exist.
        /// </summary>
        public Diverter()
            : base()
        {
            this.angleDatas = new List<PosData>();
            this.fromToTurnTimes = new List<FromToTurnTime>();
            this._state = VEHICLE_STATE.IDLE;
        }

        public Diverter(uint id, string name)
            : base(id, name)
        {
            this.angleDatas = new List<PosData>();
            this.fromToTurnTimes = new List<FromToTurnTime>();
            this._state = VEHICLE_STATE.IDLE;
        }

        /// <summary>
        /// Exposed in seconds; the setter casts the double straight to Time.
        /// </summary>
        [Storable(true)]
        public double LoadingTime
        {
            get
            {
                return this._loadingTime.TotalSeconds;
            }

            set
            {
                this._loadingTime = (Time)value;
            }
        }

        [Storable(true)]
        public double UnloadingTime
        {
            get
            {
                return this._unloadingTime.TotalSeconds;
            }

            set
            {
                this._unloadingTime = (Time)value;
            }
        }

        [Storable(true)]
        public double TurnSpeed
        {
            get
            {
                return _turnSpeed;
            }

            set
            {
                _turnSpeed = value;
                // Recomputes every stored turn time with the new speed, replacing any times loaded
                // from StringFromToTurnTimes.
                InitializeTurnTimes();
            }
        }

        [Storable(false)]
        public List<FromToTurnTime> FromToTurnTimes
        {
            get
            {
                if (InLinkCount * InLinkCount + 2 * (InLinkCount * OutLinkCount) + OutLinkCount * OutLinkCount - (InLinkCount + OutLinkCount) != fromToTurnTimes.Count)
                {
                    InitializeTurnTimes();
                }
                else
                {
                    InitializeStringFromToTurnTimes();
                }

                return fromToTurnTimes;
            }
            set
            {
                fromToTurnTimes = value;
            }
        }

        [Storable(true)]
        public string StringFromToTurnTimes
        {
            get
            {
                return stringFromToTurnTimes;
            }
            set
            {
                stringFromToTurnTimes = value;

                // Parses entries such as "3,5,0.79;5,3,0.79;". Splitting on ';' leaves an empty
                // last piece, which fails the three-field check and is skipped, as is any entry
                // without exactly three fields. The IDs go through Convert.ToUInt32 in the current
                // culture, while the time is read in the invariant culture.
                List<FromToTurnTime> fromToTurnTimes = new List<FromToTurnTime>();
                var checkFromToTimes = stringFromToTurnTimes.Split(';');
                foreach (var ckTime in checkFromToTimes)
                {
                    string[] times = ckTime.Split(',');
                    if (times.Count() == 3)
                    {
                        fromToTurnTimes.Add(new FromToTurnTime(Convert.ToUInt32(times[0]), Convert.ToUInt32(times[1]), Convert.ToDouble(times[2], CultureInfo.InvariantCulture)));
                    }
                }

                // The stored string stays exactly as given rather than being rebuilt from the
                // parsed list.
                this.FromToTurnTimes = fromToTurnTimes;
            }
        }

        /// <summary>
        /// Rebuilds the string with a trailing ';' after every entry; an empty list gives an empty
        /// string.
        /// </summary>
        public void InitializeStringFromToTurnTimes()
        {
            stringFromToTurnTimes = string.Empty;
            foreach(var ck in fromToTurnTimes)
            {
                // The invariant culture keeps '.' as the decimal separator, so the setter of
                // StringFromToTurnTimes can read the value back.
                stringFromToTurnTimes += ck.FromID.ToString() + "," + ck.ToID.ToString() + "," + ck.TurnTime.ToString(CultureInfo.InvariantCulture) + ";";
            }
        }

        [Storable(true)]
        [Browsable(false)]
        public VEHICLE_STATE State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Setting the angle rotates the diverter and every entered object about Z by the same
        /// amount, so carried parts turn with it.
        /// </summary>
        public double AngleInRadians
        {
            get
            {
                return this._angleInRadians;
            }

            set
            {
                this._angleInRadians = value;
                this.SetRotate(this._angleInRadians, PVector3.UnitZ);
                for (int i = 0; i < this.EnteredObjects.Count; i++)
                {
                    this.EnteredObjects[i].SetRotate(this._angleInRadians, PVector3.UnitZ);
                }
            }
        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            try
            {
                // Clears the per-run state: no load in progress, no queued requests or arrivals,
                // and an empty rotation timeline.
                this.State = VEHICLE_STATE.IDLE;
                this.EnteredObjects.Clear();
                this.RequestedObjects.Clear();
                this.ArrivedPorts.Clear();
                this.angleDatas = new List<PosData>();

                // Both ends start at the first in-link, so the diverter begins facing it with a
                // zero-length turn.
                fromNode = InLinkNodes[0];
                toNode = InLinkNodes[0];
                SetFromToRadian(fromNode, toNode);
                // Rebuilds the table only when its size does not match the links, so a table
                // loaded from the string is kept otherwise.
                if (InLinkCount * InLinkCount + 2 * (InLinkCount * OutLinkCount) + OutLinkCount * OutLinkCount - (InLinkCount + OutLinkCount) != fromToTurnTimes.Count)
                {
                    InitializeTurnTimes();
                }

                this.SetRotate(this.fromRadian, PVector3.UnitZ);

                // Queues an INTERNAL_MOVE at time 0, so the first cycle starts through
                // InternalFunction and Move.
                var port = new SimPort((int)DefaultPortTypes.INTERNAL_MOVE, this);
                base.EvtCalendar.AddEvent((Time)0, this, port);
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged and not rethrown.
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Builds one entry per ordered pair of distinct link nodes, in four groups: in→in, in→out,
        /// out→out and out→in. Each angle comes from GetFromToRadian and each time from GetTurnTime
        /// at the current turn speed. The list is built locally, assigned at the end, and then the
        /// string form is refreshed.
        /// </summary>
        private void InitializeTurnTimes()
        {
            List<FromToTurnTime> fromToTurnTimes = new List<FromToTurnTime>();
            foreach (var inLink in InLinkNodes)
            {
                foreach (var InLink2 in InLinkNodes)
                {
                    double fromRadian = 0d;
                    double toRadian = 0d;
                    if (inLink.ID != InLink2.ID)
                    {
                        GetFromToRadian(inLink, InLink2, out fromRadian, out toRadian);
                        var turnTime = GetTurnTime(fromRadian, toRadian, _turnSpeed);
                        var fromToTurn = new FromToTurnTime(inLink.ID, InLink2.ID, turnTime);
                        fromToTurnTimes.Add(fromToTurn);
                    }
                }

                foreach (var outLink in OutLinkNodes)
                {
                    double fromRadian = 0d;
                    double toRadian = 0d;
                    GetFromToRadian(inLink, outLink, out fromRadian, out toRadian);
                    var turnTime = GetTurnTime(fromRadian, toRadian, _turnSpeed);
                    var fromToTurn = new FromToTurnTime(inLink.ID, outLink.ID, turnTime);
                    fromToTurnTimes.Add(fromToTurn);
                }
            }

            foreach (var outLink in OutLinkNodes)
            {
                foreach (var oulLink2 in OutLinkNodes)
                {
                    if (outLink.ID != oulLink2.ID)
                    {
                        double fromRadian = 0d;
                        double toRadian = 0d;
                        GetFromToRadian(outLink, oulLink2, out fromRadian, out toRadian);
                        var turnTime = GetTurnTime(fromRadian, toRadian, _turnSpeed);
                        var fromToTurn = new FromToTurnTime(outLink.ID, oulLink2.ID, turnTime);
                        fromToTurnTimes.Add(fromToTurn);
                    }
                }

                foreach (var itemTX in InLinkNodes)
                {
                    double fromRadian = 0d;
                    double toRadian = 0d;
                    GetFromToRadian(outLink, itemTX, out fromRadian, out toRadian);
                    var turnTime = GetTurnTime(fromRadian, toRadian, _turnSpeed);
                    var fromToTurn = new FromToTurnTime(outLink.ID, itemTX.ID, turnTime);
                    fromToTurnTimes.Add(fromToTurn);
                }
            }

            this.fromToTurnTimes = fromToTurnTimes;
            InitializeStringFromToTurnTimes();
        }

        /// <summary>
        /// Stores fromRadian and toRadian for the turn from fromNode to toNode. For a TransportLine
        /// it uses the connection point the line keeps for this diverter in its out-link or in-link
        /// map, so the diverter aims at the end of the line that touches it; for any other node it
        /// uses the node's position. A null fromNode falls back to the diverter's own position.
        /// </summary>
        private void SetFromToRadian(TXNode fromNode, TXNode toNode)
        {
            PVector3 fromVec;
            if (fromNode is TransportLine && ((TransportLine)fromNode).OutLinkNodeConnections.ContainsKey(this))
            {
                fromVec = ((TransportLine)fromNode).OutLinkNodeConnections[this].PosVec3;
            }
            else if (fromNode is TransportLine && ((TransportLine)fromNode).InLinkNodeConnections.ContainsKey(this))
            {
                fromVec = ((TransportLine)fromNode).InLinkNodeConnections[this].PosVec3;
            }
            else if (fromNode != null)
            {
                fromVec = fromNode.PosVec3;
            }
            else
            {
                fromVec = this.PosVec3;
            }

            // Angle about Z between +Y and the direction from the diverter to the point.
            fromRadian = PVector3.AngleRadian(new PVector3(0, 1, 0), PVector3.Direction(this.PosVec3, fromVec), PVector3.Coordinate.Z);

            PVector3 toVec;
            if (toNode is TransportLine && ((TransportLine)toNode).OutLinkNodeConnections.ContainsKey(this))
            {
                toVec = ((TransportLine)toNode).OutLinkNodeConnections[this].PosVec3;
            }
            else if (toNode is TransportLine && ((TransportLine)toNode).InLinkNodeConnections.ContainsKey(this))
            {
                toVec = ((TransportLine)toNode).InLinkNodeConnections[this].PosVec3;
            }
            else
            {
                toVec = toNode.PosVec3;
            }

            toRadian = PVector3.AngleRadian(new PVector3(0, 1, 0), PVector3.Direction(this.PosVec3, toVec), PVector3.Coordinate.Z);

            // Brings both angles into [−2π, 2π] before they are compared.
            while (toRadian > 2 * Math.PI)
            {
                toRadian -= 2 * Math.PI;
            }

            while (toRadian < (-1) * 2 * Math.PI)
            {
                toRadian += 2 * Math.PI;
            }

            while (fromRadian > 2 * Math.PI)
            {
                fromRadian -= 2 * Math.PI;
            }

            while (fromRadian < (-1) * 2 * Math.PI)
            {
                fromRadian += 2 * Math.PI;
            }

            // Shifts one end by 2π until the difference lies within [−π, π], so the turn takes the
            // shorter way. For example, from = 0.2 and to = 6.0 differ by 5.8 > π, so to becomes
            // 6.0 − 2π ≈ −0.28 and the turn is about −0.48 rad.
            double angle = toRadian - fromRadian;
            while (angle > Math.PI || angle < -Math.PI)
            {
                if (angle > Math.PI)
                {
                    toRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                }
                else if (angle < -Math.PI)
                {
                    fromRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                }
            }
        }

        /// <summary>
        /// Like SetFromToRadian, but it returns the angles instead of storing them. A TransportLine
        /// source is aimed at through its EndPoint and a TransportLine target through its
        /// StartPoint. Only one correction is made, subtracting 2π from toRadian when the gap
        /// exceeds π, and GetTurnTime wraps the pair again before measuring it.
        /// </summary>
        private void GetFromToRadian(TXNode fromNode, TXNode toNode, out double fromRadian, out double toRadian)
        {
            PVector3 fromVec;
            if (fromNode is TransportLine)
            {
                TransportLine fTX = (TransportLine)fromNode;
                fromVec = fTX.EndPoint.PosVec3;
            }
            else
            {
                fromVec = fromNode.PosVec3;
            }

            fromRadian = PVector3.AngleRadian(new PVector3(0, 1, 0), PVector3.Direction(this.PosVec3, fromVec), PVector3.Coordinate.Z);
            PVector3 toVec;
            if (toNode is TransportLine)
            {
                TransportLine fTX = (TransportLine)toNode;
                toVec = fTX.StartPoint.PosVec3;
            }
            else
            {
                toVec = toNode.PosVec3;
            }


            toRadian = PVector3.AngleRadian(new PVector3(0, 1, 0), PVector3.Direction(this.PosVec3, toVec), PVector3.Coordinate.Z);

            if (Math.Abs(toRadian - fromRadian) > Math.PI)
            {
                toRadian = toRadian - Math.PI * 2;
            }
        }

        /// <summary>
        /// Takes the first waiting arrival, marks its object as requested and schedules
        /// END_LOADINGnTURN after LoadingTime. Callers in this class reach it only after checking
        /// that ArrivedPorts is non-empty, since First() throws on an empty list.
        /// </summary>
        protected void StartLoading(Time simTime, SimPort port)
        {
            this.State = VEHICLE_STATE.LOADING;
            SimPort startPort = this.ArrivedPorts.First();
            this.ArrivedPorts.Remove(startPort);
            this.RequestedObjects.Add(startPort.Object);

            // The end event keeps the original source node, so EndLoading can check whether that
            // node still holds the object.
            SimPort endPort = new SimPort((int)SimPortType.END_LOADINGnTURN, startPort.Object, startPort.FromNode);
            base.EvtCalendar.AddEvent(simTime + LoadingTime, this, endPort);

            // A stationary segment keeps GetRadianAtTime at the current angle while loading.
            this.AddStopSchedule(simTime, LoadingTime);
        }

        /// <summary>
        /// Replaces the incoming port with an END_UNLOADINGnTURN event that keeps the object and
        /// source node and falls due after UnloadingTime, and holds the angle for that span.
        /// </summary>
        protected void StartUnloading(Time simTime, SimPort port)
        {
            this.State = VEHICLE_STATE.UNLOADING;
            port = new SimPort((int)SimPortType.END_UNLOADINGnTURN, port.Object, port.FromNode);

            base.EvtCalendar.AddEvent(simTime + UnloadingTime, this, port);
            this.AddStopSchedule(simTime, UnloadingTime);
        }

        /// <summary>
        /// Appends a stationary segment from simTime to simTime + stopTime. It sits at the last
        /// segment's end angle, or at toRadian if the timeline is empty.
        /// </summary>
        public void AddStopSchedule(Time simTime, Time stopTime)
        {
            double angle = toRadian;
            if (angleDatas.Count > 0)
            {
                angle = angleDatas.Last()._endPos;
            }

            angleDatas.Add(new PosData(0, 0, simTime, angle, 0, (simTime + stopTime), angle));
        }

        /// <summary>
        /// Runs when loading time ends. If the source node still lists the object, the next target
        /// is the node after this one on the part's Command route, else on its MR route, else the
        /// first out-link; routes of two or fewer nodes fall through to the next choice. The turn
        /// is then computed and FINISHED_TURNING is sent back to the source. Otherwise the load is
        /// abandoned: requests are cleared and the diverter turns back toward its first in-link,
        /// using a Vehicle's Line in place of the vehicle.
        /// </summary>
        protected void EndLoading(Time simTime, SimPort port)
        {
            if (((TXNode)port.FromNode).EnteredObjects.Contains(port.Object))
            {
                // The node the diverter was facing for loading becomes the start of the next turn.
                fromNode = this.toNode;
                Part part = port.Object as Part;
                if (part.Command != null && part.Command.Route.Contains(this) && part.Command.Route.Count > 2)
                {
                    toNode = part.Command.Route[part.Command.Route.IndexOf(this) + 1];
                }
                else if (part.MR != null && part.MR.Route.Count > 2)
                {
                    int routeIndex = part.MR.Route.IndexOf(this) + 1;
                    this.toNode = part.MR.Route[routeIndex];
                }
                else
                {
                    this.toNode = base.OutLinkNodes[0];
                }

                SetFromToRadian(fromNode, toNode);

                SimPort load = new SimPort((int)SimPortType.FINISHED_TURNING, port.Object, this);
                this.State = VEHICLE_STATE.MOVE_TO_UNLOAD;
                // No turn is scheduled here; Move is next reached through ExternalFunction when a
                // REQ_ENT port arrives.
                port.FromNode.ExternalFunction(simTime, load);
            }
            else
            {
                this.State = VEHICLE_STATE.IDLE;
                this.toNode = this.InLinkNodes[0];
                this.RequestedObjects.Clear();

                if(InLinkNodes.First() is Vehicle)
                {
                    this.toNode = ((Vehicle)InLinkNodes.First()).Line;
                }
                else
                {
                    this.toNode = InLinkNodes.First();
                }

                SetFromToRadian(fromNode, toNode);

                // Old segments are dropped, and Move runs at once to start the turn back.
                this.angleDatas.Clear();
                var internalPort = new SimPort((int)DefaultPortTypes.INTERNAL_MOVE, this);
                this.InternalFunction(simTime, internalPort);
            }
        }

        /// <summary>
        /// Runs when unloading time ends. It tells port.FromNode END_UNLOAD and makes that node, or
        /// a Vehicle's Line, the start of the next turn. If arrivals are waiting, the diverter
        /// turns toward the first one's source to load; otherwise it idles toward the first
        /// in-link.
        /// </summary>
        protected void EndUnloading(Time simTime, SimPort port)
        {
            var endTurnPort = new SimPort((int)DefaultPortTypes.END_UNLOAD, port.Object, this);
            port.FromNode.ExternalFunction(simTime, endTurnPort);

            if(port.FromNode is Vehicle)
            {
                this.fromNode = ((Vehicle)port.FromNode).Line;
            }
            else
            {
                this.fromNode = port.FromNode as TXNode;
            }

            if (ArrivedPorts.Count > 0)
            {
                this.State = VEHICLE_STATE.MOVE_TO_LOAD;
                if (ArrivedPorts.First().FromNode is Vehicle)
                {
                    this.toNode = ((Vehicle)ArrivedPorts.First().FromNode).Line;
                }
                else
                {
                    this.toNode = ArrivedPorts.First().FromNode as TXNode;
                }
            }
            else
            {
                this.State = VEHICLE_STATE.IDLE;
                this.toNode = this.InLinkNodes[0];
                if (InLinkNodes.First() is Vehicle)
                {
                    this.toNode = ((Vehicle)InLinkNodes.First()).Line;
                }
                else
                {
                    this.toNode = InLinkNodes.First();
                }
            }

            SetFromToRadian(fromNode, toNode);
            this.angleDatas.Clear();
            var internalPort = new SimPort((int)DefaultPortTypes.INTERNAL_MOVE, this);
            this.InternalFunction(simTime, internalPort);
        }

        /// <summary>
        /// An entity request goes straight to unloading.
        /// </summary>
        public override void  RequestEntity(Time simTime, SimPort port)
        {
            StartUnloading(simTime, port);
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            // The base handling runs before this dispatch.
            base.ExternalFunction(simTime, port);
            switch (port.PortType)
            {
                // REQ_ENT, raised by Enter, starts the turn toward toNode with the port's object.
                case (int)DefaultPortTypes.REQ_ENT:
                    Move(simTime, port.Object, ref port);
                    break;
                case (int)SimPortType.START_LOADINGnTURN:
                    StartLoading(simTime, port);
                    break;
                // ENT_EXIT, raised by ArriveToUnload, hands the object to the target node as an
                // ENTER port.
                case (int)DefaultPortTypes.ENT_EXIT:
                    var newPort = new SimPort((int)DefaultPortTypes.ENTER, port.Object, this);
                    port.ToNode.ExternalFunction(simTime, newPort);
                    break;
            }
        }

        /// <summary>
        /// Dispatches the turn-end and timer events that this node schedules for itself.
        /// FINISHED_TURNING and any unknown type do nothing here.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);

            switch (port.PortType)
            {
                case (int)DefaultPortTypes.INTERNAL_MOVE:
                    Move(simTime, this, ref port);
                    break;
                case (int)DefaultPortTypes.ARRIVE_TO_LOAD:
                    ArriveToLoad(simTime, port);
                    break;
                case (int)DefaultPortTypes.ARRIVE_TO_UNLOAD:
                    ArriveToUnload(simTime, port);
                    break;
                case (int)DefaultPortTypes.ARRIVE_TO_IDLE:
                    ArriveToIdle(simTime, port);
                    break;
                case (int)SimPortType.END_LOADINGnTURN:
                    EndLoading(simTime, port);
                    break;
                case (int)SimPortType.END_UNLOADINGnTURN:
                    EndUnloading(simTime, port);
                    break;
                case (int)SimPortType.FINISHED_TURNING:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The object is not taken directly; entry is turned into a REQ_ENT, so the turn toward
        /// toNode starts through Move.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            SimPort newPort = new SimPort((int)DefaultPortTypes.REQ_ENT, port.Object, this);
            this.ExternalFunction(simTime, newPort);
        }

        /// <summary>
        /// Plans one turn from the current angle to toRadian, appends it to the timeline and
        /// schedules the matching arrival event at its end.
        /// </summary>
        protected void Move(Time simTime, SimObj obj, ref SimPort port)
        {
            double startRadian = GetRadianAtTime(simTime);
            Time turnTime = (Time)0;
            double turnSpeed = this._turnSpeed;
            // Nothing is done when the diverter is already at the target with no arrivals waiting.
            if (startRadian == toRadian && ArrivedPorts.Count == 0)
            {
                return;
            }

            // An empty diverter turns to load if arrivals wait and otherwise to idle; a loaded one
            // turns to unload.
            if (this.EnteredObjects.Count == 0)
            {
                if(ArrivedPorts.Count > 0)
                {
                    State = VEHICLE_STATE.MOVE_TO_LOAD;
                }
                else
                {
                    State = VEHICLE_STATE.IDLE;
                }
            }

            else
            {
                State=VEHICLE_STATE.MOVE_TO_UNLOAD;
            }

            // In mid-turn, when the current angle differs from fromRadian, the time comes from the
            // remaining angle and the fixed speed. From rest at fromRadian the table time is used,
            // and the speed is derived so the segment ends on time; for example, a table time of
            // 0.79 for a π/2 turn gives a speed of about 1.99.
            if (startRadian != fromRadian)
            {
                turnTime = (Time)GetTurnTime(startRadian, toRadian, _turnSpeed);
            }
            else
            {
                uint fromID = GetTurnTimeID(fromNode);
                uint toID = GetTurnTimeID(toNode);
                // First() throws if the table has no entry for this pair, so the table must cover
                // fromNode and toNode as GetTurnTimeID maps them.
                turnTime = (Time)fromToTurnTimes.First(x => x.FromID == fromID && x.ToID == toID).TurnTime;
                turnSpeed = GetTurnAngle(startRadian, toRadian) / turnTime.ToSecond();
            }

            // The segment records speed, start angle, start and end time and end angle for
            // GetRadianAtTime.
            angleDatas.Add(new PosData(turnSpeed, startRadian, simTime, simTime + turnTime, toRadian));

            SimPort SimPortType = null;
            if (this.State == VEHICLE_STATE.MOVE_TO_UNLOAD)
            {
                SimPortType = new SimPort((int)DefaultPortTypes.ARRIVE_TO_UNLOAD, port.Object);
            }
            else if (this.State == VEHICLE_STATE.MOVE_TO_LOAD)
            {
                SimPortType = new SimPort((int)DefaultPortTypes.ARRIVE_TO_LOAD, port.Object);
            }
            else if (this.State == VEHICLE_STATE.IDLE)
            {
                SimPortType = new SimPort((int)DefaultPortTypes.ARRIVE_TO_IDLE);
            }

            // ToNode carries the target, which ArriveToUnload passes on with ENT_EXIT.
            SimPortType.ToNode = toNode;
            base.EvtCalendar.AddEvent(simTime + turnTime, this, SimPortType);
        }

        /// <summary>
        /// Maps a node to its table key. If an in-link is a Vehicle whose Line is this node, the
        /// vehicle's ID is used, because the table is built from InLinkNodes; otherwise the node's
        /// own ID is used.
        /// </summary>
        private uint GetTurnTimeID(TXNode node)
        {
            var link = InLinkNodes.FirstOrDefault(x => x is Vehicle && ReferenceEquals(((Vehicle)x).Line, node));
            return link != null ? link.ID : node.ID;
        }

        /// <summary>
        /// Returns the time for the shorter turn. The gap is wrapped into [−π, π] as in
        /// SetFromToRadian, its size is divided by the third argument, which callers pass as the
        /// turn speed, and the result is rounded to two decimals. For example, 0 to π/2 at speed 2
        /// gives 0.7854, rounded to 0.79.
        /// </summary>
        protected double GetTurnTime(double fromRadian, double toRadian, double turnTime)
        {
            double radian = Math.Abs(toRadian - fromRadian);

            double angle = toRadian - fromRadian;
            while (angle > Math.PI || angle < -Math.PI)
            {
                if (angle > Math.PI)
                {
                    toRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                    radian = Math.Abs(toRadian - fromRadian);
                }
                else if (angle < -Math.PI)
                {
                    fromRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                    radian = Math.Abs(toRadian - fromRadian);
                }
            }

            return Math.Round(radian / turnTime, 2);
        }

        /// <summary>
        /// Uses the same wrapping but returns the unsigned shorter angle itself; Move divides it by
        /// the table time to get a speed.
        /// </summary>
        protected double GetTurnAngle(double fromRadian, double toRadian)
        {
            double radian = Math.Abs(toRadian - fromRadian);

            double angle = toRadian - fromRadian;
            while (angle > Math.PI || angle < -Math.PI)
            {
                if (angle > Math.PI)
                {
                    toRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                    radian = Math.Abs(toRadian - fromRadian);
                }
                else if (angle < -Math.PI)
                {
                    fromRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                    radian = Math.Abs(toRadian - fromRadian);
                }
            }

            return radian;
        }

        /// <summary>
        /// Uses the same wrapping and returns the angle divided by the third argument, without
        /// rounding.
        /// </summary>
        protected double GetTurnSpeed(double fromRadian, double toRadian, double turnTime)
        {
            double radian = Math.Abs(toRadian - fromRadian);

            double angle = toRadian - fromRadian;
            while (angle > Math.PI || angle < -Math.PI)
            {
                if (angle > Math.PI)
                {
                    toRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                    radian = Math.Abs(toRadian - fromRadian);
                }
                else if (angle < -Math.PI)
                {
                    fromRadian -= 2 * Math.PI;
                    angle = toRadian - fromRadian;
                    radian = Math.Abs(toRadian - fromRadian);
                }
            }

            return radian / turnTime;
        }

        /// <summary>
        /// At the end of a turn toward a source, starts loading the first waiting arrival if there
        /// is one.
        /// </summary>
        protected void ArriveToLoad(Time simTime, SimPort port)
        {
            if (this.ArrivedPorts.Count > 0)
            {
                SimPort newPort = this.ArrivedPorts.First();
                SimPort loadStart = new SimPort((int)SimPortType.START_LOADINGnTURN, newPort.Object, newPort.FromNode);
                this.ExternalFunction(simTime, loadStart);
            }
        }

        /// <summary>
        /// At the end of a turn toward the target, sends ENT_EXIT to itself so ExternalFunction
        /// passes the object on to ToNode.
        /// </summary>
        protected void ArriveToUnload(Time simTime, SimPort port)
        {
            SimPort defaultPort = new SimPort((int)DefaultPortTypes.ENT_EXIT, port.Object, this);
            defaultPort.ToNode = port.ToNode;
            this.ExternalFunction(simTime, defaultPort);
        }

        protected void ArriveToIdle(Time simTime, SimPort port)
        {
            // Stores the last segment's end angle before clearing the timeline, so GetRadianAtTime
            // keeps returning it; loading then starts if arrivals waited during the turn.
            AngleInRadians = angleDatas.Last()._endPos;
            this.angleDatas.Clear();
            if (this.ArrivedPorts.Count > 0)
            {
                SimPort newPort = this.ArrivedPorts.First();
                SimPort loadStart = new SimPort((int)SimPortType.START_LOADINGnTURN, newPort.Object, newPort.FromNode);
                this.ExternalFunction(simTime, loadStart);
            }
        }

        /// <summary>
        /// Every path returns false, so the object is never accepted here. When the diverter is
        /// idle and empty with arrivals waiting, it aims toNode at the requesting node, or at its
        /// Vehicle's Line. It then either signals ARRIVE_TO_LOAD at once if already facing that
        /// node, or starts a turn, queued after the last segment if one exists.
        /// </summary>
        public override bool IsEnter(SimPort port)
        {
            Time simTime = SimEngine.Instance.TimeNow;
            if (this.State == VEHICLE_STATE.IDLE && this.ArrivedPorts.Count > 0 && this.EnteredObjects.Count == 0 && this.RequestedObjects.Count == 0)
            {
                Part part = port.Object as Part;
                if (port.FromNode is Vehicle)
                {
                    this.toNode = ((Vehicle)port.FromNode).Line;
                }
                else
                {
                    this.toNode = port.FromNode as TXNode;
                }

                SetFromToRadian(fromNode, toNode);
                // An exact comparison: facing the requester already means no turn is needed.
                if (this.State == VEHICLE_STATE.IDLE && this.ArrivedPorts.Count > 0 && this.EnteredObjects.Count == 0 && this.RequestedObjects.Count == 0 && AngleInRadians == toRadian)
                {
                    SimPort newPort = new SimPort((int)DefaultPortTypes.ARRIVE_TO_LOAD, port.Object);
                    this.InternalFunction(simTime, newPort);
                    return false;
                }
                else
                {
                    this.State = VEHICLE_STATE.MOVE_TO_LOAD;
                    var internalPort = new SimPort((int)DefaultPortTypes.INTERNAL_MOVE, part);
                    if (this.angleDatas.Count() > 0)
                    {
                        this.EvtCalendar.AddEvent(this.angleDatas.Last()._endTime, this, internalPort);
                    }
                    else
                    {
                        this.InternalFunction(simTime, internalPort);
                    }
                    return false;
                }
            }

            return false;
        }

        protected override void Leave(Time simTime, SimPort port)
        {
        }

        /// <summary>
        /// Returns the angle at simTime from the timeline, or the stored angle when the timeline is
        /// empty.
        /// </summary>
        public double GetRadianAtTime(Time simTime)
        {
            double radian = 0d;
            if (angleDatas.Count == 0)
            {
                radian = this._angleInRadians;
            }

            else
            {
                for (int index = 0; index < angleDatas.Count; index++)
                {
                    var item = angleDatas[index];
                    // The active segment is interpolated from its start angle toward its end angle
                    // by the distance Physics.GetLength_v0_a_t gives for the start speed,
                    // _celerate and the elapsed seconds.
                    if (item._startTime <= simTime && item._endTime > simTime)
                    {
                        if (item._endPos >= item._startPos)
                        {
                            radian = item._startPos + Physics.GetLength_v0_a_t(item._startSpeed, item._celerate, (simTime - item._startTime).TotalSeconds);
                            break;
                        }
                        else if (item._endPos < item._startPos)
                        {
                            radian = item._startPos - Physics.GetLength_v0_a_t(item._startSpeed, item._celerate, (simTime - item._startTime).TotalSeconds);
                            break;
                        }
                    }
                    else if (simTime >= item._startTime)
                    {
                        // A finished segment sets the angle to its end, and later finished
                        // segments overwrite earlier ones.
                        radian = item._endPos;
                    }
                }
            }

            // An angle exactly 2π away from fromRadian points the same way, so it is snapped to
            // fromRadian; Move's equality check against fromRadian then holds.
            if (radian - 2 * Math.PI == this.fromRadian)
            {
                radian = this.fromRadian;
            }
            else if (radian + 2 * Math.PI == this.fromRadian)
            {
                radian = this.fromRadian;
            }

            return radian;
        }

        /// <summary>
        /// Sets the pose for each frame from the timeline: it rotates the diverter and places each
        /// entered part Size.Z above its position with the same rotation. Errors are logged.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            try
            {
                Time simTime = SimEngine.Instance.TimeNow;
                double radian = GetRadianAtTime(simTime);

                this.SetRotate(radian, PVector3.UnitZ);
                foreach (var part in this.EnteredObjects)
                {
                    part.PosVec3 = this.PosVec3 + new PVector3(0, 0, this.Size.Z);
                    part.SetRotate(radian, PVector3.UnitZ);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }
    }

    /// <summary>
    /// Holds one directed pair of link node IDs and the time the diverter needs to turn from the
    /// first to the second. The IDs are fixed at construction, while TurnTime can be reassigned.
    /// </summary>
    public class FromToTurnTime
    {
        private uint fromID;

        private uint toID;

        public FromToTurnTime(uint fromID, uint toID, double turnTime)
        {
            this.fromID = fromID;
            this.toID = toID;
            this.TurnTime = turnTime;
        }

        [Browsable(true)]
        [DisplayName("1. From ID")]
        public uint FromID
        {
            get
            {
                return fromID;
            }
        }

        [Browsable(true)]
        [DisplayName("2. To ID")]
        public uint ToID
        {
            get
            {
                return toID;
            }
        }

        public double TurnTime
        {
            get;
            set;
        }
    }
}

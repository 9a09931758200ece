/*
 * Holds one transport command of the simulation: the part it moves, its MR and SubCS, its start
 * and end stations, its routes, its vehicle, and a timestamp for each phase of its life. Outside
 * code sets the phase timestamps (activated, assigned, loading start, loaded, unloading start,
 * completed). Read-only properties turn consecutive pairs of them into durations and speeds for
 * display. Newtonsoft writes fields only, so live object references are marked JsonIgnore.
 * PreprocessForSerialization must run before writing to swap those references for IDs, and
 * PreprocessForDeserialization must run after reading to look them up again in ModelManager and
 * FactoryManager.
 */
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalvatia.Model.Base
{
    #region For Serialization

    // Only fields are serialized, private ones included, and properties are not, so the JsonIgnore
    // on each field below decides what is written.
    [JsonObject(MemberSerialization.Fields)]
    #endregion
    public partial class Command : IPreprocessSerialization
    {
        /// <summary>
        /// Constructors that receive a SubCS number commands from that SubCS's CurrentID counter.
        /// </summary>
        protected uint _id;
        protected string _name;
        #region //MR
        /// <summary>
        /// Browsable(false) hides a property from a property grid; Browsable(true), with an
        /// optional DisplayName, shows it under that label.
        /// </summary>
        [Browsable(false)]
        public Station EndNode
        {
            get { return _endNode; }
            set { this._endNode = value; }
        }
        [Browsable(false)]
        public Station StartNode
        {
            get { return _startNode; }
            set { this._startNode = value; }
        }
        
        [JsonIgnore]
        private List<TXNode> _route = new List<TXNode>();

        /// <summary>
        /// A route of TXNodes, kept apart from the TransportLine lists AcquireRoute and
        /// ActualRoute.
        /// </summary>
        public List<TXNode> Route
        {            
            get { return _route; }
            set { _route = value; }
        }
        [Browsable(true)]
        public uint Id
        {
            get { return _id; }
            set { this._id = value; }
        }

        [Browsable(true)]
        public string Name
        {
            get { return _name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Plain copies of the MR id and the SubCS and part names, taken by the five-argument
        /// constructor; they are serialized, so they stay readable after the MR, SubCS and Part
        /// references are dropped.
        /// </summary>
        private uint _mrID;
        private string _csName;
        private string _partName;

        [Browsable(true)]
        public string PartName
        {
            get { return _partName; }
            set { this._partName = value; }
        }
        [Browsable(false)]
        public MR MR
        {
            get { return _mr; }
            set { this._mr = value; }
        }
        [Browsable(true)]
        public uint MRID
        {
            get { return _mrID; }
            set { this._mrID = value; }
        }
        [Browsable(false)]
        public SubCS SubCS
        {
            get { return _subCS; }
            set { this._subCS = value; }
        }
        [Browsable(true)]
        public string CSName
        {
            get { return _csName; }
            set { this._csName = value; }
        }

        /// <summary>
        /// Read-only; the underlying field is set only by the five-argument constructor and by
        /// PreprocessForDeserialization.
        /// </summary>
        [Browsable(false)]
        public Part Part
        {
            get { return _part; }
        }


        [Browsable(false)]
        public Time ActivatedTime
        {
            get { return _activatedTime; }
            set { this._activatedTime = value; }
        }

        [Browsable(false)]
        public DateTime ActivatedDateTime
        {
            get { return _activatedDateTime; }
            set { this._activatedDateTime = value; }
        }
        [Browsable(true)]
        [DisplayName("Activated Time")]
        public string StringActivatedTime
        {
            get
            {
                // An unset DateTime keeps its default value, so a command that was never activated
                // shows 0001-01-01 00:00:00.
                return this.ActivatedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }


        [Browsable(false)]
        public Time CompletedTime
        {
            get { return _completedTime; }
            set { _completedTime = value; }
        }

        [Browsable(false)]
        public DateTime CompletedDateTime
        {
            get { return _completedDateTime; }
            set { _completedDateTime = value; }
        }
        [Browsable(true)]
        [DisplayName("Completed Time")]
        public string StringCompletedTime
        {
            get
            {
                return this.CompletedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        [Browsable(false)]
        public List<TransportLine> AcquireRoute
        {
            get { return _lstAcquireRoute; }
            set { _lstAcquireRoute = value; }
        }

        [Browsable(false)]
        public string AcquireRouteIDString
        {
            get
            {
                string routeString = string.Empty;
                if (_lstAcquireRoute != null)
                {
                    List<TransportLine> lstRoute = _lstAcquireRoute.ToList();
                    foreach (TransportLine tl in lstRoute)
                    {
                        routeString += tl.ID.ToString() + "/";
                    }
                }
                return routeString;
            }
        }

        [Browsable(false)]
        public List<TransportLine> ActualRoute
        {
            get { return _lstRoute; }
            set { _lstRoute = value; }
        }

        [Browsable(false)]
        public string ActualRouteIDString
        {
            get
            {
                // Same format as AcquireRouteIDString, built from the actual route.
                string routeString = string.Empty;
                if (_lstRoute != null)
                {
                    List<TransportLine> lstRoute = _lstRoute.ToList();
                    foreach (TransportLine tl in lstRoute)
                    {
                        routeString += tl.ID.ToString() + "/";
                    }
                }
                return routeString;
            }
        }

        protected double _priority;
        [Browsable(true)]
        public double Priority
        {
            get { return _priority; }
            set { this._priority = value; }
        }

        protected COMMAND_STATE _state;
        [Browsable(true)]
        public COMMAND_STATE State
        {
            get { return _state; }
            set { this._state = value; }
        }

        

        protected double _transferringDistance;
        [Browsable(true)]
        [DisplayName("Transferring Distance(mm)")]
        public double TransferringDistance
        {
            get { return _transferringDistance; }
            set { this._transferringDistance = value; }
        }
        protected double _transferringSpeed;

        protected double _totalTime;
        [Browsable(true)]
        [DisplayName("Total Time(s)")]
        public double TotalTime
        {
            get 
            {
                // Not rounded, unlike the phase durations; the value is also cached in _totalTime,
                // and 0 is reported while completion is not later than activation.
                _totalTime =
                    (this._completedDateTime - this._activatedDateTime).TotalSeconds;
                if(_totalTime <= 0.0) { return 0.0; }
                return _totalTime;
            }            
        }


        #region Time 정보
        #region //a. 생성되어서 할당받을 때까지 (대기시간)
        /// <summary>
        /// 할당되었을 때 시간 정보
        /// </summary>
        [Browsable(false)]
        public Time AssignedTime
        {
            get { return _assignedTime; }
            set { this._assignedTime = value; }
        }

        /// <summary>
        /// 할당되었을 때 시간 정보
        /// </summary>
        [Browsable(false)]
        public DateTime AssignedDateTime
        {
            get { return _assignedDateTime; }
            set { this._assignedDateTime = value; }
        }
        [Browsable(true)]
        [DisplayName("Assigned Time")]
        public string StringAssignedTime
        {
            get { return AssignedDateTime.ToString("yyyy-MM-dd HH:mm:ss"); }
        }
        #endregion

        #region //b. 할당받아서 화물을 싣기 위해서 이동할 때까지 (이동시간)
        
        [Browsable(false)]
        public Time LoadingStartTime
        {
            get { return _loadingStartTime; }
            set { this._loadingStartTime = value; }
        }

        [Browsable(false)]
        public DateTime LoadingStartDateTime
        {
            get { return _loadingStartDateTime; }
            set { this._loadingStartDateTime = value; }
        }
        
        [Browsable(false)]
        public Time LoadedTime
        {
            get { return _loadedTime; }
            set { this._loadedTime = value; }
        }

        [Browsable(false)]
        public DateTime LoadedDateTime
        {
            get { return _loadedDateTime; }
            set { this._loadedDateTime = value; }
        }
        [Browsable(true)]
        [DisplayName("Loaded Time")]
        public string StringLoadedTime
        {
            get { return LoadedDateTime.ToString("yyyy-MM-dd HH:mm:ss"); }
        }

        #endregion

        #region //c. 이동해서 화물을 싣기 시작하고 어느 위치로 이송시작할 때까지 (로딩시간)

        
        [Browsable(false)]
        public Time UnloadingStartTime
        {
            get { return _unloadingStartTime; }
            set { this._unloadingStartTime = value; }
        }

        [Browsable(false)]
        public DateTime UnloadingStartDateTime
        {
            get { return _unloadingStartDateTime; }
            set { this._unloadingStartDateTime = value; }
        }
        #endregion
        /// <summary>
        /// Each phase has a simulation Time paired with a DateTime; the duration properties below
        /// read only the DateTime fields.
        /// </summary>
        protected Time _activatedTime;

        protected DateTime _activatedDateTime;

        private Time _assignedTime;

        /// <summary>
        /// Controller에 할당될 때까지 시간
        /// </summary>
        [Browsable(true)]
        [DisplayName("Queued Time(s)")]
        public double QueuedTime
        {
            get
            {
                // Example: activated at 10:00:00.00 and assigned at 10:00:12.34 gives 12.34 s,
                // rounded to 12.3. Before assignment, _assignedDateTime still holds its default,
                // the difference is negative, and 0 is reported.
                double queuedTime = Math.Round((this._assignedDateTime - _activatedDateTime).TotalSeconds, 1);

                if (queuedTime <= 0.0) { return 0.0; }
                return queuedTime;
            }
        }
        /// <summary>
        /// Keeps the default DateTime, DateTime.MinValue, until the phase is recorded, which is
        /// what makes unfinished phases clamp to 0.
        /// </summary>
        private DateTime _assignedDateTime = new DateTime();
        private Time _loadingStartTime;
        private DateTime _loadingStartDateTime = new DateTime();
        /// <summary>
        /// Controller에 할당되어서 controller대기시간
        /// </summary>
        [Browsable(true)]
        [DisplayName("Waiting Time(s)")]
        public double WaitingTime
        {
            get
            {
                // Time from assignment until loading starts, rounded to 0.1 s and clamped at 0
                // like QueuedTime.
                double waitingTime = Math.Round((this._loadingStartDateTime - _assignedDateTime).TotalSeconds, 1);
                if (waitingTime <= 0.0) { return 0.0; }
                return waitingTime;
            }
        }
        private Time _loadedTime;
        private DateTime _loadedDateTime = new DateTime();
        [Browsable(true)]
        [DisplayName("Acquiring Time(s)")]
        public double LoadingTime
        {
            get
            {
                // Shown as "Acquiring Time": from loading start until the part is loaded, rounded
                // and clamped the same way.
                double loadingTime = Math.Round((this._loadedDateTime - _loadingStartDateTime).TotalSeconds, 1);
                if (loadingTime <= 0.0) { return 0.0; }
                return loadingTime;
            }
        }
        private Time _unloadingStartTime;
        protected DateTime _unloadingStartDateTime = new DateTime();
        [Browsable(true)]
        [DisplayName("Transferring Time(s)")]
        public double TransferringTime
        {
            get
            {
                // From loaded until unloading starts, rounded to 0.1 s and clamped at 0.
                double shippingTime = Math.Round((this._unloadingStartDateTime - _loadedDateTime).TotalSeconds, 1);
                if (shippingTime <= 0.0) { return 0.0; }

                return shippingTime;
            }
        }
        protected Time _completedTime;
        protected DateTime _completedDateTime = new DateTime();
        [Browsable(true)]
        [DisplayName("Deposit Time(s)")]
        public double UnloadingTime
        {
            get
            {
                // Not clamped at 0 like the other phases, so if _unloadingStartDateTime is later
                // than _completedDateTime, for example while completion is unset, the result is
                // negative.
                return Math.Round((this._completedDateTime - this._unloadingStartDateTime).TotalSeconds, 1);
            }
        }
        #endregion
        
        private double _waitingDistance;
        private double _waitingSpeed;

        [Browsable(true)]
        [DisplayName("Waiting Distance(mm)")]
        public double WaitingDistance
        {
            get { return _waitingDistance; }
            set { this._waitingDistance = value; }
        }
        [Browsable(false)]
        public double WaitingSpeed
        {
            get
            {
                // Distance in mm divided by WaitingTime in s. When WaitingTime is clamped to 0,
                // the double division gives infinity, or NaN if the distance is also 0, instead of
                // throwing.
                _waitingSpeed = _waitingDistance / WaitingTime;
                return Math.Round(_waitingSpeed, 1);
            }
        }

        private double _scheduleCost;
        [Browsable(false)]
        public double TransferringSpeed
        {
            get
            {
                // Same calculation using TransferringDistance and TransferringTime; the unrounded
                // value is cached in _transferringSpeed before rounding.
                _transferringSpeed = _transferringDistance / TransferringTime;
                return Math.Round(_transferringSpeed, 1);
            }
        }
        /// <summary>
        /// Both TransportLine lists are left out of JSON and are written as the ID lists
        /// _lstAcquireRoute4Serial and _lstRoute4Serial instead.
        /// </summary>
        [JsonIgnore]
        protected List<TransportLine> _lstAcquireRoute;
        [JsonIgnore]
        protected List<TransportLine> _lstRoute;
        
        [Browsable(false)]
        public Vehicle Vehicle
        {
            get { return _vehicle; }
            set { this._vehicle = value; }
        }
        [Browsable(true)]
        [DisplayName("Vehicle ID")]
        public uint VehicleID
        {
            get
            {
                // Returns 0 when no vehicle is assigned, so 0 in a grid means unassigned.
                if (this.Vehicle != null)
                {
                    return this.Vehicle.ID;
                }
                return 0;
            }
        }
        [Browsable(true)]
        [DisplayName("Schedule Cost")]
        public double ScheduleCost
        {
            get { return _scheduleCost; }
            set { this._scheduleCost = value; }
        }

        #endregion

        #region //station
        // Start station
        [Browsable(false)]
        public Station StartStation
        {
            get { return _startStation; }
            set { this._startStation = value; }
        }

        // end station
        [Browsable(false)]
        public Station EndStation
        {
            get { return _endStation; }
            set { this._endStation = value; }
        }

        [Browsable(true)]
        [DisplayName("Update Count")]
        public uint UpdateCount { get; set; }

        [Browsable(true)]
        [DisplayName("Reroute Count")]
        public uint RerouteCount { get; set; }

        #endregion

        #region //p13
        protected COMMAND_TYPE _commandType;

        [Browsable(false)]
        public COMMAND_TYPE CommandType
        {
            get { return _commandType; }
            set { this._commandType = value; }
        }

        protected double _estimatedDuration = 0.0;

        public double EstimatedDuration
        {
            get { return _estimatedDuration; }
            set { this._estimatedDuration = value; }
        }

        protected double _noBlockingTime;

        [Browsable(false)]
        public double NoBlockingTime
        {
            get { return _noBlockingTime; }
            set { this._noBlockingTime = value; }
        }

        protected double _waitTimeOut;

        [Browsable(false)]
        public double WaitTimeOut
        {
            get { return _waitTimeOut; }
            set { this._waitTimeOut = value; }
        }

        #endregion

        #region For Serialization

        private Jalvatia.Geometry.PVector3 _endPos = Jalvatia.Geometry.PVector3.Zero;
        /// <summary>
        /// Each live reference below is skipped by JSON and has a matching *4Serial field that
        /// holds its ID across a save.
        /// </summary>
        [JsonIgnore]
        private Station _startNode;
        [JsonIgnore]
        private Station _endNode;
        [JsonIgnore]
        private Station _startStation;
        [JsonIgnore]
        private Station _endStation;
        [JsonIgnore]
        private Part _part;
        [JsonIgnore]
        private Vehicle _vehicle;
        [JsonIgnore]
        private MR _mr;
        [JsonIgnore]
        private SubCS _subCS;

        // For Serialization
        [StorableAttribute(false)]
        uint _part4Serial;
        [StorableAttribute(false)]
        uint _vehicle4Serial;
        [StorableAttribute(false)]
        uint _subCS4Serial;
        [StorableAttribute(false)]
        uint _mr4Serial;
        [StorableAttribute(false)]
        uint _startNode4Serial;
        [StorableAttribute(false)]
        uint _endNode4Serial;
        [StorableAttribute(false)]
        List<uint> _route4Serial;
        [StorableAttribute(false)]
        List<uint> _lstAcquireRoute4Serial;
        [StorableAttribute(false)]
        List<uint> _lstRoute4Serial;
        [StorableAttribute(false)]
        uint _startStation4Serial;
        [StorableAttribute(false)]
        uint _endStation4Serial;

        /// <summary>
        /// Run before serializing. Each reference that is set has its ID stored in the matching
        /// *4Serial field and is then nulled, so the command no longer has working references until
        /// PreprocessForDeserialization restores them. A reference that is already null leaves its
        /// *4Serial field as it was.
        /// </summary>
        public void PreprocessForSerialization()
        {
            if (_part != null)
            {
                _part4Serial = _part.ID;
                _part = null;
            }
            if (_vehicle != null)
            {
                _vehicle4Serial = _vehicle.ID;
                _vehicle = null;
            }
            if (_startNode != null)
            {
                _startNode4Serial = _startNode.ID;
                _startNode = null;
            }
            if (_endNode != null)
            {
                _endNode4Serial = _endNode.ID;
                _endNode = null;
            }
            // Each route list becomes an ID list in the same order, and the list itself is set to
            // null.
            if (_route != null)
            {
                _route4Serial = new List<uint>();
                foreach (TXNode node in _route)
                {
                    _route4Serial.Add(node.ID);
                }
                _route = null;
            }
            if (_lstAcquireRoute != null)
            {
                _lstAcquireRoute4Serial = new List<uint>();
                foreach (TXNode node in _lstAcquireRoute)
                {
                    _lstAcquireRoute4Serial.Add(node.ID);
                }
                _lstAcquireRoute = null;
            }
            if (_lstRoute != null)
            {
                _lstRoute4Serial = new List<uint>();
                foreach (TXNode node in _lstRoute)
                {
                    _lstRoute4Serial.Add(node.ID);
                }
                _lstRoute = null;
            }
            if (_startStation != null)
            {
                _startStation4Serial = _startStation.ID;
                _startStation = null;
            }
            if (_endStation != null)
            {
                _endStation4Serial = _endStation.ID;
                _endStation = null;
            }
            if (_mr != null)
            {
                _mr4Serial = _mr.Id;
                _mr = null;
            }
            if (_subCS != null)
            {
                _subCS4Serial = _subCS.ID;
                _subCS = null;
            }
        }

        /// <summary>
        /// Run after deserializing. A single reference is resolved only when its stored ID is a key
        /// of ModelManager.Instance.Parts or SimNodes; otherwise it stays null. SimNodes entries
        /// are cast to the expected node type.
        /// </summary>
        public void PreprocessForDeserialization()
        {
            if (ModelManager.Instance.Parts.ContainsKey(_part4Serial))
            {
                _part = ModelManager.Instance.Parts[_part4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_vehicle4Serial))
            {
                _vehicle = (Vehicle)ModelManager.Instance.SimNodes[_vehicle4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_startNode4Serial))
            {
                _startNode = (Station)ModelManager.Instance.SimNodes[_startNode4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_endNode4Serial))
            {
                _endNode = (Station)ModelManager.Instance.SimNodes[_endNode4Serial];
            }
            // Unlike the single references, list entries are indexed without a ContainsKey check,
            // so every stored ID is expected to be present. Each ID list is cleared once its
            // objects are rebuilt.
            if (_route4Serial != null)
            {
                _route = new List<TXNode>();
                foreach (uint id in _route4Serial)
                {
                    _route.Add((TXNode)ModelManager.Instance.SimNodes[id]);
                }
                _route4Serial = null;
            }
            if (_lstAcquireRoute4Serial != null)
            {
                _lstAcquireRoute = new List<TransportLine>();
                foreach (uint id in _lstAcquireRoute4Serial)
                {
                    _lstAcquireRoute.Add((TransportLine)ModelManager.Instance.SimNodes[id]);
                }
                _lstAcquireRoute4Serial = null;
            }
            if (_lstRoute4Serial != null)
            {
                _lstRoute = new List<TransportLine>();
                foreach (uint id in _lstRoute4Serial)
                {
                    _lstRoute.Add((TransportLine)ModelManager.Instance.SimNodes[id]);
                }
                _lstRoute4Serial = null;
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_startStation4Serial))
            {
                _startStation = (Station)ModelManager.Instance.SimNodes[_startStation4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_endStation4Serial))
            {
                _endStation = (Station)ModelManager.Instance.SimNodes[_endStation4Serial];
            }
            // The MR is looked up in FactoryManager.Instance.MCS.DicMR, so that dictionary must be
            // filled before this runs.
            if (FactoryManager.Instance.MCS.DicMR.ContainsKey(_mr4Serial))
            {
                _mr = FactoryManager.Instance.MCS.DicMR[_mr4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_subCS4Serial))
            {
                _subCS = (SubCS)ModelManager.Instance.SimNodes[_subCS4Serial];
            }
        }

        #endregion

        
        /// <summary>
        /// The id comes from the SubCS counter when a SubCS is set and is 0 otherwise; both
        /// TransportLine lists start empty.
        /// </summary>
        public Command()
        {
            _id = this.SubCS != null ? this.SubCS.CurrentID++ : 0;
            _lstAcquireRoute = new List<TransportLine>();
            _lstRoute = new List<TransportLine>();
        }

        public Command(SubCS subCS)
        {
            // Post-increment: the command takes the counter's current value and the SubCS moves
            // on, so CurrentID 5 gives id 5 and leaves 6.
            _id = subCS.CurrentID++;
            _lstAcquireRoute = new List<TransportLine>();
            _lstRoute = new List<TransportLine>();
        }

        public Command(uint id)
        {
            // Uses the given id as is and leaves every SubCS counter untouched.
            _id = id;
            _lstAcquireRoute = new List<TransportLine>();
            _lstRoute = new List<TransportLine>();
        }

        //현재 command
        public Command(MR mr, SubCS cs, Part part, Station startNode, Station endNode)
        {
            // Takes the next id from cs as Command(SubCS) does and names the command through
            // GetName, so id 5 becomes "CMD5". part, mr and cs must be non-null because their
            // names and id are copied here.
            _id = cs.CurrentID ++;
            Name = this.GetName(_id);
            this._part = part;
            PartName = part.Name;
            this.MR = mr;
            MRID = mr.Id;
            this.SubCS = cs;
            CSName = cs.Name;
            StartNode = startNode;
            EndNode = endNode;  
        }

        private string GetName(uint id)
        {
            return "CMD" + id.ToString();
        }
    }
}

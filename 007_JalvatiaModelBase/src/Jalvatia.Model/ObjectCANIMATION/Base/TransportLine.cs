/*
 * Models a transport line in a discrete-event simulation. A line is a straight or circular-arc
 * segment between a start and an end TransportPoint, and it carries sensors and intermediate
 * stations kept sorted by their distance along it. Objects on the line are tracked in parallel
 * per-object lists (start position, start time, start speed, motion segments), reached through a
 * map from object ID to list index; AddObject and RemoveObject keep that map in step with
 * EnteredObjects. Enter and Leave wrap this bookkeeping and add to command travel distances, while
 * the position, angle, velocity and time queries read the motion segments. SetInOutTXNode derives
 * neighbouring link nodes from the topology, and the serialization hooks swap object references
 * for IDs and back again.
 */
using Logger;
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.Fields)]
    public partial class TransportLine : TXNode, ICurvedLine
    {
        #region Attributes
        /// <summary>
        /// 기준 Map이 좌우 Map이랑 다른 경우에는 Center Map이 기준으로 잡혀서 출고역에서 Origin이 다를 수 있다.
        /// 실제 객체의 위치와 계산로직 등에 사용될 Origin은 다를 수 밖에 없다.
        /// </summary>
        #region Members
        #region Selialization Members
        private double _maxSpeed = 1200.0;

        /// <summary>
        /// Start and end points are excluded from JSON output. PreprocessForSerialization carries
        /// them as IDs in _startPoint4Serial and _endPoint4Serial, and PreprocessForDeserialization
        /// resolves them again through ModelManager.
        /// </summary>
        [JsonIgnore]
        protected TransportPoint _startPoint = null;
        [JsonIgnore]
        protected TransportPoint _endPoint = null;

        /// <summary>
        /// The name is the persisted form of the bay. The Bay property resolves it lazily into
        /// _bay, and assigning Bay rewrites it.
        /// </summary>
        [Storable(true)]
        private string _bayName = string.Empty;

        [Storable(true)]
        private string _bayFromTo = string.Empty;


        //serialize를 위한 정보들
        [JsonIgnore]
        private List<Sensor> _sensors = null;
        /// <summary>
        /// AddStation keeps this list ordered by ascending Length, the offset of each station from
        /// the start point. GetStationLength and Enter read those offsets.
        /// </summary>
        [JsonIgnore]
        private List<Station> _lineStations = null;
        /// <summary>
        /// GetCost returns this value to path search, and Move uses it as the delay before the
        /// LEAVING event.
        /// </summary>
        private double _cost = 0.0;
        /// <summary>
        /// When set, the line is also registered as leaving the end point and entering the start
        /// point, in Initialize4StartEndPoint, ChangeEndPoint, SetInOutTXNode and Clear. It has to
        /// be set before those calls for the reverse links to be made or removed.
        /// </summary>
        private bool _isTwoWay = false;


        /// <summary>
        /// Maps each upstream node to the station where objects coming from it join this line.
        /// Enter turns that station into the entry distance: 0 for the start point, Length for the
        /// end point, otherwise the station's own offset.
        /// </summary>
        [JsonIgnore]
        private Dictionary<TXNode, Station> _inLinkNodeConnections = null;	//들어오는 Link Node와 연결된 Station
        /// <summary>
        /// Maps each downstream node to the station of this line at which objects leave toward it.
        /// SetInOutTXNode fills it, and lines ending at one of this line's stations also write into
        /// it.
        /// </summary>
        [JsonIgnore]
        private Dictionary<TXNode, Station> _outLinkNodeConnections = null;	//나가는 Link Node와 연결된 Station

        /// <summary>
        /// Serialized by each network line's ExternalID, not its node ID, and restored through
        /// ModelManager.NetworkLines.
        /// </summary>
        [JsonIgnore]
        private List<NetworkLine> _nwLines = null;
        #endregion Selialization Members

        /// <summary>
        /// Selects arc geometry in the position and angle queries. When false, positions follow
        /// StartPoint plus Direction scaled by distance.
        /// </summary>
        private bool _isCurved = false;

        private double _length = 0.0; // 라인의 길이

        private double _avgSpeed = 0.0;

        private double _trafficJamRate = 0.0; // 정체도

        private double _minPassingTime = 0.0;   // 최소 이동 시간
        /// <summary>
        /// Speed of the most recent object to leave. Leave sets it from LeaveObject4Line, and Enter
        /// on the next line reads it as that object's entry speed.
        /// </summary>
        private double _lastSpeed = 0.0;

        #region 선로 위 객체의 관리
        // 나가는 차량은 Index를 초과한 차량에 대해서 Index 감소
        private SortedDictionary<uint, int> _lstObjectIndex = null; // Node ID를 Key로 Zone 내에서 ID를 Index로 관리. 우선 MovableObject만을 위해 사용. 이동(생성, 진입, 라인 이동)간에 LststartObject에 비해서 우선순위를 가짐.

        // 2019.02.15 잘못된 위치에서 생겨나서 이동했다가 원래 돌아가는 경우가 발생. 이 현상을 나타내기 위해서는 StartPos와 Time을 고려해야 함.
        private List<double> _lstStartPos = null;
        /// <summary>
        /// These lists run parallel to EnteredObjects. Slot i of each belongs to the object whose
        /// ID maps to i in _lstObjectIndex, so AddObject and RemoveObject insert into and remove
        /// from all of them at the same index.
        /// </summary>
        private List<Time> _lstStartTime = null;
        private List<double> _lstStartSpeed = null;

        /// <summary>
        /// Motion segments for each tracked object, each with start and end time, position and
        /// speed and an acceleration. A Vehicle gets the list returned by its PosDatas at entry;
        /// other objects get an empty list.
        /// </summary>
        private List<List<PosData>> _lstPosData = null; // (Start, EndTime)(속도일정area, 가,감속area)(초기위치, 종료위치)
        #endregion

        private Dictionary<string, ZONE_LINE_TYPE> _dicBay;
        /// <summary>
        /// Cache for the Bay property. It stays null until a lookup by _bayName succeeds.
        /// </summary>
        private Bay _bay = null;

        // Line Data

        private double _radius;
        private double _startDegree;
        private double _arcDegree;

        /// <summary>
        /// Offset of the arc centre from StartPoint. PVector2.GetOrigin recomputes it whenever
        /// Radius, StartDegree or ArcDegree is set, so a value assigned through Origin lasts only
        /// until the next such set.
        /// </summary>
        private PVector2 _origin;
        #endregion Members

        #region Properties
        /// <summary>
        /// When true, GetObjectPosition, GetPositionByDistance, GetObjectRadian and GetObjectDegree
        /// use Radius, StartDegree, ArcDegree and Origin instead of Direction.
        /// </summary>
        [Storable(true)]
        [Browsable(false)]
        public bool IsCurve { get { return _isCurved; } set { _isCurved = value; } }
        /// <summary>
        /// Setting the length also recomputes the minimum passing time when MaxSpeed is positive.
        /// For example, a length of 2400 with a maximum speed of 1200 gives a minimum passing time
        /// of 2.0.
        /// </summary>
        public double Length
        {
            get { return _length; }
            set
            {
                _length = value;

                // 설정 문제. Control과 Task에서 각각 다른 Line 객체를 만든 후에 Control에서 Load 하고 Task에서 Load한 값을 Sync하지 못할 경우 문제.
                if (this._maxSpeed > 0)
                    _minPassingTime = this._length / this._maxSpeed;
            }
        }
        /// <summary>
        /// The setter recomputes the minimum passing time from the current Length. Because the
        /// Length setter does the same, the result is consistent whichever of the two is set last.
        /// </summary>
        public double MaxSpeed
        {
            get
            {
                return this._maxSpeed;
            }
            set
            {
                this._maxSpeed = value;
                this._minPassingTime = this.Length / this._maxSpeed;
            }
        }
        /// <summary>
        /// The stored value is narrowed to float precision before it is returned as a double.
        /// </summary>
        public double MinPassingTime
        {
            get { return (float)_minPassingTime; }
        }

        public double LastSpeed { get { return this._lastSpeed; } set { this._lastSpeed = value; } }

        /// <summary>
        /// Exposes the live index map rather than a copy of it. CallBackObject reads it on other
        /// lines to find an object's slot in their parallel lists.
        /// </summary>
        [Browsable(false)]
        public SortedDictionary<uint, int> LstObjectIndex { get { return this._lstObjectIndex; } }

        [Browsable(false)]
        public List<double> LstStartPos { get { return this._lstStartPos; } }
        [Browsable(false)]
        public List<Time> LstStartTime { get { return this._lstStartTime; } }
        [Browsable(false)]
        public List<double> LstStartSpeed { get { return this._lstStartSpeed; } }
        [Browsable(false)]
        public List<List<PosData>> LstPosData { get { return this._lstPosData; } }

        /// <summary>
        /// Kept in step with StartPoint by that property's setter, which reads the ID of the
        /// assigned point, so the point assigned there must not be null.
        /// </summary>
        [Storable(true)]
        public uint StartStationID { get; set; }
        public virtual TransportPoint StartPoint
        {
            get { return this._startPoint; }
            set
            {
                this._startPoint = value;
                this.StartStationID = _startPoint.ID;
            }
        }
        /// <summary>
        /// Returns an empty string while no start point is assigned, so it is usable before wiring.
        /// </summary>
        public string StartPointName
        {
            get { return (_startPoint != null) ? _startPoint.Name : string.Empty; }
        }
        [Storable(true)]
        public uint EndStationID { get; set; }

        public virtual TransportPoint EndPoint
        {
            get { return this._endPoint; }
            set
            {
                this._endPoint = value;
                this.EndStationID = _endPoint.ID;
            }
        }
        public string EndPointName
        {
            get { return (_endPoint != null) ? _endPoint.Name : string.Empty; }
        }

        /// <summary>
        /// AddSensor keeps this list ordered by ascending Length. CalcLengthToNextSensor relies on
        /// that order to find neighbours by index.
        /// </summary>
        public List<Sensor> Sensors
        {
            get { return this._sensors; }
            set { this._sensors = value; }
        }
        public List<Station> LineStations
        {
            get { return this._lineStations; }
            set { this._lineStations = value; }
        }

        public double Cost
        {
            get { return this._cost; }
            set { this._cost = value; }
        }
        public bool IsTwoWay
        {
            get { return this._isTwoWay; }
            set { this._isTwoWay = value; }
        }
        public Dictionary<TXNode, Station> InLinkNodeConnections
        {
            get { return this._inLinkNodeConnections; }
            set { this._inLinkNodeConnections = value; }
        }
        public Dictionary<TXNode, Station> OutLinkNodeConnections
        {
            get { return this._outLinkNodeConnections; }
            set { this._outLinkNodeConnections = value; }
        }

        [Browsable(false)]
        public double AvgSpeed
        {
            get { return _avgSpeed; }
            private set { _avgSpeed = value; }
        }

        [Browsable(false)]
        public double TrafficJamRate
        {
            get { return _trafficJamRate; }
            private set { _trafficJamRate = value; }
        }

        [Storable(true)]
        public string BayName { get => _bayName; set => _bayName = value; }

        [Storable(true)]
        public string BayFromTo { get => _bayFromTo; set => _bayFromTo = value; }

        /// <summary>
        /// Resolved lazily. While _bay is null and _bayName is a non-empty key of
        /// FactoryManager.Instance.Bays, the first read caches that bay. A name that is not found
        /// leaves the result null and is tried again on the next read.
        /// </summary>
        [Browsable(false)]
        public Bay Bay
        {
            get
            {
                if (_bay == null && _bayName != "" && FactoryManager.Instance.Bays.ContainsKey(this._bayName))
                {
                    _bay = FactoryManager.Instance.Bays[_bayName];
                }

                return _bay;
            }

            // Assigning null clears the name as well, so a later read does not bring the old bay
            // back through the lookup.
            set
            {
                _bay = value;
                if (_bay == null)
                    _bayName = string.Empty;
                else
                    _bayName = _bay.Name;
            }
        }

        [Browsable(false)]
        public Dictionary<string, ZONE_LINE_TYPE> DicBay { get => _dicBay; set => _dicBay = value; }

        /// <summary>
        /// Runs the base parenting first and then increments the inherited _loadLevel counter once
        /// for each parent assignment.
        /// </summary>
        protected override void SetParentNode(CoupledModel coupledModel)
        {
            base.SetParentNode(coupledModel);

            _loadLevel++;
        }

        [Browsable(false)]
        public List<NetworkLine> NWLines { get => _nwLines; set => _nwLines = value; }

        /// <summary>
        /// Each of the three arc parameters recomputes Origin when set, so assigning them in any
        /// order ends with an origin built from all three final values.
        /// </summary>
        [Storable(true)]
        public double Radius
        {
            get
            {
                return this._radius;
            }
            set
            {
                this._radius = value;
                this._origin = PVector2.GetOrigin(_radius, _startDegree, _arcDegree);
            }
        }

        [Storable(true)]
        public double StartDegree
        {
            get
            {
                return this._startDegree;
            }
            set
            {
                this._startDegree = value;
                this._origin = PVector2.GetOrigin(_radius, _startDegree, _arcDegree);
            }
        }

        public PVector2 Origin
        {
            get
            {
                return this._origin;
            }
            set
            {
                this._origin = value;
            }
        }

        [Storable(true)]
        public double ArcDegree
        {
            get
            {
                return this._arcDegree;
            }
            set
            {
                this._arcDegree = value;
                this._origin = PVector2.GetOrigin(_radius, _startDegree, _arcDegree);
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Each constructor runs Initialize, so collections are never null after construction. Only
        /// the last one also wires the end points.
        /// </summary>
        public TransportLine()
        {
            Initialize();
        }

        /// <summary>
        /// The ID comes from ModelManager.Instance.GetNodeAbleID, not from the caller.
        /// </summary>
        public TransportLine(string name)
            : base(ModelManager.Instance.GetNodeAbleID, name)
        {
            Initialize();
        }

        public TransportLine(uint id, string name)
            : base(id, name)
        {
            Initialize();
        }

        /// <summary>
        /// IsTwoWay is still false right after Initialize, so this constructor makes only the
        /// forward registrations on the two points.
        /// </summary>
        public TransportLine(string name, TransportPoint startPoint, TransportPoint endPoint)
            : base(ModelManager.Instance.GetNodeAbleID, name)
        {
            Initialize();
            Initialize4StartEndPoint(startPoint, endPoint);
        }

        /// <summary>
        /// Creates fresh, empty collections for links, sensors, stations, network lines and bays.
        /// It then calls RemoveEnteredObjects to create the parallel per-object tracking lists.
        /// </summary>
        protected virtual void Initialize()
        {
            IsCurve = false;
            this._inLinkNodeConnections = new Dictionary<TXNode, Station>();
            this._outLinkNodeConnections = new Dictionary<TXNode, Station>();
            this._sensors = new List<Sensor>();
            this._lineStations = new List<Station>();
            this._nwLines = new List<NetworkLine>();
			this._dicBay = new Dictionary<string, ZONE_LINE_TYPE>();
			this.RemoveEnteredObjects();
		}

        /// <summary>
        /// After the base call, replaces every parallel tracking list with a new empty one. This
        /// keeps all of them at zero length together, matching an emptied object set.
        /// </summary>
        public override void RemoveEnteredObjects()
        {
            base.RemoveEnteredObjects();
            this._lstObjectIndex = new SortedDictionary<uint, int>();
            this._lstStartPos = new List<double>();
            this._lstStartTime = new List<Time>();
            this._lstStartSpeed = new List<double>();
            this._lstPosData = new List<List<PosData>>();
        }

        /// <summary>
        /// Stores the event calendar that Move schedules on and rebuilds the link tables from the
        /// current topology. It then clears the inherited request and arrival collections.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            this.EvtCalendar = evtCal;

            this.SetInOutTXNode();

            RequestedObjects.Clear();
            ArrivedPorts.Clear();
        }

        /// <summary>
        /// Assigns both end points through their properties, so the station IDs follow. It then
        /// registers the line with both points and derives position, direction and length from
        /// them.
        /// </summary>
        public void Initialize4StartEndPoint(TransportPoint startPoint, TransportPoint endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;

            // Only OutNodes is created when missing. InNodes, OutLines and InLines on both points
            // have to exist already.
            if (StartPoint.OutNodes == null)
                StartPoint.OutNodes = new List<SimNode>(0);

			if (StartPoint.OutNodes == null)
				StartPoint.OutNodes = new List<SimNode>(0);


			// Each registration checks Contains first, so calling this method again on the same
			// points adds no duplicates.
			if (StartPoint.OutNodes.Contains(this) == false)
                StartPoint.OutNodes.Add(this);

            if (StartPoint.OutLines.Contains(this) == false)
                StartPoint.OutLines.Add(this);

			if (EndPoint.InNodes.Contains(this) == false)
                EndPoint.InNodes.Add(this);
            if (EndPoint.InLines.Contains(this) == false)
                EndPoint.InLines.Add(this);

            if (IsTwoWay)
            {
                if (StartPoint.InNodes.Contains(this) == false)
                    StartPoint.InNodes.Add(this);
                if (StartPoint.InLines.Contains(this) == false)
                    StartPoint.InLines.Add(this);

                if (EndPoint.OutNodes.Contains(this) == false)
                    EndPoint.OutNodes.Add(this);
                if (EndPoint.OutLines.Contains(this) == false)
                    EndPoint.OutLines.Add(this);
            }

            // The line's position is the midpoint of its end points. Length is set through the
            // property so that MinPassingTime is refreshed too.
            PosVec3 = PVector3.Center(StartPoint.PosVec3, EndPoint.PosVec3);
            Direction = PVector3.Direction(StartPoint.PosVec3, EndPoint.PosVec3);
            Length = PVector3.Distance(StartPoint.PosVec3, EndPoint.PosVec3);
        }

        /// <summary>
        /// Moves the line's end to another point. It detaches from the old end point, including the
        /// two-way registrations, then attaches to the new one and recomputes midpoint, direction
        /// and length. The start point's registrations stay as they are.
        /// </summary>
        public void ChangeEndPoint(TransportPoint tobeEndPoint)
        {
            // 기존 종료점에서 선로 정보를 지움.
            if (this.EndPoint.InNodes.Contains(this))
                this.EndPoint.InNodes.Remove(this);
            if (this.EndPoint.InLines.Contains(this) == true)
                this.EndPoint.InLines.Remove(this);

            if (this.IsTwoWay)
            {
                if (this.EndPoint.OutNodes.Contains(this))
                    this.EndPoint.OutNodes.Remove(this);
                if (this.EndPoint.OutLines.Contains(this) == true)
                    this.EndPoint.OutLines.Remove(this);
            }

			// 새로운 종료점 설정
			this.EndPoint = tobeEndPoint;

			// 새로운 종료점에 정보 추가
			if (this.EndPoint.InNodes.Contains(this) == false)
				this.EndPoint.InNodes.Add(this);
			if (this.EndPoint.InLines.Contains(this) == false)
				this.EndPoint.InLines.Add(this);
			if (this.IsTwoWay)
			{
				if (this.EndPoint.OutNodes.Contains(this) == false)
					this.EndPoint.OutNodes.Add(this);
				if (this.EndPoint.OutLines.Contains(this) == false)
					this.EndPoint.OutLines.Add(this);
			}

			#region Calc Cost, Locatio, Direction
			this.PosVec3 = PVector3.Center(this.StartPoint.PosVec3, this.EndPoint.PosVec3);
			this.Direction = PVector3.Direction(this.StartPoint.PosVec3, this.EndPoint.PosVec3);
			this.Length = PVector3.Distance(this.StartPoint.PosVec3, this.EndPoint.PosVec3);
			#endregion
		}

		/// <summary>
		/// Inserts the station before the first one whose offset is equal or greater, or appends it
		/// after the last. For example, with stations at 10 and 30, adding 20 lands at index 1,
		/// adding 30 goes before the existing 30, and adding 50 is appended.
		/// </summary>
		public virtual void AddStation(LineStation station, double distance)
        {
            station.Line = this;
            station.Length = distance;

            if (LineStations.Count == 0)
                LineStations.Add(station);
            else
            {
                // Insert into List about Sensor Length
                if (LineStations.Contains(station) == true)
                    return;

                for (int i = 0; i < LineStations.Count; i++)
                {
                    if (LineStations[i].Length >= station.Length)
                    {
                        LineStations.Insert(i, station);
                        break;
                    }
                    else
                    {
                        if (i == LineStations.Count - 1)
                        {
                            LineStations.Add(station);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same ordered insertion as AddStation. There is no membership check, so the same
        /// sensor passed twice ends up in the list twice.
        /// </summary>
        public virtual void AddSensor(Sensor sensor, double distance)
        {
            sensor.Line = this;
            sensor.Length = distance;

            if (Sensors.Count == 0)
                Sensors.Add(sensor);
            else
            {
                for (int i = 0; i < Sensors.Count; i++)
                {
                    if (Sensors[i].Length >= sensor.Length)
                    {
                        Sensors.Insert(i, sensor);
                        break;
                    }
                    else if (i == Sensors.Count - 1)
                    {
                        Sensors.Add(sensor);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the station both ways: it is dropped from the list and its Line is cleared.
        /// </summary>
        public void RemoveStation(LineStation station)
        {
            LineStations.Remove(station);
            station.Line = null;
        }

        public void RemoveSensor(Sensor sensor)
        {
            Sensors.Remove(sensor);
            sensor.Line = null;
        }

        /// <summary>
        /// Returns the station's distance from the start: 0 for the start point, Length for the end
        /// point, and the stored offset for a listed station. Any other station also yields Length.
        /// </summary>
        public double GetStationLength(Station station)
        {
            if (station == StartPoint)
                return 0;
            else if (station == EndPoint)
                return Length;
            else if (LineStations.Contains(station))
                return ((LineStation)station).Length;

            return this.Length;
        }

        /// <summary>
        /// Drops leading segments whose end time is before curTime but always keeps at least one.
        /// For example, segments ending at 5, 9 and 14 checked at time 10 leave only the one ending
        /// at 14. The object must be tracked on this line, or the index lookup throws.
        /// </summary>
        public void ClearGonePosData(Time curTime, SimObj obj)
        {
            int objIdx = _lstObjectIndex[obj.ID];

            List<PosData> posDatas = LstPosData[objIdx];

            while (posDatas.Count > 1 && curTime > posDatas[0]._endTime)
            {
                posDatas.RemoveAt(0);
            }
        }

        // 선로 이동이 완료되고 도착지 Port의 시간이 결정되고 난뒤 경과하는 위치 목표
        public double CalcLengthToNextSensor(Sensor sensor, bool isRightDirection)
        {
            // Returns the offset of the neighbouring sensor in the travel direction, or a line end
            // when there is none. For example, with sensors at 100, 250 and 400 on a line of
            // length 500, from 250 forward gives 400, from 400 forward gives 500, and from 100
            // backward gives 0.
            double lengthToNextSensor = 0.0;

            // With fewer than two sensors there is no neighbour to look up, so only the direction
            // decides between the start (0) and the end (Length).
            if (Sensors.Count < 2)
            {
                if (!isRightDirection)
                    lengthToNextSensor = 0.0;
                else
                    lengthToNextSensor = Length;
            }
            else
            {
                // The sensor is expected to be in Sensors, since its index is used to step to the
                // neighbour.
                int currSensorIdx = Sensors.FindIndex(x => x.Equals(sensor));

                if (isRightDirection)
                {
                    if (currSensorIdx.Equals(Sensors.Count - 1))
                        lengthToNextSensor = Length;
                    else
                        lengthToNextSensor = Sensors[currSensorIdx + 1].Length;
                }
                else
                {
                    if (currSensorIdx.Equals(0))
                        lengthToNextSensor = 0.0;
                    else
                        lengthToNextSensor = Sensors[currSensorIdx - 1].Length;
                }
            }

            return lengthToNextSensor;
        }

        /// <summary>
        /// Dijkstra's shortest path algorithm을 사용할 때, Path의 Cost를 계산해야 한다. TXNodeModel에서 Cost를 계산해야 하나, 
        /// 현재 시뮬레이션 내에서 TransportLine 객체의 Cost를 통해 계산과 이동이 이루어지기 때문에 Delay를 위해 TransportLine에서 이 메소드를 Override한다.
        /// </summary>
        /// <returns></returns>
        public override double GetCost()
        {
            // Path search sees exactly the configured Cost, not a value derived from length or
            // speed.
            return Cost;
        }

        /// <summary>
        /// Works out where and how fast the arriving object joins the line, then hands it to
        /// EnterObject4Line for ordered insertion. Exceptions are logged rather than propagated.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            try
            {
                SimObj simObj = port.Object;
                double distance = 0.0;

                // When the upstream node has no connection entry, the object enters at distance 0,
                // the start of the line.
                if (InLinkNodeConnections.Count != 0 && InLinkNodeConnections.ContainsKey(port.FromNode as TXNode))
                {
                    Station station = InLinkNodeConnections[port.FromNode as TXNode];

                    // Stations are compared by ID. Any station that is neither end point is taken
                    // to be a LineStation, so that its Length can be read.
                    if (station.ID == StartPoint.ID)
                        distance = 0.0;
                    else if (station.ID == EndPoint.ID)
                        distance = this.Length;
                    else
                        distance = ((LineStation)station).Length;
                }

                double lastSpeed = 0.0;

                // Only an upstream TransportLine passes on a speed. Objects arriving from any
                // other node enter at speed 0.
                if (port.FromNode is TransportLine)
                    lastSpeed = ((TransportLine)port.FromNode).LastSpeed;

                EnterObject4Line(simTime, simObj, distance, lastSpeed);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Before releasing the object, adds the distance it covered on this line to its command's
        /// waiting or transferring total, depending on the command state. It then stores the
        /// object's exit speed for the next line to read.
        /// </summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            try
            {
                // 빠져 나갈 때, Command 상태에 따라 거리를 추가해야 한다.
                if (port.Object is Vehicle)
                {
                    Vehicle vh = port.Object as Vehicle;

                    if (vh.Command != null)
                    {
                        Command cmd = vh.Command;

                        // While waiting, the first line of the acquire route counts only the part
                        // after the object's position at AssignedTime. For example, a line of
                        // length 100 with the object at 30 at that time adds 70. Any later line
                        // adds its full Length.
                        if (vh.Command.State == COMMAND_STATE.WAITING)
                        {
                            // 출발지에서 주행 중이면  Waiting 시작후  AssignedTime까지 이  Line을 통과했을 때 출발지점에서 차량 위치까지 지난 거리를 기록.
                            if (base.Name == vh.Command.AcquireRoute[0].Name)
                                cmd.WaitingDistance += (cmd.Vehicle.Line.Length - GetDistanceAtTime(vh, cmd.AssignedTime));
                            else // 출발지 이후에 출발지로 이동하고 있을 때는 해당 Line 띠체 길이를 기록.
                                cmd.WaitingDistance += Length;
                        }
                        else if (vh.Command.State == COMMAND_STATE.TRANSFERRING)
                        {
                            // 출발지에서 주행 중이면  Transferring 시작후  LoadedTime까지 이  Line을 통과했을 때 출발지점에서 차량 위치까지 지난 거리를 기록.
                            if (base.Name == vh.Command.ActualRoute[0].Name)
                                cmd.TransferringDistance += (cmd.Vehicle.Line.Length - GetDistanceAtTime(vh, cmd.LoadedTime));
                            else // 출발지 이후에 출발지로 이동하고 있을 때는 해당 Line 띠체 길이를 기록.
                                cmd.TransferringDistance += Length;
                        }
                    }
                }
                else if (port.Object is Part)
                {
                    // Parts follow the same rules as vehicles, but the first-line case subtracts
                    // from the length of the line currently held by the command's vehicle.
                    Part part = port.Object as Part;
                    if (part.Command != null)
                    {
                        Command cmd = part.Command;

                        if (part.Command.State == COMMAND_STATE.WAITING)
                        {
                            // 출발지에서 주행 중이면  Waiting 시작후  AssignedTime까지 이  Line을 통과했을 때 출발지점에서 차량 위치까지 지난 거리를 기록.
                            if (base.Name == part.Command.AcquireRoute[0].Name)
                                cmd.WaitingDistance += (cmd.Vehicle.Line.Length - GetDistanceAtTime(part, cmd.AssignedTime));
                            else // 출발지 이후에 출발지로 이동하고 있을 때는 해당 Line 띠체 길이를 기록.
                                cmd.WaitingDistance += Length;
                        }
                        else if (part.Command.State == COMMAND_STATE.TRANSFERRING)
                        {
                            // 출발지에서 주행 중이면  Transferring 시작후  LoadedTime까지 이  Line을 통과했을 때 출발지점에서 차량 위치까지 지난 거리를 기록.
                            if (base.Name == part.Command.ActualRoute[0].Name)
                                cmd.TransferringDistance += (cmd.Vehicle.Line.Length - GetDistanceAtTime(part, cmd.LoadedTime));
                            else
                                cmd.TransferringDistance += Length;    // 출발지 이후에 출발지로 이동하고 있을 때는 해당 Line 띠체 길이를 기록.
                        }
                    }
                }

                // This must run after the distance bookkeeping above, because GetDistanceAtTime
                // needs the object's index, and LeaveObject4Line removes it.
                this.LastSpeed = LeaveObject4Line(simTime, port.Object);
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Empty hook that derived lines can override. Nothing shown here calls it.
        /// </summary>
        protected virtual void ArriveToStation(Time simTime, SimPort port)
        {

        }

        /// <summary>
        /// Hook that InternalFunction calls for ARRIVING_TO_SENSOR ports. The base version does
        /// nothing.
        /// </summary>
        protected virtual void ArriveToSensor(Time simTime, SimPort port)
        {
            return;
        }

        /// <summary>
        /// Fills the in and out link tables from the topology around the end points and the line's
        /// stations. Every link is written on both sides: this line records the neighbour and its
        /// joining station, and the neighbour records this line. ContainsKey guards keep the first
        /// station found for each neighbour, so the order of the passes (start, end, two-way,
        /// stations) decides which station wins.
        /// </summary>
        public void SetInOutTXNode()
        {
            if (StartPoint != null && EndPoint != null)
            {
                foreach (SimNode node in StartPoint.InNodes)
                {
                    // A TransportPoint feeding the start point is looked through one level: its
                    // own input nodes become upstream links, all joining at StartPoint.
                    if (node is TransportPoint) // Start Station이 Transport Point인 경우
                    {
                        foreach (SimNode subNode in (node as TransportPoint).InNodes)
                        {
                            if (subNode is TXNode && subNode != this &&
                            InLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                            {
                                if (InLinkNodes.Contains(subNode) == false)
                                    InLinkNodes.Add(subNode as TXNode);

                                if (InLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                    InLinkNodeConnections.Add(subNode as TXNode, StartPoint); // 시작점

                                //OutLinkNodes는 반드시 추가
                                if ((subNode as TXNode).OutLinkNodes.Contains(this) == false)
                                    (subNode as TXNode).OutLinkNodes.Add(this);
                            }
                        }
                    }
                    else
                    {
                        // A TXNode feeding the start point directly becomes an upstream link. This
                        // line is skipped, so it never links to itself.
                        if (node is TXNode && node != this &&
                        InLinkNodeConnections.ContainsKey(node as TXNode) == false)
                        {
                            if (InLinkNodes.Contains(node) == false)
                                InLinkNodes.Add(node as TXNode);

                            if (InLinkNodeConnections.ContainsKey(node as TXNode) == false)
                                InLinkNodeConnections.Add(node as TXNode, StartPoint); // 시작점

                            //OutLinkNodes는 반드시 추가
                            if ((node as TXNode).OutLinkNodes.Contains(this) == false)
                                (node as TXNode).OutLinkNodes.Add(this);
                        }
                        else if (node is LineStation &&
                        InLinkNodeConnections.ContainsKey((node as LineStation).Line) == false &&
                        (node as LineStation).Line != this)
                        {
                            // A LineStation stands for the line that owns it. That owning line
                            // also records this line as leaving through that station, so both
                            // tables agree on the transfer station.
                            if (InLinkNodes.Contains((node as LineStation).Line) == false)
                                InLinkNodes.Add((node as LineStation).Line);

                            if (InLinkNodeConnections.ContainsKey((node as LineStation).Line) == false)
                                InLinkNodeConnections.Add((node as LineStation).Line, StartPoint); // 시작점

                            //OutLinkNodes는 반드시 추가
                            if ((node as LineStation).Line.OutLinkNodes.Contains(this) == false)
                                (node as LineStation).Line.OutLinkNodes.Add(this);

                            if ((node as LineStation).Line.OutLinkNodeConnections.ContainsKey(this) == false)
                                (node as LineStation).Line.OutLinkNodeConnections.Add(this, node as LineStation);
                        }
                    }
                }

                // The mirror pass: nodes fed by the end point become downstream links, leaving at
                // EndPoint, and each of them records this line as an input.
                foreach (SimNode node in EndPoint.OutNodes)
                {
                    if (node is TransportPoint) // Start Station이 Transport Point인 경우
                    {
                        foreach (SimNode subNode in (node as TransportPoint).OutNodes)
                        {
                            if (subNode is TXNode && subNode != this &&
                            OutLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                            {
                                if (OutLinkNodes.Contains(subNode as TXNode) == false)
                                    OutLinkNodes.Add(subNode as TXNode);

                                if (OutLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                    OutLinkNodeConnections.Add(subNode as TXNode, EndPoint);

                                // InLinkNodes는 반드시 추가
                                if ((subNode as TXNode).InLinkNodes.Contains(this) == false)
                                    (subNode as TXNode).InLinkNodes.Add(this);
                            }
                        }
                    }
                    else
                    {
                        if (node is TXNode && node != this &&
                        OutLinkNodeConnections.ContainsKey(node as TXNode) == false)
                        {
                            if (OutLinkNodes.Contains(node as TXNode) == false)
                                OutLinkNodes.Add(node as TXNode);

                            if (OutLinkNodeConnections.ContainsKey(node as TXNode) == false)
                                OutLinkNodeConnections.Add(node as TXNode, EndPoint);

                            // InLinkNodes는 반드시 추가
                            if ((node as TXNode).InLinkNodes.Contains(this) == false)
                                (node as TXNode).InLinkNodes.Add(this);
                        }
                        else if (node is LineStation &&
                        OutLinkNodeConnections.ContainsKey((node as LineStation).Line) == false &&
                        (node as LineStation).Line != this)
                        {
                            // A station on another line that follows the end point makes that line
                            // downstream. That line records entry through its own station.
                            if (OutLinkNodes.Contains((node as LineStation).Line) == false)
                                OutLinkNodes.Add((node as LineStation).Line);

                            if (OutLinkNodeConnections.ContainsKey((node as LineStation).Line) == false)
                                OutLinkNodeConnections.Add((node as LineStation).Line, EndPoint);

                            // InLinkNodes는 반드시 추가
                            if ((node as LineStation).Line.InLinkNodes.Contains(this) == false)
                                (node as LineStation).Line.InLinkNodes.Add(this);

                            if ((node as LineStation).Line.InLinkNodeConnections.ContainsKey(this) == false)
                                (node as LineStation).Line.InLinkNodeConnections.Add(this, node as LineStation);
                        }
                    }
                }


                // In two-way mode the start point also acts as an exit and the end point as an
                // entrance, so the roles of the two passes above are swapped.
                if (IsTwoWay)
                {
                    // Nodes fed by the start point become downstream links leaving at StartPoint.
                    // For a TransportPoint neighbour, that point's input nodes are the ones taken.
                    foreach (SimNode node in StartPoint.OutNodes)
                    {
                        if (node is TransportPoint) // Start Station이 Transport Point인 경우
                        {
                            foreach (SimNode subNode in (node as TransportPoint).InNodes)
                            {
                                if (subNode is TXNode && subNode != this &&
                                OutLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                {
                                    if (OutLinkNodes.Contains(subNode) == false)
                                        OutLinkNodes.Add(subNode as TXNode);

                                    if (OutLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                        OutLinkNodeConnections.Add(subNode as TXNode, StartPoint); // 시작점

                                    if ((subNode as TXNode).InLinkNodes.Contains(this) == false)
                                        (subNode as TXNode).InLinkNodes.Add(this);
                                }
                            }
                        }
                        else
                        {
                            if (node is TXNode && node != this &&
                            OutLinkNodeConnections.ContainsKey(node as TXNode) == false)
                            {
                                if (OutLinkNodes.Contains(node) == false)
                                    OutLinkNodes.Add(node as TXNode);

                                if (OutLinkNodeConnections.ContainsKey(node as TXNode) == false)
                                    OutLinkNodeConnections.Add(node as TXNode, StartPoint); // 시작점

                                if ((node as TXNode).InLinkNodes.Contains(this) == false)
                                    (node as TXNode).InLinkNodes.Add(this);
                            }
                            else if (node is LineStation &&
                            OutLinkNodeConnections.ContainsKey((node as LineStation).Line) == false &&
                            (node as LineStation).Line != this)
                            {
                                if (OutLinkNodes.Contains((node as LineStation).Line) == false)
                                    OutLinkNodes.Add((node as LineStation).Line);

                                if (OutLinkNodeConnections.ContainsKey((node as LineStation).Line) == false)
                                    OutLinkNodeConnections.Add((node as LineStation).Line, StartPoint); // 시작점

                                // InLinkNodes는 반드시 추가
                                if ((node as LineStation).Line.InLinkNodes.Contains(this) == false)
                                    (node as LineStation).Line.InLinkNodes.Add(this);

                                if ((node as LineStation).Line.InLinkNodeConnections.ContainsKey(this) == false)
                                    (node as LineStation).Line.InLinkNodeConnections.Add(this, node as LineStation);
                            }
                        }
                    }

                    // Nodes feeding the end point become upstream links joining at EndPoint. For a
                    // TransportPoint neighbour, that point's output nodes are the ones taken.
                    foreach (SimNode node in EndPoint.InNodes)
                    {
                        if (node is TransportPoint) // Start Station이 Transport Point인 경우
                        {
                            foreach (SimNode subNode in (node as TransportPoint).OutNodes)
                            {
                                if (subNode is TXNode && subNode != this &&
                                InLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                {
                                    if (InLinkNodes.Contains(subNode) == false)
                                        InLinkNodes.Add(subNode as TXNode);

                                    if (InLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                        InLinkNodeConnections.Add(subNode as TXNode, EndPoint);

                                    //OutLinkNodes는 반드시 추가
                                    if ((subNode as TXNode).OutLinkNodes.Contains(this) == false)
                                        (subNode as TXNode).OutLinkNodes.Add(this);
                                }
                            }
                        }
                        else
                        {
                            if (node is TXNode && node != this &&
                            InLinkNodeConnections.ContainsKey(node as TXNode) == false)
                            {
                                if (InLinkNodes.Contains(node) == false)
                                    InLinkNodes.Add(node as TXNode);

                                if (InLinkNodeConnections.ContainsKey(node as TXNode) == false)
                                    InLinkNodeConnections.Add(node as TXNode, EndPoint);

                                //OutLinkNodes는 반드시 추가
                                if ((node as TXNode).OutLinkNodes.Contains(this) == false)
                                    (node as TXNode).OutLinkNodes.Add(this);
                            }
                            else if (node is LineStation &&
                            InLinkNodeConnections.ContainsKey((node as LineStation).Line) == false &&
                            (node as LineStation).Line != this)
                            {
                                if (InLinkNodes.Contains((node as LineStation).Line) == false)
                                    InLinkNodes.Add((node as LineStation).Line);

                                if (InLinkNodeConnections.ContainsKey((node as LineStation).Line) == false)
                                    InLinkNodeConnections.Add((node as LineStation).Line, EndPoint);

                                // OutLinkNodes는 반드시 추가
                                if ((node as LineStation).Line.OutLinkNodes.Contains(this) == false)
                                    (node as LineStation).Line.OutLinkNodes.Add(this);

                                if ((node as LineStation).Line.OutLinkNodeConnections.ContainsKey(this) == false)
                                    (node as LineStation).Line.OutLinkNodeConnections.Add(this, node as LineStation);
                            }
                        }
                    }
                }
            }

            // Each intermediate LineStation also joins the graph. Its inputs and outputs become
            // links whose joining or leaving station is that LineStation rather than an end point.
            foreach (LineStation ls in LineStations.OfType<LineStation>()) // AgvRailLineStation 은 LineStation 이 아님
            {
                foreach (SimNode node in ls.InNodes)
                {
                    if (node is TransportPoint) // Start Station이 Transport Point인 경우
                    {
                        foreach (SimNode subNode in (node as TransportPoint).InNodes)
                        {
                            if (subNode is TXNode && subNode != this &&
                            InLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                            {
                                if (InLinkNodes.Contains(subNode) == false)
                                    InLinkNodes.Add(subNode as TXNode);

                                if (InLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                    InLinkNodeConnections.Add(subNode as TXNode, ls);

                                // OutLinkNodes는 반드시 추가
                                if ((subNode as TXNode).OutLinkNodes.Contains(this) == false)
                                    (subNode as TXNode).OutLinkNodes.Add(this);
                            }
                        }
                    }
                    else
                    {
                        if (node is TXNode && node != this &&
                        InLinkNodeConnections.ContainsKey(node as TXNode) == false)
                        {
                            if (InLinkNodes.Contains(node) == false)
                                InLinkNodes.Add(node as TXNode);

                            if (InLinkNodeConnections.ContainsKey(node as TXNode) == false)
                                InLinkNodeConnections.Add(node as TXNode, ls);

                            // OutLinkNodes는 반드시 추가
                            if ((node as TXNode).OutLinkNodes.Contains(this) == false)
                                (node as TXNode).OutLinkNodes.Add(this);
                        }
                        else if (node is LineStation &&
                        InLinkNodeConnections.ContainsKey((node as LineStation).Line) == false &&
                        (node as LineStation).Line != this)
                        {
                            if (InLinkNodes.Contains((node as LineStation).Line) == false)
                                InLinkNodes.Add((node as LineStation).Line);

                            if (InLinkNodeConnections.ContainsKey((node as LineStation).Line) == false)
                                InLinkNodeConnections.Add((node as LineStation).Line, ls);

                            // OutLinkNodes는 반드시 추가
                            if ((node as LineStation).Line.OutLinkNodes.Contains(this) == false)
                                (node as LineStation).Line.OutLinkNodes.Add(this);

                            if ((node as LineStation).Line.OutLinkNodeConnections.ContainsKey(this) == false)
                                (node as LineStation).Line.OutLinkNodeConnections.Add(this, node as LineStation);
                        }
                    }
                }

                // Outputs of an intermediate station become downstream links leaving at that
                // station. A line fed through one of its stations records this line as entering
                // there.
                foreach (SimNode node in ls.OutNodes)
                {
                    if (node is TransportPoint) // Start Station이 Transport Point인 경우
                    {
                        foreach (SimNode subNode in (node as TransportPoint).OutNodes)
                        {
                            if (subNode is TXNode && subNode != this &&
                            OutLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                            {
                                if (OutLinkNodes.Contains(subNode) == false)
                                    OutLinkNodes.Add(subNode as TXNode);

                                if (OutLinkNodeConnections.ContainsKey(subNode as TXNode) == false)
                                    OutLinkNodeConnections.Add(subNode as TXNode, ls);

                                // InLinkNodes는 반드시 추가
                                if ((subNode as TXNode).InLinkNodes.Contains(this) == false)
                                    (subNode as TXNode).InLinkNodes.Add(this);
                            }
                        }
                    }
                    else
                    {
                        if (node is TXNode && node != this &&
                        OutLinkNodeConnections.ContainsKey(node as TXNode) == false)
                        {
                            if (OutLinkNodes.Contains(node) == false)
                                OutLinkNodes.Add(node as TXNode);

                            if (OutLinkNodeConnections.ContainsKey(node as TXNode) == false)
                                OutLinkNodeConnections.Add(node as TXNode, ls);

                            // InLinkNodes는 반드시 추가
                            if ((node as TXNode).InLinkNodes.Contains(this) == false)
                                (node as TXNode).InLinkNodes.Add(this);
                        }

                        else if (node is LineStation &&
                        OutLinkNodeConnections.ContainsKey((node as LineStation).Line) == false &&
                        (node as LineStation).Line != this)
                        {
                            if (OutLinkNodes.Contains((node as LineStation).Line) == false)
                                OutLinkNodes.Add((node as LineStation).Line);

                            if (OutLinkNodeConnections.ContainsKey((node as LineStation).Line) == false)
                                OutLinkNodeConnections.Add((node as LineStation).Line, ls);

                            // InLinkNodes는 반드시 추가
                            if ((node as LineStation).Line.InLinkNodes.Contains(this) == false)
                                (node as LineStation).Line.InLinkNodes.Add(this);

                            if ((node as LineStation).Line.InLinkNodeConnections.ContainsKey(this) == false)
                                (node as LineStation).Line.InLinkNodeConnections.Add(this, node as LineStation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the base handling, only ARRIVING_TO_SENSOR ports get extra work here, through the
        /// ArriveToSensor hook. Other port types need nothing more.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);

            SimObj obj = port.Object;

            switch (port.PortType)
            {
                case (int)EXTERNAL_PORT.ARRIVING_TO_SENSOR:
                    ArriveToSensor(simTime, port);
                    break;
            }
        }

        /// <summary>
        /// Reuses the caller's port, passed by ref, as a LEAVING event addressed to EndPoint. The
        /// event is scheduled Cost time units after simTime, so traversal time equals the
        /// configured cost.
        /// </summary>
        protected virtual void Move(Time simTime, SimObj obj, ref SimPort port)
        {
            port.PortType = (int)INTERNAL_PORT.LEAVING;
            port.ToNode = EndPoint;
            EvtCalendar.AddEvent(simTime + (Time)Cost, this, port);
        }

        public virtual void ScanUpdate(MESData data)
        {
        }

        /// <summary>
        /// Ver 4.0 -> 실제 차량 진입에 대한 Sensor 별 정보를 저장한다.
        /// </summary>
        /// <param name="info">Scan 정보</param>
        /// <param name="entity">차량</param>
        public void SaveSensorData(Time simTime, Part entity, string vehicleName, PosData newPosData, bool IsRightDirection)
        {
            // Forwards the sample to every sensor on the line. A line without sensors does
            // nothing.
            if (_sensors == null || _sensors.Count == 0)
                return;

            foreach (Sensor sensor in _sensors)
                sensor.SaveSensorData(simTime, entity, vehicleName, newPosData, IsRightDirection);
        }

        /// <summary>
        /// Converts the object's distance along the line at simTime into a world position, either
        /// on the arc or along the straight direction.
        /// </summary>
        public override PVector3 GetObjectPosition(SimObj entity, Time simTime)
        {
            PVector3 result = new PVector3();

            if(_isCurved)
            {
                double distance = this.GetDistanceAtTime(entity, simTime);
                double degree;
                // The distance becomes an angle in degrees of arc. It is offset by -90 for
                // positive arcs and +90 for negative ones. For example, with radius 100, distance
                // 0 gives StartDegree-90 for a positive arc, and a quarter circumference (50π)
                // gives StartDegree.
                if(this.ArcDegree > 0)
                    degree = distance / (2 * Math.PI * (double)this.Radius) * 360.0 - 90;
                else
                    degree = -(distance / (2 * Math.PI * (double)this.Radius) * 360.0) + 90;
                // The point on the circle is the centre (StartPoint plus Origin) plus a unit
                // direction at StartDegree plus the computed angle, scaled by Radius.
                result = this.StartPoint.PosVec3 + new PVector3(this.Origin.X, this.Origin.Y, 0) + PVector3.DegreeToDirection(this.StartDegree + degree) * this.Radius;
            }
            else // 직선
            {
                double distance = this.GetDistanceAtTime(entity, simTime);
                result = this.GetPositionByDistance(distance);
            }

            return result;
        }

        /// <summary>
        /// For straight lines the position is StartPoint plus Direction scaled by distance. Curved
        /// lines use the arc overload measured from StartPoint.
        /// </summary>
        public virtual PVector3 GetPositionByDistance(double distance)
        {
            if (_isCurved)
            {
                return this.GetPositionByDistance(StartPoint.PosVec3, distance);
            }
            else // 직선
            {
                return StartPoint.PosVec3 + this.Direction * distance;
            }
        }

        /// <summary>
        /// On an arc, the heading depends on how far the object has travelled. On a straight line
        /// it is the same for every object: the angle from the +Y axis to the line's Direction
        /// around Z.
        /// </summary>
        public override double GetObjectRadian(SimObj entity, Time simTime)
        {
            double degree;

            if(_isCurved)
            {
                double distance = this.GetDistanceAtTime(entity, simTime);
                degree = this.GetObjectRadianAtDistance(distance);
            }

            else
            {
                PVector3 direction = new PVector3(this.Direction.X, this.Direction.Y, this.Direction.Z);
                degree = PVector3.AngleRadian(new PVector3(0, 1, 0), direction, PVector3.Coordinate.Z);
            }

            return degree;
        }

        /// <summary>
        /// Converts distance travelled into a heading in radians. For example, with StartDegree 0
        /// and radius 100, distance 50π adds 90 degrees for a positive arc, giving π/2, and
        /// subtracts it for a negative arc, giving -π/2.
        /// </summary>
        public double GetObjectRadianAtDistance(double distance) // N.E.W. Radius 읽어서 역으로 계산
        {
            double result;
            if(ArcDegree > 0)
                result = (StartDegree + distance / (2 * Math.PI * Radius) * 360) / 180 * Math.PI;
            else
                result = (StartDegree - distance / (2 * Math.PI * Radius) * 360) / 180 * Math.PI;

            return result;
        }

        /// <summary>
        /// Arc length equals the circumference times the arc fraction. For example, radius 100 and
        /// 90 degrees gives 50π, about 157.08.
        /// </summary>
        public double GetLengthByRadiusNArcDegree(double radius, double arcDegree)
        {
            return radius * 2 * Math.PI * arcDegree / 360;
        }

        /// <summary>
        /// Uses the same angle rule as GetObjectPosition, but from a caller-given reference point
        /// instead of an object's tracked distance.
        /// </summary>
        public PVector3 GetPositionByDistance(PVector3 startPoint, double distance)
        {
            double degree;

            if (this.ArcDegree > 0)
                degree = distance / (2 * Math.PI * (double)this.Radius) * 360.0 - 90;
            else
                degree = -(distance / (2 * Math.PI * (double)this.Radius) * 360.0) + 90;
            return startPoint + new PVector3(this.Origin.X, this.Origin.Y, 0) + PVector3.DegreeToDirection(this.StartDegree + degree) * this.Radius;
        }

        /// <summary>
        /// Moving on to the line itself costs nothing, and any other successor costs this line's
        /// Cost. A failing comparison, for example a null successor, is logged and falls through to
        /// the normal cost.
        /// </summary>
        public override double GetCostForOutPath(TXNode outLinkNode)
        {
            try
            {
                if (this.ID == outLinkNode.ID)
                    return 0;
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }

            return GetCost();
        }

        /// <summary>
        /// Refreshes the drawn position and heading of Part objects on the line, at the engine's
        /// current time. Other object kinds are not moved here, and nothing happens until both end
        /// points are set.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            if(StartPoint != null && EndPoint != null)
            {
                foreach (SimObj entity in EnteredObjects)
                {
                    if (entity is Part)
                    {
                        Part part = entity as Part;
                        Time curTime = SimEngine.Instance.TimeNow;

                        part.PosVec3 = GetObjectPosition(part, curTime);

                        part.AngleInRadians = GetObjectRadian(part, curTime);
                    }
                }
            }
        }

        /// <summary>
        /// On an arc, the radian heading is converted to degrees. On a straight line, the entity's
        /// own Direction is measured from +Y around Z instead of the line's Direction.
        /// </summary>
        public override double GetObjectDegree(SimObj entity, Time simTime)
        {
            double degree;

            if(_isCurved)
                degree = GetObjectRadian(entity, simTime) * 180 / Math.PI;

            else
            {
                PVector3 direction = new PVector3(entity.Direction.X, entity.Direction.Y, entity.Direction.Z);
                degree = PVector3.AngleDegree(new PVector3(0, 1, 0), direction, PVector3.Coordinate.Z);

            }

            return degree;
        }

        /// <summary>
        /// Detaches the line from both points, including the reverse registrations when two-way,
        /// before the base cleanup. Both points must still be assigned.
        /// </summary>
        public override void Clear()
        {
            this.StartPoint.OutLines.Remove(this);
            this.StartPoint.OutNodes.Remove(this);

            this.EndPoint.InLines.Remove(this);
            this.EndPoint.InNodes.Remove(this);

            if (this.IsTwoWay)
            {
                this.StartPoint.InLines.Remove(this);
                this.StartPoint.InNodes.Remove(this);
                this.EndPoint.OutLines.Remove(this);
                this.EndPoint.OutNodes.Remove(this);
            }

            base.Clear();
        }

        /// <summary>
        /// Holds the plain type name of TransportPoint and is marked not to be stored.
        /// </summary>
        [Storable(false)]
        public static string TransportPointType = typeof(TransportPoint).Name;

    #region Serialize/Deserialize Methods
    [Storable(false)]
        protected uint _startPoint4Serial = 0;
        [Storable(false)]
        protected uint _endPoint4Serial = 0;

        [Storable(false)]
        protected List<uint> _sensors4Serial = null;

        [Storable(false)]
        protected List<uint> _lineStations4Serial = null;

        [Storable(false)]
        private Dictionary<uint, uint> _inLinkNodeConnections4Serial = null;
        [Storable(false)]
        private Dictionary<uint, uint> _outLinkNodeConnections4Serial = null;


        /// <summary>
        /// Network lines are keyed by ExternalID, which matches the key used by
        /// ModelManager.NetworkLines on restore.
        /// </summary>
        private List<uint> _nwLines4Serial = null;
        /// <summary>
        /// Replaces each reference-holding field with a list or map of IDs and nulls the original.
        /// From this point until PreprocessForDeserialization runs, StartPoint, Sensors,
        /// LineStations and the link tables are null.
        /// </summary>
        public override void PreprocessForSerialization()	//Ver 2.4
        {
            base.PreprocessForSerialization();

            // start point
            if (_startPoint != null)
            {
                _startPoint4Serial = _startPoint.ID;
                _startPoint = null;
            }

            // end point
            if (_endPoint != null)
            {
                _endPoint4Serial = _endPoint.ID;
                _endPoint = null;
            }

            // sensors
            if (_sensors != null)
            {
                _sensors4Serial = new List<uint>();

                foreach (Sensor sensor in _sensors)
                    _sensors4Serial.Add(sensor.ID);

                _sensors = null;
            }

            // stations
            if (_lineStations != null)
            {
                _lineStations4Serial = new List<uint>();

                foreach (Station station in _lineStations)
                    _lineStations4Serial.Add(station.ID);

                _lineStations = null;
            }

            // in link node to station
            if (_inLinkNodeConnections != null)
            {
                _inLinkNodeConnections4Serial = new Dictionary<uint, uint>();

                // Each connection is stored as a pair of IDs: the neighbour's node ID and the
                // joining station's ID.
                foreach (KeyValuePair<TXNode, Station> node in _inLinkNodeConnections)
                    _inLinkNodeConnections4Serial.Add(node.Key.ID, node.Value.ID);

                _inLinkNodeConnections = null;
            }

            // out link node to station
            if (_outLinkNodeConnections != null)
            {
                _outLinkNodeConnections4Serial = new Dictionary<uint, uint>();

                foreach (KeyValuePair<TXNode, Station> node in _outLinkNodeConnections)
                    _outLinkNodeConnections4Serial.Add(node.Key.ID, node.Value.ID);

                _outLinkNodeConnections = null;
            }

            if (_nwLines != null)
            {
                _nwLines4Serial = new List<uint>();

                foreach (NetworkLine networkLine in _nwLines)
                    _nwLines4Serial.Add(networkLine.ExternalID);

                _nwLines = null;
            }
        }

        public override void PreprocessForDeserialization()	//Ver 2.4
        {
            base.PreprocessForDeserialization();

            // start point
            if (ModelManager.Instance.SimNodes.ContainsKey(_startPoint4Serial))
                _startPoint = (TransportPoint)ModelManager.Instance.SimNodes[_startPoint4Serial];

            // end point
            if (ModelManager.Instance.SimNodes.ContainsKey(_endPoint4Serial))
                _endPoint = (TransportPoint)ModelManager.Instance.SimNodes[_endPoint4Serial];

            // sensors
            if (_sensors4Serial != null)
            {
                _sensors = new List<Sensor>();

                foreach (uint sensorID in _sensors4Serial)
                    _sensors.Add((Sensor)ModelManager.Instance.SimNodes[sensorID]);
            }

            // stations
            if (_lineStations4Serial != null)
            {
                _lineStations = new List<Station>();

                foreach (uint stationID in _lineStations4Serial)
                {
                    // A station ID that appears more than once is restored only once, so
                    // LineStations holds no duplicates after loading.
                    if (_lineStations.Contains((Station)ModelManager.Instance.SimNodes[stationID]) == false)
                        _lineStations.Add((Station)ModelManager.Instance.SimNodes[stationID]);
                }
            }

            // in link node to station
            if (_inLinkNodeConnections4Serial != null)
            {
                _inLinkNodeConnections = new Dictionary<TXNode, Station>();

                foreach (KeyValuePair<uint, uint> node in _inLinkNodeConnections4Serial)
                    _inLinkNodeConnections.Add((TXNode)ModelManager.Instance.SimNodes[node.Key], (Station)ModelManager.Instance.SimNodes[node.Value]);

                _inLinkNodeConnections4Serial = null;
            }

            // out link node to station
            if (_outLinkNodeConnections4Serial != null)
            {
                _outLinkNodeConnections = new Dictionary<TXNode, Station>();

                foreach (KeyValuePair<uint, uint> node in _outLinkNodeConnections4Serial)
                    _outLinkNodeConnections.Add((TXNode)ModelManager.Instance.SimNodes[node.Key], (Station)ModelManager.Instance.SimNodes[node.Value]);

                _outLinkNodeConnections4Serial = null;
            }

            if (_nwLines4Serial != null)
            {
                _nwLines = new List<NetworkLine>();

                foreach (uint networkLine in _nwLines4Serial)
                    _nwLines.Add(ModelManager.Instance.NetworkLines[networkLine]);

                _nwLines4Serial = null;
            }

            #region Restore Lst values With Files
            // For each Vehicle on the line, its own PosDatas replaces the segment slot, so the
            // line and the vehicle share one schedule list. This needs LstObjectIndex to be
            // already restored for every vehicle.
            foreach (SimObj so in this.EnteredObjects)
            {
                if (so is Vehicle)
                {
                    Vehicle vh = (Vehicle)so;

                    int idx = LstObjectIndex[so.ID];

                    LstPosData[idx] = vh.PosDatas; // 진입 이전의 것을 선로의 것으로 교체한다.
                }
            }
            #endregion
        }
        #endregion Serialize/Deserialize Methods

        /// <summary>
        /// 현재 Line에 Move Schedule이 없는 Vehicle 객체들을 찾아서 Event를 생성한다.
        /// </summary>
        /// <param name="curTime"></param>
        public void CallBackObject(Time curTime)
        {
            try
            {
                // Looks upstream from the start point for the first line carrying objects,
                // collects the head object of each such line, then sends RESUME_MOVING to those
                // whose schedules are empty or finished.
                List<TransportLine> stackedLine = new List<TransportLine>();
                List<SimObj> resumedObjs = new List<SimObj>();

                List<TransportLine> resumedLines = new List<TransportLine>();

                #region Get Resumed Line & SimObj
                foreach (TransportLine line in this.StartPoint.InLines)
                {
                    int seq = 0;

                    // This line is added on each pass. The visited list is shared across all
                    // in-lines, so a line reached from one in-line is not searched again from
                    // another.
                    stackedLine.Add(this);

                    SearchFirstMeetingObject(line, stackedLine, seq, ref resumedLines, ref resumedObjs);
                }
                #endregion

                for(int i = 0; i < resumedLines.Count; ++i)
                {
                    TransportLine resumedLine = resumedLines[i];
                    SimObj resumedSimObj = resumedObjs[i];

                    // The index comes from the resumed line's own map, since the object's
                    // parallel-list slot belongs to that line.
                    int idx = resumedLine.LstObjectIndex[resumedSimObj.ID];

                    // Resumes an object that entered before curTime and has no motion segments
                    // yet.
                    if (resumedLine.LstStartTime[idx] < curTime && resumedLine.LstPosData[idx].Count == 0)
                    {
                        // Vehicles receive the resume port directly. Other objects are resumed
                        // through their line, with the line passed on the port.
                        if (resumedSimObj is Vehicle)
                        {
                            SimPort port = new SimPort((int)EXTERNAL_PORT.RESUME_MOVING, resumedSimObj);
                            port.Time = curTime;
                            (resumedSimObj as Vehicle).ExternalFunction(curTime, port);
                        }
                        else
                        {
                            SimPort port = new SimPort((int)EXTERNAL_PORT.RESUME_MOVING, resumedSimObj, resumedLine);
                            port.Time = curTime;
                            resumedLine.ExternalFunction(curTime, port);
                        }
                    }

                    else if(resumedLine.LstPosData[idx].Count > 0 && resumedLine.LstPosData[idx].Last()._endTime <= curTime)
                    {
                        // Resumes an object whose last segment ended at or before curTime, meaning
                        // its schedule has run out.
                        if (resumedSimObj is Vehicle)
                        {
                            SimPort port = new SimPort((int)EXTERNAL_PORT.RESUME_MOVING, resumedSimObj);
                            port.Time = curTime;
                            (resumedSimObj as Vehicle).ExternalFunction(curTime, port);
                        }
                        else
                        {
                            SimPort port = new SimPort((int)EXTERNAL_PORT.RESUME_MOVING, resumedSimObj, resumedLine);
                            port.Time = curTime;
                            resumedLine.ExternalFunction(curTime, port);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Walks upstream depth-first, stopping at the first line that holds objects or after three
        /// levels. Starting from 0, direct in-lines are level 1, their in-lines level 2 and the
        /// next level 3, and a call at level 4 returns at once.
        /// </summary>
        private void SearchFirstMeetingObject(TransportLine line, List<TransportLine> visitedLines, int sequence, ref List<TransportLine> meetingLines, ref List<SimObj> meetingOHTs)
        {
            try
            {
                sequence++;

                if (sequence > 3)
                    return; // 3 Level을 넘어서면 더 이상 탐색하지 않음

                visitedLines.Add(line);

                if (line.EnteredObjects.Count > 0) // 진입한 시뮬레이션 객체가 있으면
                {
                    TXNode curTXNode = null;

                    // Only the head object, EnteredObjects[0], is examined. Its current node is
                    // read differently for a Part and for a Vehicle.
                    if (line.EnteredObjects[0] is Part)
                        curTXNode = ((Part)line.EnteredObjects[0]).CurTXNode;
                    else if (line.EnteredObjects[0] is Vehicle)
                        curTXNode = ((Vehicle)line.EnteredObjects[0]).Line;

                    // The head is collected only if it still reports this line as its current
                    // node. Either way the search stops here, so lines behind an occupied line are
                    // not visited.
                    if (line.Name == curTXNode.Name)
                    {
                        meetingOHTs.Add(line.EnteredObjects[0]);
                        meetingLines.Add(line);
                    }

                    return;
                }

                foreach (TransportLine inLine in line.StartPoint.InLines)
                {
                    if (!visitedLines.Contains(inLine))
                        SearchFirstMeetingObject(inLine, visitedLines, sequence, ref meetingLines, ref meetingOHTs);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Line에서 빠져 나가는 경우 해당 객체에 대한 정보를 LstObjectIndex에서 삭제하고 그 다음에 관련된 데이터의 인덱스를 1씩 줄인다.
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="obj"></param>
        private double LeaveObject4Line(Time simTime, SimObj obj)
        {
            // Returns the object's exit speed: the end speed of its last segment, or its entry
            // speed when it has none. Its tracking slot is then removed. An untracked object
            // throws here, and Leave logs the exception.
            int idx = LstObjectIndex[obj.ID];

            double lastSpeed = LstStartSpeed[idx];

            if (this.LstPosData[idx].Count > 0)
                lastSpeed = this.LstPosData[idx].Last()._endSpeed;

            RemoveObject(idx, obj);

            return lastSpeed;
        }

        /// <summary>
        /// Branch 선로이기 때문에 진입 시점의 위치와 이동 정보를 따로 저장할 필요가 있다.
        /// </summary>
        /// <param name="obj"></param>
        private void AddObject(int idx, SimObj obj, double distance, Time initTime, double lastSpeed)
        {
            // Does nothing for an object already tracked. Otherwise it first raises the index of
            // every object from idx onward, then inserts the new one there. For example, with
            // [A,B,C] at 0,1,2, inserting D at 1 moves B to 2 and C to 3, and D gets 1.
            try
            {
                if (_lstObjectIndex.ContainsKey(obj.ID) == false)
                {
                    for (int i = idx; i < EnteredObjects.Count; i++)					
						_lstObjectIndex[EnteredObjects[i].ID]++;					

					EnteredObjects.Insert(idx, obj);
					_lstObjectIndex.Add(obj.ID, idx);

					_lstStartPos.Insert(idx, distance);
					_lstStartTime.Insert(idx, initTime);
					_lstStartSpeed.Insert(idx, lastSpeed);

					// A vehicle's previous schedule is cleared and its start state set on this
					// line before its segment list is taken, so the slot starts from the entry
					// point.
					if (obj is Vehicle)
					{
						Vehicle vh = obj as Vehicle;
						vh.ClearMoveSchedule();
						vh.SetStartPosition(this, distance, initTime, lastSpeed);
						_lstPosData.Insert(idx, vh.PosDatas);
					}
					else
						_lstPosData.Insert(idx, new List<PosData>());
				}
			}
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// An object that is not tracked on this line is ignored instead of throwing.
        /// </summary>
        protected void RemoveObject(SimObj obj)
        {
            try
            {
                if(_lstObjectIndex.ContainsKey(obj.ID))
                {
                    int idx = _lstObjectIndex[obj.ID];

                    RemoveObject(idx, obj);
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Line에서 빠져 나가는 경우 해당 객체에 대한 정보를 LstObjectIndex에서 삭제하고 그 다음에 관련된 데이터의 인덱스를 1씩 줄인다.
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="obj"></param>
        private void RemoveObject(int idx, SimObj obj)
        {
            // Lowers the index of every object in EnteredObjects from idx onward, then removes the
            // object's key and its slot in each parallel list. EnteredObjects itself is not
            // changed here. For example, removing B from [A,B,C] sets C to 1.
            try
            {
                for (int i = idx; i < EnteredObjects.Count; i++)
                    _lstObjectIndex[EnteredObjects[i].ID]--;

                _lstObjectIndex.Remove(obj.ID);

                _lstStartPos.RemoveAt(idx);
                _lstPosData.RemoveAt(idx);

                _lstStartTime.RemoveAt(idx);
                _lstStartSpeed.RemoveAt(idx);

                // A leaving vehicle drops the first entry of its Route, which is taken to be this
                // line, and its move schedule is cleared.
                if (obj is Vehicle)
                {
                    Vehicle vh = (Vehicle)obj;
                    vh.Route.RemoveAt(0);
                    vh.ClearMoveSchedule();
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// Ver 2.4 : CoupledModel과 StateTransitionModel로 나뉘면서 EnteredObjects를 CoupledModel에만 두게
        /// 되었다.
        /// Branch 선로이기 때문에 진입 시점의 위치와 이동 정보를 따로 저장할 필요가 있다.
        /// Line 진입 후 실제 객체의 이동 처리를 위해 처음부터 관리를 해 둔다.
        /// Version20.9) : 움직이게 될 객체를 구분해서 Simulation Move에서 객체의 Scan 정보를 갱신한다.
        /// Version22.0) : 선로 상에서 앞에 있는 Event가 당겨지는 경우 그 뒤의 2개의 Event도 업데이트하게 되고 첫번째 Event는 이전 Event(다른 선로)에서
        /// 진행중이던 임시 값을 사용하기 때문에 자신의 속도를 지속하지 못하게 된다. 따라서 LstStartSpeed를 도입하여 이 값을 고정해준다.
        /// </summary>
        /// <param name="initTime"></param>
        /// <param name="obj"></param>
        /// <param name="distance"></param>
        protected void EnterObject4Line(Time initTime, SimObj obj, double distance, double speed)
        {
            // Keeps EnteredObjects ordered by descending distance along the line, with the object
            // furthest ahead first. The entering object goes before the first object that is
            // currently behind its entry point.
            try
            {

                // Removing the object first means an object already listed is never counted as its
                // own neighbour while the insertion point is being searched.
                EnteredObjects.Remove(obj);
                int insertIdx = 0;
                bool isInsert = false;

                for (int i = 0; i < EnteredObjects.Count(); ++i)
                {
                    // For example, with objects at 80 and 40 and an entry at 50, the first object
                    // behind is at index 1, so the list becomes [80, new, 40]. When no object is
                    // behind, the new one is appended.
                    if (GetDistanceAtTime(EnteredObjects[i], initTime) < distance)
                    {
                        insertIdx = i;
                        isInsert = true;
                        break;
                    }
                }

                if (isInsert)
                    AddObject(insertIdx, obj, distance, initTime, speed);
                else
                    AddObject(EnteredObjects.Count, obj, distance, initTime, speed);
			}
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        protected void InitializeObject4Line()
        {
            try
            {
                for (int i = 0; i < EnteredObjects.Count(); ++i)
                {
                    int idx = _lstObjectIndex[EnteredObjects[i].ID];
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// QS, ES, D는 실제 객체가 SimObj와 PosData 객체를 가진다.
        /// 따라서 SimObj에 PosData를 갖는 것은 실제 주행정보를 갖는 객체에 대해서만 적용된다.
        /// 따라서 Line 객체는 다른 객체를 위해 사용되지 않고 Schedule과 다른 위치 정보를 갖는 객체를 위해 실행된다.
        /// </summary>
        /// <param name="simTime"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public double GetDistanceAtTime(SimObj obj, Time simTime)
        {
            // An untracked object reports 0. With no segments, the entry position is used.
            // Otherwise the segment active at simTime gives a value interpolated by kinematics,
            // and segments already started but not active leave their end position.
            int idx = -1;
            if (LstObjectIndex.ContainsKey(obj.ID))
                idx = LstObjectIndex[obj.ID];
            else
                return 0;

            double distance = 0.0;

            List<PosData> posDatas = LstPosData[idx];

            if (posDatas.Count == 0)
                distance = LstStartPos[idx];

            else
            {
                // For example, with segments covering 0–5 s and 5–9 s, a query at 7 s takes the
                // first segment's end position and then interpolates in the second. At 12 s, the
                // second segment's end position is used. Before 0 s, the result stays 0.0.
                for (int i = 0; i < posDatas.Count; ++i)
                {
                    PosData posData = posDatas[i];

                    if (posData._startTime <= simTime && posData._endTime > simTime)
                    {
                        // 현재 주행중인, PosData를 찾아 거리를 구한다. PosData의 시작 시점과 실제 거리 시점 차이만큼 선형적으로 추가된다.
                        // 감속 시점에서 경우에 따라서 Matching은 되지만 Negative가 발생할 수 있다.
                        PosData posData2 = posData;

                        // A segment whose end position is below its start position is travelled
                        // backwards, so the kinematic length is subtracted instead of added.
                        if (posData2._endPos >= posData2._startPos)
                            distance = posData2._startPos + Physics.GetLength_v0_a_t(posData2._startSpeed, posData2._celerate, (simTime - posData2._startTime).TotalSeconds);

                        if (posData2._endPos < posData2._startPos)
                            distance = posData2._startPos - Physics.GetLength_v0_a_t(posData2._startSpeed, posData2._celerate, (simTime - posData2._startTime).TotalSeconds);

                        break;
                    }
                    else if (simTime >= posData._startTime)
                    {
                        // 이미 주행을 마친 PosData는 종료 위치를 거리로 기록한다.
                        distance = posData._endPos;
                    }
                }
            }

            return distance;
        }

        /// <summary>
        /// 해당 거리의 시점을 구함.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public Time GetTimeAtDistance(SimObj obj, double distance)
        {
            // The inverse of GetDistanceAtTime, searched by position: 0 for an untracked object,
            // the entry time when there are no segments, and otherwise the segment spanning the
            // distance. Within that segment, only its start speed and the offset from its start
            // position are passed to the time calculation.
            int idx = -1;
            if (LstObjectIndex.ContainsKey(obj.ID))
                idx = LstObjectIndex[obj.ID];
            else
                return (Time)0f;

            Time time = (Time)0f;

            List<PosData> posDatas = LstPosData[idx];

            if (posDatas.Count == 0)
                time = LstStartTime[idx];

            else
            {
                // For example, with segments covering positions 0–30 and 30–70, distance 50
                // resolves inside the second segment, and 80 gives the second segment's end time.
                for (int i = 0; i < posDatas.Count; ++i)
                {
                    PosData posData = posDatas[i];

                    if (posData._startPos <= distance && posData._endPos > distance)
                    {
                        PosData posData2 = posData;

                        time = posData2._startTime + (Time)Physics.GetTime_v_s(posData2._startSpeed, distance - posData2._startPos);

                        break;
                    }
                    else if (distance >= posData._startPos)
                        time = posData._endTime;
                }
            }

            return time;
        }

        /// <summary>
        /// The object must be tracked. Without segments, the entry speed is used with zero
        /// acceleration. After the last segment, its end speed is used. Otherwise the segment
        /// containing simTime is evaluated; both ends are inclusive, so at a shared boundary the
        /// later segment wins. A time before the first segment yields 0.
        /// </summary>
        public double GetVelocityAtTime(SimObj obj, Time simTime)
        {
            double velocity = 0.0;

            int idx = _lstObjectIndex[obj.ID];

            List<PosData> posDatas = _lstPosData[idx];

            if (posDatas.Count == 0)
                velocity = Physics.GetVelocity_v0_a_t(_lstStartSpeed[idx], 0, (simTime - _lstStartTime[idx]).TotalSeconds);
            else
            {
                velocity = 0;
                if (posDatas.Last()._endTime < simTime)
                    velocity = posDatas.Last()._endSpeed;

                else
                {
                    foreach (PosData posData in posDatas)
                    {
                        if (posData._startTime <= simTime && posData._endTime >= simTime)
                        {
                            PosData posData2 = posData;

                            velocity = Physics.GetVelocity_v0_a_t(posData2._startSpeed, posData2._celerate, (simTime - posData2._startTime).TotalSeconds);
                        }
                    }
                }
            }

            return velocity;
        }

        /// <summary>
        /// 현재 Line에 주행 스케줄이 없는 해당 차량부터 2개의 객체에 대해 별행된 마지막 정보를 전달한다.
        /// 글로벌 주행정보를 관리하고 있지 않으므로 Start, End time, pos, speed 정보를 반환한다.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="simTime"></param>
        /// <returns></returns>
        public void GetLastSchedule(int objIdx, Time curTime,
                                                                ref double lastScheduledPos, ref Time lastScheduledTime, ref double lastScheduleSpeed)
        {
            // Starts from the object's entry position, the given time and the entry speed, and
            // overwrites all three with the last segment's end values when segments exist. If the
            // index is bad, the exception is logged and the outputs keep whatever was set before
            // it.
            try
            {
                lastScheduledPos = LstStartPos[objIdx];
                lastScheduledTime = curTime;
                lastScheduleSpeed = LstStartSpeed[objIdx];

                if (LstPosData[objIdx].Count > 0)
                {
                    PosData tmp = LstPosData[objIdx].Last();
                    lastScheduledPos = tmp._endPos;
                    lastScheduledTime = tmp._endTime;
                    lastScheduleSpeed = tmp._endSpeed;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }
        }

        /// <summary>
        /// 현재 Line에 주행 스케줄이 없는 해당 차량부터 2개의 객체에 대해 별행된 마지막 정보를 전달한다.
        /// 글로벌 주행정보를 관리하고 있지 않으므로 Start, End time, pos, speed 정보를 반환한다.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="simTime"></param>
        /// <returns></returns>
        protected Time GetLastScheduleTime(SimObj simObj)
        {
            // Reads the end time of the first remaining segment, which is the current one once
            // ClearGonePosData has trimmed the passed ones. Returns 0 when the object is untracked
            // or has no segments.
            Time lastScheduleTime = (Time)0f;

            try
            {
                if (LstObjectIndex.ContainsKey(simObj.ID) && LstPosData[LstObjectIndex[simObj.ID]].Count > 0)
                {
                    lastScheduleTime = LstPosData[LstObjectIndex[simObj.ID]][0]._endTime;
                }
            }
            catch (Exception e)
            {
                ErrorLogger.SaveLog(e);
            }

            return lastScheduleTime;
        }
        #endregion Methods
    }
        #endregion Attributes
}

/*
 * Describes one MR: the part it carries, its start, current, end and waypoint nodes, its node
 * route, the command it is running, and its activation and completion times. The name properties
 * fall back to stored strings when the part or node reference is absent. The WayPoint and
 * CurrentCommand setters keep running counts. Serialization works as in Command:
 * PreprocessForSerialization swaps references for IDs, and PreprocessForDeserialization looks them
 * up in ModelManager and in FactoryManager's MCS command list.
 */
using Simulation.Engine;
using Newtonsoft.Json;
using Jalvatia.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalvatia.Model.Base
{
    #region For Serialization

    // Only fields are serialized; the JsonIgnore fields travel as the IDs held in the *4Serial
    // fields.
    [JsonObject(MemberSerialization.Fields)]
    #endregion
    public class MR : IPreprocessSerialization
    {
        #region //for simulation
        private uint _id;

        [Browsable(true)]
        [DisplayName("ID")]
        public uint Id
        {
            get { return _id; }
            set { this._id = value; }
        }
        [JsonIgnore]
        private Part _part;
        [Browsable(false)]
        public Part Part
        {
            get { return _part; }
            set { _part = value; }
        }
        /// <summary>
        /// _partName is serialized, so PartName can still report a name after _part is dropped,
        /// provided the setter was used.
        /// </summary>
        string _partName;
        [Browsable(true)]
        [DisplayName("Part Name")]
        public string PartName
        {
            get { 
                // Prefers the live part's name over the stored string.
                if(_part != null) { return _part.Name; }
                return _partName; 
            }
            set { _partName = value; }
        }

        [Browsable(false)]
        public List<TXNode> Route
        {
            get { return _route; }
            set { _route = value; }
        }
        [JsonIgnore]
        private TXNode _startNode;
        [Browsable(false)]
        public TXNode StartNode
        {
            get { return _startNode; }
            set { _startNode = value; }
        }
        /// <summary>
        /// Stored fallback for StartNodeName, used when _startNode is null.
        /// </summary>
        string _startNodeName;
        [Browsable(true)]
        [DisplayName("Start Node Name")]
        public string StartNodeName
        {
            get { 
                if(_startNode != null) { return _startNode.Name; }
                return _startNodeName; 
            }
            set { _startNodeName = value; }
        }
        [JsonIgnore]
        private TXNode _currentNode;

        [Browsable(false)]
        public TXNode CurrentNode
        {
            get { return _currentNode; }
            set { _currentNode = value; }
        }

        [Browsable(false)]
        [DisplayName("Current Node Name")]
        public string CurrentNodeName
        {
            get {
                // Has no stored fallback: without a current node this returns an empty string.
                if (_currentNode != null) { return _currentNode.Name; }
                return string.Empty;
            }            
        }

        [JsonIgnore]
        private TXNode _endNode;

        [Browsable(false)]
        public TXNode EndNode
        {
            get { return _endNode; }
            set { _endNode = value; }
        }
        /// <summary>
        /// Stored fallback for EndNodeName, used when _endNode is null.
        /// </summary>
        string _endNodeName;
        [Browsable(true)]
        [DisplayName("End Node Name")]
        public string EndNodeName
        {
            get { 
                if(_endNode != null) { return _endNode.Name; }
                return _endNodeName; 
            }
            set { _endNodeName = value; }
        }
        [JsonIgnore]
        private TXNode _wayPoint;

        [Browsable(false)]
        public TXNode WayPoint
        {
            get { return _wayPoint; }
            // Every assignment counts, including null or the same node again, so WayPointCount is
            // the number of sets, not of distinct waypoints.
            set { _wayPoint = value; _wayPointCount++; }
        }

        [DisplayName("Way Point Name")]
        [Browsable(false)]
        public string WayPointName
        {
            get {
                if (_wayPoint != null) { return _wayPoint.Name; }
                return string.Empty;
            }            
        }
        uint _wayPointCount;

        [DisplayName("Waypoint Count")]
        [Browsable(true)]
        public uint WayPointCount
        {
            get { return _wayPointCount; }
            set { _wayPointCount = value; }
        }
        uint _commandCount;

        [DisplayName("Command Count")]
        [Browsable(true)]
        public uint CommandCount
        {
            get { return _commandCount; }
            set { _commandCount = value; }
        }
        [JsonIgnore]
        private Command _command;

        [Browsable(false)]
        public Command CurrentCommand
        {
            get { return _command; }
            set 
            {
                // A null value is ignored and leaves both the command and the count unchanged;
                // each non-null assignment, even of the same command, adds one to CommandCount.
                if (value != null && value is Command) 
                {
                    _command = value;
                    _commandCount++;
                }
            }
        }
        
        [Browsable(false)]
        [DisplayName("Command Name")]
        public string CurrentCommandName
        {
            get { 
                if(_command != null) { return _command.Name; }
                return string.Empty;
            }
        }



        /// <summary>
        /// Left out of JSON; carried as _route4Serial instead.
        /// </summary>
        [JsonIgnore]
        private List<TXNode> _route = new List<TXNode>();

        #region Simulation

        [Browsable(false)]
        public Time ActivatedTime { get; set; }
        [Browsable(false)]
        public Time CompletedTime { get; set; }
        [Browsable(false)]
        public DateTime ActivatedDateTime { get; set; }
        [DisplayName("Activated Date Time")]
        [Browsable(true)]
        public string StringActivatedDateTime
        {
            get
            {
                return this.ActivatedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        [Browsable(false)]
        public DateTime CompletedDateTime { get; set; }
        [DisplayName("Completed Date Time")]
        [Browsable(true)]
        public string StringCompletedDateTime
        {
            get
            {
                return this.CompletedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        [Browsable(false)]
        public double TotalTime
        {
            get 
            {
                // Unrounded seconds; 0 while completion is not later than activation, for example
                // before CompletedDateTime is set.
                double totalTime =
                    (this.CompletedDateTime - this.ActivatedDateTime).TotalSeconds;
                if (totalTime <= 0.0) { return 0.0; }
                return totalTime;
            }
        }

        Jalvatia.Geometry.PVector3 _endPosition = Jalvatia.Geometry.PVector3.Zero;

        [Browsable(false)]
        public string RouteIDString
        {
            get
            {
                // IDs are joined with a trailing '/', so nodes 1 and 4 give "1/4/"; a null route
                // gives an empty string.
                string routeString = string.Empty;
                if (_route != null)
                {
                    List<TXNode> lstRoute = _route.ToList();
                    foreach (TXNode node in lstRoute)
                    {
                        routeString += node.ID.ToString() + "/";
                    }
                }
                return routeString;
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Starts the MR with CurrentNode at its start node and stores the given route list object
        /// itself, not a copy; the activation time is not set here.
        /// </summary>
        public MR(uint mrCurrentId, Part part, TXNode startNode, TXNode endNode
            , List<TXNode> networkRoute)
        {
            _id = mrCurrentId;
            Part = part;
            StartNode = startNode;
            CurrentNode = StartNode;
            EndNode = endNode;
            Route = networkRoute;
        }

        public MR(uint id, Time activatedTime, TXNode startNode, TXNode endNode, 
            Part part)
        {
            // Stamps ActivatedDateTime from the simulation engine's current SimDateTime, alongside
            // the given simulation Time.
            _id = id;
            Part = part;
            ActivatedTime = activatedTime;
            ActivatedDateTime = SimEngine.Instance.SimDateTime;
            StartNode = startNode;
            EndNode = endNode;
        }

        /// <summary>
        /// Same as the constructor above, but without an end node.
        /// </summary>
        public MR(uint mrCurrentId, Time activatedTime, TXNode startNode, Part part)
        {
            _id = mrCurrentId;
            Part = part;
            ActivatedTime = activatedTime;
            ActivatedDateTime = SimEngine.Instance.SimDateTime;
            StartNode = startNode;
        }

        public MR(uint mrCurrentId)
        {
            _id = mrCurrentId;
        }

        #region For Serialization
        uint _part4Serial;
        uint _startNode4Serial;
        uint _endNode4Serial;
        uint _wayPoint4Serial;
        uint _currentNode4Serial;
        List<uint> _route4Serial;
        uint _command4Serial;
        /// <summary>
        /// Run before serializing: each reference that is set is stored as its ID and nulled, and
        /// the command is stored by its Id.
        /// </summary>
        public void PreprocessForSerialization()
        {
            if (_part != null)
            {
                _part4Serial = _part.ID;
                _part = null;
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
            if (_wayPoint != null)
            {
                _wayPoint4Serial = _wayPoint.ID;
                _wayPoint = null;
            }
            if (_currentNode != null)
            {
                _currentNode4Serial = _currentNode.ID;
                _currentNode = null;
            }
            if (_route != null)
            {
                _route4Serial = new List<uint>();
                foreach (TXNode node in _route)
                {
                    _route4Serial.Add(node.ID);
                }
                _route = null;
            }
            if (_command != null)
            {
                _command4Serial = _command.Id;
                _command = null;
            }
        }
        /// <summary>
        /// The part and single nodes are resolved only when their key exists; route IDs are indexed
        /// directly, without a check.
        /// </summary>
        public void PreprocessForDeserialization()
        {
            if (ModelManager.Instance.Parts.ContainsKey(_part4Serial))
            {
                _part = ModelManager.Instance.Parts[_part4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_startNode4Serial))
            {
                _startNode = (TXNode)ModelManager.Instance.SimNodes[_startNode4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_endNode4Serial))
            {
                _endNode = (TXNode)ModelManager.Instance.SimNodes[_endNode4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_wayPoint4Serial))
            {
                _wayPoint = (TXNode)ModelManager.Instance.SimNodes[_wayPoint4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_currentNode4Serial))
            {
                _currentNode = (TXNode)ModelManager.Instance.SimNodes[_currentNode4Serial];
            }
            if (_route4Serial != null)
            {
                _route = new List<TXNode>();
                foreach (uint id in _route4Serial)
                {
                    _route.Add((TXNode)ModelManager.Instance.SimNodes[id]);
                }
                _route4Serial = null;
            }

            // Runs without a guard: it searches FactoryManager.Instance.MCS.Commands for the
            // stored Id, so the commands must be loaded first. Command in turn resolves its MR
            // through DicMR, so each type depends on the other's collection being filled.
            _command = FactoryManager.Instance.MCS.Commands.Find(x => x.Id == _command4Serial);
        }
        #endregion
    }
}

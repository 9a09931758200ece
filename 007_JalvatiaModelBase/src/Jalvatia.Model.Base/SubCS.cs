/*
 * Models one transport subsystem inside a simulation: it holds transport points, lines, line
 * stations and rail cuts, and it tracks transport commands as they move through their life cycle.
 * Every state change goes through UpdateCommandState, which moves the command between the
 * per-state lists and counters here and makes the same change on the owning MCS, so both stay in
 * step. FindPath handles direct or adjacent line pairs itself and sends every other case to a
 * SubCSDijkstra built in InitializeNode. Before JSON serialization, node and MCS references become
 * ID lists, and afterwards they are resolved again from ModelManager's node table.
 */
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Newtonsoft.Json;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.Fields)]
    public partial class SubCS : CoupledModel, IFactorySystem
    {
        [Browsable(false)]
        public static bool IsInserted = false;
        /// <summary>
        /// The counter starts at 1 and is set back to 1 by every constructor and by InitializeNode.
        /// </summary>
        [Browsable(false)]
        public uint CurrentID { get { return currentID; } set { currentID = value; } }

        #region SubCS Basic
        /// <summary>
        /// Holds every command this subsystem has accepted and not yet completed; each entry is
        /// also in exactly one of the per-state lists below.
        /// </summary>
        [Browsable(true), Category("3. SubCS Info"), DisplayName("1. Commands")]
        public List<Command> Commands { get; set; }
        [Browsable(true), Category("3. SubCS Info"), DisplayName("2. Inactive Commands")]
        public List<Command> InactiveCommands { get; set; }
        [Browsable(true), Category("3. SubCS Info"), DisplayName("3. Queued Commands")]
        public List<Command> QueuedCommands { get; set; }
        [Browsable(true), Category("3. SubCS Info"), DisplayName("4. Waiting Commands")]
        public List<Command> WaitingCommands { get; set; }
        [Browsable(true), Category("3. SubCS Info"), DisplayName("5. Loading Commands")]
        public List<Command> LoadingCommands { get; set; }
        [Browsable(true), Category("3. SubCS Info"), DisplayName("6. Transferring Commands")]
        public List<Command> TransferringCommands { get; set; }
        [Browsable(true), Category("3. SubCS Info"), DisplayName("7. Unloading Commands")]
        public List<Command> UnloadingCommands { get; set; }

        /// <summary>
        /// Routing graph built from this subsystem in InitializeNode or SetDijkstra4SnapShot;
        /// FindPath falls back to it.
        /// </summary>
        [JsonIgnore]
        private List<Command> _commands;
        [JsonIgnore]
        private SubCSDijkstra _dijkstra;
        [JsonIgnore]
        private MCS _mcs;
        [JsonIgnore]
        private List<TransportLine> _lines;
        [JsonIgnore]
        private List<TransportPoint> _points;
        /// <summary>
        /// Lines listed here get a cost of Double.MaxValue in UpdateNodeCost. InitializeNode does
        /// not rebuild this list from Nodes.
        /// </summary>
        [JsonIgnore]
        private List<TransportLine> _railCuts;
        [JsonIgnore]
        private List<LineStation> _lineStations;

        [Browsable(true), Category("3. SubCS Info"), DisplayName("8. Points")]
        public List<TransportPoint> Points { get { return _points; } }

        [Browsable(true), Category("3. SubCS Info"), DisplayName("9. Lines")]
        public List<TransportLine> Lines { get { return _lines; } }

        [Browsable(true), Category("3. SubCS Info"), DisplayName("10. Line Stations")]
        public List<LineStation> LineStations { get { return _lineStations; } }

        [Browsable(false)]
        public List<TransportLine> RailCuts { get { return _railCuts; } set { _railCuts = value; } }

        #endregion

        #region FMS Basic

        /// <summary>
        /// Each counter is kept equal to the size of the matching state list by UpdateCommandState;
        /// CompletedCommandCount only ever increases because completed commands are kept in no
        /// list.
        /// </summary>
        public int InactiveCommandCount { get; set; }
        public int QueuedCommandCount { get; set; }
        public int WaitingCommandCount { get; set; }
        public int LoadingCommandCount { get; set; }
        public int TransferringCommandCount { get; set; }
        public int UnloadingCommandCount { get; set; }
        public int CompletedCommandCount { get; set; }

        /// <summary>
        /// When this is set, UpdateNodeCost calls it with the line list instead of the virtual
        /// CalculateLineCost.
        /// </summary>
        [Browsable(false)]
        public dynamic ScriptFunctionLineCost { get; set; }
        /// <summary>
        /// C# source for a line-cost function, kept as a stored setting; nothing in this class
        /// compiles it.
        /// </summary>
        [Browsable(false), Storable(true)]
        public string ScriptCodeLineCost { get; set; }

        [Browsable(false)]
        public SubCSDijkstra Dijkstra { get { return _dijkstra; } set { _dijkstra = value; } }

        [Browsable(false)]
        public MCS MCS { get { return _mcs; } set { _mcs = value; } }

        [Browsable(true), Storable(true)]
        public bool TwoWay { get; set; }


        #endregion
        protected uint currentID = 1;

        /// <summary>
        /// Registers the new instance in FactoryManager's SubCS table under its node ID, then
        /// creates every state list and node list, so the instance can be used before
        /// InitializeNode runs.
        /// </summary>
        public SubCS() : base(ModelManager.Instance.GetNodeAbleID)
        {
            FactoryManager.Instance.DicSubCS.Add(this.ID, this);

            this.Name = GetSubCSName();

            // The default script sets each line's cost to its MinPassingTime times a weight of 1.
            // For example, a line with MinPassingTime 12 gets Cost 12.
            ScriptCodeLineCost =
@"
                using Simulation.Engine;
                using System;
                using System.Collections.Generic;
                using System.ComponentModel;
                using System.Linq;
                using System.Text;
                using System.Threading.Tasks;
                using Jalvatia.Model.Base;


                /// <summary>
                /// (ENG) Function to determine the line's cost based on the WeightSum.                
                /// (KR) Line의 Cost를 WeightSum으로 결정하는 함수.
                /// </summary>
                public void CalculateLineCost(List<TransportLine> lines)
                {
                    double weight1 = 1;  //Minimum passing time in this line
                    foreach (TransportLine line in lines)
                    {
                        line.Cost = line.MinPassingTime * weight1;
                    }
                }
                ";

            this.Commands = new List<Command>();
            this.InactiveCommands = new List<Command>();
            this.QueuedCommands = new List<Command>();
            this.WaitingCommands = new List<Command>();
            this.LoadingCommands = new List<Command>();
            this.TransferringCommands = new List<Command>();
            this.UnloadingCommands = new List<Command>();

            Nodes = new List<SimNode>();
            this._points = new List<TransportPoint>();
            this._lines = new List<TransportLine>();
            this._lineStations = new List<LineStation>();
            this._railCuts = new List<TransportLine>();
            this.TwoWay = false;
            this.CurrentID = 1;


        }

        /// <summary>
        /// Unlike the default constructor, this one does not register in FactoryManager, does not
        /// set TwoWay, and creates only Commands among the command lists; InitializeNode creates
        /// the others.
        /// </summary>
        public SubCS(MCS mcs) : base(ModelManager.Instance.GetNodeAbleID)
        {

            this._mcs = mcs;

            this.Name = GetSubCSName();

            ScriptCodeLineCost =
@"
                using Simulation.Engine;
                using System;
                using System.Collections.Generic;
                using System.ComponentModel;
                using System.Linq;
                using System.Text;
                using System.Threading.Tasks;
                using Jalvatia.Model.Base;


                /// <summary>
                /// (ENG) Function to determine the line's cost based on the WeightSum.                
                /// (KR) Line의 Cost를 WeightSum으로 결정하는 함수.
                /// </summary>
                public void CalculateLineCost(List<TransportLine> nodes)
                {
                    double weight1 = 1;  //Minimum passing time in this line
                    foreach (TXNode node in nodes)
                    {
                        if(node is TransportLine)
                        {
                            TransportLine line = (TransportLine)node;
                            line.Cost = line.MinPassingTime * weight1;
                        }
                    }
                }
                ";
            this.Commands = new List<Command>();
            Nodes = new List<SimNode>();
            this._points = new List<TransportPoint>();
            this._lines = new List<TransportLine>();
            this._lineStations = new List<LineStation>();
            this._railCuts = new List<TransportLine>();
            this.CurrentID = 1;
        }

        /// <summary>
        /// Copies the given node list into a new list, so later changes to the caller's list do not
        /// change Nodes.
        /// </summary>
        public SubCS(MCS mcs, List<SimNode> nodes) : base(ModelManager.Instance.GetNodeAbleID)
        {

            this._mcs = mcs;

            this.Name = GetSubCSName();

            ScriptCodeLineCost =
@"
                using Simulation.Engine;
                using System;
                using System.Collections.Generic;
                using System.ComponentModel;
                using System.Linq;
                using System.Text;
                using System.Threading.Tasks;
                using Jalvatia.Model.Base;


                /// <summary>
                /// (ENG) Function to determine the line's cost based on the WeightSum.                
                /// (KR) Line의 Cost를 WeightSum으로 결정하는 함수.
                /// </summary>
                public void CalculateLineCost(List<TransportLine> lines)
                {
                    double weight1 = 1;  //Minimum passing time in this line
                    foreach (TransportLine line in lines)
                    {
                        line.Cost = line.MinPassingTime * weight1;
                    }
                }
                ";
            this.Commands = new List<Command>();

            Nodes = nodes.ToList();
            this._points = new List<TransportPoint>();
            this._lines = new List<TransportLine>();
            this._lineStations = new List<LineStation>();
            this._railCuts = new List<TransportLine>();
            this.CurrentID = 1;
        }

        /// <summary>
        /// Resets the subsystem for a run. It rebuilds the point, line and station caches from
        /// Nodes by runtime type, builds the Dijkstra graph, and clears all command lists and
        /// counters.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            // The caches must be filled before the SubCSDijkstra constructor runs, because that
            // constructor receives this object.
            _points = Nodes.Where(x => x is TransportPoint).ToList().ConvertAll(x => (TransportPoint)x);
            _lines = Nodes.Where(x => x is TransportLine).ToList().ConvertAll(x => (TransportLine)x);
            _lineStations = Nodes.Where(x => x is LineStation).ToList().ConvertAll(x => (LineStation)x);

            _dijkstra = new SubCSDijkstra(this);

            Commands = new List<Command>();
            InactiveCommands = new List<Command>();
            QueuedCommands = new List<Command>();
            WaitingCommands = new List<Command>();
            LoadingCommands = new List<Command>();
            TransferringCommands = new List<Command>();
            UnloadingCommands = new List<Command>();

            InactiveCommandCount = 0;
            QueuedCommandCount = 0;
            WaitingCommandCount = 0;
            LoadingCommandCount = 0;
            TransferringCommandCount = 0;
            UnloadingCommandCount = 0;
            CompletedCommandCount = 0;
            CurrentID = 1;
        }

        /// <summary>
        /// Gives names such as "SubCS_7" for ID 7; a subclass uses its own type name in place of
        /// SubCS.
        /// </summary>
        protected string GetSubCSName()
        {
            return this.GetType().Name + "_" + this.ID.ToString();
        }

        /// <summary>
        /// Returns the ordered lines from a start position to a target position. Positions are
        /// distances along a line.
        /// </summary>
        public List<TransportLine> FindPath(TransportLine fromLine, double fromDistance, TransportLine toLine, double toDistance)
        {
            List<TransportLine> resultLine = new List<TransportLine>();

            if (fromLine == toLine)
            {
                // On the same line, moving forward (for example from 10 to 30) or moving on a
                // two-way line stays on that one line. A one-way move backwards (from 30 to 10)
                // needs Dijkstra to find a loop back to the line.
                if (fromDistance < toDistance || fromLine.IsTwoWay)
                {
                    resultLine.Add(fromLine);
                }
                else
                {
                    resultLine = _dijkstra.GetRouteList(fromLine, toLine);
                }
            }
            else
            {
                // Two lines are joined directly when the first ends where the second starts, or
                // when both are two-way and touch in reverse order; only then is the route just
                // the two lines.
                if (fromLine.EndPoint == toLine.StartPoint
                    || (fromLine.IsTwoWay && toLine.IsTwoWay && fromLine.StartPoint == toLine.EndPoint))
                {
                    resultLine.Add(fromLine);
                    resultLine.Add(toLine);
                }
                else
                {
                    resultLine = _dijkstra.GetRouteList(fromLine, toLine);
                }
            }
            return resultLine;
        }

        // Update Command
        public virtual void AddCommand(Time simTime, Command command)
        {
            //VehicleMove
            if (command.Part.Command == null || (command.Part.Command != null && command.Part.Command.State == COMMAND_STATE.UNLOADING))
            {
                // The command starts as INACTIVE and is added to the inactive lists by hand here,
                // so that UpdateCommandState in SetQueuedCommand removes it from those lists and
                // counters when it moves to QUEUED.
                command.State = COMMAND_STATE.INACTIVE;

                this.Commands.Add(command);
                this.MCS.Commands.Add(command);

                this.InactiveCommands.Add(command);
                this.InactiveCommandCount++;
                this.MCS.InactiveCommands.Add(command);
                this.MCS.InactiveCommandCount++;

                // Links the command to the part and to the part's MR, so that a later AddCommand
                // for the same part takes the redirect branch.
                command.Part.Command = command;
                command.Part.MR.CurrentCommand = command;

                SetQueuedCommand(simTime, command);
            }
            //RepeatedMove
            else if (command.Part.Command != null)
            {
                // The redirect keeps the existing command object; only its destination and route
                // are taken from the new command.
                command.Part.Command.EndNode = command.EndNode;
                command.Part.Command.EndStation = command.EndStation;

                TransportLine fromLine = command.Part.CurTXNode as TransportLine;
                // The part's current position on its line at simTime becomes the start distance
                // for routing.
                double fromPos = fromLine.GetDistanceAtTime(command.Part, simTime);

                // 구간 거리
                double toDistance = 0;
                // GetLineNStationLength returns the line of the target station and writes the
                // station's distance along that line into toDistance through the ref argument.
                TransportLine toLine = command.EndStation.GetLineNStationLength(ref toDistance);

                command.Part.Command.Route = FindPath(fromLine, fromPos, toLine, toDistance).ConvertAll(x => (TXNode)x);

                // The new route reaches the line the part is on through this port and the line's
                // ExternalFunction.
                SimPort port = new SimPort(25, command.Part, this);
                fromLine.ExternalFunction(simTime, port);
            }
            else
            {
                Console.WriteLine("Add Command Error!");
            }

        }
        /// <summary>
        /// Each Set*Command method first moves the command's state and list membership, then
        /// records when that phase began, both in simulation time and in simulated calendar time.
        /// </summary>
        public virtual void SetQueuedCommand(Time simTime, Command command)
        {
            UpdateCommandState(command, COMMAND_STATE.QUEUED);

            command.ActivatedTime = simTime;
            command.ActivatedDateTime = SimEngine.Instance.SimDateTime;
        }
        public virtual void SetWaitingCommand(Time simTime, Command command)
        {
            UpdateCommandState(command, COMMAND_STATE.WAITING);

            command.AssignedDateTime = SimEngine.Instance.SimDateTime;
            command.AssignedTime = simTime;
        }
        public virtual void SetLoadingCommand(Time simTime, Command command)
        {
            UpdateCommandState(command, COMMAND_STATE.LOADING);

            command.LoadingStartDateTime = SimEngine.Instance.SimDateTime;
            command.LoadingStartTime = simTime;
        }
        public virtual void SetUnloadingCommand(Time simTime, Command command)
        {
            UpdateCommandState(command, COMMAND_STATE.UNLOADING);

            command.UnloadingStartDateTime = SimEngine.Instance.SimDateTime;
            command.UnloadingStartTime = simTime;
        }
        public virtual void SetTransferringCommand(Time simTime, Command command)
        {
            UpdateCommandState(command, COMMAND_STATE.TRANSFERRING);

            command.LoadedDateTime = SimEngine.Instance.SimDateTime;
            command.LoadedTime = simTime;
        }
        /// <summary>
        /// Keeps every active command in exactly one state list, both here and on the MCS. First it
        /// removes the command from the list of its old state, then it adds it to the list of the
        /// new state. For example, QUEUED to WAITING with 3 queued and 0 waiting leaves 2 queued
        /// and 1 waiting on both objects.
        /// </summary>
        private void UpdateCommandState(Command command, COMMAND_STATE state)
        {
            //WHERE
            switch (command.State)
            {
                case COMMAND_STATE.INACTIVE:
                    this.InactiveCommands.Remove(command);
                    this.InactiveCommandCount--;

                    this.MCS.InactiveCommands.Remove(command);
                    this.MCS.InactiveCommandCount--;
                    break;
                case COMMAND_STATE.QUEUED:
                    this.QueuedCommands.Remove(command);
                    this.QueuedCommandCount--;

                    this.MCS.QueuedCommands.Remove(command);
                    this.MCS.QueuedCommandCount--;
                    break;
                case COMMAND_STATE.WAITING:
                    this.WaitingCommands.Remove(command);
                    this.WaitingCommandCount--;

                    this.MCS.WaitingCommands.Remove(command);
                    this.MCS.WaitingCommandCount--;
                    break;
                case COMMAND_STATE.LOADING:
                    this.LoadingCommands.Remove(command);
                    this.LoadingCommandCount--;

                    this.MCS.LoadingCommands.Remove(command);
                    this.MCS.LoadingCommandCount--;
                    break;
                case COMMAND_STATE.TRANSFERRING:
                    this.TransferringCommands.Remove(command);
                    this.TransferringCommandCount--;

                    this.MCS.TransferringCommands.Remove(command);
                    this.MCS.TransferringCommandCount--;
                    break;
                case COMMAND_STATE.UNLOADING:
                    this.UnloadingCommands.Remove(command);
                    this.UnloadingCommandCount--;

                    this.MCS.UnloadingCommands.Remove(command);
                    this.MCS.UnloadingCommandCount--;
                    break;
                // A command that is already completed is in no state list, so there is nothing to
                // remove.
                case COMMAND_STATE.COMPLETED:
                    break;
                default:
                    break;
            }
            //WHAT
            switch (state)
            {
                case COMMAND_STATE.INACTIVE:
                    command.State = COMMAND_STATE.INACTIVE;

                    this.InactiveCommands.Add(command);
                    this.InactiveCommandCount++;

                    this.MCS.InactiveCommands.Add(command);
                    this.MCS.InactiveCommandCount++;
                    break;
                case COMMAND_STATE.QUEUED:
                    command.State = COMMAND_STATE.QUEUED;

                    this.QueuedCommands.Add(command);
                    this.QueuedCommandCount++;

                    this.MCS.QueuedCommands.Add(command);
                    this.MCS.QueuedCommandCount++;
                    break;
                case COMMAND_STATE.WAITING:
                    command.State = COMMAND_STATE.WAITING;

                    this.WaitingCommands.Add(command);
                    this.WaitingCommandCount++;

                    this.MCS.WaitingCommands.Add(command);
                    this.MCS.WaitingCommandCount++;
                    break;
                case COMMAND_STATE.LOADING:
                    command.State = COMMAND_STATE.LOADING;

                    this.LoadingCommands.Add(command);
                    this.LoadingCommandCount++;

                    this.MCS.LoadingCommands.Add(command);
                    this.MCS.LoadingCommandCount++;
                    break;
                case COMMAND_STATE.TRANSFERRING:
                    command.State = COMMAND_STATE.TRANSFERRING;

                    this.TransferringCommands.Add(command);
                    this.TransferringCommandCount++;

                    this.MCS.TransferringCommands.Add(command);
                    this.MCS.TransferringCommandCount++;
                    break;
                case COMMAND_STATE.UNLOADING:
                    command.State = COMMAND_STATE.UNLOADING;

                    this.UnloadingCommands.Add(command);
                    this.UnloadingCommandCount++;

                    this.MCS.UnloadingCommands.Add(command);
                    this.MCS.UnloadingCommandCount++;
                    break;
                // Completion takes the command out of the Commands lists and adds it to no state
                // list; only the completed counters record it.
                case COMMAND_STATE.COMPLETED:

                    command.State = COMMAND_STATE.COMPLETED;
                    this.MCS.Commands.Remove(command);

                    this.Commands.Remove(command);

                    this.CompletedCommandCount++;
                    this.MCS.CompletedCommandCount++;
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// The completion timestamps are set before the state change, so the command already has
        /// them when it is removed from the lists. It is then handed to the result database's
        /// completed-command list.
        /// </summary>
        public virtual void SetCompletedCommand(Time simTime, Command command)
        {
            command.CompletedTime = simTime;
            command.CompletedDateTime = SimEngine.Instance.SimDateTime;

            UpdateCommandState(command, COMMAND_STATE.COMPLETED);

            ModelManager.Instance.SimResultDBManager.CompletedCMDList.Add(command);
        }
        /// <summary>
        /// Removes the routing graph's network registration before the base model clears its nodes;
        /// the ?. skips this when no graph was ever built.
        /// </summary>
        public override void Clear()
        {
            _dijkstra?.UnregisterNetwork();


            base.Clear();
        }

        /// <summary>
        /// Line costs are computed first and rail-cut costs second, so a rail cut that is also in
        /// the line list ends with Double.MaxValue rather than its computed cost.
        /// </summary>
        protected void UpdateNodeCost()
        {
            if (ScriptFunctionLineCost == null)
            {
                CalculateLineCost(_lines);
            }
            else
            {
                ScriptFunctionLineCost(_lines);
            }

            CalculateRailCutCost();

        }

        /// <summary>
        /// Has no effect in this class; a subclass overrides it to set line costs when no script
        /// function is set.
        /// </summary>
        protected virtual void CalculateLineCost(List<TransportLine> lines)
        {
        }

        private void CalculateRailCutCost()
        {
            // Giving a line Double.MaxValue as its cost makes it the most expensive choice for any
            // cost-based route search.
            foreach (TransportLine railcut in RailCuts)
            {
                railcut.Cost = Double.MaxValue;
            }

        }

        /// <summary>
        /// Builds the routing graph only when none exists, so a graph that is already built stays
        /// in place.
        /// </summary>
        public void SetDijkstra4SnapShot()
        {
            if (_dijkstra == null)
            {
                _dijkstra = new SubCSDijkstra(this);
            }
        }

        #region Serialization

        /// <summary>
        /// Replaces object references with node IDs, because the object caches are marked
        /// [JsonIgnore]. Each cache that is converted is set to null, so InitializeNode or
        /// PreprocessForDeserialization must run before these caches are used again.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            if (_lineStations != null)
            {
                this._lineStations4Serial = new List<uint>();
                foreach (LineStation station in _lineStations)
                {
                    this._lineStations4Serial.Add(station.ID);
                }
                _lineStations = null;
            }

            if (_points != null)
            {
                this._points4Serial = new List<uint>();
                foreach (TransportPoint point in _points)
                {
                    this._points4Serial.Add(point.ID);
                }
                _points = null;
            }

            if (_railCuts != null)
            {
                this._railCuts4Serial = new List<uint>();
                foreach (TransportLine railcut in _railCuts)
                {
                    this._railCuts4Serial.Add(railcut.ID);
                }
                _railCuts = null;
            }

            if (_lines != null)
            {
                this._lines4Serial = new List<uint>();
                foreach (TransportLine line in _lines)
                {
                    this._lines4Serial.Add(line.ID);
                }
                _lines = null;
            }

            // Command IDs are recorded, but the Commands list stays filled, unlike the node
            // caches.
            if (Commands != null)
            {
                this._commands4Serial = new List<uint>();
                foreach (Command command in Commands)
                {
                    this._commands4Serial.Add(command.Id);
                }
            }

            // The MCS is stored only as its ID. If _mcs is null, _mcs4Serial keeps whatever value
            // it already had.
            if (_mcs != null)
            {
                this._mcs4Serial = _mcs.ID;
                _mcs = null;
            }
        }

        /// <summary>
        /// Rebuilds the caches by looking up each stored ID in ModelManager's node table. IDs with
        /// no node in the table are skipped, so a rebuilt list can be shorter than the one that was
        /// saved.
        /// </summary>
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            if (this._lineStations4Serial != null)
            {
                _lineStations = new List<LineStation>();
                foreach (uint uid in this._lineStations4Serial)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(uid))
                    {
                        _lineStations.Add((LineStation)ModelManager.Instance.SimNodes[uid]);
                    }
                }
                // Clearing the ID list after use means a second call does not rebuild the cache
                // again.
                _lineStations4Serial = null;
            }

            if (this._points4Serial != null)
            {
                _points = new List<TransportPoint>();
                foreach (uint uid in this._points4Serial)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(uid))
                    {
                        _points.Add((TransportPoint)ModelManager.Instance.SimNodes[uid]);
                    }
                }
                _points4Serial = null;
            }

            if (this._railCuts4Serial != null)
            {
                _railCuts = new List<TransportLine>();
                foreach (uint uid in this._railCuts4Serial)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(uid))
                    {
                        _railCuts.Add((TransportLine)ModelManager.Instance.SimNodes[uid]);
                    }
                }
                _railCuts4Serial = null;
            }

            if (this._lines4Serial != null)
            {
                _lines = new List<TransportLine>();
                foreach (uint uid in this._lines4Serial)
                {
                    if (ModelManager.Instance.SimNodes.ContainsKey(uid))
                    {
                        _lines.Add((TransportLine)ModelManager.Instance.SimNodes[uid]);
                    }
                }
                _lines4Serial = null;
            }

            // The MCS lookup uses the indexer without a ContainsKey check, so the MCS node must
            // already be in the table.
            _mcs = (MCS)ModelManager.Instance.SimNodes[this._mcs4Serial];

            if (this._commands4Serial != null)
            {
                Commands = new List<Command>();
                foreach (uint cmdUid in this._commands4Serial)
                {
                    // Commands are looked up in FactoryManager's MCS, not in the _mcs resolved
                    // above. If no command has a matching Id, Find returns the default value and
                    // that value is added.
                    Commands.Add(FactoryManager.Instance.MCS.Commands.Find(x => x.Id == cmdUid));
                }
                _commands4Serial = null;
            }
        }

        /// <summary>
        /// These ID lists exist only between PreprocessForSerialization and
        /// PreprocessForDeserialization; because they are fields, the Fields serialization mode
        /// writes them.
        /// </summary>
        private List<uint> _lines4Serial;
        private List<uint> _points4Serial;
        private List<uint> _railCuts4Serial;
        private List<uint> _lineStations4Serial;
        private List<uint> _commands4Serial;
        private uint _mcs4Serial;

        #endregion
    }
}

/*
 * Serves as the base sub-controller that moves VCommands through stage dictionaries (queued,
 * waiting, loading, transferring, unloading, completed) and dispatches queued commands to ready
 * vehicles. DispatchCommands scores queued commands by priority plus seconds waited and sorts them
 * highest first. For up to 500 of them it asks SelectOptimalVehicle for a vehicle, and
 * AssignCommand then takes the vehicle off the ready list, moves the command to waiting, gives the
 * vehicle its candidate route and calls ProcessCommand. Routing, vehicle selection and processing
 * are virtual hooks that do nothing here, and each later stage method removes the command from the
 * previous stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Simulation.Engine;
using CSScriptLib;
using System.Security;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    public partial class VSubCS : SubCS
    {
        #region Data Members
        // 후보 정보를 담기 위한 구조체
        public struct CandidateVehicleInfo
        {
            /// <summary>
            /// A null Vehicle marks an entry that CompareCandidateVehicleInfo skips.
            /// </summary>
            public Vehicle Vehicle;
            public List<TransportLine> CandidateRoute;
            public double CandidateDistance;
            public double CandidateTotalCost;

            public CandidateVehicleInfo(Vehicle vehicle, List<TransportLine> candidateRoute, double candidateDistance, double candidateTotalCost)
            {
                this.Vehicle = vehicle;
                this.CandidateRoute = candidateRoute;
                this.CandidateDistance = candidateDistance;
                this.CandidateTotalCost = candidateTotalCost;
            }
        }


        /// <summary>
        /// Commands keyed by Id for each stage; the Add*Command methods move a command from one
        /// dictionary to the next.
        /// </summary>
        protected Dictionary<uint, VCommand> _dicQueuedCommand;
        protected Dictionary<uint, VCommand> _dicWaitingCommand;
        protected Dictionary<uint, VCommand> _dicLoadingCommand;
        protected Dictionary<uint, VCommand> _dicUnloadingCommand;

        protected List<Vehicle> _lstVehicle;
        /// <summary>
        /// Vehicles currently offered for dispatch; AssignCommand removes a vehicle from this list
        /// when it gets a command.
        /// </summary>
        protected List<Vehicle> _lstReadyVehicle;
        #endregion

        private List<TransportLine> _lstLine = new List<TransportLine>();
        List<Station> _lstLineStation;
        Dictionary<uint, TransportLine> _railCuts;
        protected double _dispatchingDistance;

        public List<Station> LstLineStation { get { return _lstLineStation; } }
        public double DispatchingDistance { get { return _dispatchingDistance; } }
        public Dictionary<uint, VCommand> DicQueuedCommand { get { return _dicQueuedCommand; } }
        public Dictionary<uint, VCommand> DicWaitingCommand { get { return _dicWaitingCommand; } }
        public Dictionary<uint, VCommand> DicLoadingCommand { get { return _dicLoadingCommand; } }
        public Dictionary<uint, VCommand> DicUnloadingCommand { get { return _dicUnloadingCommand; } }

        public List<Vehicle> LstVehicle { get { return _lstVehicle; } }
        public List<Vehicle> LstReadyVehicle { get { return _lstReadyVehicle; } set { _lstReadyVehicle = value; } }
        public List<TransportLine> LstLine { get { return _lstLine; } set { _lstLine = value; } }
        public Dictionary<uint, TransportLine> RailCuts { get { return _railCuts; } set { _railCuts = value; } }

        public object ScriptFunctionScheduleCost { get; set; }
        public VSubCS(MCS mcs)
            : base(mcs)
        {
            _dicQueuedCommand = new Dictionary<uint, VCommand>();
            _dicWaitingCommand = new Dictionary<uint, VCommand>();
            _dicLoadingCommand = new Dictionary<uint, VCommand>();
            _dicUnloadingCommand = new Dictionary<uint, VCommand>();
            _lstVehicle = new List<Vehicle>();
            _lstReadyVehicle = new List<Vehicle>();
            _lstLineStation = new List<Station>();

            _railCuts = new Dictionary<uint, TransportLine>();
            // The default dispatching distance, exposed through DispatchingDistance.
            _dispatchingDistance = 10000;
        }

        // Vehicle Routing을 위한 Function을 정의한다.
        public virtual List<Station> FindPath(Station fromS, Station toS, ref List<TransportLine> lstLine, ref double refCost)
        {
            return null;
        }

        /// <summary>
        /// Returns null here, so DispatchCommands assigns nothing unless a subclass overrides this.
        /// </summary>
        protected virtual Vehicle SelectOptimalVehicle(Time simTime, VCommand command)
        {
            return null;

        }

        // 모든 Candidate Vehicle 중 Total Cost가 가장 작은 Vehicle을 선택
        protected Vehicle CompareCandidateVehicleInfo(CandidateVehicleInfo[] listCVI)
        {
            // Starting at double.MaxValue with a strict < means ties keep the earliest entry, so
            // costs [null, 12, 7, 7] pick index 2; an empty or all-null array returns null.
            double shortestCost = double.MaxValue;
            Vehicle candidateVehicle = null;
            List<TransportLine> candidateRoute = null;

            for (int i = 0; i < listCVI.Length; i++)
            {
                CandidateVehicleInfo cvi = listCVI[i];

                if (cvi.Vehicle != null && cvi.CandidateTotalCost < shortestCost)
                {
                    shortestCost = cvi.CandidateTotalCost;
                    candidateVehicle = cvi.Vehicle;
                    candidateRoute = cvi.CandidateRoute;
                }
            }

            // The winning route is stored on the vehicle; AssignCommand later copies it to Route.
            if (candidateVehicle != null) candidateVehicle.CandidateRoute = candidateRoute;

            return candidateVehicle;
        }

        public void InitializeScheduleCostFunction()
        {
        }
        public virtual void DispatchCommands(Time simTime)
        {
            // Scoring and sorting happen inside GetAssignableCommand, so the list arrives highest
            // cost first.
            var assignableCommands = GetAssignableCommand(simTime);

            int numTotalCandidateCommands = assignableCommands.Count;
            // With 800 queued commands, only the first 500 in sorted order are tried this round.
            int numCommandsToTest = (numTotalCandidateCommands > 500 ? 500 : numTotalCandidateCommands);
            var readyVehicle = this._lstReadyVehicle;
            // The local counter stops the loop once as many assignments have been made as there
            // were ready vehicles at the start.
            var vehicleCount = readyVehicle.Count;

            for (int i = 0; i < numCommandsToTest && vehicleCount > 0; i++)
            {
                VCommand command = assignableCommands[i];

                // A skipped command stays queued for a later round.
                if (!IsAbleProcessCmd(command))
                    continue;

                Vehicle vehicle = SelectOptimalVehicle(simTime, command);

                if (vehicle != null)
                {
                    this.AssignCommand(simTime, command, vehicle);
                    vehicleCount--;
                }
            }

        }
        // Dispatching
        public virtual List<VCommand> GetAssignableCommand(Time simTime)
        {
            var queuedCommands = _dicQueuedCommand.Values;
            if (queuedCommands.Count == 0)
                return EmptyCommandList;

            // Copies the commands so that sorting does not touch the dictionary.
            var command = queuedCommands.ToList();

            CalculateCommandScheduleCost(simTime, command);

            SortCommands(ref command);

            return command;
        }

        protected virtual bool IsAbleProcessCmd(VCommand command) { return true; }

        protected virtual void CalculateCommandScheduleCost(Time simTime, List<VCommand> assignCommandList)
        {
            double w1 = 1;
            double w2 = 1;
            var commandCount = assignCommandList.Count;
            for (int i = 0; i < commandCount; i++)
            {
                // Priority 3, activated at 100 s, with simTime 142.6 s gives 3 + round(42.6) = 3 +
                // 43 = 46.
                assignCommandList[i].ScheduleCost = (assignCommandList[i].Priority * w1) + (Math.Round((simTime - assignCommandList[i].ActivatedTime).TotalSeconds) * w2);
            }
        }
        protected void SortCommands(ref List<VCommand> commandList)
        {
            // Sorts by descending ScheduleCost, and among equal costs the earlier ActivatedTime
            // comes first.
            commandList.Sort(CommandComparison);
        }

        public virtual void AssignCommand(Time simTime, VCommand command, Vehicle vehicle)
        {
            // Removing the vehicle first keeps it from being offered to another command.
            _lstReadyVehicle.Remove(vehicle);
            command.AssignedDateTime = SimEngine.Instance.TimeNow;
            command.AssignedTime = simTime;

            // AddWaitingCommand sets the same times again and moves the command out of the queued
            // stage; a command already waiting keeps its entry.
            if (!_dicWaitingCommand.ContainsKey(command.Id))
                this.AddWaitingCommand(simTime, command);

            // Relies on CandidateRoute having been set, for example by
            // CompareCandidateVehicleInfo.
            vehicle.Route = vehicle.CandidateRoute;
            vehicle.Command = command;
            command.GetVehicle = vehicle;

            // A no-op here; subclasses carry the command onward.
            this.ProcessCommand(simTime, command);
        }

        private void GetBaySTBVector(OhtCommand command)
        {
            Dictionary<string, int> usedLeafCountDic = new Dictionary<string, int>();
            // Requires CommandConfigGenerator.CreateConfig to have run first, because enumerating
            // a null STBVectorConfig throws.
            foreach (var bayEntry in CommandConfigGenerator.STBVectorConfig)
            {
                string bayName = bayEntry.Key;
                var segments = new[]
                {
                    ("S1", bayEntry.Value.S1),
                    ("S2", bayEntry.Value.S2),
                    ("S3", bayEntry.Value.S3),
                    ("S4", bayEntry.Value.S4)
                };

                foreach (var (sName, tpIds) in segments)
                {
                    int count = 0;
                    foreach (var id in tpIds)
                    {
                        if (ModelManager.Instance.SimNodes.TryGetValue(id, out SimNode node))
                        {
                            if (node is OhtRailLineStation tpNode)
                            {
                                foreach (TXNode railnode in tpNode.OutLinkNodes)
                                {
                                    // Counts each outgoing Buffer of a quadrant station that
                                    // currently holds at least one entity.
                                    if (railnode is Buffer buffer && buffer.EnteredEntities.Count > 0)
                                    {
                                        count++;
                                    }
                                }
                            }
                        }
                    }

                    // Keys take the form "<bay>_S1" through "<bay>_S4".
                    usedLeafCountDic[$"{bayName}_{sName}"] = count;
                }
            }
            // Joins the pairs as "key:count" separated by "/" with a trailing "/", such as
            // "B1_S1:2/B1_S2:0/"; an empty configuration gives "/".
            var stbVectorString = string.Join("/", usedLeafCountDic.Select(kv => $"{kv.Key}:{kv.Value}")) + "/";
            command.STBVector = stbVectorString;
        }
        private void GetToolGroupVector(OhtCommand command)
        {
            Dictionary<string, int> toolGroupVector = new Dictionary<string, int>();

            // Sums waiting-part counts per tool group, skipping equipment that is unknown, is not
            // port equipment, or has no tool group.
            foreach (var pair in FactoryManager.Instance.MES.DicWaitPartsByEQP)
            {
                if (FactoryManager.Instance.MES.DicEquipments.TryGetValue(pair.Key, out TXNode eqpNode))
                {
                    if (eqpNode is PortEquipment portEqpNode)
                    {
                        if (!string.IsNullOrEmpty(portEqpNode.ToolGroupName))
                        {
                            if (toolGroupVector.TryGetValue(portEqpNode.ToolGroupName, out int currentCount))
                            {
                                toolGroupVector[portEqpNode.ToolGroupName] = currentCount + pair.Value.Count;
                            }
                            else
                            {
                                toolGroupVector[portEqpNode.ToolGroupName] = pair.Value.Count;
                            }
                        }
                    }
                }
            }

            // Uses the same format as the STB vector, such as "TG1:5/".
            var tgVectorString = string.Join("/", toolGroupVector.Select(kv => $"{kv.Key}:{kv.Value}")) + "/";
            command.TGVector = tgVectorString;
        }

        public virtual void AddQueuedCommand(Time simTime, VCommand command)
        {
            // Stamps activation, which later drives both QueuedTime and the schedule cost.
            command.ActivatedTime = simTime;
            command.ActivatedDateTime = SimEngine.Instance.SimDateTime;
            command.State = COMMAND_STATE.QUEUED;
            if (command.MR != null)
                command.MR.CurrentCommand = command;
            // The MCS list is updated only when the Id is new to this queue.
            if (_dicQueuedCommand.TryAdd(command.Id, command))
                Mcs.QueuedCommandList.TryAdd(command.Id, command);
            StoreAIData(simTime, command); // Generate AI Data : MCS 가 만든 운반 명령이 요청됨 (T1)
        }
        public virtual void AddWaitingCommand(Time simTime, VCommand command)
        {
            // Removal from the queue is mirrored in the MCS queued list.
            if (_dicQueuedCommand.Remove(command.Id))
                Mcs.QueuedCommandList.Remove(command.Id);
            command.AssignedDateTime = SimEngine.Instance.TimeNow;
            command.AssignedTime = simTime;
            command.State = COMMAND_STATE.WAITING;
            // An already-waiting command is not added again, but its assigned times are still
            // overwritten.
            if (!_dicWaitingCommand.ContainsKey(command.Id))
                _dicWaitingCommand.Add(command.Id, command);
        }

        public virtual void TrafficSave() { }

        public virtual void AddLoadingCommand(Time simTime, VCommand command)
        {
            // Moves the command from waiting to loading and stamps the loading start.
            _dicWaitingCommand.Remove(command.Id);
            command.LoadingStartDateTime = SimEngine.Instance.TimeNow;
            command.LoadingStartTime = simTime;
            if (!_dicLoadingCommand.ContainsKey(command.Id))
                _dicLoadingCommand.Add(command.Id, command);
        }

        /// <summary>
        /// Casts to VCommand, so any other Command type throws InvalidCastException; it stamps
        /// loaded times before the base class records the transfer.
        /// </summary>
        public override void AddTransferringCommand(Time simTime, Command command)
        {
            ((VCommand)command).LoadedDateTime = SimEngine.Instance.TimeNow;
            ((VCommand)command).LoadedTime = simTime;
            _dicLoadingCommand.Remove(command.Id);
            base.AddTransferringCommand(simTime, command);
        }

        public virtual void AddUnloadingCommand(Time simTime, VCommand command)
        {
            // The transferring dictionary comes from the base class, and removal is mirrored in
            // the MCS transferring list.
            if (DicTransferringCommand.Remove(command.Id))
                Mcs.TransferringCommandList.Remove(command.Id);
            command.UnloadingStartDateTime = SimEngine.Instance.TimeNow;
            command.UnloadingStartTime = simTime;
            if (!_dicUnloadingCommand.ContainsKey(command.Id))
                _dicUnloadingCommand.Add(command.Id, command);
        }

        public override void AddCompletedCommand(Time simTime, Command command)
        {
            // Leaves the unloading stage before the base class records completion.
            _dicUnloadingCommand.Remove(command.Id);
            base.AddCompletedCommand(simTime, command);
        }

        /// <summary>
        /// Empty here; AssignCommand calls it after every assignment.
        /// </summary>
        public override void ProcessCommand(Time simTime, Command com)
        {

        }
        private static readonly List<VCommand> EmptyCommandList = new(0);
        /// <summary>
        /// Comparing y to x gives descending cost; equal costs fall back to ascending
        /// ActivatedTime.
        /// </summary>
        private static readonly Comparison<VCommand> CommandComparison = (x, y) =>
        {
            int cmp = y.ScheduleCost.CompareTo(x.ScheduleCost);
            if (cmp != 0) return cmp;
            return x.ActivatedTime.CompareTo(y.ActivatedTime);
        };
    }

}

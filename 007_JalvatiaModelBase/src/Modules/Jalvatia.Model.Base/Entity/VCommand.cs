/*
 * Extends Command with per-stage timestamps for a transport command (assigned, loading start,
 * loaded, unloading start), along with vehicle, node and cost data. For display in a property
 * grid, it derives each stage's duration from consecutive timestamps. Each stage keeps two values:
 * a simulation-time value and a "DateTime" value. The AssignedDateTime, LoadingStartDateTime and
 * UnloadingStartDateTime setters also push a DateTime to the base class, computed as simulation
 * start plus the value's seconds. Durations are rounded to 0.1 s and clamped at zero, except
 * UnloadingTime.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class VCommand : Command
    {
        #region 명령 실행 성능 평가용 데이터
        /// <summary>
        /// In VSubCS each "Time" field is set from the simTime argument and each "DateTime" field
        /// from SimEngine.Instance.TimeNow, and only the "DateTime" fields feed the duration
        /// properties.
        /// </summary>
        Time _assignedTime;
        Time _assignedDateTime;

        Time _loadingStartTime;
        Time _loadingStartDateTime;

        Time _loadedTime;
        Time _loadedDateTime;

        Time _unloadingStartTime;
        protected Time _unloadingStartDateTime;

        string _vehicleName;

        /// <summary>
        /// Written by VSubCS.CalculateCommandScheduleCost and used to sort queued commands for
        /// dispatch.
        /// </summary>
        double _scheduleCost;
        double _waitingDistance;
        double _waitingSpeed;

        TXNode _loadNode;
        TXNode _unloadNode;
        int _numOccupied;
        public string PartType
        {
            get { return _partType; }
            set { _partType = value; }
        }

        public string RecipeName
        {
            get { return _recipeName; }
            set { _recipeName = value; }
        }
        int _numBuffer;

        public string VehicleName
        {
            get { return _vehicleName; }
            set { _vehicleName = value; }
        }

        /// <summary>
        /// A read-only alias of the base Vehicle; GetVehicle below is the writable alias that
        /// AssignCommand uses.
        /// </summary>
        public Vehicle Vhcl
        {
            get { return Vehicle; }
        }

        /// <summary>
        /// Typed as Enum so any enum type can serve as the command type.
        /// </summary>
        Enum _type;
        public Enum CmdType
        {
            get { return _type; }
            set { _type = value; }
        }

        public int NumOccupied
        {
            get { return _numOccupied; }
            set { _numOccupied = value; }
        }

        public int NumBuffer
        {
            get { return _numBuffer; }
            set { _numBuffer = value; }
        }
        #region  AssignedTime
        [Browsable(false)]
        public Time AssignedTime
        {
            get { return _assignedTime; }
            set { _assignedTime = value; }
        }
        [Browsable(false)]
        public Time AssignedDateTime
        {
            get { return _assignedDateTime; }
            // Besides storing the value, sets the base DateTime: with a start of 08:00:00 and a
            // value of 90 s, base.AssignedDateTime becomes 08:01:30.
            set { _assignedDateTime = value; base.AssignedDateTime = SimEngine.Instance.StartDateTime.AddSeconds(value.TotalSeconds); }
        }
        [Browsable(true), DisplayName("Assigned Time")]
        public string StringAssignedTime
        {
            get
            {
                // Built from _assignedTime, the simulation-time value, not from _assignedDateTime.
                DateTime simStartTime = SimEngine.Instance.StartDateTime;
                simStartTime = simStartTime.AddSeconds(_assignedTime.TotalSeconds);
                return simStartTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        #endregion

        #region  LoadingStartTime
        [Browsable(false)]
        public Time LoadingStartTime
        {
            get { return _loadingStartTime; }
            set { _loadingStartTime = value; }
        }
        [Browsable(false)]
        public Time LoadingStartDateTime
        {
            get { return _loadingStartDateTime; }
            set { _loadingStartDateTime = value; base.LoadingStartDateTime = SimEngine.Instance.StartDateTime.AddSeconds(value.TotalSeconds); }
        }
        #endregion

        #region  LoadedTime
        [Browsable(false)]
        public Time LoadedTime
        {
            get { return _loadedTime; }
            set { _loadedTime = value; }
        }
        [Browsable(false)]
        public Time LoadedDateTime
        {
            get { return _loadedDateTime; }
            // Unlike the other stage setters, this one does not update a base-class DateTime.
            set { _loadedDateTime = value; }
        }
        [Browsable(true), DisplayName("Loaded Time")]
        public string StringLoadedTime
        {
            get
            {
                DateTime simStartTime = SimEngine.Instance.StartDateTime;
                // Converts loaded simulation seconds to a calendar string the same way
                // StringAssignedTime does.
                simStartTime = simStartTime.AddSeconds(_loadedTime.TotalSeconds);
                return simStartTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        #endregion

        #region  UnloadingStartTime

        [Browsable(false)]
        public Time UnloadingStartTime
        {
            get { return _unloadingStartTime; }
            set { _unloadingStartTime = value; }
        }

        [Browsable(false)]
        public Time UnloadingStartDateTime
        {
            get { return _unloadingStartDateTime; }
            set { _unloadingStartDateTime = value; base.UnloadingStartDateTime = SimEngine.Instance.StartDateTime.AddSeconds(value.TotalSeconds); }
        }
        #endregion

        [Browsable(true), DisplayName("Queued Time(s)")]
        public double QueuedTime
        {
            get
            {
                // Activated at 10.0 and assigned at 42.37 gives 32.37, shown as 32.4; a negative
                // difference, such as when no assignment time was set yet, shows 0.
                double queuedTime = Math.Round((this._assignedDateTime - this.ActivatedTime).TotalSeconds, 1);
                return queuedTime > 0 ? queuedTime : 0.00;
            }
        }
        [Browsable(true), DisplayName("Waiting Time(s)")]

        public double WaitingTime
        {
            get
            {
                // The time from assignment until loading starts, rounded and clamped to zero like
                // QueuedTime.
                double waitingTime = Math.Round((this._loadingStartDateTime - this._assignedDateTime).TotalSeconds, 1);
                return waitingTime > 0 ? waitingTime : 0.00;
            }
        }

        [Browsable(true), DisplayName("Acquiring Time(s)")]

        public double LoadingTime
        {
            get
            {
                // Shown as "Acquiring Time": from loading start until loaded.
                double loadingTime = Math.Round((this._loadedDateTime - this._loadingStartDateTime).TotalSeconds, 1);
                return loadingTime > 0 ? loadingTime : 0.00;
            }
        }

        [Browsable(true), DisplayName("Transferring Time(s)")]

        public double TransferringTime
        {
            get
            {
                // From loaded until unloading starts.
                double transferingTime = Math.Round((this._unloadingStartDateTime - this._loadedDateTime).TotalSeconds, 1);
                return transferingTime > 0 ? transferingTime : 0.00;
            }
        }

        [Browsable(true), DisplayName("Deposit Time(s)")]

        public double UnloadingTime
        {
            get
            {
                // Not clamped, so it can be negative while CompletedTime is still earlier than the
                // unloading start.
                return Math.Round((this.CompletedTime - this._unloadingStartDateTime).TotalSeconds, 1);
            }
        }

        [Browsable(true), DisplayName("Waiting Distance(mm)")]
        public double WaitingDistance
        {
            get
            {
                return _waitingDistance;
            }
            set
            {
                _waitingDistance = value;
            }
        }



        [Browsable(false)]
        public double WaitingSpeed
        {
            get
            {
                // The getter overwrites the cached field on each read; with WaitingTime 0, the
                // double division yields Infinity, or NaN if the distance is also 0.
                _waitingSpeed = _waitingDistance / WaitingTime;
                return Math.Round(_waitingSpeed, 1);
            }
        }

        [Browsable(false)]
        public double TransferringSpeed
        {
            get
            {
                // Uses TransferringTime in the same way, so the same zero-time results apply.
                _transferringSpeed = _transferringDistance / TransferringTime;
                return Math.Round(_transferringSpeed, 1);
            }
        }

        #endregion

        #region  Vehicle
        [Browsable(false)]
        public Vehicle GetVehicle
        {
            get
            {
                return Vehicle;
            }
            set
            {
                // Writes the base Vehicle; AssignCommand sets it when it pairs the command with a
                // vehicle.
                Vehicle = value;
            }
        }
        #endregion

        #region  ScheduleCost
        
        [Browsable(true)]
        public double ScheduleCost
        {
            get
            {
                return _scheduleCost;
            }
            set
            {
                _scheduleCost = value;
            }
        }
        #endregion

        public TXNode LoadNode
        {
            // Read-only; only the eight-argument constructor sets it.
            get { return _loadNode; }
        }

        public TXNode UnloadNode
        {
            get { return _unloadNode; }
            set { _unloadNode = value; }
        }

        private string _parentsName;
        [Browsable(false)]
        public string ParentsName
        {
            get { return _parentsName; }
            set { _parentsName = value; }
        }
        private string _recipeName;
        private string _partType;

        /// <summary>
        /// After the base constructor, also stores the load and unload nodes and sets StartStation
        /// and EndStation from the same stations passed to the base.
        /// </summary>
        public VCommand(UInt32 Id, MR mr, SubCS cs, Part part, Station startNode, Station endNode, TXNode loadNode, TXNode unloadNode)
            : base(Id, mr, cs, part, startNode, endNode)
        {
            this._loadNode = loadNode;
            this._unloadNode = unloadNode;
            StartStation = startNode;
            EndStation = endNode;
        }

        /// <summary>
        /// Leaves LoadNode null and sets only the unload node.
        /// </summary>
        public VCommand(UInt32 Id, MR mr, SubCS cs, TXNode unloadNode)
            : base(Id, mr, cs)
        {
            this._unloadNode = unloadNode;
        }
        public VCommand()
        {

        }
    }
}

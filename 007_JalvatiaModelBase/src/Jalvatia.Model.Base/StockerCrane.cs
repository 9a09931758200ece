using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// The crane of a stocker, running on the StockerRail (SCS). Its work is timed in three phases:
    /// retrieve (StartWork to EndLoadTime), deliver (EndLoadTime to EndWork) and rest (StartRest to StartWork).
    /// </summary>
    public class StockerCrane : Vehicle
    {
        private const int ARRIVE_DESTINATION = 447;
        private const int COMPLETE_LOAD = 448;
        private const int PUT_DOWN = 449;

        private Time _phaseStart;
        private PVector3 _moveFrom;
        private Time _moveStart;
        private Time _moveEnd;
        private bool _isRetrieving;
        private bool _isResting;

        public bool IsTwinFork { get; set; }

        /// <summary>How long a twin-fork crane waits for a second part.</summary>
        public double TwinWaitTime { get; set; }

        /// <summary>How long the crane stops at a rack or port to hand over a part.</summary>
        public double StopTime { get; set; }

        public int RetrieveNum { get; private set; }
        public int DeliveryNum { get; private set; }
        public int RestNum { get; private set; }
        public double RetrieveAccumTime { get; private set; }
        public double DeliveryAccumTime { get; private set; }
        public double RestAccumTime { get; private set; }

        /// <summary>Parts taken out of (output) and put into (input) the racks: the crane's picks and places.</summary>
        public int SumCraneOutputCnt { get { return SumPickCnt; } }
        public double SumCraneOutputTime { get { return SumPickTime; } }
        public int SumCraneInputCnt { get { return SumPlaceCnt; } }
        public double SumCraneInputTime { get { return SumPlaceTime; } }

        /// <summary>The rail the crane runs on (StockerRail.AddCrane); the view turns the crane along it.</summary>
        public new StockerRail Line
        {
            get { return ModelManager.Instance.SimNodes.Values.OfType<StockerRail>().FirstOrDefault(x => x.EnteredEntities.Contains(this)); }
        }

        /// <summary>The stocker whose rail the crane runs on.</summary>
        public Stocker ConnectedStocker
        {
            get { return Line != null ? Line.ConnectedStocker : null; }
        }

        public static int LoadLevel = 3;

        /// <summary>
        /// 편집기 배치의 StockerCrane 행 : 레일 (_line_id) 위의 크레인, 그 스토커의 크레인 (내려놓고 집는 시간은 _loadingTime)
        /// </summary>
        public static void LoadNode_xml()
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("StockerCrane").Rows)
            {
                string[] pos = row["Position"].ToString().Split(',');
                var crane = new StockerCrane { ID = Convert.ToUInt32(row["_id"].ToString()), Name = row["_name"].ToString() };
                crane.PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2]));
                crane.Speed = Convert.ToDouble(row["_speed"].ToString());
                crane.StopTime = Convert.ToDouble(row["_loadingTime"].ToString());
                crane.IsTwinFork = Convert.ToBoolean(row["_isTwinFork"].ToString());
                crane.TwinWaitTime = Convert.ToDouble(row["_twinWaitTime"].ToString());
                crane.LayerName = row["Node_Layer"].ToString();
                crane.Layer = Convert.ToInt32(crane.LayerName);
                var rail = (StockerRail)ModelManager.Instance.SimNodes[Convert.ToUInt32(row["_line_id"].ToString())];
                rail.AddCrane(crane);
                rail.ConnectedStocker.Crane = crane;
                ModelManager.Instance.AddNode(crane);
            }
        }

        /// <summary>The SCS has given the crane its command (or the next leg of it): the crane drives to its Destination.</summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);
            if (port.PortType != (int)SCS.Port.AFTER_COMMAND)
                return;
            _moveFrom = PosVec3;
            _moveStart = simTime;
            _moveEnd = simTime + (Speed > 0 ? PVector3.Distance(PosVec3, Destination.PosVec3) / Speed : 0);
            EvtCalendar.AddEvent(_moveEnd, this, new SimPort(ARRIVE_DESTINATION, this));
        }

        /// <summary>At its Destination the crane picks the part up from the load node (StopTime), or offers it to the unload node.</summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
            SCS scs = CS as SCS;
            VCommand command = Command as VCommand;
            switch (port.PortType)
            {
                case ARRIVE_DESTINATION:
                    PosVec3 = Destination.PosVec3;
                    if (EnteredEntities.Count > 0)
                    {
                        scs.AddUnloadingCommand(simTime, command);
                        scs.ArriveCrane4Unload(simTime, command);
                        break;
                    }
                    scs.AddLoadingCommand(simTime, command);
                    EvtCalendar.AddEvent(simTime + StopTime, this, new SimPort(COMPLETE_LOAD, this));
                    break;
                case COMPLETE_LOAD:
                    scs.AddTransferringCommand(simTime, command);
                    EnteredEntities.Add(command.Part);
                    command.Part.SetCurNode(this);
                    command.LoadNode.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.LEAVE, command.Part, this));
                    scs.AlarmCompleteLoad(simTime, this);
                    break;
                case PUT_DOWN:
                    port.FromNode.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ENTER, port.Object, this));
                    break;
            }
        }

        /// <summary>The unload node asks for the part: the crane puts it down (StopTime) and hands it over (ENTER), as every TXNode does.</summary>
        public override void RequestEntity(Time simTime, SimPort port)
        {
            EvtCalendar.AddEvent(simTime + StopTime, this, new SimPort(PUT_DOWN, port.Object, port.FromNode));
        }

        /// <summary>The unload node has taken the part: the SCS completes the command.</summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);
            (CS as SCS).AlarmCompleteUnload(simTime, port.Object as Part, port.FromNode as TXNode);
        }

        /// <summary>The position on the rail at the time (interpolated while the crane drives).</summary>
        public override void UpdateAnimationPos()
        {
            Time now = SimEngine.Instance.TimeNow;
            if (Destination != null && now < _moveEnd)
                PosVec3 = _moveFrom + (Destination.PosVec3 - _moveFrom) * ((now - _moveStart) / (_moveEnd - _moveStart));
        }

        /// <summary>A command starts: the rest ends and the crane goes to retrieve the part.</summary>
        public void StartWork()
        {
            if (_isResting)
            {
                RestNum++;
                RestAccumTime += SimEngine.Instance.TimeNow - _phaseStart;
                _isResting = false;
            }
            IsBusy = true;
            _isRetrieving = true;
            _phaseStart = SimEngine.Instance.TimeNow;
        }

        /// <summary>The part has been picked up: the delivery starts.</summary>
        public void EndLoadTime()
        {
            if (_isRetrieving)
            {
                RetrieveNum++;
                RetrieveAccumTime += SimEngine.Instance.TimeNow - _phaseStart;
                _isRetrieving = false;
            }
            _phaseStart = SimEngine.Instance.TimeNow;
        }

        public void EndWork()
        {
            if (IsBusy && !_isRetrieving)
            {
                DeliveryNum++;
                DeliveryAccumTime += SimEngine.Instance.TimeNow - _phaseStart;
            }
            IsBusy = false;
        }

        public void StartRest()
        {
            _isResting = true;
            _phaseStart = SimEngine.Instance.TimeNow;
        }

        public double GetRetriveRatio()
        {
            return Ratio(RetrieveAccumTime, IsBusy && _isRetrieving);
        }

        public double GetDeliveryRatio()
        {
            return Ratio(DeliveryAccumTime, IsBusy && !_isRetrieving);
        }

        public double GetRestRatio()
        {
            return Ratio(RestAccumTime, _isResting);
        }

        private double Ratio(double accumTime, bool isCurrent)
        {
            double now = SimEngine.Instance.TimeNow;
            if (isCurrent)
                accumTime += now - _phaseStart;
            return now > 0 ? accumTime / now : 0;
        }

        public string GetCurPos()
        {
            return string.Format("{0:0},{1:0},{2:0}", PosVec3.X, PosVec3.Y, PosVec3.Z);
        }

        public string GetDestPos()
        {
            return Destination != null ? Destination.Name : "-";
        }

        /// <summary>Of the commands queued at the crane's control system, the one whose start is nearest and the one farthest.</summary>
        public void GetCommandMinMaxDistance(ref Command minCmd, ref Command maxCmd)
        {
            minCmd = null;
            maxCmd = null;
            VSubCS cs = CS as VSubCS;
            if (cs == null)
                return;

            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (VCommand cmd in cs.DicQueuedCommand.Values)
            {
                if (cmd.StartNode == null)
                    continue;
                double distance = PVector3.Distance(PosVec3, cmd.StartNode.PosVec3);
                if (distance < min)
                {
                    min = distance;
                    minCmd = cmd;
                }
                if (distance > max)
                {
                    max = distance;
                    maxCmd = cmd;
                }
            }
        }

        /// <summary>The rack (or port) the command takes its part from.</summary>
        public string GetCommandRackPos(StockerCommand command)
        {
            return command != null && command.LoadNode != null ? command.LoadNode.Name : "-";
        }
    }

    /// <summary>The car of a lifter (LCS).</summary>
    public class Elevator : Vehicle
    {
        public SimResultDBManager.LFT_LOG_TYPE WorkType { get; private set; }

        public void StartWork(SimResultDBManager.LFT_LOG_TYPE workType)
        {
            WorkType = workType;
            IsBusy = true;
        }

        public void EndWork()
        {
            IsBusy = false;
        }
    }
}

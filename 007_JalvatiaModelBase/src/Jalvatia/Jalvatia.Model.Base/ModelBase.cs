/*
 * Models one storage cell of a stocker rack as a simulation node, and builds these cells when the
 * layout is loaded. A cell holds one part, or two when the stocker is double-deep. The two static
 * GenBuffer overloads create cells and rail stations, either from a rack's size settings or for
 * one given station; they link each station to its cells and register both with ModelManager.
 * During the run, parts can be reserved with AddReservedPart. Enter drops the arriving part's
 * reservation, places the part and alarms the SCS controller; for double-deep cells the alarm also
 * carries the time the pair may leave. Leave records the exit on the rack and has the controller
 * re-check claims and waiting parts, while UpdateAnimationPos sets display positions of the parts
 * held.
 */
using Logger;
using MathNet.Numerics.Distributions;
using Jalvatia.Database.DB_Context;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Jalvatia.Model.Base
{
    #region Operation Factor

    /// <summary>
    /// Capacity and CapaType are fixed in the constructor; the node counts as free only while it is
    /// under capacity and holds no reservation.
    /// </summary>
    public class RackBuffer : TXNode // 실제 시뮬레이션 중 Rack Buffer (Part를 저장하거나, 반출 요청의 목적지로 함)
    {
        #region Value

        /// <summary>
        /// True while at least one part is reserved here; Enter recomputes it from the reserved
        /// list, so a cell reserved for two parts stays reserved after the first one arrives.
        /// </summary>
        private bool _isReserved;
        private List<Part> _lstReservedPart;
        private StockerRack _rack;
        private StockerRailStation _station;
        /// <summary>
        /// Side flag, column and level as stored by SetIdx; null until SetIdx is called.
        /// </summary>
        Tuple<bool, int, int> _idx;
        /// <summary>
        /// Recreated in InitializeNode, so each run starts with an empty record.
        /// </summary>
        List<System.Tuple<DateTime, DateTime, int>> _lstLoadUtil; // time to entrance, time to exit, part quantity

        public static int LoadLevel = 7;

        // double deep tag
        private Dictionary<uint, uint> _timeToEntityID = new Dictionary<uint, uint>();   //save the out time for part's id 
        private List<string> _partTypeList = new List<string>();                        //available part types
        /// <summary>
        /// Keyed by part ID; when a second part enters a double-deep cell, the event of the part
        /// already held is looked up here and its entry is removed.
        /// </summary>
        private Dictionary<uint, Event> _doubledeepEvt = new Dictionary<uint, Event>(); // This dict. is used in later

        /// <summary>
        /// Starts empty; the ZonePType setter appends to it instead of replacing it.
        /// </summary>
        private string _zonePType = "";                                      

        #endregion

        #region Property

        public string ZonePType
        {
            get { return _zonePType; }
            // Appends rather than overwrites: setting "A" then "B" gives "A,B". Setting "" on an
            // empty value leaves it empty, but on a non-empty one it adds a trailing comma.
            set
            {

                if (!string.IsNullOrEmpty(_zonePType))
                {
                    _zonePType = _zonePType + "," + value;
                }
                else _zonePType = value;
            }
        }
        public Dictionary<uint, Event> DoubleDeepEvt { get { return _doubledeepEvt; } }



        public Tuple<bool, int, int> Idx { get { return _idx; } }
        public StockerRack ConnectedRack { get { return _rack; } set { _rack = value; } }
        public StockerRailStation ConnectedStation { get { return _station; } set { _station = value; } }
        public bool IsReserved { get { return _isReserved; } set { _isReserved = value; } }
        public List<Part> LstReservedPart { get { return _lstReservedPart; } }
        public Dictionary<uint, uint> TimeToEntityID { get { return _timeToEntityID; } set { _timeToEntityID = value; } }
        public List<string> PartTypeList { get { return _partTypeList; } set { _partTypeList = value; } }

        #endregion

        #region Constructor

        /// <summary>
        /// Needs rack.ConnectedStocker to be set, because the capacity is read from its
        /// IsDoubleDeep flag.
        /// </summary>
        public RackBuffer(uint id, string name, StockerRack rack, StockerRailStation station)
            : base(id, name)
        {
            _rack = rack;
            _station = station;
            _isReserved = false;
            _lstReservedPart = new List<Part>();
            _dicStartTimebyPart = new Dictionary<uint, Time>();
            Capa = rack.ConnectedStocker.IsDoubleDeep ? 2 : 1; // 랙 한 칸 : 부품 하나 (더블 딥은 둘)
            CapaType = UNIT_TYPE.CART;
        }

        #endregion

        /// <summary>
        /// Calls the base first, then resets the per-part start times and the load record so
        /// nothing carries over from an earlier run.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            _dicStartTimebyPart = new Dictionary<uint, Time>();
            _lstLoadUtil = new List<System.Tuple<DateTime, DateTime, int>>();
        }

        /// <summary>
        /// Means "can take another part", not "holds nothing": a double-deep cell (Capa 2) with one
        /// part and no reservation gives 1 &lt; 2, so true; any reservation makes it false whatever
        /// the count.
        /// </summary>
        public bool IsEmpty()
        {
            if (EnteredEntities.Count < Capa && !_isReserved)
            {
                return true;
            }
            return false;
        }

        #region Override Event Function

        /// <summary>
        /// Runs after the base has taken the part in. The part is set at the cell's top face (Z
        /// plus Size.Z), the rack logs the entry, and the part's reservation is dropped before the
        /// controller is alarmed.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            base.Enter(simTime, port);
            (port.Object as Part).SetCurNode(this);
            port.Object.PosVec3 = new PVector3(this.PosVec3.X, this.PosVec3.Y, this.PosVec3.Z + this.Size.Z);
            _rack.RecordInObj(port.Object.ID, simTime);

            RemoveReservedPart(port.Object as Part);
            // Recomputed rather than cleared, because other parts may still hold reservations on
            // this cell.
            _isReserved = _lstReservedPart.Count > 0 ? true : false;

            // A single-deep cell, or the first part in a double-deep one, alarms the controller
            // with a leave time of 0.
            if ((CS as SCS).IsDoubleDeep)
            {
                if (EnteredEntities.Count == 1)
                {
                    (CS as SCS).AlarmArriveToBuffer(simTime, this, 0);
                }
                else if (EnteredEntities.Count == 2)
                {
                    // Chooses when the pair may leave: with EARLY the smaller of the two parts'
                    // LeaveTime values, otherwise the larger. Example: LeaveTime 300 and 500 gives
                    // 300 for EARLY and 500 for LATE.
                    Time latestTimeToLeave = 0;
                    // An arriving part without a leave time gets the arrival time plus its MES
                    // processing time, so it has one before the comparison.
                    if ((port.Object as Part).LeaveTime == 0)
                    {
                        Time process_time = (CS as SCS).Mcs.MES.GetProcessingTimeByPart(port.Object as Part);
                        (port.Object as Part).LeaveTime = simTime + process_time; //설정된 공정의 처리 시간을 더해준다.
                    }
                    if ((CS as SCS).Stocker.DoubleDeepType == DOUBLEDEEP_TYPE.EARLY) // Select Early Out Object
                    {
                        if ((EnteredEntities[0] as Part).LeaveTime > (EnteredEntities[1] as Part).LeaveTime)
                        {
                            latestTimeToLeave = (EnteredEntities[1] as Part).LeaveTime;
                        }
                        else
                        {
                            latestTimeToLeave = (EnteredEntities[0] as Part).LeaveTime;
                        }
                    }
                    else // Select Late Out Object
                    {
                        if ((EnteredEntities[0] as Part).LeaveTime > (EnteredEntities[1] as Part).LeaveTime)
                        {
                            latestTimeToLeave = (EnteredEntities[0] as Part).LeaveTime;
                        }
                        else
                        {
                            latestTimeToLeave = (EnteredEntities[1] as Part).LeaveTime;
                        }
                    }


                    // If the chosen time has already passed, the crane's StopTime is added to it.
                    // Example: chosen 100, arrival 120, StopTime 30 gives 130.
                    if (simTime > latestTimeToLeave) // 만약, 입고 후 처리 시간이 지나 Lotout도 가능한 Part라면 Pre-Empty + Entering Time 후에 Lotout 발생하도록 조정해야함.
                    {
                        latestTimeToLeave += this._rack.ConnectedStocker.Crane.StopTime;  // 입고 도착 시점이 완료된 Part보다 늦을 경우 Pre-Empty+Entring Time 후에 Lotout 발생하도록 조정
                    }

                    // For LATE, the first part's pending event is taken off the calendar and added
                    // again at the chosen time, so it fires then instead of at its own time.
                    if ((CS as SCS).Stocker.DoubleDeepType == DOUBLEDEEP_TYPE.LATE) // Late Out 인 경우
                    {// Event Calendar에서 첫 번째 Part의 Event를 지우고 새로운 시점의 Event를 추가해준다.
                        var evt = DoubleDeepEvt[EnteredEntities[0].ID];
                        RemoveCurEvt(evt);
                        EvtCalendar.AddEvent(latestTimeToLeave, evt.NodeCore, evt.Port);
                    }
                    // The entry is dropped in both modes once the pair's leave time is settled.
                    DoubleDeepEvt.Remove(EnteredEntities[0].ID);

                    (CS as SCS).AlarmArriveToBuffer(simTime, this, latestTimeToLeave);
                }
                else
                {
                    // Reached only when a double-deep cell holds a count other than 1 or 2; only a
                    // message is written and the controller is not alarmed.
                    Console.WriteLine("error in Enter Func. in RackBuffer.cs");
                }
            }
            else
            {
                (CS as SCS).AlarmArriveToBuffer(simTime, this, 0);
            }

        }
        /// <summary>
        /// Looks up the calendar bucket whose key is the event time divided by 10 and truncated: an
        /// event at 1234.5 is in bucket 123. An event matches only if node ID, time, port type and
        /// event ID all agree; the scan runs from the end and stops at the first match, so at most
        /// one event is removed.
        /// </summary>
        private void RemoveCurEvt(Event evt)
        {
            int v = (int)(float)(evt.Time / 10f);
            for (int i = EvtCalendar.DicEvt[v].Count - 1; i >= 0; i--)
            {
                if (EvtCalendar.DicEvt[v][i].NodeCore.ID == evt.NodeCore.ID &&
                    EvtCalendar.DicEvt[v][i].Time == evt.Time &&
                    EvtCalendar.DicEvt[v][i].Port.PortType == evt.Port.PortType &&
                    EvtCalendar.DicEvt[v][i].ID == evt.ID)
                {
                    EvtCalendar.DicEvt[v].RemoveAt(i);
                    return;
                }
            }
        }
        #endregion

        #region Buffer Generation Function

        /// <summary>
        /// Lays out one rack side from the stocker's size settings, with columns along the rail and
        /// levels upward. Each setting covers columns StartX..EndX and levels StartY..EndY and fits
        /// Width by Height cells there, using its own RackDepth and RackHeight. Cells outside every
        /// setting use the rack's Width_Size and Height_Size. Each cell gets a station on the rail,
        /// shared by cells at the same projected point.
        /// </summary>
        public static void GenBuffer(StockerRack rack)
        {
            List<StockerRailStation> lstStat = new List<StockerRailStation>();
            List<RackSizeClass> lstCandidate = rack.ConnectedStocker.LstSizeSetting;
            if (rack.IsRight)
            {
                // Only settings for this side or for both apply; sorting by StartX makes First()
                // the leftmost match.
                lstCandidate = lstCandidate.FindAll(x => x.Side == "Both" || x.Side == "Right").OrderBy(x => x.StartX).ToList();
            }
            else
            {
                lstCandidate = lstCandidate.FindAll(x => x.Side == "Both" || x.Side == "Left").OrderBy(x => x.StartX).ToList();
            }
            // With no settings for this side, no cells or stations are created.
            if (lstCandidate.Count == 0) return;
            // The first rack's ID comes first when that rack is on the right, otherwise the last
            // rack's ID does; every station created here gets this pair.
            string[] rackID = rack.ConnectedStocker.LstRack.First().IsRight ? new string[2] { rack.ConnectedStocker.LstRack.First().ID.ToString(), rack.ConnectedStocker.LstRack.Last().ID.ToString() } : new string[2] { rack.ConnectedStocker.LstRack.Last().ID.ToString(), rack.ConnectedStocker.LstRack.First().ID.ToString() };
            PVector3 dir = rack.ConnectedStocker.Rail.Direction;
            PVector3 rackPosition = rack.PosVec3;

            int width_size = rack.Width_Size;
            // For a rail running toward negative X or Y, the default cell size is negated so
            // offsets built from it point the same way as the rail.
            if (dir.X < 0 || dir.Y < 0)
            {
                width_size = -rack.Width_Size;
            }

            var rackHeight = rack.Height_Size;

            // Moves the start back by half a default cell along the rail; posX, measured from
            // here, then gives each cell's centre.
            var adj = (width_size) * dir;
            rackPosition -= adj / 2;

            // width is the logical column; it is a double because settings with several cells move
            // it in fractional steps at the end of this loop.
            for (var width = 1d; width <= rack.Width; width += 1)
            {
                // Setting that covers this column at level 1; it decides how far width jumps once
                // this column's levels are built.
                var lstStandard = lstCandidate.FindAll(x => x.StartX <= (int)width && x.EndX >= (int)width && x.StartY <= 1 && x.EndY >= 1);
                if (width < 1)
                {
                    lstStandard = lstCandidate.FindAll(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                }

                double standardX = 0;
                var standardHeight = 0;
                // Levels run 0.1, 1.1, 2.1 and so on as decimals, so (int)height is the level and
                // the height < 1 branches treat the first one as level 1; the loop runs while that
                // level is within rack.Height.
                for (var height = 0.1m; (int)height <= rack.Height; height++)
                {
                    double posX = 0;
                    List<RackSizeClass> lstHeight;
                    // Setting that covers this column and level: none means a default cell, one a
                    // sized cell, and more than one stops generation below.
                    if (width < 1 && height < 1)
                    {
                        lstHeight = lstCandidate.FindAll(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                    }
                    else if (width >= 1 && height < 1)
                    {
                        lstHeight = lstCandidate.FindAll(x => x.StartX <= (int)width && x.EndX >= (int)width && x.StartY <= 1 && x.EndY >= 1);
                    }
                    else if (width < 1 && height >= 1)
                    {
                        lstHeight = lstCandidate.FindAll(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= height && x.EndY >= (int)height);
                    }
                    else
                    {
                        lstHeight = lstCandidate.FindAll(x => x.StartX <= (int)width && x.EndX >= (int)width && x.StartY <= (int)height && x.EndY >= (int)height);
                    }

                    // Walks columns 1 to width to sum posX, the distance to this column's centre,
                    // stepping through each setting's cells the same way the outer loop does.
                    var standardDepth = 0;
                    for (var w = 1d; w <= width; w++)
                    {
                        List<RackSizeClass> lstDepth;
                        if (w < 1 && height < 1)
                        {
                            lstDepth = lstCandidate.FindAll(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= 1 && x.EndY >= 1);
                        }
                        else if (w >= 1 && height < 1)
                        {
                            lstDepth = lstCandidate.FindAll(x => x.StartX <= (int)w && x.EndX >= (int)w && x.StartY <= 1 && x.EndY >= 1);
                        }
                        else if (w < 1 && height >= 1)
                        {
                            lstDepth = lstCandidate.FindAll(x => x.StartX <= 1 && x.EndX >= 1 && x.StartY <= height && x.EndY >= height);
                        }
                        else
                        {
                            lstDepth = lstCandidate.FindAll(x => x.StartX <= (int)w && x.EndX >= (int)w && x.StartY <= height && x.EndY >= height);
                        }
                        // The first column adds half its depth. Example: default depth 600 gives
                        // posX 300.
                        if (w == 1)
                        {
                            if (lstDepth.Count == 0)
                            {
                                posX += (width_size / 2);
                                standardDepth = width_size;
                            }
                            else
                            {
                                posX += (lstDepth.First().RackDepth / 2);
                                standardDepth = lstDepth.First().RackDepth;
                                // Jumps w to the next cell of the setting: w - 1 plus EndX for a
                                // one-cell setting, else plus the spacing (EndX - StartX) / (Width
                                // - 1). Example: StartX 1, EndX 5, Width 3 gives spacing 2, so
                                // with the loop's own +1 the columns visited are 1, 3 and 5.
                                if (w < lstDepth.First().EndX)
                                {
                                    w -= 1;
                                    w += lstDepth.First().Width == 1 ? lstDepth.First().EndX : ((double)lstDepth.First().EndX - lstDepth.First().StartX) / (lstDepth.First().Width - 1);
                                    w = Math.Round(w, 2);
                                }

                                // Clamps so a jump never passes the setting's last column.
                                if (w > lstDepth.First().EndX)
                                {
                                    w = lstDepth.First().EndX;
                                }
                            }
                        }
                        else
                        {
                            if (lstDepth.Count == 0)
                            {
                                // When the depth changes between neighbours, the step is half the
                                // previous depth plus half the new one, otherwise a full depth.
                                // Example: a 400 cell after a 600 cell adds 300 + 200 = 500.
                                if (standardDepth != 0 && standardDepth != width_size)
                                {
                                    posX += (standardDepth / 2 + width_size / 2);
                                }
                                else posX += width_size;
                                standardDepth = width_size;
                            }
                            else
                            {
                                if (standardDepth != 0 && standardDepth != lstDepth.First().RackDepth)
                                {
                                    posX += (standardDepth / 2 + lstDepth.First().RackDepth / 2);
                                }
                                else posX += (lstDepth.First().RackDepth);
                                standardDepth = lstDepth.First().RackDepth;
                                if (w < lstDepth.First().EndX)
                                {
                                    w -= 1;
                                    w += lstDepth.First().Width == 1 ? lstDepth.First().EndX : ((double)lstDepth.First().EndX - lstDepth.First().StartX) / (lstDepth.First().Width - 1);
                                    w = Math.Round(w, 2);
                                }

                                if (w > lstDepth.First().EndX)
                                {
                                    w = lstDepth.First().EndX;
                                }
                            }
                        }
                    }

                    // The test depends only on the column, so every level of a column whose centre
                    // lies beyond Width default cells is skipped.
                    if (Math.Abs(rack.Width * width_size) < Math.Abs(posX)) continue;
                    // standardX is the level's Z: it grows by the previous level's height when the
                    // height changes, else by the current one. With default heights of 500, the
                    // levels sit at 500, 1000 and 1500. Since levels run 0.1, 1.1, …, this is
                    // skipped only when a jump lands exactly on 1.
                    if (height != 1)
                    {
                        if (lstHeight.Count == 0)
                        {
                            if (standardHeight != 0 && standardHeight != rackHeight)
                            {
                                standardX += standardHeight;
                            }
                            else standardX += rackHeight;
                            standardHeight = rackHeight;
                        }
                        else
                        {
                            if (standardHeight != 0 && standardHeight != lstHeight.First().RackHeight)
                            {
                                standardX += standardHeight;
                            }
                            else standardX += lstHeight.First().RackHeight;
                            standardHeight = lstHeight.First().RackHeight;
                        }
                    }

                    // More than one setting for a cell ends the whole method at once; stations
                    // collected so far are then not added to the rail's LineStations.
                    if (lstHeight.Count > 1) return;
                    var pos = rackPosition;

                    if (lstHeight.Count == 0)
                    {
                        // For a negative direction posX is forced negative and subtracted, so in
                        // both branches the cell lies |posX| along dir from the start.
                        if (dir.X < 0 || dir.Y < 0)
                        {
                            if (posX > 0) posX = -posX;
                            pos = new PVector3(pos.X - (posX * dir.X), pos.Y - (posX * dir.Y), standardX);
                        }
                        else
                        {
                            pos = new PVector3(pos.X + (posX * dir.X), pos.Y + (posX * dir.Y), standardX);
                        }

                        PVector2 stationPos;
                        // The station is placed at the point GetShortestDistance returns on the
                        // rail between its start and end points, at the rack's Z.
                        PVector2.GetShortestDistance(new PVector2(pos.X, pos.Y), new PVector2(rack.ConnectedStocker.Rail.StartPoint.PosVec3.X, rack.ConnectedStocker.Rail.StartPoint.PosVec3.Y), new PVector2(rack.ConnectedStocker.Rail.EndPoint.PosVec3.X, rack.ConnectedStocker.Rail.EndPoint.PosVec3.Y), out stationPos);
                        PVector3 stationCenterPos = new PVector3(stationPos.X, stationPos.Y, rack.PosVec3.Z);

                        // Reuses a station made earlier in this call at exactly the same position;
                        // otherwise a new one takes the next free node ID, read back from the end
                        // of its name.
                        var station = lstStat.Find(x => x.PosVec3 == stationCenterPos);

                        if (station == null)
                        {
                            string stationName = $"StockerRailStation_{ModelManager.Instance.GetNodeAbleID}";
                            station = new StockerRailStation(uint.Parse(stationName.Split('_').Last()), stationName, rack.ConnectedStocker.Rail, stationCenterPos);
                            station.RackIDText = rackID;
                            if (lstStat.Find(x => x.ID == station.ID) == null)
                            {
                                lstStat.Add(station);
                            }
                            station.Layer = rack.Layer;
                            station.LayerName = rack.LayerName;

                            ModelManager.Instance.AddNode(station);
                        }
                        // The name joins station ID, column and level, and is also the key in
                        // rack.RackList.
                        string bufferName = station.ID.ToString() + "_" + width + "_" + height;
                        var buffer = new RackBuffer(ModelManager.Instance.GetNodeAbleID, bufferName, rack, station);
                        buffer.Layer = rack.Layer;
                        buffer.LayerName = rack.LayerName;
                        // A default cell accepts the type list "ALL" and gets no zone type.
                        buffer.PartTypeList = new List<string> { "ALL" };
                        buffer.ConnectedStation = station;
                        rack.RackList.Add(bufferName, buffer);

                        // The station links out to the cell and the cell in to the station;
                        // UpdateAnimationPos reads InLinkNodes[0] as this station.
                        station.OutLinkNodes.Add(buffer);
                        buffer.InLinkNodes.Add(station);
                        ModelManager.Instance.AddNode(buffer);

                        buffer.PosVec3 = pos;
                        buffer.ZonePType = "";
                    }
                    else
                    {
                        if (dir.X < 0 || dir.Y < 0)
                        {
                            if (posX > 0) posX = -posX;
                            pos = new PVector3(pos.X - (posX * dir.X), pos.Y - (posX * dir.Y), standardX);
                        }
                        else
                        {
                            pos = new PVector3(pos.X + (posX * dir.X), pos.Y + (posX * dir.Y), standardX);
                        }
                        // Jumps the level through the setting's cells the same way w moves through
                        // columns, then clamps it to EndY.
                        if (height < lstHeight.First().EndY)
                        {
                            height -= 1;
                            height += lstHeight.First().Height == 1 ? lstHeight.First().EndY : ((decimal)lstHeight.First().EndY - lstHeight.First().StartY) / ((decimal)lstHeight.First().Height - 1);
                            height = Math.Round(height, 2);
                        }

                        if (height > lstHeight.First().EndY)
                        {
                            height = lstHeight.First().EndY;
                        }

                        PVector2 stationPos;
                        PVector2.GetShortestDistance(new PVector2(pos.X, pos.Y), new PVector2(rack.ConnectedStocker.Rail.StartPoint.PosVec3.X, rack.ConnectedStocker.Rail.StartPoint.PosVec3.Y), new PVector2(rack.ConnectedStocker.Rail.EndPoint.PosVec3.X, rack.ConnectedStocker.Rail.EndPoint.PosVec3.Y), out stationPos);
                        PVector3 stationCenterPos = new PVector3(stationPos.X, stationPos.Y, rack.PosVec3.Z);

                        var station = lstStat.Find(x => x.PosVec3 == stationCenterPos);

                        if (station == null)
                        {
                            string stationName = $"StockerRailStation_{ModelManager.Instance.GetNodeAbleID}";
                            station = new StockerRailStation(uint.Parse(stationName.Split('_').Last()), stationName, rack.ConnectedStocker.Rail, stationCenterPos);
                            station.RackIDText = rackID;
                            if (lstStat.Find(x => x.ID == station.ID) == null)
                            {
                                lstStat.Add(station);
                            }
                            station.Layer = rack.Layer;
                            station.LayerName = rack.LayerName;

                            ModelManager.Instance.AddNode(station);
                        }
                        string bufferName = station.ID.ToString() + "_" + width + "_" + height;
                        var buffer = new RackBuffer(ModelManager.Instance.GetNodeAbleID, bufferName, rack, station);
                        buffer.Layer = rack.Layer;
                        // A sized cell takes its part types from the setting's comma-separated
                        // Part text, and ZonePType gets the same text.
                        buffer.PartTypeList = lstHeight.First().Part.Split(',').ToList();
                        buffer.ConnectedStation = station;
                        rack.RackList.Add(bufferName, buffer);

                        station.OutLinkNodes.Add(buffer);
                        buffer.InLinkNodes.Add(station);
                        ModelManager.Instance.AddNode(buffer);

                        buffer.PosVec3 = pos;
                        buffer.ZonePType = lstHeight.First().Part;
                    }
                }

                // After all levels, width jumps through the covering setting's cells as w does, so
                // columns passed over by the jump get no cells.
                if (lstStandard.Count != 0)
                {
                    if (width < lstStandard.First().EndX)
                    {
                        width -= 1;
                        width += lstStandard.First().Width == 1 ? lstStandard.First().EndX : Math.Round(((double)lstStandard.First().EndX - lstStandard.First().StartX) / (lstStandard.First().Width - 1), 2);
                        width = Math.Round(width, 2);
                    }

                    if (width > lstStandard.First().EndX)
                    {
                        width = lstStandard.First().EndX;
                    }
                }
            }

            // Distinct drops repeated references before the stations join the rail.
            rack.ConnectedStocker.Rail.LineStations.AddRange(lstStat.Distinct());
        }

        /// <summary>
        /// Builds one column of cells, one per level, in front of a given station; all are linked
        /// to that station and share its part type list.
        /// </summary>
        public static void GenBuffer(StockerRailStation station, StockerRack rack)
        {
            PVector3 dir = rack.ConnectedStocker.Rail.Direction;

            // The rack's far end is its start plus Width default cells along the normalised rail
            // direction; the station is projected onto that line to find the cell position.
            double totalWidth = rack.Width * rack.Width_Size;
            dir.Normalize();
            PVector3 rackEndPosition = rack.PosVec3 + dir * totalWidth;
            PVector2 stationPos;
            int width = 0;
            PVector2.GetShortestDistance(new PVector2(station.PosVec3.X, station.PosVec3.Y), new PVector2(rackEndPosition.X, rackEndPosition.Y), new PVector2(rack.PosVec3.X, rack.PosVec3.Y), out stationPos);
            PVector3 rackFrontPosition = new PVector3(stationPos, rack.PosVec3.Z);
            PVector3 rackStartPosition = rack.PosVec3;
            // Steps one default cell at a time and compares rounded coordinates along the axis the
            // rail follows, so only directions with a zero X or Y component can match. The column
            // is 0 if the rack start already faces the station, and also if nothing matches.
            for (int j = 1; j < rack.Width; j++)
            {
                if (dir.X == 0 && rackStartPosition.Y == stationPos.Y)
                {
                    width = j - 1;
                    break;
                }
                if (dir.Y == 0 && rackStartPosition.X == stationPos.X)
                {
                    width = j - 1;
                    break;
                }

                PVector3 checkPos = rackStartPosition + (rack.Width_Size * j) * dir;
                checkPos = new PVector3(Math.Round(checkPos.X), Math.Round(checkPos.Y), Math.Round(checkPos.Z));

                if (dir.X == 0 && checkPos.Y == Math.Round(stationPos.Y))
                {
                    width = j;
                    break;
                }
                if (dir.Y == 0 && checkPos.X == Math.Round(stationPos.X))
                {
                    width = j;
                    break;
                }
            }


            // Levels are numbered from 1; the name also holds the rack ID, so a station serving
            // racks on both sides still gives distinct keys.
            for (var height = 1; height <= rack.Height; height++)
            {
                string bufferName = station.ID.ToString() + "_" + rack.ID.ToString() + "_" + width.ToString() + "_" + height.ToString(); // 정거장이 양쪽 랙을 맡으면 (편집기) 랙마다
                var buffer = new RackBuffer(ModelManager.Instance.GetNodeAbleID, bufferName, rack, station);
                buffer.Layer = rack.Layer;
                buffer.PartTypeList = station.PartTypeList;
                buffer.ZonePType = "";
                buffer.ConnectedStation = station;
                rack.RackList.Add(bufferName, buffer);

                station.OutLinkNodes.Add(buffer);
                buffer.InLinkNodes.Add(station);
                ModelManager.Instance.AddNode(buffer);

                buffer.PosVec3 = rackFrontPosition;
                // Z rises by Default_Height after each level is placed.
                rackFrontPosition.Z += rack.Default_Height;
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// Duplicates are ignored, so a part counts once; IsReserved is not changed here, only by
        /// its setter and in Enter.
        /// </summary>
        public void AddReservedPart(Part part) // 해당 버퍼에 들어갈 Part를 예약리스트에 저장
        {
            if (!_lstReservedPart.Contains(part)) _lstReservedPart.Add(part);
        }



        #endregion

        #region Override Event Function
        /// <summary>
        /// Before the base handles the leave, IsUpdatePosComplete is cleared on the part and on
        /// each nested part in its LstPart; UpdateAnimationPos sets it back for parts it places.
        /// </summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            if (port.Object is Part)
            {
                if ((port.Object as Part) is Part)
                {
                    (port.Object as Part).IsUpdatePosComplete = false;
                    foreach (var p in (port.Object as Part).LstPart)
                    {
                        p.IsUpdatePosComplete = false;
                    }
                }
                else
                {
                    (port.Object as Part).IsUpdatePosComplete = false;
                }
            }

            // The rack logs the exit after the base leave. The controller then re-checks claim
            // counts, re-checks waiting parts at the current time and updates load utilisation by
            // part name.
            base.Leave(simTime, port);
            _rack.RecordOutObj(port.Object.ID, simTime, PART_TYPE.NONE);


            // Check Request Stock Out
            (CS as SCS).CheckClaimCnt();
            (CS as SCS).CheckWaitParts(simTime); // 빈 랙을 기다리던 입고 명령에 이 랙을
            (CS as SCS).UpdateLoadUtil((port.Object as Part).Name);  // 파트 삭제 시, Load Util.  Update시킴
        }
        #endregion

        #region Method
        /// <summary>
        /// Removing a part that is not reserved does nothing; IsReserved is not updated here.
        /// </summary>
        public void RemoveReservedPart(Part part)
        {
            _lstReservedPart.Remove(part);
        }

        /// <summary>
        /// Empties the list but leaves IsReserved as it is.
        /// </summary>
        public void ClearReservedPart()
        {
            _lstReservedPart.Clear();
        }
        /// <summary>
        /// Replaces the whole tuple; the first item is the flag passed as bLeft.
        /// </summary>
        public void SetIdx(bool bLeft, int X, int height)
        {
            _idx = new Tuple<bool, int, int>(bLeft, X, height);
        }

        /// <summary>
        /// For double-deep cells, the direction from the station (taken at the cell's height) to
        /// the cell is normalised. The first part goes that way, farther from the station, and the
        /// second toward it, each offset by half its Y size plus 100; a Y size of 400 gives 300. A
        /// single-deep part sits at the cell position. Exceptions are written out and rethrown.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            try
            {
                for (int i = 0; i < EnteredEntities.Count; i++)
                {
                    Part ent = EnteredEntities[i] as Part;
                    if ((CS as SCS).IsDoubleDeep)
                    {
                        var stationPos = (InLinkNodes[0] as StockerRailStation).PosVec3;
                        var dir = this.PosVec3 - new PVector3(stationPos.X, stationPos.Y, this.PosVec3.Z);
                        dir.Normalize();
                        if (i == 0)
                        {
                            ent.PosVec3 = this.PosVec3 + dir * (ent.Size.Y / 2 + 100);
                        }
                        else if (i == 1)
                        {
                            ent.PosVec3 = this.PosVec3 - dir * (ent.Size.Y / 2 + 100);
                        }
                        else
                        {
                            Console.WriteLine("Error in UpateAnimationPos Func. in RackBuffer.cs");
                        }

                    }
                    else
                    {
                        ent.PosVec3 = this.PosVec3;
                    }
                    ent.IsUpdatePosComplete = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }
        #endregion
    }
    #endregion







}

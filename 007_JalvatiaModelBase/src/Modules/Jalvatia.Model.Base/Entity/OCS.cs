using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>OHT control system: the stations, bays and rails of an OHT network and the commands its OHTs run.</summary>
    public class OCS : VSubCS
    {
        private List<Station> _lstStation = new List<Station>();
        private List<string> _lstBay = new List<string>();
        /// <summary>The READY stations and the OHT each is given to (null: free), as ACS keeps them for its AGVs.</summary>
        private Dictionary<Station, Oht> _dicReadyStations = new Dictionary<Station, Oht>();

        public OCS(MCS mcs) : base(mcs)
        {
        }

        public List<Station> LstStation { get { return _lstStation; } }

        public List<string> LstBay { get { return _lstBay; } }

        public void AddStation(Station station)
        {
            if (station == null || _lstStation.Contains(station))
                return;
            _lstStation.Add(station);
            station.CS = this;
        }

        public void AddBay(string bay)
        {
            if (!_lstBay.Contains(bay))
                _lstBay.Add(bay);
        }

        public void AddLine(TransportLine line)
        {
            if (!LstLine.Contains(line)) // SubCS.Lines 는 InitializeNode 에서 Nodes 로 다시 채워짐
                LstLine.Add(line);
            line.CS = this;
        }

        /// <summary>The rails' costs (their lengths) and the shortest paths between the rail points; then the OHTs of the bays.</summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);
            foreach (TransportLine line in LstLine)
                line.Cost = line.Length;
            CSharpDijkstra = new CSharpDijkstra(_lstStation.OfType<OhtRailPoint>().Cast<TXNode>().ToList());
            _dicReadyStations = _lstStation.Where(x => x.StationType.Equals(STATION_TYPE.READY)).ToDictionary(x => x, x => (Oht)null);
            GenOht(evtCal);
        }

        /// <summary>Each OHT bay of the network (ModelManager.BayToInformation, type from OHT_TypeList) gets its OHTs, one at the start of each free rail of its points.</summary>
        private void GenOht(EventCalendar evtCal)
        {
            foreach (BayInformation info in ModelManager.Instance.BayToInformation.Where(x => x.VehicleType == VEHICLETYPE.OHT && _lstBay.Contains(x.BayName)))
            {
                VehicleTypeSpec spec = ModelManager.Instance.OHT_TypeList[info.TypeName];
                List<OhtRailPoint> points = _lstStation.OfType<OhtRailPoint>().Where(x => x.IsEqualBay(info.BayName) && x.OutLines.Count > 0 && ((OhtRailLine)x.OutLines[0]).LstOht.Count == 0).ToList();
                for (int i = 0; i < info.Default_Cnt && i < points.Count; i++)
                {
                    Oht oht = new Oht(ModelManager.Instance.GetNodeAbleMinID, this, info.BayName + "Bay_OHT_" + (i + 1), spec.Speed, spec.Curve, spec.AccSpeed, spec.AccCurveSpeed,
                        spec.LoadingTime, spec.UnLoadingTime, spec.RotationSpeed, 0, (OhtRailLine)points[i].OutLines[0], info.BayName, spec.isTwin, spec.AvailableMTBF,
                        spec.Dist_Mttf, spec.Dist_Mttr, (int)spec.Capa, spec.MinDistance, spec.DecSpeed, (int)spec.VehicleSize.Width, (int)spec.VehicleSize.Depth, (int)spec.VehicleSize.Height);
                    oht.MeshColor = spec.Color;
                    oht.LayerName = points[i].LayerName;
                    oht.Layer = points[i].Layer;
                    _lstVehicle.Add(oht);
                    ModelManager.Instance.AddNode(oht);
                    oht.InitializeNode(evtCal);
                }
            }
        }

        /// <summary>MCS_GARDETRA has queued a command (AlarmArriveEntity): dispatch.</summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            base.ExternalFunction(simTime, port);
            if (port.PortType == GARDETRA_PortType.DATA_REQUEST)
                DispatchCommands(simTime);
        }

        /// <summary>The ready OHT nearest (along the rails) to the command's start station, sent there.</summary>
        protected override Vehicle SelectOptimalVehicle(Time simTime, VCommand command)
        {
            Oht select = null;
            double minCost = double.MaxValue;
            foreach (Oht oht in _lstReadyVehicle.OfType<Oht>().Where(x => !x.IsBusy && !x.IsFailure))
            {
                if (FindRoute(oht, command.StartNode, out _, out double cost) != null && cost < minCost)
                {
                    minCost = cost;
                    select = oht;
                }
            }
            if (select != null)
                select.LoadCost = SetRoute(select, command.StartNode);
            return select;
        }

        public override void ProcessCommand(Time simTime, Command com)
        {
            Oht oht = (com as VCommand).GetVehicle as Oht;
            oht.IsBusy = true;
            if ((com as VCommand).CmdType.Equals(COMMAND_TYPE.JOB)) // its ready station is free again
                foreach (Station station in _dicReadyStations.Where(x => x.Value == oht).Select(x => x.Key).ToList())
                    _dicReadyStations[station] = null;
            oht.AlarmStartCmd(com as VCommand);
            StartMove(simTime, oht);
        }

        /// <summary>The OHT drives its route (LINE_START), or is there already.</summary>
        private void StartMove(Time simTime, Oht oht)
        {
            if (oht.GetCurStation() == oht.Destination)
                EvtCalendar.AddEvent(simTime, oht, new SimPort(OHT_EVT.CMD_ARRIVE, oht, oht.Destination));
            else
                oht.ExternalFunction(simTime, new SimPort(OHT_EVT.LINE_START));
        }

        /// <summary>The OHT's next rails (CandidateRoute), the stations it passes (LstRouteStation) and its destination; returns the length it drives.</summary>
        private double SetRoute(Oht oht, Station station)
        {
            oht.CandidateRoute = FindRoute(oht, station, out List<Station> stations, out double cost);
            oht.LstRouteStation = stations;
            oht.Destination = station;
            return cost;
        }

        /// <summary>The rails from where the OHT is (its rail first) to the station, and the stations on the way: the points where it changes rail, then the station.</summary>
        private List<TransportLine> FindRoute(Oht oht, Station toS, out List<Station> stations, out double cost)
        {
            double toLen = 0;
            List<TransportLine> lines = FindLines(oht.Line, oht.Distance, GetLine(toS, true, ref toLen), toLen, out cost);
            stations = new List<Station> { oht.GetCurStation() ?? oht.Line.StartPoint };
            for (int i = 0; lines != null && i < lines.Count - 1; i++)
            {
                if (stations.Last() != lines[i].EndPoint)
                    stations.Add(lines[i].EndPoint);
            }
            stations.Add(toS);
            return lines;
        }

        /// <summary>The rail and distance of a station: a rail station's own; a point's outgoing rail's start, or as an end its incoming rail's end.</summary>
        private static TransportLine GetLine(Station station, bool isEnd, ref double length)
        {
            if (isEnd && station is TransportPoint point && point.InLines.Count > 0)
            {
                length = point.InLines[0].Length;
                return point.InLines[0];
            }
            return station.GetLineNStationLength(ref length);
        }

        /// <summary>The rails from a distance on one rail to a distance on another (the rails between on the points' shortest path), and the length driven.</summary>
        private List<TransportLine> FindLines(TransportLine fromLine, double fromLen, TransportLine toLine, double toLen, out double cost)
        {
            cost = double.MaxValue;
            if (fromLine == null || toLine == null)
                return null;
            if (fromLine == toLine && fromLen <= toLen)
            {
                cost = toLen - fromLen;
                return new List<TransportLine> { fromLine };
            }

            double pointCost = 0;
            List<TXNode> points = CSharpDijkstra.GetRouteList(fromLine.EndPoint, toLine.StartPoint, ref pointCost);
            if (points == null || pointCost == double.MaxValue)
                return null;
            List<TransportLine> lines = new List<TransportLine> { fromLine };
            for (int i = 0; i < points.Count - 1; i++)
                lines.Add(((TransportPoint)points[i]).OutLines.First(x => x.EndPoint == points[i + 1]));
            lines.Add(toLine);
            cost = fromLine.Length - fromLen + pointCost + toLen;
            return lines;
        }

        /// <summary>The rails from one station to another, and their length.</summary>
        public override List<Station> FindPath(Station fromS, Station toS, ref List<TransportLine> lstLine, ref double refCost)
        {
            double fromLen = 0;
            double toLen = 0;
            TransportLine fromLine = GetLine(fromS, false, ref fromLen);
            lstLine = FindLines(fromLine, fromLen, GetLine(toS, true, ref toLen), toLen, out refCost);
            return new List<Station> { fromS, toS };
        }

        public double getCost(Station fromS, Station toS)
        {
            List<TransportLine> lstLine = new List<TransportLine>();
            double cost = double.MaxValue;
            FindPath(fromS, toS, ref lstLine, ref cost);
            return cost;
        }

        public void AlarmIdle(Oht oht, Time simTime)
        {
            oht.Command = null;
            if (!_lstReadyVehicle.Contains(oht))
                _lstReadyVehicle.Add(oht);
        }

        /// <summary>An idle OHT goes to the nearest free ready station of its bay (a READY command), as ACS sends an AGV; one that has its ready station keeps it.</summary>
        public void AssignReadyCommand(Oht oht, Time simTime)
        {
            if (_dicReadyStations.ContainsValue(oht))
                return;

            Station select = null;
            double minCost = double.MaxValue;
            foreach (Station station in _dicReadyStations.Where(x => x.Value == null && x.Key.IsEqualBay(oht.Bay)).Select(x => x.Key))
            {
                if (FindRoute(oht, station, out _, out double cost) != null && cost < minCost)
                {
                    minCost = cost;
                    select = station;
                }
            }
            if (select == null)
                return;

            _dicReadyStations[select] = oht;
            OhtCommand command = new OhtCommand(Mcs.NextCommandID, null, this, null, oht.GetCurStation() ?? oht.Line.StartPoint, select, null, null, COMMAND_TYPE.READY);
            Mcs.NextCommandID++;
            AddQueuedCommand(simTime, command);
            SetRoute(oht, select);
            AssignCommand(simTime, command, oht);
        }

        public void AlarmArriveEntity(Time simTime, Station startS, Part part, TXNode loadNode)
        {
            (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, startS, part, loadNode, false);
        }

        public void AlarmStartLoad(Time simTime, Oht oht, OhtCommand command)
        {
            AddLoadingCommand(simTime, command);
        }

        /// <summary>The part is on the OHT (which has made the command transferring): it drives to the command's end station.</summary>
        public void AlarmCompleteLoad(Time simTime, Oht oht)
        {
            oht.UnLoadCost = SetRoute(oht, oht.Command.EndNode);
            oht.Route = oht.CandidateRoute;
            StartMove(simTime, oht);
        }

        public void AlarmArrive4Unload(Time simTime, Oht oht, OhtCommand command)
        {
            AddUnloadingCommand(simTime, command);
        }

        /// <summary>The part is delivered (or the OHT is at its ready station): the OHT rests and takes the next command; with none for it, it goes to a ready station.</summary>
        public override void AlarmCompleteCommand(Time simTime, Command com)
        {
            base.AlarmCompleteCommand(simTime, com);
            Oht oht = (com as VCommand).GetVehicle as Oht;
            oht.SetIdle();
            oht.StartRest(SimEngine.Instance.SimDateTime);
            AlarmIdle(oht, simTime);
            DispatchCommands(simTime);
            if (!oht.IsBusy)
                AssignReadyCommand(oht, simTime);
        }
    }
}

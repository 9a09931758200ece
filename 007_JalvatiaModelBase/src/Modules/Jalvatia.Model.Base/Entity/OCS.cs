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
            if (!Lines.Contains(line))
                Lines.Add(line);
            line.CS = this;
        }

        /// <summary>The rails from one station to another, and their cost.</summary>
        public override List<Station> FindPath(Station fromS, Station toS, ref List<TransportLine> lstLine, ref double refCost)
        {
            double fromLen = 0;
            double toLen = 0;
            TransportLine fromLine = fromS.GetLineNStationLength(ref fromLen);
            TransportLine toLine = toS.GetLineNStationLength(ref toLen);
            lstLine = FindPath(fromLine, fromLen, toLine, toLen);
            refCost = lstLine == null ? double.MaxValue : lstLine.Sum(x => x.GetCost());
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

        /// <summary>An idle OHT asks for work.</summary>
        public void AssignReadyCommand(Oht oht, Time simTime)
        {
            AlarmIdle(oht, simTime);
            DispatchCommands(simTime);
        }

        public void AlarmArriveEntity(Time simTime, Station startS, Part part, TXNode loadNode)
        {
            (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, startS, part, loadNode, false);
        }

        public void AlarmStartLoad(Time simTime, Oht oht, OhtCommand command)
        {
            AddLoadingCommand(simTime, command);
        }

        public void AlarmCompleteLoad(Time simTime, Oht oht)
        {
            AddTransferringCommand(simTime, oht.Command);
        }

        public void AlarmArrive4Unload(Time simTime, Oht oht, OhtCommand command)
        {
            AddUnloadingCommand(simTime, command);
        }
    }
}

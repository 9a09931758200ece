using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>Occupancy control unit: a crossing area of the AGV network that admits Capa vehicles at a time.</summary>
    public class OCU : TXNode
    {
        public OCU() { }

        public OCU(uint id, string name) : base(id, name) { }

        /// <summary>AGVs inside the unit.</summary>
        public List<Agv> LstAgv { get; } = new List<Agv>();

        /// <summary>AGVs waiting to enter, in arrival order.</summary>
        public List<Agv> LstReservedAgv { get; } = new List<Agv>();

        public List<Station> LstStation { get; } = new List<Station>();

        /// <summary>An AGV may enter while fewer than Capa are inside and no earlier AGV waits.</summary>
        public bool IsEnter(Agv agv)
        {
            if (LstAgv.Contains(agv))
                return true;
            return LstAgv.Count < Capa && (LstReservedAgv.Count == 0 || LstReservedAgv.First() == agv);
        }

        public void AddReservation(Agv agv)
        {
            if (!LstReservedAgv.Contains(agv) && !LstAgv.Contains(agv))
                LstReservedAgv.Add(agv);
        }

        public void RemoveReserveAgv(Time simTime, Agv agv)
        {
            LstReservedAgv.Remove(agv);
        }

        public void EnterProcess(Time simTime, Agv agv)
        {
            LstReservedAgv.Remove(agv);
            if (!LstAgv.Contains(agv))
                LstAgv.Add(agv);
        }

        public void OutProcess(Time simTime, Agv agv)
        {
            LstAgv.Remove(agv);
        }

        /// <summary>Keeps the lowest and highest number of AGVs inside.</summary>
        public void SetAGVCnt(Time simTime, Agv agv)
        {
            if (LstAgv.Count > MaxInCnt)
                MaxInCnt = (uint)LstAgv.Count;
            if (LstAgv.Count < MinInCnt)
                MinInCnt = (uint)LstAgv.Count;
        }
    }

    /// <summary>
    /// Zone control unit of a guided network: vehicles enter the zone at its TO points and leave at its FROM points;
    /// one vehicle at a time is inside, the others stop at the TO point and wait in reservation order.
    /// </summary>
    public class ZCU : TXNode
    {
        public ZCU(string name, SubCS subcs) : base(name)
        {
            Subcs = subcs;
        }

        public SubCS Subcs { get; set; }

        /// <summary>Exit points (the zone is reset when a vehicle passes them), by name.</summary>
        public Dictionary<string, GuidedPoint> FromPoints { get; } = new Dictionary<string, GuidedPoint>();

        /// <summary>Entry points (vehicles stop here while the zone is taken), by name.</summary>
        public Dictionary<string, GuidedPoint> ToPoints { get; } = new Dictionary<string, GuidedPoint>();

        /// <summary>Lines inside the zone, from the entry points to the exit points.</summary>
        public List<GuidedLine> Lines { get; } = new List<GuidedLine>();

        public List<Station> LstStation { get; } = new List<Station>();

        /// <summary>Vehicles inside the zone.</summary>
        public List<Vehicle> Vehicles { get; } = new List<Vehicle>();

        /// <summary>Vehicles stopped at an entry point.</summary>
        public List<Vehicle> StopVehicles { get; } = new List<Vehicle>();

        /// <summary>Waiting vehicles, by the name of the point they stop at.</summary>
        public Dictionary<string, List<ZCUReservation>> Reservations { get; } = new Dictionary<string, List<ZCUReservation>>();

        public List<Oht> LstOht { get { return Vehicles.OfType<Oht>().ToList(); } }

        public void SetLines()
        {
            Lines.Clear();
            Queue<TransportLine> queue = new Queue<TransportLine>(ToPoints.Values.SelectMany(x => x.OutLines));
            while (queue.Count > 0)
            {
                GuidedLine line = queue.Dequeue() as GuidedLine;
                if (line == null || Lines.Contains(line))
                    continue;
                Lines.Add(line);
                if (!FromPoints.ContainsKey(line.EndPoint.Name))
                {
                    foreach (TransportLine next in line.EndPoint.OutLines)
                        queue.Enqueue(next);
                }
            }
        }

        /// <summary>STOP: an entry point of the zone; RESET: an exit point; otherwise any station of the zone.</summary>
        public bool CheckStationType(Station station, ZCU_TYPE type)
        {
            switch (type)
            {
                case ZCU_TYPE.STOP:
                case ZCU_TYPE.TO:
                    return ToPoints.ContainsKey(station.Name);
                case ZCU_TYPE.RESET:
                case ZCU_TYPE.FROM:
                    return FromPoints.ContainsKey(station.Name);
                default:
                    return LstStation.Contains(station);
            }
        }

        /// <summary>The zone admits a vehicle when it is empty or the vehicle is already inside.</summary>
        public bool IsAvailableToEnter(Vehicle vhl)
        {
            return Vehicles.Count == 0 || Vehicles.Contains(vhl);
        }

        public bool IsEnter(Vehicle vhl)
        {
            return IsAvailableToEnter(vhl);
        }

        public void AddVehicle(Vehicle vhl)
        {
            StopVehicles.Remove(vhl);
            if (!Vehicles.Contains(vhl))
                Vehicles.Add(vhl);
        }

        public void RemoveVehicle(Vehicle vhl)
        {
            Vehicles.Remove(vhl);
        }

        public void EnterProcess(Time simTime, Vehicle vhl)
        {
            RemoveReservation(vhl);
            AddVehicle(vhl);
        }

        public void ExitProcess(Time simTime, Vehicle vhl)
        {
            RemoveVehicle(vhl);
            ProcessReservation(simTime, null);
        }

        public void AddReservation(Time reservationTime, Vehicle vhl, GuidedPoint stopPoint)
        {
            if (ContainsReservation(vhl))
                return;
            if (!Reservations.ContainsKey(stopPoint.Name))
                Reservations.Add(stopPoint.Name, new List<ZCUReservation>());
            Reservations[stopPoint.Name].Add(new ZCUReservation(reservationTime, vhl, stopPoint, FromPoints.Values.FirstOrDefault()));
        }

        /// <summary>Reserves the zone for a vehicle waiting where it is.</summary>
        public void AddReservation(Vehicle vhl)
        {
            if (ContainsReservation(vhl))
                return;
            if (!Reservations.ContainsKey(string.Empty))
                Reservations.Add(string.Empty, new List<ZCUReservation>());
            Reservations[string.Empty].Add(new ZCUReservation(SimEngine.Instance.TimeNow, vhl, null, FromPoints.Values.FirstOrDefault()));
        }

        public bool ContainsReservation(Vehicle vhl)
        {
            return Reservations.Values.Any(x => x.Exists(r => r.Vehicle == vhl));
        }

        public void RemoveReservation(Vehicle vhl)
        {
            foreach (List<ZCUReservation> list in Reservations.Values)
                list.RemoveAll(r => r.Vehicle == vhl);
        }

        /// <summary>When the zone is free, lets the vehicle that has waited longest enter at its stop point.</summary>
        public void ProcessReservation(Time simTime, GuidedPoint point)
        {
            ZCUReservation first = Reservations.Values.SelectMany(x => x).OrderBy(x => (double)x.ReservationTime).FirstOrDefault();
            if (first == null || !IsAvailableToEnter(first.Vehicle))
                return;

            RemoveReservation(first.Vehicle);
            StopVehicles.Remove(first.Vehicle);
            if (first.StopPoint != null)
                first.StopPoint.CheckEnter(simTime, first.Vehicle);
        }

        /// <summary>The time the vehicles ahead in the zone have planned to be through.</summary>
        public Time GetScheduleTimeOfFrontVehicle(Vehicle vhl)
        {
            Time time = SimEngine.Instance.TimeNow;
            foreach (Vehicle front in Vehicles)
            {
                if (front != vhl && front.PosDatas.Count > 0 && front.PosDatas.Last()._endTime > time)
                    time = front.PosDatas.Last()._endTime;
            }
            return time;
        }
    }
}

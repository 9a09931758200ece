/*
 * Assigns commands to Person vehicles and routes them over a graph of PersonPoint nodes joined by
 * PersonLine segments that carry PersonStation stops. The constructor gathers the points and lines
 * from ModelManager, sets each line's cost to its length and links this controller to them.
 * InitializeNode then registers the READY and STANDBY rest stations, creates each bay's persons on
 * free standby stations and builds the Dijkstra table that FindPath needs. FindPath joins the
 * partial stretch on the start and end lines to the cheapest point-to-point path, and CalRoute
 * stores the result on the person. SelectOptimalVehicle and ProcessCommand start a job, and
 * AlarmCompleteCommand returns the person to the ready list and sends it to the nearest free rest
 * station. The two station dictionaries are shared state: a non-null value marks a station as
 * taken or reserved.
 */
using Logger;
using Newtonsoft.Json.Linq;
using Jalvatia.Database.Models;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Controller for Person vehicles, built on the VSubCS base that owns the vehicle lists, the
    /// event calendar and the command queues used below.
    /// </summary>
    public class PCS : VSubCS
    {
        /// <summary>
        /// Every PersonPoint in the model; CSharpDijkstra is built over these same points.
        /// </summary>
        private List<PersonPoint> _lstPoints = null;
        /// <summary>
        /// Every PersonLine in the model; its Cost is set from its length in the constructor.
        /// </summary>
        private List<PersonLine> _lstLines = null;

        /// <summary>
        /// Standby rest stations mapped to the person that occupies or has reserved them, or to
        /// null when the station is free.
        /// </summary>
        private Dictionary<Station, Person> _dicStandbyStations = null;
        /// <summary>
        /// Ready rest stations, with the same rule: a null value means the station is free.
        /// </summary>
        private Dictionary<Station, Person> _dicReadyStations = null;

        public List<PersonPoint> LstPoints => _lstPoints;
        /// <summary>
        /// Backed by lstPersonLine, which is a separate list from _lstLines, the list that the
        /// constructor and AddLine fill.
        /// </summary>
        public List<PersonLine> LstPersonLine { get => lstPersonLine; set => lstPersonLine = value; }


        private Time _waitTime = 0;
        private List<PersonLine> lstPersonLine = new List<PersonLine>();

        public PCS(MCS mcs) : base(mcs)
        {
            _lstPoints = new List<PersonPoint>();
            _lstLines = new List<PersonLine>();
            _dicStandbyStations = new Dictionary<Station, Person>();
            _dicReadyStations = new Dictionary<Station, Person>();
            // Filters ModelManager's node table by type, so the points and lines come from the
            // loaded model and not from the mcs argument.
            _lstPoints = ModelManager.Instance.SimNodes.Values.Where(x => x is PersonPoint).ToList().ConvertAll(x => (PersonPoint)x);
            _lstLines = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is PersonLine).ToList().ConvertAll(x => (PersonLine)x);


            // The Dijkstra table built later in InitializeNode reads these costs, so each line's
            // Cost must be set to its Length before then.
            CalculateLineCost(_lstLines);

            // Lines and their stations get their CS link only through the in-lines and out-lines
            // of some point. A line that touches no point keeps its old CS.
            foreach (var pointInfo in this._lstPoints)
            {
                pointInfo.CS = this;
                PersonPoint curPoint = pointInfo as PersonPoint;

                curPoint.CS = this;

                foreach (PersonLine line in curPoint.InLines)
                {
                    line.CS = this;
                    foreach (var station in line.LineStations)
                    {
                        station.CS = this;
                    }
                }


                foreach (PersonLine line in curPoint.OutLines)
                {
                    line.CS = this;
                    foreach (var station in line.LineStations)
                    {
                        station.CS = this;
                    }
                }
            }
        }


        /// <summary>
        /// The order of steps matters. SetPerson places persons on the standby stations that
        /// SetStations registers. CSharpDijkstra must exist before any FindPath call. The first
        /// TRAFFIC_SAVE event is set for time 1800.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            SetStations();
            SetPerson();
            AlarmGenPerson();

            // The shortest-path graph holds only PersonPoint nodes. Stations in the middle of a
            // line are handled inside FindPath as extra cost at the start or end of the path.
            List<TXNode> lstAllNode = ModelManager.Instance.SimNodes.Values.Where(x => x is PersonPoint).ToList().ConvertAll(x => (TXNode)x);
            CSharpDijkstra = new CSharpDijkstra(lstAllNode);

            foreach (Vehicle v in _lstReadyVehicle)
            {
                Person person = v as Person;
                person.InitializeNode(evtCal);
            }

            // InternalFunction sets each later TRAFFIC_SAVE event 1800 time units after the one it
            // is handling.
            SimPort port2 = new SimPort((int)INTERNAL_PORTTYPE.TRAFFIC_SAVE);
            EvtCalendar.AddEvent(1800, this, port2);
        }
        /// <summary>
        /// Passes every created person to ModelManager as SimNodes, once placement is finished.
        /// </summary>
        private void AlarmGenPerson()
        {
            List<SimNode> list = _lstVehicle.Cast<SimNode>().ToList();
            ModelManager.Instance.CompleteGenPerson(list);
        }

        /// <summary>
        /// The cost is the plain length of the line. With no speed or other weight, every route
        /// cost below is a distance.
        /// </summary>
        public void CalculateLineCost(List<PersonLine> lstLine)
        {
            for (int i = 0; i < lstLine.Count; i++)
            {
                lstLine[i].Cost = lstLine[i].Length;
            }
        }

        /// <summary>
        /// Picks the ready person closest to the command's start node. The person must be free of
        /// failure, busy, rotating and transferring flags, and its bay must be in the bay lists of
        /// both the start and end stations. If no person qualifies, it returns null.
        /// </summary>
        protected override Vehicle SelectOptimalVehicle(Time simTime, VCommand command)
        {
            double cost = double.MaxValue;
            Vehicle optimalVeh = null;

            Station startStation = command.StartNode;
            Station endStation = command.EndNode;

            for (int i = 0, j = LstReadyVehicle.Count; i < j; i++)
            {
                Person Person = LstReadyVehicle[i] as Person;

                // 1. AGV 명령 및 Job이 없는 상태
                // 2. 고장나지 않은 AGV
                // 3. start node 과 end node가 AGV에 할당 bay가 같은 경우
                if (!Person.IsFailure && !Person.IsBusy && !Person.IsRotating && !Person.IsTransfering &&
                    IsContainsBay(startStation, Person.Bay) && IsContainsBay(endStation, Person.Bay)) 
                {

                    // The comparison is strict, so when two persons are the same distance away,
                    // the one that comes earlier in LstReadyVehicle wins.
                    double dist = CalDistanceAgvCmd(Person, command);
                    if (dist < cost)
                    {
                        cost = dist;
                        optimalVeh = Person;
                    }
                }
            }

            if (optimalVeh != null)
            {
                Person agv = optimalVeh as Person;
                // Closes the chosen person's current command if it has no completion time yet, so
                // a person heading to a rest station can be taken for the new job.
                StopProcessingCmd(simTime, agv.Command as PersonCommand);
                Station nextNode = agv.LstRouteStation[0];
                // CalRoute also overwrites agv.LstRouteStation with the station path to the job's
                // start.
                agv.CandidateRoute = CalRoute(agv, startStation);
                agv.Destination = startStation;
                return agv;

            }

            return null;

        }

        /// <summary>
        /// Only PersonStation and PersonPoint nodes of type READY or STANDBY become rest stations.
        /// They all start free, with a null value.
        /// </summary>
        private void SetStations()
        {
            foreach (var station in ModelManager.Instance.SimNodes.Values.Where(x => x is Station).ToList().ConvertAll(x => (Station)x))
            {
                if (station is PersonStation || station is PersonPoint)
                {
                    if (station.StationType.Equals(STATION_TYPE.READY))
                    {
                        _dicReadyStations.Add(station, null);
                    }
                    else if (station.StationType.Equals(STATION_TYPE.STANDBY))
                    {
                        _dicStandbyStations.Add(station, null);
                    }
                }
            }
        }

        /// <summary>
        /// Tests whether the bay name appears in the station's LstBay list.
        /// </summary>
        public bool IsContainsBay(Station station, string bay)
        {
            return station.LstBay.Contains(bay);
        }

        /// <summary>
        /// Measures the path cost from the person's present position to the command's start node. A
        /// result of double.MaxValue means no route was found.
        /// </summary>
        private double CalDistanceAgvCmd(Person person, VCommand command)
        {
            // Moves the person's position to the current engine time, so the station lookup uses
            // where the animation now shows the person.
            double vehX = person.ModifyPos4Ani(SimEngine.Instance.TimeNow); //ani와 시뮬레이션시간 동기화

            Station curStation = person.GetCurStation(vehX);

            // When the person is between stations, it falls back to the first planned route
            // station whose ID differs from CurStation.
            if (curStation == null)
            {
                for (int k = 0; k < person.LstRouteStation.Count; k++)
                {
                    if (person.CurStation.ID != person.LstRouteStation[k].ID)
                    {
                        curStation = person.LstRouteStation[k];
                        break;
                    }
                }
            }

            double cost = double.MaxValue;
            List<TransportLine> tmpLine = new List<TransportLine>();
            FindPath(curStation, command.StartNode, ref tmpLine, ref cost);

            return cost;
        }




        /// <summary>
        /// For each bay with a non-zero Default_Cnt and vehicle type PERSON, it reads that bay's
        /// spec by TypeName and creates Default_Cnt persons. The dictionary indexer throws if the
        /// type name is missing.
        /// </summary>
        private void SetPerson()
        {
            Dictionary<string, VehicleTypeSpec> personTypeSpec = ModelManager.Instance.Person_TypeList;
            foreach (BayInformation baySpec in ModelManager.Instance.BayToInformation)
            {
                if (baySpec.Default_Cnt != 0)
                {
                     if (baySpec.VehicleType == VEHICLETYPE.PERSON) {

                        VehicleTypeSpec pSpec = personTypeSpec[baySpec.TypeName];
                        PlacePersonOnBay(baySpec.BayName, baySpec.Default_Cnt, pSpec, baySpec.TypeName);

                     }

                }

            }
        }



        /// <summary>
        /// Names are the bay name plus "Bay_PERSON_" plus a 1-based index. For bay "A" with a count
        /// of 2, that gives "ABay_PERSON_1" and "ABay_PERSON_2".
        /// </summary>
        private void PlacePersonOnBay(string bay, uint numAgv, VehicleTypeSpec spec, string typeName)
        {
            for (int i = 0; i < numAgv; i++)
            {
                PlaceStationProcess(bay, spec, bay + "Bay_PERSON_" + (i + 1), typeName);
            }
        }

        /// <summary>
        /// Puts the new person on the first free standby station that lists the bay. If none is
        /// free, it writes a console message and creates no person. It loops over a copy, so
        /// writing to the dictionary inside the loop does not disturb the loop.
        /// </summary>
        private void PlaceStationProcess(string bay, VehicleTypeSpec spec, string name, string typeName)
        {
            bool check = false;
            foreach (var dicKey in _dicStandbyStations.ToList())
            {
                if (dicKey.Value == null && dicKey.Key.LstBay.Contains(bay))
                {
                    Person Person = GenPerson(bay, dicKey.Key, spec, name, typeName);
                    Person.MeshColor = spec.Color;
                    // Each person starts resting, counted as a vehicle and as ready, and holds its
                    // standby station.
                    Person.SetRest(true);
                    _lstVehicle.Add(Person);
                    AddReadyPerson(Person);
                    _dicStandbyStations[dicKey.Key] = Person;
                    check = true;
                    break;
                }
            }
            
            if (!check) {
                System.Console.WriteLine("부족");
            }
            
        }

        /// <summary>
        /// Builds a Person placed on the given station and registers it as a model node under the
        /// smallest free node ID.
        /// </summary>
        private Person GenPerson(string bay, Station station, VehicleTypeSpec spec, string name, string TypeName)
        {
            uint nodeId = ModelManager.Instance.GetNodeAbleMinID;
            PersonLine line = null;
            double startCost = 0;
            // On a point, the person is placed on the first of the point's in-lines (or out-lines,
            // if it has no in-lines), with start cost equal to that line's full length. On a
            // station, it uses the station's own line and its Length.
            if (station  is PersonPoint)
            {
                line = ((station as PersonPoint).InLines.Concat((station as PersonPoint).OutLines).ToList()).First() as PersonLine;
                startCost = line.Length;
            }
            else
            {
                line = (station as PersonStation).Line;
                startCost = station.Length;
            }

            Person vehicle =new Person(nodeId, this, name, spec.Speed, spec.RotationSpeed,
                spec.LoadingTime, spec.UnLoadingTime, startCost,
                line, bay, 1600, 1850, 1850);

            vehicle.LayerName = station.LayerName;
            // Convert.ToInt32 throws if the station's LayerName is not a whole number.
            vehicle.Layer = Convert.ToInt32(station.LayerName);

            // Sets the line's IsForward flag to the opposite of IsTwoWay.
            line.IsForward = !line.IsTwoWay;

            ModelManager.Instance.AddNode(vehicle);

            return vehicle;
        }


        /// <summary>
        /// Adds the point only if it is not already in the list, so repeated calls make no
        /// duplicates.
        /// </summary>
        public void AddPoint(PersonPoint point)
        {
            if (!_lstPoints.Contains(point))
            {
                _lstPoints.Add(point);
            }
        }

        /// <summary>
        /// Adds the line only if it is not already in the list, like AddPoint.
        /// </summary>
        public void AddLine(PersonLine line)
        {
            if (!_lstLines.Contains(line))
            {
                _lstLines.Add(line);
            }
        }


        /// <summary>
        /// Routes the person from the first station of its current route, or from CurStation if
        /// that route is empty. It writes the station path into Person.LstRouteStation and returns
        /// the lines used. When midS is given, the path goes through midS, and the refCost of the
        /// second leg overwrites that of the first.
        /// </summary>
        public List<TransportLine> CalRoute(Person Person, Station endS, Station midS = null)
        {
            Station startStation = Person.LstRouteStation.Count > 0 ?
                                   Person.LstRouteStation.First() : Person.CurStation;
            List<TransportLine> lstLine = new List<TransportLine>();
            double cost = double.MaxValue;

            if (midS == null)
            {
                Person.LstRouteStation = FindPath(startStation, endS, ref lstLine, ref cost);
            }
            else
            {
                List<TransportLine> dstLine = new List<TransportLine>();
                Person.LstRouteStation = FindPath(startStation, midS, ref lstLine, ref cost);
                List<Station> lstStation = FindPath(midS, endS, ref dstLine, ref cost);

                // The second leg begins at midS, which is already the last station of the first
                // leg, so the copy is dropped.
                lstStation.RemoveAt(0);
                Person.LstRouteStation.AddRange(lstStation);
                // When both legs run over the same line at the join, the second copy of that line
                // is dropped, so the line appears once.
                if (lstLine.Last().ID == dstLine.First().ID)
                {
                    dstLine.RemoveAt(0);
                }
                lstLine.AddRange(dstLine);
            }

            return lstLine;
        }

        /// <summary>
        /// Returns the station path from fromS to toS and adds the lines used to lstLine. Each end
        /// can be a point (extra cost 0) or a station on a line. A station is joined to the graph
        /// through that line's end point and, if the line is two-way, its start point as well. The
        /// cheapest pair of start and end candidates wins.
        /// </summary>
        public override List<Station> FindPath(Station fromS, Station toS, ref List<TransportLine> lstLine, ref double refCost)
        {
            List<Station> lstStation = new List<Station>();

            List<Tuple<PersonPoint, double, List<PersonStation>>> lstStartPointToCost = new List<Tuple<PersonPoint, double, List<PersonStation>>>();
            List<Tuple<PersonPoint, double, List<PersonStation>>> lstEndPointToCost = new List<Tuple<PersonPoint, double, List<PersonStation>>>();

            // A route to the same station costs 0 and uses one line. For a point, that line is its
            // first out-line, or its first in-line if it has no out-lines.
            if (fromS == toS)
            {
                lstStation.Add(fromS);
                if (fromS is PersonPoint)
                {
                    if (((TXNode)(fromS as PersonPoint)).OutLines.Count > 0)
                    {
                        lstLine.Add(((TXNode)(fromS as PersonPoint)).OutLines.First());
                    }
                    else
                    {
                        lstLine.Add(((TXNode)(fromS as PersonPoint)).InLines.First());
                    }
                }
                else
                {
                    lstLine.Add((fromS as PersonStation).Line);
                }
                refCost = 0;
                return lstStation;
            }

            #region from interval
            if (fromS is PersonPoint)
            {
                lstStartPointToCost.Add(new Tuple<PersonPoint, double, List<PersonStation>>(fromS as PersonPoint, 0d, new List<PersonStation>()));
            }
            else
            {
                PersonLine startLine = (fromS as PersonStation).Line;

                // From a station at Length 30 on a two-way line of length 100, it can leave back
                // toward StartPoint at cost 30, passing stations at or below 30 while walking the
                // list from its end. The candidate after this block goes toward EndPoint at cost
                // 70.
                if (startLine.IsTwoWay)
                {
                    lstStartPointToCost.Add(new Tuple<PersonPoint, double, List<PersonStation>>(startLine.StartPoint as PersonPoint, fromS.Length, new List<PersonStation>()));
                    for (int i = startLine.LineStations.Count - 1; i >= 0; i--)
                    {
                        if (fromS.Length >= startLine.LineStations[i].Length)
                        {
                            lstStartPointToCost.Last().Item3.Add(startLine.LineStations[i] as PersonStation);
                        }
                    }
                }

                // Every line can be left forward toward its EndPoint, even a one-way line. The
                // stations passed are those at or beyond fromS, which includes fromS itself.
                lstStartPointToCost.Add(new Tuple<PersonPoint, double, List<PersonStation>>(startLine.EndPoint as PersonPoint, startLine.Length - fromS.Length, new List<PersonStation>()));
                for (int i = 0; i < startLine.LineStations.Count; i++)
                {
                    if (fromS.Length <= startLine.LineStations[i].Length)
                    {
                        lstStartPointToCost.Last().Item3.Add(startLine.LineStations[i] as PersonStation);
                    }
                }
            }

            #endregion

            #region to interval
            if (toS is PersonPoint)
            {
                lstEndPointToCost.Add(new Tuple<PersonPoint, double, List<PersonStation>>(toS as PersonPoint, 0d, new List<PersonStation>()));
            }
            else
            {
                PersonLine endLine = (toS as PersonStation).Line;

                // A two-way end line can be entered from its EndPoint at cost Length - toS.Length,
                // walking backward through the stations at or beyond toS.
                if (endLine.IsTwoWay)
                {
                    lstEndPointToCost.Add(new Tuple<PersonPoint, double, List<PersonStation>>(endLine.EndPoint as PersonPoint, endLine.Length - toS.Length, new List<PersonStation>()));
                    for (int i = endLine.LineStations.Count - 1; i >= 0; i--)
                    {
                        if (toS.Length <= endLine.LineStations[i].Length)
                        {
                            lstEndPointToCost.Last().Item3.Add(endLine.LineStations[i] as PersonStation);
                        }
                    }
                }

                // The end line can always be entered from its StartPoint at cost toS.Length,
                // passing the stations up to and including toS.
                lstEndPointToCost.Add(new Tuple<PersonPoint, double, List<PersonStation>>(endLine.StartPoint as PersonPoint, toS.Length, new List<PersonStation>()));
                for (int i = 0; i < endLine.LineStations.Count; i++)
                {
                    if (toS.Length >= endLine.LineStations[i].Length)
                    {
                        lstEndPointToCost.Last().Item3.Add(endLine.LineStations[i] as PersonStation);
                    }
                }
            }
            #endregion

            #region Same line check
            // When both stations lie on one line, the path stays on that line. On a two-way line
            // the cost is the gap in either direction; for example, 70 to 30 costs 40.
            if (fromS is PersonStation && toS is PersonStation && (fromS as PersonStation).Line.ID == (toS as PersonStation).Line.ID)
            {
                PersonLine commonLine = (fromS as PersonStation).Line;
                if (commonLine.IsTwoWay)
                {
                    if (fromS.Length < toS.Length)
                    {
                        foreach (var station in commonLine.LineStations)
                        {
                            if (station.Length >= fromS.Length && station.Length <= toS.Length)
                            {
                                lstStation.Add(station);
                            }
                        }
                    }
                    else
                    {
                        for (int i = commonLine.LineStations.Count - 1; i >= 0; i--)
                        {
                            Station station = commonLine.LineStations[i];
                            if (station.Length <= fromS.Length && station.Length >= toS.Length)
                            {
                                lstStation.Add(station);
                            }
                        }
                    }
                    refCost = Math.Abs(fromS.Length - toS.Length);
                    lstLine.Add(commonLine);
                    return lstStation;
                }
                else
                {
                    // On a one-way line, only a forward move (fromS before toS) stays on the line.
                    // A backward move falls through to the graph search, which must leave by
                    // EndPoint and come back round.
                    if (fromS.Length < toS.Length)
                    {
                        foreach (var station in commonLine.LineStations)
                        {
                            if (station.Length >= fromS.Length && station.Length <= toS.Length)
                            {
                                lstStation.Add(station);
                            }
                        }

                        refCost = toS.Length - fromS.Length;
                        lstLine.Add(commonLine);
                        return lstStation;
                    }
                }
            }
            #endregion

            double tempCost = double.MaxValue;
            int startIndex = -1;
            int endIndex = -1;
            // Tries every pair of start and end candidates. Suppose start costs are 30 and 70, the
            // end cost is 20, and the point-to-point costs are 200 and 40. The totals are 250 and
            // 130, so the second start candidate wins. With the strict "<", the first pair found
            // keeps a tie.
            for (int i = 0; i < lstStartPointToCost.Count; i++)
            {
                for (int j = 0; j < lstEndPointToCost.Count; j++)
                {
                    Tuple<PersonPoint, double, List<PersonStation>> start = lstStartPointToCost[i];
                    Tuple<PersonPoint, double, List<PersonStation>> end = lstEndPointToCost[j];

                    double totalCost = CSharpDijkstra.DicCost[start.Item1.ID][end.Item1.ID] + start.Item2 + end.Item2;
                    if (totalCost < tempCost)
                    {
                        tempCost = totalCost;
                        startIndex = i;
                        endIndex = j;
                    }
                }
            }

            // refCost stays double.MaxValue when no pair gave a smaller total. GetCost and the
            // distance helpers return that value to mean no route.
            refCost = tempCost;

            // With no usable pair, the result is an empty station list and lstLine is left
            // unchanged.
            if (startIndex == -1)
            {
                return new List<Station>();
            }

            double cost = 0;
            List<TXNode> lstRouteNodes = CSharpDijkstra.GetRouteList(lstStartPointToCost[startIndex].Item1, lstEndPointToCost[endIndex].Item1, ref cost);
            // Expands each pair of neighbouring points into their joining line. An out-line to the
            // next point is walked forward. Otherwise an in-line that starts at the next point is
            // walked backward, with its stations reversed.
            for (int i = 0; i < lstRouteNodes.Count - 1; i++)
            {
                PersonPoint node = lstRouteNodes[i] as PersonPoint;
                PersonPoint nextNode = lstRouteNodes[i + 1] as PersonPoint;
                lstStation.Add(node);
                bool check = false;
                foreach (TransportLine line in node.OutLines)
                {
                    if (line.EndPoint.ID == nextNode.ID)
                    {
                        lstLine.Add(line);
                        foreach (var station in line.LineStations)
                        {
                            lstStation.Add(station);
                        }
                        check = true;
                        break;
                    }
                }
                if (!check)
                {
                    foreach (TransportLine line in node.InLines)
                    {
                        if (line.StartPoint.ID == nextNode.ID)
                        {
                            lstLine.Add(line);
                            for (int j = line.LineStations.Count - 1; j >= 0; j--)
                            {
                                lstStation.Add(line.LineStations[j]);
                            }
                            break;
                        }
                    }
                }
            }
            lstStation.Add(lstRouteNodes.Last() as Station);

            // Puts the partial stretch from fromS in front of the path, keeping its order, and
            // adds its line at the front unless the path already starts on that line.
            if (lstStartPointToCost[startIndex].Item3.Count > 0)
            {
                if (lstLine.Count == 0 || lstLine.Count > 0 && lstLine.First().ID != lstStartPointToCost[startIndex].Item3.First().Line.ID)
                {
                    lstLine.Insert(0, lstStartPointToCost[startIndex].Item3.First().Line);
                }
                for (int i = lstStartPointToCost[startIndex].Item3.Count - 1; i >= 0; i--)
                {
                    lstStation.Insert(0, lstStartPointToCost[startIndex].Item3[i]);
                }
            }
            // Adds the partial stretch into toS after the last point, together with its line.
            if (lstEndPointToCost[endIndex].Item3.Count > 0)
            {
                lstLine.Add(lstEndPointToCost[endIndex].Item3.First().Line);
                lstStation.AddRange(lstEndPointToCost[endIndex].Item3);
            }

            return lstStation;
        }
        
        /// <summary>
        /// Returns only the path cost, or double.MaxValue when there is no route.
        /// </summary>
        public double GetCost(Station fromS, Station toS)
        {
            List<TransportLine> lstLine = new List<TransportLine>();
            double cost = double.MaxValue;
            FindPath(fromS, toS, ref lstLine, ref cost);
            return cost;
        }







        /// <summary>
        /// When a person becomes idle, it is returned to the ready list with its command cleared.
        /// </summary>
        public void AlarmIdle(Person Person, Time simTime)
        {
            SetPersonReady(Person);

        }


        /// <summary>
        /// Adds the person to the ready list, sets it idle and clears its command, which the null
        /// checks in processPerson and AssignToStation rely on.
        /// </summary>
        private void SetPersonReady(Person Person)
        {
            AddReadyPerson(Person);
            Person.SetIdle();
            Person.Command = null;
        }
        /// <summary>
        /// The Contains check keeps the ready list free of duplicates.
        /// </summary>
        private void AddReadyPerson(Person Person)
        {
            if (!_lstReadyVehicle.Contains(Person))
                _lstReadyVehicle.Add(Person);
        }

        /// <summary>
        /// The TRAFFIC_SAVE events set in InitializeNode and InternalFunction end here, with an
        /// empty body.
        /// </summary>
        public override void TrafficSave()
        {
        }


    




        /// <summary>
        /// The base handler runs first. Any exception is logged and not rethrown, so a failing
        /// event does not stop the simulation.
        /// </summary>
        public override void InternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.InternalFunction(simTime, port);

                switch (port.PortType)
                {
                    case (int)EXTERNAL_PORTTYPE.COMMAND_COMPLETED:
                        // Answers the node that reported the completed command with a
                        // PATH_CALCULATED port.
                        SimPort port1 = new SimPort((int)EXTERNAL_PORTTYPE.PATH_CALCULATED);
                        port.FromNode.ExternalFunction(simTime, port1);
                        break;
                    case (int)INTERNAL_PORTTYPE.DISPATCH_COMMANDS:
                        DispatchCommands(simTime);
                        break;
                    case (int)INTERNAL_PORTTYPE.TRAFFIC_SAVE:
                        // Sets the next TRAFFIC_SAVE event 1800 later before running the current
                        // one, so the cycle keeps going.
                        SimPort port2 = new SimPort((int)INTERNAL_PORTTYPE.TRAFFIC_SAVE);
                        EvtCalendar.AddEvent(simTime + 1800, this, port2);
                        TrafficSave();
                        break;

                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// SET_COMMANDS from outside starts dispatching at once. Other port types are left to the
        /// base handler, and exceptions are logged as in InternalFunction.
        /// </summary>
        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);

                switch ((EXTERNAL_PORTTYPE)port.PortType)
                {
                    case EXTERNAL_PORTTYPE.SET_COMMANDS:
                        DispatchCommands(simTime);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Like CalDistanceAgvCmd, but measures from CurStation without moving the person to the
        /// current animation position.
        /// </summary>
        private double CalDistancePersonCmd(Person Person, VCommand command)
        {
            double cost = double.MaxValue;
            List<TransportLine> tmpLine = new List<TransportLine>();
            FindPath(Person.CurStation, command.StartNode, ref tmpLine, ref cost);

            return cost;
        }

        /// <summary>
        /// Only a command with no completion time yet (CompletedTime 0) is taken out of the waiting
        /// commands and recorded as completed. A null or already completed command is ignored.
        /// </summary>
        private void StopProcessingCmd(Time simTime, PersonCommand cmd)
        {
            if (cmd != null && cmd.CompletedTime == 0)
            {
                DicWaitingCommand.Remove(cmd.Id);

                AddCompletedCommand(simTime, cmd);
            }
        }

        /// <summary>
        /// The command's type decides the person's state. A JOB also marks the person busy and
        /// frees any rest station it held. Then processPerson starts the movement.
        /// </summary>
        public override void ProcessCommand(Time simTime, Command com)
        {
            //도착 알림보내서 다음 단계로 넘어가기, AssignCommand에서 자동으로 호출됨
            PersonCommand cmd = com as PersonCommand;
            Person Person = cmd.GetVehicle as Person;

            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                Person.IsBusy = true;
                DeletePersoninStations(Person, simTime);
                Person.State = PERSON_STATE.RUN_TO_START;
            }

            // Tells any listener that the person's route has changed.
            if (Person.EvtUpateRoute != null)
                Person.EvtUpateRoute(Person, null);

            //cmd는 COMMAND_TYPE에 따라 STATE VALUE SET 목적지 정함
            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                Person.IsBusy = true;
                DeletePersoninStations(Person, simTime);
                Person.State = PERSON_STATE.RUN_TO_START;
            }

            else if (cmd.CmdType.Equals(COMMAND_TYPE.READY))
            {

                Person.State = PERSON_STATE.RUN_TO_READY;
            }
            else if (cmd.CmdType.Equals(COMMAND_TYPE.STANDBY))
            {

                Person.State = PERSON_STATE.RUN_TO_STANDBY;
            }
            else if (cmd.CmdType.Equals(COMMAND_TYPE.CHARGER))
            {
                Person.State = PERSON_STATE.RUN_TO_CHARGER;
            }

            processPerson(simTime, Person);
        }


        /// <summary>
        /// Marks the person busy and heading to the start when it has no command or a JOB command,
        /// sets the route-change flag, reports the command start, and sends PATH_CALCULATED to the
        /// person so it begins moving.
        /// </summary>
        public void processPerson(Time simTime, Person Person)
        {
            if (Person.Command == null || Person.Command.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                Person.IsBusy = true;
                Person.State = PERSON_STATE.RUN_TO_START;
            }
            
            Person.SetChangeRoute(true);
            Person.AlarmStartCmd(Person.Command);

            SimPort port = new SimPort((int)EXTERNAL_PORTTYPE.PATH_CALCULATED);
            Person.ExternalFunction(simTime, port);
        }

        /// <summary>
        /// Recomputes the route to the same Destination but through transitStation. This also
        /// rewrites LstRouteStation, and listeners are notified.
        /// </summary>
        public void ChangeRoute(Time simTime, Person Person, Station transitStation)
        {
            Person.Route = CalRoute(Person, Person.Destination, transitStation);
            if (Person.EvtUpateRoute != null)
                Person.EvtUpateRoute(Person, null);
            Person.SetChangeRoute(true);
        }

        /// <summary>
        /// Moves the person into the LOAD2 state and records the command as loading.
        /// </summary>
        public void AlarmStartLoad(Time simTime, Person Person, PersonCommand command)
        {
            Person.State = PERSON_STATE.LOAD2;
            AddLoadingCommand(simTime, command);
        }
        
        /// <summary>
        /// Changes only the person's state. No route is computed here.
        /// </summary>
        public void AlarmArrive4Unload(Time simTime, Person Person, PersonCommand command)
        {
            Person.State = PERSON_STATE.RUN_TO_UNLOAD;
        }

        /// <summary>
        /// Passes the arrival on to the owning MCS cast as MCS_GARDETRA, with this controller and
        /// false as the last argument.
        /// </summary>
        public void AlarmArriveEntity(Time simTime, Station StartS, Part part, TXNode loadNode)
        {
            (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, StartS, part, loadNode, false);
        }

        /// <summary>
        /// Sends a person that has no job to a rest station. The choice of station depends on the
        /// type of its last command.
        /// </summary>
        private void IdleProcess(Time simTime, Person person)
        {
            AssignToStation(simTime, person, person.Command);
        }

        /// <summary>
        /// Frees whatever standby and ready station the person holds. Each loop stops at the first
        /// match and works on a copy, so it can write to the dictionary.
        /// </summary>
        private void DeletePersoninStations(Person person, Time simTime)
        {

            foreach (var key in _dicStandbyStations.ToList())
            {
                if (key.Value == person)
                {
                    _dicStandbyStations[key.Key] = null;

                    break;
                }
            }

            foreach (var key in _dicReadyStations.ToList())
            {
                if (key.Value == person)
                {
                    _dicReadyStations[key.Key] = null;

                    break;
                }
            }



        }

        /// <summary>
        /// Closes the command, then handles the person by command type. JOB and STAGE make it ready
        /// and dispatch waiting commands. READY and STANDBY also mark it resting.
        /// </summary>
        public override void AlarmCompleteCommand(Time simTime, Command com)
        {
            base.AlarmCompleteCommand(simTime, com);


            PersonCommand cmd = com as PersonCommand;

            Person person = (com as VCommand).GetVehicle as Person;
            StopProcessingCmd(simTime, cmd);
            if (cmd.CmdType.Equals(COMMAND_TYPE.JOB) || cmd.CmdType.Equals(COMMAND_TYPE.STAGE))
            {
                SetPersonReady(person);
                DispatchCommands(simTime);
                // If DispatchCommands gave the person a new job, ProcessCommand has already set
                // IsBusy. Only a person with no new job is sent to a rest station.
                if (!person.IsBusy)
                {
                    IdleProcess(simTime, person);
                }

            }
            else if (cmd.CmdType.Equals(COMMAND_TYPE.READY))
            {

                SetPersonReady(person);
                person.SetRest(true);
                DispatchCommands(simTime);
            }
            else if (cmd.CmdType.Equals(COMMAND_TYPE.STANDBY))
            {
                SetPersonReady(person);
                person.SetRest(true);
                DispatchCommands(simTime);
            }

            AddCompletedCommand(simTime, com);

        }

        /// <summary>
        /// After loading, routes the person to the command's end node and starts it moving.
        /// </summary>
        public void AlarmCompleteLoad(Time simTime, Person Person)
        {
            Station endStation = Person.Command.EndNode;
            calPathNAddEvt(simTime, Person, endStation, (int)EXTERNAL_PORTTYPE.PATH_CALCULATED);
        }

        /// <summary>
        /// After a JOB, or with no command, it tries a free READY station first and then STANDBY.
        /// After a rest command it tries STANDBY first, then READY, and returns false only when
        /// both fail there. Other command types do nothing and return true.
        /// </summary>
        private bool AssignToStation(Time simTime, Person person, VCommand cmd)
        {
            if (cmd == null || cmd.CmdType.Equals(COMMAND_TYPE.JOB))
            {
                if (!AssignRestCommand(person, simTime, COMMAND_TYPE.READY))
                {
                    if (!AssignRestCommand(person, simTime, COMMAND_TYPE.STANDBY))
                    { 

                    }
                }
            }
            else if (cmd.CmdType.Equals(COMMAND_TYPE.READY) || cmd.CmdType.Equals(COMMAND_TYPE.STANDBY))
            {
                if (!AssignRestCommand(person, simTime, COMMAND_TYPE.STANDBY))
                {
                    if (!AssignRestCommand(person, simTime, COMMAND_TYPE.READY))
                    {
                        Console.WriteLine("오류44~!!!! in AssignStation in PCS.cs" + person.Bay);


                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Picks the station dictionary for the rest type. A person already holding a station of
        /// that type counts as success, with no new command. Otherwise it reserves and commands the
        /// nearest free one.
        /// </summary>
        private bool AssignRestCommand(Person Person, Time simTime, COMMAND_TYPE cmdType)
        {
            Dictionary<Station, Person> dicStations = null;
            if (cmdType.Equals(COMMAND_TYPE.READY))
            {
                dicStations = _dicReadyStations;
            }
            else if (cmdType.Equals(COMMAND_TYPE.STANDBY))
            {
                dicStations = _dicStandbyStations;
            }

            if (dicStations.ContainsValue(Person))
            {
                // 시뮬레이션에서 대기 위치에 대기하고 있다면 true ( 작은 Graphic 문제로 인해 ) 예외가 일단 맞는것 같아.
                return true;
            }

            Station restS = null;
            restS = GetRestStation(dicStations, Person, this);

            if (restS != null)
            {
                AssignCommandExceptJob(simTime, Person, restS, dicStations, cmdType);

                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the free station in the person's bay with the lowest path cost from CurStation.
        /// Because of the strict comparison, a station that cannot be reached (cost MaxValue) is
        /// never chosen, and the result is null when no station qualifies.
        /// </summary>
        public Station GetRestStation(Dictionary<Station, Person> dicStation, Person person, PCS acs)
        {
            double cost = double.MaxValue;
            Station rtnStation = null;
            foreach (var key in dicStation)
            {
                bool addCondition = false;
                if (key.Key.LstBay.Contains(person.Bay))
                {
                    addCondition = true;
                }
                if (key.Value == null && addCondition)
                {
                    double check = acs.CalDistancePersonStation(person, key.Key);
                    if (cost > check)
                    {
                        rtnStation = key.Key;
                        cost = check;
                    }
                }
            }
            return rtnStation;
        }

        /// <summary>
        /// The body is empty, so this controller writes no XML log for its commands.
        /// </summary>
        protected override void UploadCommandLog_xml(Command command)
        {
        }
        /// <summary>
        /// Gives the path cost from CurStation to the station, or double.MaxValue if it cannot be
        /// reached.
        /// </summary>
        private double CalDistancePersonStation(Person Person, Station station)
        {
            double cost = double.MaxValue;
            List<TransportLine> tmpLine = new List<TransportLine>();
            FindPath(Person.CurStation, station, ref tmpLine, ref cost);

            return cost;
        }

        /// <summary>
        /// Reserves the station first, so other persons see it as taken. It then queues a rest
        /// command from the person's Destination (or its line's start point) to the station, plans
        /// the route and assigns the command.
        /// </summary>
        public void AssignCommandExceptJob(Time simTime, Person Person, Station station, Dictionary<Station, Person> dicStations, COMMAND_TYPE cmdType)
        {
            dicStations[station] = Person;

            Station userCurStation = (Person.Destination != null) ? Person.Destination : Person.Line.StartPoint;

            PersonCommand restCmd = new PersonCommand(Mcs.NextCommandID, null, this, null,
                                            userCurStation, station,
                                            null, null, cmdType);

            // The shared command counter moves on after each command it makes, so IDs are not
            // reused.
            Mcs.NextCommandID += 1;
            AddQueuedCommand(simTime, restCmd);
            Station agvStation = (Person.LstRouteStation.Count > 0) ?
                                  Person.LstRouteStation.First() : Person.CurStation;

            // When the person already stands at the target, a direct route would have no length.
            // So it routes out and back, through the next station further along the same line, or
            // the line's end point, or the next station after a point.
            if (agvStation.ID == restCmd.EndNode.ID)  // currently in endNode
            {
                if (agvStation is PersonStation)
                {
                    bool check = false;
                    foreach (var line in (agvStation as PersonStation).Line.LineStations)
                    {
                        if (line.Length > agvStation.Length)
                        {
                            check = true;
                            Person.CandidateRoute = CalRoute(Person, restCmd.EndNode, line);
                            break;
                        }
                    }
                    if (!check)
                    {
                        Person.CandidateRoute = CalRoute(Person, restCmd.EndNode, (agvStation as PersonStation).Line.EndPoint);
                    }
                }
                else
                {
                    Person.CandidateRoute = CalRoute(Person, restCmd.EndNode, Person.GetNextStation(agvStation).First());
                }
            }
            else
            {
                Person.CandidateRoute = CalRoute(Person, restCmd.EndNode);
            }

            // A one-line route from a one-station position is also replaced with a detour through
            // a point. The point is the line's end point for a station, or a neighbouring line's
            // point when standing on a point.
            if (Person.CandidateRoute.Count == 1 && Person.LstRouteStation.Count == 1)
            {
                if (Person.LstRouteStation.First() is PersonStation)
                {
                    Station point = Person.CandidateRoute.First().EndPoint;
                    Person.CandidateRoute = CalRoute(Person, restCmd.EndNode, point);
                }
                else
                {
                    // With no outgoing link, the detour uses the start point of the first two-way
                    // incoming line. If none is two-way, the one-line route is kept.
                    if (Person.CandidateRoute.First().OutLinkNodes.Count == 0)
                    {
                        foreach (TXNode line in Person.CandidateRoute.First().InLinkNodes)
                        {
                            PersonLine convLine = line as PersonLine;
                            if (convLine.IsTwoWay)
                            {
                                Station point = (convLine as PersonLine).StartPoint;
                                Person.CandidateRoute = CalRoute(Person, restCmd.EndNode, point);
                                break;
                            }
                        }
                    }
                    else
                    {
                        Station point = (Person.CandidateRoute.First().OutLinkNodes.First() as PersonLine).EndPoint;
                        Person.CandidateRoute = CalRoute(Person, restCmd.EndNode, point);
                    }
                }
            }

            // Destination is set before AssignCommand, so ProcessCommand, called from
            // AssignCommand, sees the new target.
            Person.Destination = restCmd.EndNode;
            AssignCommand(simTime, restCmd, Person);

        }
        /// <summary>
        /// Sets an event on this controller at simTime, with a port that carries the given node.
        /// </summary>
        private void AddEvent(Time simTime, int port, SimNode node)
        {
            SimPort simPort = new SimPort(port, node);
            EvtCalendar.AddEvent(simTime, this, simPort);
        }

        /// <summary>
        /// Routes the person to the station, notifies listeners, sets the destination and the
        /// route-change flag, then sends the given port to the person so it moves.
        /// </summary>
        private void calPathNAddEvt(Time simTime, Person Person, Station station, int exPort)
        {
            Person.Route = CalRoute(Person, station);
            if (Person.EvtUpateRoute != null)
                Person.EvtUpateRoute(Person, null);
            Person.Destination = station;
            Person.SetChangeRoute(true);
            SimPort simPort = new SimPort(exPort);
            Person.ExternalFunction(simTime, simPort);
        }
    }
}

/*
 * Computes routes between TransportLines of one SubCS, using one of two schemes chosen by the
 * SubCS's TwoWay flag at construction. In one-way mode it turns each branching point into a
 * network point and each chain of lines between two network points into a network line. Parallel
 * network lines are grouped and priced at their cheapest member, the resulting cost table goes to
 * a native all-pairs search, and route queries expand the predecessor matrix back into
 * TransportLines. In two-way mode each TransportLine is a vertex and each query runs its own
 * array-based Dijkstra over a line-to-line graph. Costs must be refreshed through
 * UpdateNetworkLineCost or UpdateLineCostForTwoWay before querying, and the serialization hooks
 * swap object references for IDs resolved through ModelManager.
 */
using Logger;
using Newtonsoft.Json;
using Simulation.Utility.CustomRandom;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Holds the routing state for one SubCS. The network-point fields are filled only in one-way
    /// mode, and the vertex and adjacency fields only in two-way mode.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SubCSDijkstra
    {
        /// <summary>
        /// Maps each network point's ID to the point. Filled only in the one-way constructor branch
        /// and read when GetRouteListByCSharp steps to a recorded predecessor.
        /// </summary>
        [JsonIgnore]
        private Dictionary<uint, NetworkPoint> _networkPointsByID = new Dictionary<uint, NetworkPoint>();
        /// <summary>
        /// Outgoing-edge table handed to the native search, indexed by network point ID. Rebuilt
        /// from scratch by UpdatingNetworkLineCostForCPlus on every cost update.
        /// </summary>
        public CostGraph[] graph { get; set; }

        /// <summary>
        /// Native search over nodeCount points of graph using threadCount threads. It fills a flat
        /// nodeCount × nodeCount buffer that RunCPlusDijkstra reshapes into _refNode.
        /// </summary>
        [DllImport("Dijkstra_Cpp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void exportCppParallelShortestPathQueue(int[] refNode, CostGraph[] graph, int nodeCount, int threadCount);
        /// <summary>
        /// Local point counter, reset to zero on each rebuild. After a build it equals the number
        /// of points created and sizes graph.
        /// </summary>
        private uint _networkPointID;
        /// <summary>
        /// Local line counter, reset together with the point counter on each rebuild.
        /// </summary>
        private uint _networkLineID;
        [JsonIgnore]
        private List<NetworkPoint> _networkPoints;
        public List<NetworkPoint> NetworkPoints { get { return _networkPoints; } }
        [JsonIgnore]
        private List<NetworkLine> _networkLines;
        public List<NetworkLine> NetworkLines { get { return _networkLines; } }

        [JsonIgnore]
        private Dictionary<Tuple<uint, uint>, List<NetworkLine>> _overlabNetworkLines;
        /// <summary>
        /// Predecessor matrix from the native search. Cell [source, node] is read as the point
        /// before node on the cheapest path from source, and -1 ends the backward walk.
        /// </summary>
        private int[,] _refNode;
  
        /// <summary>
        /// Predecessor table in dictionary form, [source][node]. It is seeded with 0 on the
        /// diagonal and -1 elsewhere, and Dijkstra overwrites entries when RunCSharpDijkstra runs.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, int>> _refPoint;
        [JsonIgnore]
        private SubCS _subCS;

        /// <summary>
        /// ExternalIDs of _networkPoints captured by PreprocessForSerialization and resolved again
        /// by PreprocessForDeserialization.
        /// </summary>
        private List<uint> _networkPoints4Serial;
        /// <summary>
        /// ExternalIDs of _networkLines, saved and restored the same way.
        /// </summary>
        private List<uint> _networkLines4Serial;
        /// <summary>
        /// Parallel-line groups with each line replaced by its ExternalID under the same key.
        /// </summary>
        private Dictionary<Tuple<uint, uint>, List<uint>> _overlabLines4Serial;
        /// <summary>
        /// Keys of _networkPointsByID saved for rebuilding that dictionary.
        /// </summary>
        private List<uint> _dicNetworkPoints4Serial;
        /// <summary>
        /// ID of the owning SubCS, looked up in ModelManager.SimNodes after loading.
        /// </summary>
        private uint _subCS4Serial;

        /// <summary>
        /// The one-way branch builds the network, seeds the predecessor table and runs the native
        /// search, so routes can be queried right away. The two-way branch only builds the line
        /// graph, because GetPath searches anew on each call.
        /// </summary>
        public SubCSDijkstra(SubCS subCS)
        {
            _subCS = subCS;

            if (_subCS.TwoWay == false)
            {
                _refPoint = new Dictionary<uint, Dictionary<uint, int>>();
                // Must run before the loops below, which read the _networkPoints it fills.
                CreateNetworkLineStructure();
                // Seeds every ordered pair of points, so n points give n × n entries. For 3 points
                // that is 9 entries: three 0s and six -1s.
                for (int i = 0; i < _networkPoints.Count; i++)
                {
                    var fromNetworkPoint = _networkPoints[i];
                    _refPoint.Add(fromNetworkPoint.ID, new Dictionary<uint, int>());
                    _networkPointsByID.Add(fromNetworkPoint.ID, fromNetworkPoint);
                    for (int j = 0; j < _networkPoints.Count; j++)
                    {
                        var toNetworkPoint = _networkPoints[j];
                        if (fromNetworkPoint.ID == toNetworkPoint.ID)
                        {
                            _refPoint[fromNetworkPoint.ID].Add(toNetworkPoint.ID, 0);
                        }
                        else
                        {
                            _refPoint[fromNetworkPoint.ID].Add(toNetworkPoint.ID, -1);
                        }
                    }
                }
                // Computes line costs, fills graph and runs the native search, leaving _refNode
                // ready for GetRouteListByCPlus.
                UpdateNetworkLineCost();
            }
            else
            {
                // Each TransportLine becomes a vertex, so moving from one line into the next is an
                // edge.
                vertices = _subCS.Lines.Count;
                lineIDToNetIDs = new Dictionary<uint, uint>();
                netIDToLineIDs = new Dictionary<uint, uint>();
                lines = new Dictionary<uint, TransportLine>();

                // Assigns dense indices 0..Count-1 in the enumeration order of _subCS.Lines. For
                // example, line IDs 40, 7, 19 become vertices 0, 1, 2, so adjList and GetPath's
                // arrays can be indexed directly.
                uint i = 0;
                foreach (var line in _subCS.Lines)
                {
                    lineIDToNetIDs.Add(line.ID, i);
                    netIDToLineIDs.Add(i, line.ID);
                    lines.Add(i, line);
                    i++;
                }
                adjList = new Dictionary<uint, double>[vertices];
                for (int it = 0; it < vertices; ++it)
                {
                    adjList[it] = new Dictionary<uint, double>();
                }

                // Edges come only from out links that are TransportLines. Each such target must
                // also be in _subCS.Lines, or the index lookup in AddEdge throws.
                foreach (var line in lines.Values)
                {
                    foreach (var item in line.OutLinkNodes.Where(x => x is TransportLine))
                    {
                        AddEdge(line, (TransportLine)item);
                    }
                }
            }
        }

        /// <summary>
        /// Number of TransportLines in two-way mode; sizes adjList and each array in GetPath.
        /// </summary>
        private int vertices;
        /// <summary>
        /// adjList[u][v] holds the cost of moving from line u into line v, set from u's own Cost.
        /// </summary>
        private Dictionary<uint, double>[] adjList;

        /// <summary>
        /// TransportLine ID to dense vertex index.
        /// </summary>
        private Dictionary<uint, uint> lineIDToNetIDs;
        /// <summary>
        /// Dense vertex index back to TransportLine ID.
        /// </summary>
        private Dictionary<uint, uint> netIDToLineIDs;
        /// <summary>
        /// Dense vertex index to its TransportLine, used by GetPath to turn the prev chain back
        /// into lines.
        /// </summary>
        private Dictionary<uint, TransportLine> lines;


        /// <summary>
        /// Runs the native search over graph and stores the reshaped predecessor matrix in
        /// _refNode.
        /// </summary>
        public void RunCPlusDijkstra()
        {
            int pointCount = 0;

            pointCount = _networkPoints.Count;
            int[,] refNode = new int[pointCount, pointCount];
            // Flat buffer in row-major order, as the native call fills it.
            int[] refNodeSingleArr = new int[pointCount * pointCount];

            // With zero or one point no search runs and _refNode stays all zeros.
            // GetRouteListByCPlus then takes its chain-walking branch and does not read the
            // matrix.
            if(pointCount > 1)
            {
                exportCppParallelShortestPathQueue(refNodeSingleArr, graph, pointCount, 8);

                var size = pointCount * pointCount;
                // Cell i goes to row i / pointCount and column i % pointCount. With 3 points, i =
                // 5 lands at [1, 2].
                for(int i = 0; i < size; i++)
                {
                    refNode[i / pointCount, i % pointCount] = refNodeSingleArr[i];
                }
            }

            _refNode = refNode;
        }
        
        /// <summary>
        /// Picks the search that matches the structures the constructor built. One-way queries use
        /// the native matrix, not _refPoint.
        /// </summary>
        public List<TransportLine> GetRouteList(TransportLine fromLine, TransportLine toLine)
        {
            List<TransportLine> pathList;

            if(_subCS.TwoWay == true)
            {
                pathList = GetPath(fromLine, toLine);
            }
            else
            {
                pathList = GetRouteListByCPlus(fromLine, toLine);
            }


            return pathList;
        }
        /// <summary>
        /// Returns the TransportLines from fromLine to toLine inclusive. It returns null when the
        /// walk out of fromLine loops or dead-ends before reaching a network point.
        /// </summary>
        public List<TransportLine> GetRouteListByCPlus(TransportLine fromLine, TransportLine toLine)
        {
           List<TransportLine> route = new List<TransportLine>();

            if(_networkPoints.Count > 1)
            {
                // Lead-in: starting at the end of fromLine, follows the first out line of each
                // point until it reaches a point that has a network point, collecting the lines
                // passed.
                var fromNode = fromLine.EndPoint;
                var fromLineTemp = new List<TransportLine>();
                fromLineTemp.Add(fromLine);
                while (fromNode.NWPoint == null)
                {
                    if (fromNode.OutLines.Count > 0)
                    {
                        // Meeting a line already collected means the chain loops without reaching
                        // a branch point.
                        if (fromLineTemp.Contains(fromNode.OutLines[0]) == false)
                        {
                            fromLineTemp.Add(fromNode.OutLines[0]);
                            fromNode = fromNode.OutLines[0].EndPoint;    
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {

                        return null;
                    }
                }

                // If toLine lies on the lead-in, the route is the lead-in cut just after it. For
                // [A, B, C, D] with toLine C at index 2, 4 - 1 - 2 = 1 line is removed, leaving
                // [A, B, C].
                if (fromLine.ID != toLine.ID)
                {
                    int index = fromLineTemp.IndexOf(toLine);
                    if (index != -1)
                    {
                        fromLineTemp.RemoveRange(index + 1, fromLineTemp.Count - 1 - index);

                        return fromLineTemp;
                    }
                }

                // Each network line containing toLine is a candidate way in, and the cheapest
                // candidate that passes the joining checks wins.
                double totalMinCost = double.MaxValue;
                foreach (var toNetLine in toLine.NWLines)
                {
                    double totalCost = 0;
                    // The start point of the candidate's first rail line is the network point the
                    // search must reach.
                    var memoryToline = toNetLine.RailLines[0].StartPoint;
                    List<TransportLine> subPath = new List<TransportLine>();
                    List<NetworkPoint> pathNetworkPoint = new List<NetworkPoint>();
                    subPath = new List<TransportLine>();
                    int toNetNodeIndex = (int)memoryToline.NWPoint.ID;
                    int beforNetNodeIndex = toNetNodeIndex;
                    // Steps to the target's predecessor on the path from the lead-in's network
                    // point. The loop keeps stepping backward toward the source until -1.
                    toNetNodeIndex = _refNode[(int)fromNode.NWPoint.ID, toNetNodeIndex];
                    while (true)
                    {
                        if (toNetNodeIndex == -1)
                        {
                            break;
                        }
                        // Both reads use a point's ID as its index in _networkPoints.
                        var toNetNode = _networkPoints[toNetNodeIndex];
                        var fromNetNode = _networkPoints[beforNetNodeIndex];
                        NetworkLine linkedNetLine = null;
                        double minCost = double.MaxValue;
                        // Among parallel lines from the predecessor to the current point, takes
                        // the cheapest. This matches the minimum cost
                        // UpdatingNetworkLineCostForCPlus gave the native search.
                        foreach (var outLink in toNetNode.OutLines)
                        {
                            if (outLink.EndPointID == fromNetNode.ID)
                            {
                                double cost = outLink.TotalCost;
                                if (minCost > cost)
                                {
                                    minCost = cost;
                                    linkedNetLine = outLink;
                                }
                            }
                        }
                        
                        totalCost += minCost;
                        // Stops expanding a candidate once it already costs more than the best one
                        // found.
                        if(totalCost > totalMinCost)
                        {
                           break;
                        }
                        // Rail lines are appended reversed because the walk runs from target back
                        // to source. The Reverse after the loop restores travel order for the
                        // whole sub-path.
                        subPath.AddRange(linkedNetLine.RailLinesReverse);
                        beforNetNodeIndex = toNetNodeIndex;
                        toNetNodeIndex = _refNode[(int)fromNode.NWPoint.ID, toNetNodeIndex];
                    }
                    subPath.Reverse();
                    //정상적인 결과 도출시
                    if (!(totalCost > totalMinCost)) 
                    {
                        // A candidate is kept only if it joins up: the sub-path must start where
                        // the lead-in ends and end at the target point. With an empty sub-path,
                        // the lead-in itself must end at the target point. The empty branches drop
                        // the candidate.
                        if (subPath.Count > 0 && fromLineTemp.Last().EndPoint.ID != subPath.First().StartPoint.ID)
                        {
                        }
                        else if(subPath.Count > 0 && subPath.Last().EndPoint.ID != memoryToline.ID)
                        {
                        }
                        else if (subPath.Count == 0 && fromLineTemp.Last().EndPoint.ID != memoryToline.ID)
                        {
                        }
                        else
                        {
                            // Takes the candidate's rail lines up to and including toLine, so the
                            // route stops on toLine rather than at the network line's end.
                            List<TransportLine> toBeforeCoreLine = new List<TransportLine>();
                            foreach (var line in toNetLine.RailLines)
                            {
                                toBeforeCoreLine.Add(line);
                                if (line.ID == toLine.ID)
                                {
                                    break;
                                }
                            }
                            // Candidate cost is the network cost plus these final lines. The
                            // lead-in cost is left out, since it is the same for every candidate.
                            totalCost += toBeforeCoreLine.Sum(x => x.GetCost());

                            if (totalCost > totalMinCost)
                            {

                            }
                            else
                            {
                                subPath.AddRange(toBeforeCoreLine);
                                totalMinCost = totalCost;
                                route = subPath;
                            }

                        }
                    }
                   
                }

                if(route == null)
                {

                    return null;
                }
                // If no candidate passed, route is still the empty list made at the start, so the
                // result is the lead-in alone.
                route.InsertRange(0, fromLineTemp);
            }
            else
            {
                // With at most one network point, takes the first TransportLine out link at each
                // step until toLine. toLine must be reachable this way, since Find returns null
                // otherwise and the next ID read throws.
                route.Add(fromLine);
                var line = fromLine;
                while (true)
                {
                    if(line.ID == toLine.ID)
                    {
                        break;
                    }
                    line = (TransportLine)line.OutLinkNodes.Find(x => x is TransportLine);
                    route.Add(line);
                }
            }
            return route;
        }

        /// <summary>
        /// Runs Dijkstra from every network point in parallel, each run writing only into its own
        /// source row of _refPoint, and prints the elapsed time. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        public void RunCSharpDijkstra()
        {
            Dictionary<uint, Dictionary<uint, int>> refNode;
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();

                refNode = _refPoint;
                // The inner dictionaries already hold every key from the constructor, so the runs
                // only overwrite existing entries and never add keys.
                Parallel.For(0, _networkPoints.Count, index =>
                {
                    Dijkstra(_networkPoints[index], _networkPoints, ref refNode);
                });
                _refPoint = refNode;
                sw.Stop();

                Console.WriteLine("dijkstra: " + sw.ElapsedMilliseconds.ToString());
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Single-source search from currentNode using a list as its queue and a linear scan for
        /// the minimum. An improved node is pushed again rather than updated, so the queue can hold
        /// stale entries, and popping one relaxes the node's out lines again from its current
        /// distance.
        /// </summary>
        private void Dijkstra(NetworkPoint currentNode, List<NetworkPoint> nodes, ref Dictionary<uint, Dictionary<uint, int>> refNode)
        {
            try
            {
                Dictionary<uint, double> distance = new Dictionary<uint, double>();
                Dictionary<uint, bool> visited = new Dictionary<uint, bool>();

                for (int i = 0; i < nodes.Count; i++)
                {
                    // Every point starts at MaxValue, meaning unreached.
                    distance.Add(nodes[i].ID, double.MaxValue);
                    visited.Add(nodes[i].ID, true);
                }

                distance[currentNode.ID] = 0;

                List<Tuple<double, NetworkPoint>> queue = new List<Tuple<double, NetworkPoint>>();
                queue.Add(new Tuple<double, NetworkPoint>(0, currentNode));
                while (queue.Count != 0)
                {
                    double minDistance = double.MaxValue;
                    Tuple<double, NetworkPoint> minDistanceElement = null;

                    foreach (var item in queue)
                    {
                        if (minDistance > item.Item1)
                        {
                            minDistance = item.Item1;
                            minDistanceElement = item;
                        }
                    }

                    var element = minDistanceElement;
                    queue.Remove(element);

                    visited[element.Item2.ID] = true;

                    for (int j = 0; j < element.Item2.OutLines.Count; j++)
                    {
                        var nextLine = element.Item2.OutLines[j];
                        var adjacent = nextLine.EndPoint;
                        // Out lines whose end point is null or outside this point list are
                        // ignored.
                        if (adjacent != null && distance.ContainsKey(adjacent.ID))
                        {
                            var cost = nextLine.TotalCost;

                            // The strict comparison keeps the first predecessor found on ties.
                            // With a current distance of 4, a cost of 3 and a stored 9, the
                            // neighbor drops to 7 and records the current point as its
                            // predecessor.
                            if (distance[adjacent.ID] > distance[element.Item2.ID] + cost)
                            {
                                distance[adjacent.ID] = distance[element.Item2.ID] + cost;
                                refNode[currentNode.ID][adjacent.ID] = (int)element.Item2.ID;

                                queue.Add(new Tuple<double, NetworkPoint>(distance[adjacent.ID], adjacent));
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Same shape as GetRouteListByCPlus but reads _refPoint, which RunCSharpDijkstra must have
        /// filled. On a looping or dead-end lead-in it returns an empty list rather than null.
        /// </summary>
        public List<TransportLine> GetRouteListByCSharp(TransportLine startLine, TransportLine endLine)
        {
            List<TransportLine> route = new List<TransportLine>();


            var fromNode = startLine.EndPoint;
            var fromLines = new List<TransportLine>();
            fromLines.Add(startLine);
            while (fromNode.NWPoint == null)
            {
                if (fromNode.OutLines.Count > 0 && !fromLines.Contains(fromNode.OutLines[0]))
                {
                    fromLines.Add(fromNode.OutLines[0]);
                    fromNode = fromNode.OutLines[0].EndPoint;
                }
                else
                {
                    return route;
                }
            }
            // A toLine lying on the lead-in cuts the lead-in just after it, as in the native
            // variant.
            if (startLine.ID != endLine.ID)
            {
                int index = fromLines.IndexOf(endLine);
                if (index != -1)
                {
                    fromLines.RemoveRange(index + 1, fromLines.Count - 1 - index);
                    route = fromLines;
                    return route;
                }
            }

            // Without a row for the lead-in's network point there is nothing to walk, so the
            // result is empty.
            if (!_refPoint.ContainsKey(fromNode.NWPoint.ID))
            {
                Console.WriteLine("Network에 From1 정보 없음");
                return route;
            }

            double minCost = double.MaxValue;
            foreach (var lineEnd in endLine.NWLines)
            {
                double currCost = 0;
                var memoryToline = lineEnd.RailLines[0].StartPoint;
                List<TransportLine> subPath = new List<TransportLine>();
                subPath = new List<TransportLine>();
                var last = _refPoint[fromNode.NWPoint.ID];

                NetworkPoint fromNetNode = null;
                var toNetNode = lineEnd.StartPoint;

                // Walks backward from the candidate's start point to the source. A missing or -1
                // predecessor sets the cost to infinity, and the check after the loop then skips
                // the candidate because infinity exceeds even double.MaxValue.
                while (toNetNode.ID != fromNode.NWPoint.ID)
                {
                    if (!last.ContainsKey(toNetNode.ID) || last[toNetNode.ID] == -1)
                    {
                        currCost = double.PositiveInfinity;
                        break;
                    }

                    fromNetNode = toNetNode;
                    toNetNode = _networkPointsByID[(uint)last[fromNetNode.ID]];



                    // Takes the first out line from the predecessor to the current point, not the
                    // cheapest. Prepending its rail lines keeps subPath in travel order.
                    var line = toNetNode.OutLines.Find(x => x.EndPointID == fromNetNode.ID);
                    currCost += line.TotalCost;
                    subPath.InsertRange(0, line.RailLines);


                    if (currCost > minCost)
                    {
                        break;
                    }
                }
                if (currCost > minCost)
                    continue;

                // Same joining checks as the native variant: the path must continue the lead-in
                // and end at the target point.
                if (subPath.Count > 0 && fromLines.Last().EndPoint.ID != subPath.First().StartPoint.ID)
                    continue;
                if (subPath.Count > 0 && subPath.Last().EndPoint.ID != memoryToline.ID)
                    continue;
                if (subPath.Count == 0 && fromLines.Last().EndPoint.ID != memoryToline.ID)
                    continue;


                List<TransportLine> toBeforeCoreLine = new List<TransportLine>();
                foreach (var line in lineEnd.RailLines)
                {
                    toBeforeCoreLine.Add(line);
                    if (line.ID == endLine.ID)
                    {
                        break;
                    }
                }
                // Unlike the native variant, the lead-in and end-segment costs are added before
                // comparing candidates.
                currCost += fromLines.Sum(x => x.GetCost());
                currCost += toBeforeCoreLine.Sum(x => x.GetCost());

                // Assembles the full route: lead-in, network part, then end segment.
                subPath.InsertRange(0, fromLines);
                subPath.AddRange(toBeforeCoreLine);

                if (currCost > minCost)
                    continue;
                minCost = currCost;
                route = subPath;
            }

            return route;
        }
        /// <summary>
        /// Wraps coreNode in a network point carrying the next global and local counter values,
        /// appends it and registers it in ModelManager under its ExternalID. The local value passed
        /// runs 0, 1, 2… in the order points are appended.
        /// </summary>
        public NetworkPoint CreateNetworkPoint(TransportPoint coreNode)
        {
            NetworkPoint networkPoint = new NetworkPoint(ModelManager.Instance.NetworkPointID, this._networkPointID, coreNode);

            this._networkPoints.Add(networkPoint);

            ModelManager.Instance.NetworkPoints.Add(networkPoint.ExternalID, networkPoint);

            ModelManager.Instance.NetworkPointID++;
            this._networkPointID++;

            return networkPoint;
        }

        /// <summary>
        /// 이 구간의 네트워크 포인트와 라인 (겹친 라인 포함) 을 ModelManager 의 목록에서 뺀다 (다른 구간의 것은 그대로)
        /// </summary>
        public void UnregisterNetwork()
        {
            // The null checks let this run on the first build, before the lists exist.
            if (_networkLines != null)
                foreach (var nl in _networkLines)
                    ModelManager.Instance.NetworkLines.Remove(nl.ExternalID);
            if (_overlabNetworkLines != null)
                foreach (var list in _overlabNetworkLines.Values)
                    foreach (var nl in list)
                        ModelManager.Instance.NetworkLines.Remove(nl.ExternalID);
            if (_networkPoints != null)
                foreach (var np in _networkPoints)
                    ModelManager.Instance.NetworkPoints.Remove(np.ExternalID);
        }

        /// <summary>
        /// Rebuilds the network from the SubCS's current points and lines after dropping the old
        /// entries from ModelManager. Any exception is logged and leaves the build partial.
        /// </summary>
        public void CreateNetworkLineStructure()
        {
            try
            {
                UnregisterNetwork();
                this._networkLines = new List<NetworkLine>();
                this._overlabNetworkLines = new Dictionary<Tuple<uint, uint>, List<NetworkLine>>();
                this._networkPoints = new List<NetworkPoint>();
                this._networkLineID = 0;
                this._networkPointID = 0;

                foreach (var line in _subCS.Lines)
                {
                    // Clears each TransportLine's links to old network lines before new ones are
                    // built.
                    line.NWLines.Clear();
                }

                // A point with more than one out line becomes a network point and is linked back
                // through NWPoint.
                foreach (var item in this._subCS.Points)
                {
                    //분기하는 노드 추출
                    if (item.OutLines.Count > 1)
                    {
                        NetworkPoint networkPoint = this.CreateNetworkPoint(item);
                        item.NWPoint = networkPoint;
                    }
                }

                // A SubCS with no branch point still gets one network point, its first point. This
                // needs Points to be non-empty: First throws otherwise, and the catch logs it.
                if (this._networkPoints.Count == 0)
                {
                    var networkPoint = this.CreateNetworkPoint(this._subCS.Points.First());
                    this._subCS.Points.First().NWPoint = networkPoint;
                }

                // For each network point, every out line starts a chain to follow.
                foreach (var networkPoint in this._networkPoints)
                {
                    //네트워크 포인트에 링크된 실제 포인트를 찾음
                    foreach (var outLine in ((TransportPoint)ModelManager.Instance.SimNodes[networkPoint.CoreID]).OutLines)
                    {
                        double length = 0;
                        List<TransportLine> lines = new List<TransportLine>();

                        TransportLine line = outLine;
                        TransportPoint point = outLine.EndPoint;

                        lines.Add(line);
                        // Length accumulates over the chain. A first line of 10 followed by lines
                        // of 5 and 7 gives 22.
                        length = line.Length;
                        {
                            point = line.EndPoint;
                            // A first line ending at a point with no out lines yields no network
                            // line.
                            if (point.OutLines.Count == 0)
                            {
                                continue;
                            }
                            line = point.OutLines[0];
                            bool isAvailable = true;
                            // Follows points with exactly one out line. The walk stops at a
                            // branch, at a dead end, or when a line repeats, which closes a loop.
                            while (point.OutLines.Count == 1)
                            {
                                // Any line the loop reaches that is listed in RailCuts marks the
                                // whole network line unavailable.
                                if (this._subCS.RailCuts.Contains(line))
                                {
                                    isAvailable = false;
                                }

                                if (lines.Contains(line))
                                {
                                    break;
                                }

                                lines.Add(line);
                                length += line.Length;
                                point = line.EndPoint;
                                
                                if (point.OutLines.Count == 0)
                                    break;

                                line = point.OutLines[0];
                            }
                            // Only chains running between two network points become network lines;
                            // other chains are dropped.
                            if(outLine.StartPoint.NWPoint != null && point.NWPoint != null)
                            {
                                var temp = new NetworkLine(ModelManager.Instance.NetworkLineID, _networkLineID, length, outLine.StartPoint.NWPoint, point.NWPoint, lines);
                                temp.IsAvailable = isAvailable;
                                this._networkLines.Add(temp);
                                _networkLineID++;

                                ModelManager.Instance.NetworkLines.Add(temp.ExternalID, temp);

                                ModelManager.Instance.NetworkLineID++;
                            }

           
                        }
                    }
                }

                GetOverlabNetworkLine();
            }
            catch(Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Moves every group of network lines sharing start and end points out of _networkLines and
        /// into _overlabNetworkLines, including the group's first line. The j-- and i-- keep each
        /// loop on the element that slid into the removed slot. For [L0 1→2, L1 1→3, L2 1→2], L2
        /// joins L0 under key (1, 2) and is removed, then L0 is removed, leaving [L1].
        /// </summary>
        private void GetOverlabNetworkLine()
        {
            try
            {
                for (int i = 0; i < _networkLines.Count - 1; i++)
                {
                    var currLine = _networkLines[i];
                    bool overlabbed = false;
                    for (int j = i + 1; j < _networkLines.Count; j++)
                    {
                        var nextLine = _networkLines[j];
                        if (currLine.StartPointID == nextLine.StartPointID &&
                            currLine.EndPointID == nextLine.EndPointID)
                        {
                            overlabbed = true;
                            var key = new Tuple<uint, uint>(currLine.StartPointID, currLine.EndPointID);

                            if (_overlabNetworkLines.ContainsKey(key) == false)
                            {
                                _overlabNetworkLines[key] = new List<NetworkLine>();
                                _overlabNetworkLines[key].Add(currLine);
                            }
                            _overlabNetworkLines[key].Add(nextLine);
                            _networkLines.RemoveAt(j);
                            j--;
                        }
                    }

                    if (overlabbed)
                    {
                        _networkLines.RemoveAt(i);
                        i--;
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }

        }

        /// <summary>
        /// NetworkPoint 생성 후 호출 
        /// 1. NetWorkLine TotalCost Update
        /// 2. 2개 이상 Link된 Network 에서는 Cost가 가장 낮은걸로 변경 (Overlab 처리)
        /// </summary>
        public void UpdateNetworkLineCost()
        {
            // The steps must run in this order: the graph reads the totals and the native search
            // reads the graph.
            UpdateNetworkTotalCost();
            UpdatingNetworkLineCostForCPlus();
            RunCPlusDijkstra();
        }
        /// <summary>
        /// Recomputes the cost of every network line, parallel ones included. Any exception stops
        /// the update silently, without logging.
        /// </summary>
        public void UpdateNetworkTotalCost()
        {
            try
            {
                foreach (var net in _networkLines)
                {
                    net.GetTotalCost();
                }

                foreach (var list in _overlabNetworkLines)
                {
                    foreach (var net in list.Value)
                    {
                        net.GetTotalCost();
                    }
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Fills graph with one slot per network point: one entry per single line and one entry per
        /// parallel group.
        /// </summary>
        private void UpdatingNetworkLineCostForCPlus()
        {
            try
            {
                // Slots of points with no outgoing lines keep their default value.
                graph = new CostGraph[this._networkPointID];

                foreach (var line in _networkLines)
                {
                    // Buffers are allocated in full before any entry is written, so a point that
                    // starts both single and parallel lines gets one shared buffer. Each slot
                    // holds at most 50 entries.
                    graph[line.StartPointID].currentIndex = 0;
                    graph[line.StartPointID].data_list = new CostValue[50];
                }
                foreach(var lines in _overlabNetworkLines)
                {
                    graph[lines.Key.Item1].currentIndex = 0;
                    graph[lines.Key.Item1].data_list = new CostValue[50];
                }

                foreach (var line in _networkLines)
                {
                    int index = graph[line.StartPointID].currentIndex;
                    CostValue costData = new CostValue();
                    costData.id = (int)line.EndPointID;
                    // Costs are narrowed to float for the CostValue entry.
                    costData.cost = (float)line.TotalCost;
                    graph[line.StartPointID].data_list[index] = costData;
                    graph[line.StartPointID].currentIndex = graph[line.StartPointID].currentIndex + 1;
                }

                // Each parallel group becomes one edge at its cheapest cost. A group (2, 5) with
                // totals 12.5 and 9 adds an entry with id 5 and cost 9 to slot 2.
                foreach (var lines in _overlabNetworkLines)
                {
                    double minCost = lines.Value.Min(x => x.TotalCost);
                    int index = graph[lines.Key.Item1].currentIndex;
                    CostValue costData = new CostValue();
                    costData.id = (int)lines.Key.Item2;
                    costData.cost = (float)minCost;
                    graph[lines.Key.Item1].data_list[index] = costData;
                    graph[lines.Key.Item1].currentIndex = graph[lines.Key.Item1].currentIndex + 1;
                }
            }
            catch(Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Adds an edge from line u to line v weighted by u's Cost, so a path's total is the cost
        /// of every line except the last. Dictionary.Add throws if the same pair is added twice.
        /// </summary>
        public void AddEdge(TransportLine u, TransportLine v)
        {
            adjList[lineIDToNetIDs[u.ID]].Add(lineIDToNetIDs[v.ID], u.Cost);
        }

        /// <summary>
        /// Refreshes each edge weight from the current Cost of its source line, skipping
        /// self-loops. Call it after line costs change, since GetPath reads only adjList.
        /// </summary>
        public void UpdateLineCostForTwoWay()
        {
            for (uint i = 0; i < vertices; ++i)
            {
                // The keys are copied to a list so the loop can assign values without enumerating
                // the dictionary it changes.
                foreach (var j in adjList[i].Keys.ToList())
                {
                    if (i != j)
                    {
                        adjList[i][j] = lines[i].Cost;
                    }
                }
            }
        }

        /// <summary>
        /// Array-based Dijkstra over all line vertices, O(V²) per call, then walks prev back from
        /// the target.
        /// </summary>
        public List<TransportLine> GetPath(TransportLine startLine, TransportLine targetLine)
        {
            uint startID = lineIDToNetIDs[startLine.ID];
            uint targetID = lineIDToNetIDs[targetLine.ID];

            var dist = new double[vertices];
            var visited = new bool[vertices];
            var prev = new int[vertices];

            for (int i = 0; i < vertices; ++i)
            { 
                // Int32.MaxValue marks a vertex as unreached.
                dist[i] = Int32.MaxValue;
                visited[i] = false;
                prev[i] = -1;
            }

            dist[startID] = 0;

            // V-1 rounds settle all but one vertex; the last one has no unsettled neighbor to
            // relax.
            for (int i = 0; i < vertices - 1; ++i)
            {
                // This can pick an unreached vertex; the distance check below stops it from
                // relaxing its neighbors.
                var u = MinDistance(dist, visited);
                visited[u] = true;

                for (uint v = 0; v < vertices; ++v)
                {
                    if (!visited[v]
                        && adjList[u].ContainsKey(v)
                        && dist[u] != Int32.MaxValue
                        && dist[u] + adjList[u][v] < dist[v])
                    {
                        // For lines A→B→C with A costing 3 and B costing 4, dist[C] reaches 7.
                        dist[v] = dist[u] + adjList[u][v];
                        prev[v] = u;
                    }
                }
            }

            var path = new List<TransportLine>();
            int route = (int)targetID;
            // If the target is unreachable, prev[target] stays -1 and the path holds only
            // targetLine.
            while (route != -1)
            {
                path.Add(lines[(uint)route]);
                route = prev[route];
            }
            path.Reverse();
            return path;
        }

        /// <summary>
        /// Returns the unvisited vertex with the smallest distance. Because of &lt;=, the last of
        /// several equal vertices wins, and -1 comes back only when all are visited, which
        /// GetPath's V-1 rounds never reach.
        /// </summary>
        private int MinDistance(double[] dist, bool[] sptSet)
        {
            double min = double.MaxValue;
            int minIdx = -1;

            for (int v = 0; v < vertices; ++v)
            {
                if (sptSet[v] == false && dist[v] <= min)
                {
                    min = dist[v];
                    minIdx = v;
                }
            }
            return minIdx;
        }


        #region Serialize
        /// <summary>
        /// Replaces object references with ExternalIDs and the SubCS with its ID, nulling
        /// _networkPoints, _networkLines and _subCS. _overlabNetworkLines and _networkPointsByID
        /// stay populated. Route methods that read the nulled fields fail until
        /// PreprocessForDeserialization runs.
        /// </summary>
        public void PreprocessForSerialization()
        {
            if (_networkPoints != null)
            {
                _networkPoints4Serial = new List<uint>();
                foreach (var np in _networkPoints)
                {
                    _networkPoints4Serial.Add(np.ExternalID);
                }
                _networkPoints = null;
            }

            if (_networkLines != null)
            {
                _networkLines4Serial = new List<uint>();
                foreach (var nl in _networkLines)
                {
                    _networkLines4Serial.Add(nl.ExternalID);
                }
                _networkLines = null;
            }

            if (_overlabNetworkLines != null)
            {
                _overlabLines4Serial = new Dictionary<Tuple<uint, uint>, List<uint>>();
                foreach (KeyValuePair<Tuple<uint, uint>, List<NetworkLine>> entry in _overlabNetworkLines)
                {
                    var key = entry.Key;
                    var lines = entry.Value;
                    
                    List<uint> tempLineIDs = new List<uint>();
                    foreach (var line in lines)
                    {
                        tempLineIDs.Add(line.ExternalID);
                    }

                    _overlabLines4Serial[key] = tempLineIDs;

                }
            }

            // Only the keys are stored, not the points.
            if (_networkPointsByID != null)
            {
                _dicNetworkPoints4Serial = new List<uint>();

                foreach(var key in _networkPointsByID.Keys)
                {
                    _dicNetworkPoints4Serial.Add(key);
                }
            }

            if (_subCS != null)
            {
                _subCS4Serial = _subCS.ID;
                _subCS = null;
            }
        }
        /// <summary>
        /// Rebuilds references by looking IDs up in ModelManager, which must already hold the
        /// points, lines and SubCS. IDs not found are dropped silently, and _subCS keeps its
        /// current value if its ID is absent.
        /// </summary>
        public void PreprocessForDeserialization()
        {
            if (_networkPoints4Serial != null)
            {
                _networkPoints = new List<NetworkPoint>();
                foreach (var np in _networkPoints4Serial)
                {
                    if (ModelManager.Instance.NetworkPoints.ContainsKey(np))
                    {
                        _networkPoints.Add(ModelManager.Instance.NetworkPoints[np]);
                    }
                }
            }

            if (_networkLines4Serial != null)
            {
                _networkLines = new List<NetworkLine>();
                foreach (var nl in _networkLines4Serial)
                {
                    if (ModelManager.Instance.NetworkLines.ContainsKey(nl))
                    {
                        _networkLines.Add(ModelManager.Instance.NetworkLines[nl]);
                    }
                }
            }

            if (_overlabLines4Serial != null)
            {
                _overlabNetworkLines = new Dictionary<Tuple<uint, uint>, List<NetworkLine>>();
                foreach (KeyValuePair<Tuple<uint, uint>, List<uint>> entry in _overlabLines4Serial)
                {
                    List<NetworkLine> tempOverlab = new List<NetworkLine>();
                    var lines = entry.Value;
                    foreach (var line in lines)
                    {
                        if (ModelManager.Instance.NetworkLines.ContainsKey(line))
                        {
                            tempOverlab.Add(ModelManager.Instance.NetworkLines[line]);
                        }
                    }

                    _overlabNetworkLines[entry.Key] = tempOverlab;
                }
            }

            if(_dicNetworkPoints4Serial != null)
            {
                // Each saved key is looked up in ModelManager.NetworkPoints.
                _networkPointsByID = new Dictionary<uint, NetworkPoint>();
                foreach(var key in _dicNetworkPoints4Serial)
                {
                    if (ModelManager.Instance.NetworkPoints.ContainsKey(key))
                    {
                        _networkPointsByID[key] = ModelManager.Instance.NetworkPoints[key];
                    }
                }
            }

            if (ModelManager.Instance.SimNodes.ContainsKey(_subCS4Serial))
            {
                _subCS = (SubCS)ModelManager.Instance.SimNodes[_subCS4Serial];
            }
        }
        #endregion
    }
}

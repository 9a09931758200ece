/*
 * Builds a compact routing graph over transport points or NW nodes, runs a native C++ or CUDA
 * shortest-path solver that fills all-pairs matrices, and answers route queries from those
 * matrices. The constructor turns chains of single-exit transport lines into NetworkLines between
 * branching NetworkPoints, or links NW nodes one to one. It then computes line costs and packs the
 * cheapest line per point pair into the CostGraph array. Finally it fills the row-major
 * predecessor and cost matrices and a best-line cache. Queries walk the predecessor matrix
 * backward and expand each network hop back into TransportLines and Stations. After costs change,
 * UpdateNetworkLineCost and then RunCPlusDijkstra must run again before routes reflect them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Simulation.Engine;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Logger;

namespace Jalvatia.Model.Base
{          
    /// <summary>
    /// 다익스트라 알고리즘을 이용하여 Shortest-path를 찾는 클래스
    /// 전체 최단경로를 Pair(From, To) 형태로 저장하였다가 이를 이용하여 최단경로를 찾는다.
    /// </summary>
    public class Dijkstra
    {
        /// <summary>
        /// Keyed by the SimObj ID of the node each NetworkPoint wraps; used to translate model
        /// nodes into graph indices.
        /// </summary>
        private Dictionary<uint, NetworkPoint> _networkPointsByCoreId;
        /// <summary>
        /// Keyed by NetworkPoint.ID, which is dense from 0 because CreateNetworkPoint takes IDs
        /// from a counter; its Count is the node count passed to the native solver.
        /// </summary>
        private Dictionary<uint, NetworkPoint> _networkPointsById;
        /// <summary>
        /// Parallel NetworkLines grouped by (from NetworkPoint ID, to NetworkPoint ID); several
        /// transport chains can join the same two points, and only the cheapest one is sent to the
        /// solver.
        /// </summary>
        private Dictionary<(uint , uint ), List<NetworkLine>> _networkLinesByFromTo;
        /// <summary>
        /// Cheapest NetworkLine per key of _networkLinesByFromTo, filled by BuildBestNWLineCache
        /// after the solve; null until then.
        /// </summary>
        private Dictionary<(uint, uint), NetworkLine> _bestNWLineCache;

        #region [CUDA Option]
        /// <summary>
        /// Opt-in switch: even when true, the GPU path is taken only if the CUDA library reports
        /// availability and the node count reaches CudaMinNodeThreshold.
        /// </summary>
        public static bool UseCuda { get; set; } = false;
        /// <summary>
        /// Below this many NetworkPoints the C++ solver is used regardless of UseCuda; with the
        /// default, a graph of 9,999 points stays on the CPU.
        /// </summary>
        public static int CudaMinNodeThreshold { get; set; } = 10000;
        /// <summary>
        /// Tri-state cache: null means the native probe has not been tried yet.
        /// </summary>
        private static bool? _cudaAvailable = null;
        #endregion

        /// <summary>
        /// Adjacency input for the native solver, indexed by NetworkPoint ID; each element holds up
        /// to 30 CostValue edges and a fill count. Elements are modified in place right after the
        /// array is allocated, so CostGraph is a value type and a copied element would not update
        /// the array.
        /// </summary>
        public CostGraph[] graph { get; set; }
        /// <summary>
        /// Predecessor matrix, row-major n×n: _refNode[from * n + v] is the node before v on the
        /// shortest path from from; the route walks treat -1 as no predecessor.
        /// </summary>
        private int[] _refNode;
        /// <summary>
        /// Shortest-path cost matrix in the same row-major layout; float.MaxValue marks an
        /// unreachable pair, as CalculateCost interprets it.
        /// </summary>
        private float[] _costMatrix;
        /// <summary>
        /// Row length of both matrices, taken from _networkPointsById.Count at solve time.
        /// </summary>
        private int _nodeCount;

        /// <summary>
        /// Next NetworkPoint ID to hand out; after construction it equals the number of points
        /// created and sizes the graph array.
        /// </summary>
        private uint _networkPointID;
        /// <summary>
        /// Next NetworkLine ID; advanced only when a line is actually created.
        /// </summary>
        private uint _networkLineID;

        /// <summary>
        /// CPU solver that fills only the predecessor matrix; used by BenchmarkTest.
        /// </summary>
        [DllImport("Dijkstra_Cpp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void exportCppParallelShortestPathQueue(int[] refNode, CostGraph[] graph, int nodeCount, int threadCount);
        /// <summary>
        /// CPU solver that fills both the predecessor and the cost matrix; used by
        /// RunCPlusDijkstra.
        /// </summary>
        [DllImport("Dijkstra_Cpp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void exportCppParallelShortestPathQueueWithCost(int[] refNode, float[] costMatrix, CostGraph[] graph, int nodeCount, int threadCount);

        // CUDA 함수 선언
        [DllImport("Dijkstra_Cuda.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool isCudaAvailable();

        /// <summary>
        /// GPU counterpart of the predecessor-only solver, used by BenchmarkTest when CUDA is
        /// available.
        /// </summary>
        [DllImport("Dijkstra_Cuda.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void exportCudaParallelShortestPath(int[] refNode, CostGraph[] graph, int nodeCount);

        /// <summary>
        /// GPU counterpart that also fills the cost matrix; chosen by RunCPlusDijkstra for large
        /// graphs.
        /// </summary>
        [DllImport("Dijkstra_Cuda.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void exportCudaParallelShortestPathWithCost(int[] refNode, float[] costMatrix, CostGraph[] graph, int nodeCount);

        /// <summary>
        /// Probes the CUDA library once per process and keeps the answer in a static field. Any
        /// exception from the probe, such as a missing DLL or entry point, is written to the
        /// console and stored as false, so later reads don't retry.
        /// </summary>
        public static bool CudaAvailable
        {
            get
            {
                if (!_cudaAvailable.HasValue)
                {
                    try
                    {
                        _cudaAvailable = isCudaAvailable();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[Dijkstra.CudaAvailable] Error: " + ex.Message);
                        _cudaAvailable = false;
                    }
                }
                return _cudaAvailable.Value;
            }
        }

        /// <summary>
        /// 그래프 구성에 사용되는 Point List
        /// </summary>
        private List<TXNode> _points = new List<TXNode>();

        /// <summary>
        /// Builds the routing state in a fixed order: structure, then line costs and the CostGraph
        /// array, then the native solve and best-line cache; each step reads what the previous one
        /// produced. An NWNode first element selects the one-to-one NW node network, anything else
        /// the transport network. An empty list takes the transport branch; the exception there is
        /// logged and the solve runs on zero nodes.
        /// </summary>
        public Dijkstra(List<TXNode> lstPoint)
        {
            _points = lstPoint;
            if (lstPoint.Count > 0 && lstPoint.First() is NWNode)
            {
                CreateNetworkLineStructure(false);
            }
            else
            {
                CreateNetworkLineStructure(true);
            }

            // Must come before the solve, because RunCPlusDijkstra passes graph to the native
            // code.
            UpdateNetworkLineCost();
            RunCPlusDijkstra();
        }

        // ──────────────────────────────────────────────────────────────
        //  BenchmarkTest: CPU / CUDA 벤치마크
        public static void BenchmarkTest(int[] nodeCounts = null)
        {
            // Default sizes; each size allocates two n×n int matrices, so 2000 nodes means two
            // arrays of 4,000,000 entries.
            if (nodeCounts == null)
                nodeCounts = new int[] { 500, 1000, 1500, 2000 };

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("=== Dijkstra Benchmark Test ===");
            sb.AppendLine($"CUDA Available: {CudaAvailable}");
            sb.AppendLine();

            foreach (int n in nodeCounts)
            {
                sb.AppendLine($"--- Node Count: {n} ---");

                // Synthetic graph. The Random is reseeded with 42 for every size, so runs repeat
                // exactly. Each node gets three to five edge attempts to random targets and
                // self-loops are dropped, so a node ends with zero to five edges costing between 1
                // and 101.
                var graph = new CostGraph[n];
                var rng = new Random(42);
                for (int i = 0; i < n; i++)
                {
                    graph[i].currentIndex = 0;
                    // Capacity 30 matches the per-node edge array used by
                    // UpdatingNetworkLineCostForCPlus.
                    graph[i].data_list = new CostValue[30];
                    int edgeCount = rng.Next(3, 6);
                    for (int e = 0; e < edgeCount && e < 30; e++)
                    {
                        int target = rng.Next(n);
                        if (target != i)
                        {
                            graph[i].data_list[graph[i].currentIndex] = new CostValue
                            {
                                id = target,
                                cost = (float)(rng.NextDouble() * 100 + 1)
                            };
                            graph[i].currentIndex++;
                        }
                    }
                }

                // Separate output buffers so the CPU and GPU runs don't share results; both read
                // the same input graph.
                int[] refNodeCpp = new int[n * n];
                int[] refNodeCuda = new int[n * n];

                // CPU test
                var swCpp = System.Diagnostics.Stopwatch.StartNew();
                // Eight threads, the same count RunCPlusDijkstra passes.
                exportCppParallelShortestPathQueue(refNodeCpp, graph, n, 8);
                swCpp.Stop();
                sb.AppendLine($"  CPU (C++): {swCpp.ElapsedMilliseconds} ms");

                // CUDA test
                if (CudaAvailable)
                {
                    var swCuda = System.Diagnostics.Stopwatch.StartNew();
                    exportCudaParallelShortestPath(refNodeCuda, graph, n);
                    swCuda.Stop();
                    sb.AppendLine($"  CUDA:      {swCuda.ElapsedMilliseconds} ms");
                    // A value below 1 means the GPU run was faster; both times are whole
                    // milliseconds.
                    sb.AppendLine($"  Ratio (CUDA/CPU): {(double)swCuda.ElapsedMilliseconds / swCpp.ElapsedMilliseconds:F2}x");
                }

                sb.AppendLine();
            }

            // Results go to a modal dialog, so the call blocks until it is dismissed.
            MessageBox.Show(sb.ToString(), "Benchmark Result");
        }

        /// <summary>
        /// Sizes both matrices to n×n for the current NetworkPoint count, runs the native solver,
        /// then rebuilds the best-line cache. Requires graph from UpdateNetworkLineCost. With zero
        /// or one point the solver is skipped and the matrices stay zero-filled, so for one point
        /// _refNode[0] is 0 rather than -1.
        /// </summary>
        public void RunCPlusDijkstra()
        {
            _nodeCount = _networkPointsById.Count;
            // Memory grows with the square of the point count: 10,000 points need 100,000,000
            // entries in each matrix.
            _refNode = new int[_nodeCount * _nodeCount];
            _costMatrix = new float[_nodeCount * _nodeCount];

            if (_nodeCount > 1)
            {
                // GPU only when opted in, the library is present and the graph is large enough;
                // otherwise the C++ solver with 8 threads.
                if (UseCuda && CudaAvailable && _nodeCount >= CudaMinNodeThreshold)
                {
                    exportCudaParallelShortestPathWithCost(_refNode, _costMatrix, graph, _nodeCount);
                }
                else
                {
                    exportCppParallelShortestPathQueueWithCost(_refNode, _costMatrix, graph, _nodeCount, /*ThreadCount*/8);
                }
            }

            // Must follow the solve and reads TotalCost as left by UpdateNetworkTotalCost.
            BuildBestNWLineCache();
        }

        /// <summary>
        /// RunCPlusDijkstra()가 완료된 직후 호출한다.
        /// _networkLinesByFromTo 의 모든 쌍에 대해 TotalCost 가 최소인 NetworkLine 을
        /// _bestNWLineCache[(fromId,toId)] 에 미리 저장한다.
        /// </summary>
        private void BuildBestNWLineCache()
        {
            // Presized to the number of point pairs, since each non-empty pair gets exactly one
            // entry.
            _bestNWLineCache = new Dictionary<(uint, uint), NetworkLine>(_networkLinesByFromTo.Count);

            foreach (var kv in _networkLinesByFromTo)
            {
                var candidates = kv.Value;
                // Empty lists get no entry; FindBestNWLine then scans them and returns null.
                if (candidates.Count == 0) continue;

                // Linear scan for the lowest TotalCost; strict < keeps the earliest line on ties,
                // so costs 5, 3, 3 pick the first 3.
                NetworkLine best = candidates[0];
                double bestCost = best.TotalCost;
                for (int i = 1; i < candidates.Count; i++)
                {
                    if (candidates[i].TotalCost < bestCost)
                    {
                        bestCost = candidates[i].TotalCost;
                        best = candidates[i];
                    }
                }
                _bestNWLineCache[kv.Key] = best;
            }
        }

        /// <summary>
        /// Refreshes the two things the solver depends on: each NetworkLine's TotalCost, then the
        /// CostGraph built from them. RunCPlusDijkstra has to run afterwards before routes use the
        /// new costs.
        /// </summary>
        public void UpdateNetworkLineCost()
        {
            UpdateNetworkTotalCost();
            UpdatingNetworkLineCostForCPlus();
        }

        public void UpdateNetworkTotalCost()
        {
            // Called for every line with its return value ignored; the graph builder and cache
            // that follow read the TotalCost property instead.
            foreach (List<NetworkLine> nwLines in _networkLinesByFromTo.Values)
            {
                foreach (NetworkLine nwLine in nwLines)
                    nwLine.GetTotalCost();
            }
        }

        /// <summary>
        /// 고속 CUDA / C++로 경로 탐색을 수행하기 위해서 그래프 구조체를 구성하는 부분
        /// NetworkLine의 Total Cost중 최소값을 구해서 그래프 구조(graph)로 변환
        /// </summary>
        private void UpdatingNetworkLineCostForCPlus()
        {
            // Length is the NetworkPoint counter, which matches the matrix size because point IDs
            // are dense from 0. A fresh array means a repeated refresh never appends edges twice.
            graph = new CostGraph[(int)_networkPointID];

            // First pass only allocates a 30-slot edge array for each point that has an outgoing
            // pair; points with no outgoing pair keep a null data_list and a count of 0.
            foreach (var kv in _networkLinesByFromTo)
            {
                var (fromPtId, toPtId) = kv.Key;
                if (graph[fromPtId].data_list == null)
                {
                    graph[fromPtId].currentIndex = 0;
                    graph[fromPtId].data_list = new CostValue[30];
                }
            }

            // Second pass: one edge per (from, to) pair carrying the cheapest TotalCost among its
            // parallel lines, so the solver never sees duplicates and a point holds at most 30
            // distinct successors. Example: lines costing 12.5 and 9 from point 2 to point 5
            // become one edge 2→5 with cost 9.
            foreach (var kv in _networkLinesByFromTo)
            {
                var (fromPtId, toPtId) = kv.Key;
                var nwLines = kv.Value;
                double minCost = double.MaxValue;

                foreach (var nwLine in nwLines)
                    if (nwLine.TotalCost < minCost)
                        minCost = nwLine.TotalCost;

                int currentIndex = graph[fromPtId].currentIndex;

                // Written through the array element; a local copy of the struct would leave graph
                // unchanged.
                graph[fromPtId].data_list[currentIndex] = new CostValue
                {
                    id = (int)toPtId,
                    cost = (float)minCost
                };
                // Advances the slot so the next pair from the same point lands after this one.
                graph[fromPtId].currentIndex++;
            }
        }

        /// <summary>
        /// 그래프 기반으로 TransportPoint의 NWPoint(NetworkPoint)을 구성한다.
        /// NetworkPoint에서 TransportPoint으로 연결하는 정보를 담는다.
        /// </summary>
        /// <param name="isTransNetwork"></param>
        private void CreateNetworkLineStructure(bool isTransNetwork)
        {
            // Any exception, such as a failed cast or a missing key, is logged and ends the build
            // midway, leaving the maps with whatever was added so far.
            try
            {
                // The three maps are recreated here, but the ID counters are not reset; IDs stay
                // dense because this runs only from the constructor.
                _networkPointsByCoreId = new Dictionary<uint, NetworkPoint>();
                _networkPointsById = new Dictionary<uint, NetworkPoint>();
                _networkLinesByFromTo = new Dictionary<(uint , uint ), List<NetworkLine>>();

                foreach (TXNode point in _points)
                {
                    // Transport network: only points with more than one outgoing line become
                    // NetworkPoints; single-exit points are folded into the chains between them
                    // and keep a null NWPoint.
                    if (isTransNetwork)
                    {
                        var transNode = point as TransportPoint;

                        if (transNode.OutLines.Count > 1)
                        {
                            NetworkPoint nwPoint = CreateNetworkPoint(point);
                            transNode.NWPoint = nwPoint;
                        }
                    }
                    else
                    {
                        // NW node network: every node becomes a NetworkPoint; NWPoint is not set
                        // on it here.
                        NetworkPoint nwPoint = CreateNetworkPoint(point);
                    }
                }

                // A network with no branching point, such as a single loop, still needs one graph
                // node, so the first point is promoted and chains then start and end there.
                if (_networkPointsById.Count == 0)
                {
                    TXNode startNode = _points.First();
                    NetworkPoint nwPoint = CreateNetworkPoint(startNode);

                    if (startNode is TransportPoint)
                        (startNode as TransportPoint).NWPoint = nwPoint;
                }

                foreach (NetworkPoint nwPoint in _networkPointsById.Values)
                {
                    if (isTransNetwork)
                    {
                        // The TransportPoint is fetched again from the model's node table by
                        // CoreID.
                        var transNode = ModelManager.Instance.SimNodes[nwPoint.CoreID] as TransportPoint;

                        // Each outgoing line starts one chain, which is extended while every
                        // reached point has exactly one outgoing line.
                        foreach (TransportLine startLine in transNode.OutLines)
                        {
                            double lineLength = 0;
                            var lines = new List<TransportLine>();
                            TransportLine line = startLine;
                            TransportPoint currPoint = startLine.EndPoint;
                            
                            lines.Add(line);
                            lineLength = line.Length;


                            // A first line that ends at a point with no outgoing lines yields no
                            // NetworkLine, since this whole block is skipped.
                            if (currPoint.OutLines.Count > 0)
                            {
                                line = currPoint.OutLines[0];

                                bool isLastLine = true;
                                while (currPoint.OutLines.Count == 1)
                                {
                                    // Stops on a repeated line so a cycle of single-exit points
                                    // cannot loop forever.
                                    if (lines.Contains(line))
                                    {
                                        break;
                                    }

                                    lines.Add(line);
                                    lineLength += line.Length;
                                    currPoint = line.EndPoint;

                                    // Returning to the start closes a loop back to this
                                    // NetworkPoint; a dead end stops the chain on a point without
                                    // an NWPoint.
                                    if (currPoint == transNode || currPoint.OutLines.Count == 0)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        line = currPoint.OutLines[0];
                                    }
                                }

                                // The chain ends at the start point itself, at a branching point
                                // with its own NWPoint, or elsewhere; a null NWPoint there drops
                                // the chain through the check below.
                                NetworkPoint endPoint = (currPoint == transNode) ? nwPoint: currPoint.NWPoint;
                                if (startLine.StartPoint.NWPoint != null && endPoint != null)
                                {
                                    // Length is the sum of the chain's line lengths; lines of 4, 6
                                    // and 2.5 give 12.5.
                                    var nwLine = new NetworkLine(_networkLineID, lineLength, startLine.StartPoint.NWPoint, endPoint, lines);
                                    nwLine.IsAvailable = isLastLine;

                                    // Keyed by NetworkPoint IDs, so parallel chains between the
                                    // same two points share one list.
                                    var fromToId = (startLine.StartPoint.NWPoint.ID, endPoint.ID);
                                    if (!_networkLinesByFromTo.TryGetValue(fromToId, out var list))
                                    {
                                        list = new List<NetworkLine>();
                                        _networkLinesByFromTo[fromToId] = list;
                                    }
                                    list.Add(nwLine);

                                    //Network Line에 포함된 라인의 End Point에, 중복되지 않는 경로는 NWLine을 추가해준다.
                                    foreach (TransportLine lineElement in lines)
                                    {
                                        // Only intermediate points record the line; the chain's
                                        // end, a NetworkPoint, is skipped. Route queries use these
                                        // lists to learn which network lines pass a station that
                                        // is not a graph node.
                                        var element = lineElement.EndPoint;
                                        if (element.NWPoint == null)
                                        {
                                            if (element.NWLines == null)
                                            {
                                                element.NWLines = new List<NetworkLine>();
                                            }
                                            if (!element.NWLines.Contains(nwLine))
                                            {
                                                element.NWLines.Add(nwLine);
                                            }
                                        }
                                    }

                                    _networkLineID++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // NW node network: each outgoing link becomes a NetworkLine of length 1
                        // with no rail lines. Both ends are looked up by SimObj ID, so a link to a
                        // node outside the list throws and ends the build.
                        TXNode node = (FactoryManager.Instance.MCS as MCS_GARDETRA).GetNWNode(nwPoint.CoreID) as TXNode;
                        foreach (TXNode nextNode in node.OutLinkNodes)
                        {
                            NetworkPoint fromPt = _networkPointsByCoreId[(node as SimObj).ID];
                            NetworkPoint toPt = _networkPointsByCoreId[(nextNode as SimObj).ID];
                            NetworkLine nwLine = new NetworkLine(_networkLineID, 1, fromPt, toPt, null);
                            nwLine.IsAvailable = true;
                            var fromToId = (fromPt.ID, toPt.ID);
                            if (!_networkLinesByFromTo.TryGetValue(fromToId, out var list))
                            {
                                list = new List<NetworkLine>();
                                _networkLinesByFromTo[fromToId] = list;
                            }
                            list.Add(nwLine);

                            _networkLineID++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Assigns the next counter value as ID and registers the point in both maps; these dense
        /// IDs let NetworkPoint IDs index graph and the matrices directly. A second point for the
        /// same core node replaces the core-ID mapping but still uses up an ID.
        /// </summary>
        private NetworkPoint CreateNetworkPoint(TXNode coreNode)
        {
            NetworkPoint nwPoint = new NetworkPoint(_networkPointID, coreNode);
            _networkPointsById[nwPoint.ID] = nwPoint;
            _networkPointsByCoreId[(coreNode as SimObj).ID] = nwPoint;
            _networkPointID++;

            return nwPoint;
        }

        /// <summary>
        /// 계산한 최단경로를 이용하여 fromStation에서 toStation까지 통과하는 Station 목록과 TransportLine 목록을 찾는다.
        /// </summary>
        /// <param name="fromStation"></param>
        /// <param name="toStation"></param>
        /// <param name="stations"></param>
        /// <param name="lines"></param>
        /// <param name="cost"></param>
        public void GetRouteByStation(Station fromStation, Station toStation, out List<Station> stations, out List<TransportLine> lines, out double cost)
        {
            // Outputs are set before the try, so callers get empty lists and cost 0 when an
            // exception is logged or no route is found.
            stations = new List<Station>();
            lines = new List<TransportLine>();
            cost = 0;

            try
            {
                // Same station: a one-station route with cost 0.
                if (fromStation.ID == toStation.ID)
                {
                    stations.Add(fromStation);
                    return;
                }

                // A station is either a graph node (a TransportPoint with NWPoint) or lies inside
                // network lines (a plain TransportPoint or a LineStation); at most one of these
                // two lookups returns non-null.
                NetworkPoint fromNWP = GetStationNWPoint(fromStation);
                NetworkPoint toNWP = GetStationNWPoint(toStation);
                var fromNWLines = GetStationNWLines(fromStation);
                var toNWLines = GetStationNWLines(toStation);

                // When both stations lie on one network line with the start before the end, the
                // route stays on that line and skips the graph.
                NetworkLine sameNWLine = FindCommonNWLine(fromNWLines, toNWLines, fromStation, toStation);
                if (sameNWLine != null)
                {
                    BuildDirectRoute(fromStation, toStation, sameNWLine, stations, lines, ref cost);
                    return;
                }

                // Fallback source point; it is only read below when the start has no network
                // lines, and then it is the start's own NWPoint.
                NetworkPoint pointNW = fromNWP;
                if (pointNW == null && fromNWLines != null && fromNWLines.Count > 0)
                {
                    pointNW = fromNWLines[0].EndPoint;
                }

                NetworkLine fromNWLine = null;
                NetworkLine toNWLine = null;

                // Target is a graph node: pick the start line whose end point is cheapest to reach
                // it from.
                if (toNWP != null)
                {
                    fromNWLine = SelectMinCostNWLine(fromNWLines, toNWP);
                }
                else if (toNWLines != null && toNWLines.Count > 0)
                {
                    // Target lies inside lines: try every pair of start line and target line and
                    // keep the lowest matrix cost from the start line's end to the target line's
                    // start. Unreachable pairs cost double.MaxValue and never pass the strict
                    // comparison.
                    double minCost = double.MaxValue;
                    foreach (var candidateNWLine in toNWLines)
                    {
                        NetworkPoint candidatePt = candidateNWLine.StartPoint;
                        if (fromNWLines != null && fromNWLines.Count > 0)
                        {
                            foreach (var candidateFromNWLine in fromNWLines)
                            {
                                double cost1 = CalculateCost(candidateFromNWLine.EndPoint.ID, candidatePt.ID);
                                if (cost1 < minCost)
                                {
                                    minCost = cost1;
                                    fromNWLine = candidateFromNWLine;
                                    toNWLine = candidateNWLine;
                                }
                            }
                        }
                        else if (pointNW != null)
                        {
                            double cost1 = CalculateCost(pointNW.ID, candidatePt.ID);
                            if (cost1 < minCost)
                            {
                                minCost = cost1;
                                toNWLine = candidateNWLine;
                            }
                        }
                    }

                    // Nothing reachable: the empty result is returned.
                    if (fromNWLine == null && toNWLine == null) return;
                    // When only one side was chosen, the other defaults to its first candidate.
                    if (toNWLine == null) toNWLine = toNWLines[0];
                    if (fromNWLine == null && fromNWLines != null && fromNWLines.Count > 0)
                    {
                        fromNWLine = fromNWLines[0];
                    }
                }

                // Handles every non-direct case, including a null fromNWLine when the start is
                // itself a graph node and a null toNWLine when the target is.
                BuildCrossNWLineRoute(fromStation, toStation, fromNWP, toNWP, fromNWLine, toNWLine, stations, lines, ref cost);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Line a station sits on: a LineStation's own line, or the first outgoing line of a
        /// TransportPoint that is not a graph node. Graph nodes and other types give null, and the
        /// route builders then match the start by line endpoints.
        /// </summary>
        private TransportLine GetStationLine(Station station)
        {
            if (station is LineStation)
            {
                return (station as LineStation).Line;
            }
            else if (station is TransportPoint)
            {
                TransportPoint tp = station as TransportPoint;
                if (tp.NWPoint == null && tp.OutLines.Count > 0)
                {
                    return tp.OutLines[0];
                }
            }
            return null;
        }

        /// <summary>
        /// NWPoint of a TransportPoint (null when it is not a graph node); null for every other
        /// station type.
        /// </summary>
        private NetworkPoint GetStationNWPoint(Station station)
        {
            if (station is TransportPoint)
            {
                return (station as TransportPoint).NWPoint;
            }
            return null;
        }

        /// <summary>
        /// Network lines passing the station: a non-graph TransportPoint's NWLines or the NWLines
        /// of a LineStation's line; null for graph nodes, other types, or a LineStation without a
        /// line.
        /// </summary>
        private List<NetworkLine> GetStationNWLines(Station station)
        {
            if (station is TransportPoint)
            {
                TransportPoint tp = station as TransportPoint;
                if (tp.NWPoint == null) return tp.NWLines;
            }
            else if (station is LineStation)
            {
                LineStation ls = station as LineStation;
                if (ls.Line != null) return ls.Line.NWLines;
            }
            return null;
        }

        /// <summary>
        /// Picks the start-side line whose end point has the lowest matrix cost to the target. One
        /// candidate or no target returns the first line without a lookup, and if every candidate
        /// is unreachable the first is returned too.
        /// </summary>
        private NetworkLine SelectMinCostNWLine(List<NetworkLine> nwLines, NetworkPoint targetNWP)
        {
            if (nwLines == null || nwLines.Count == 0) return null;
            if (nwLines.Count == 1) return nwLines[0];
            if (targetNWP == null) return nwLines[0];

            NetworkLine selected = null;
            double minCost = double.MaxValue;
            foreach (var nwLine in nwLines)
            {
                double c = CalculateCost(nwLine.EndPoint.ID, targetNWP.ID);
                if (c < minCost)
                {
                    minCost = c;
                    selected = nwLine;
                }
            }
            return selected ?? nwLines[0];
        }

        /// <summary>
        /// Reads the row-major cost matrix; with 4 nodes, from 1 to 3 reads index 1*4+3 = 7. The
        /// float.MaxValue sentinel is widened to double.MaxValue so it stays unreachable against
        /// the double minima used elsewhere. Equal IDs return 0 without a lookup.
        /// </summary>
        private double CalculateCost(uint fromId, uint toId)
        {
            if (fromId == toId) return 0;

            int from = (int)fromId;
            int to = (int)toId;
            float cost = _costMatrix[from * _nodeCount + to];
            if (cost != float.MaxValue) return cost;
            return double.MaxValue;
        }

        /// <summary>
        /// Finds network lines listed for both stations where the start lies strictly before the
        /// end along the line, and returns the one with the lowest TotalCost; null if either list
        /// is missing or none qualifies.
        /// </summary>
        private NetworkLine FindCommonNWLine(List<NetworkLine> fromNWLines, List<NetworkLine> toNWLines, Station fromStation, Station toStation)
        {
            if (fromNWLines == null || toNWLines == null) return null;

            NetworkLine bestLine = null;
            double minCost = double.MaxValue;

            foreach (var fromNWLine in fromNWLines)
            {
                if (toNWLines.Contains(fromNWLine))
                {
                    double fromPos = GetLengthInNWLine(fromStation, fromNWLine);
                    double toPos = GetLengthInNWLine(toStation, fromNWLine);
                    if (fromPos < toPos)
                    {
                        if (fromNWLine.TotalCost < minCost)
                        {
                            minCost = fromNWLine.TotalCost;
                            bestLine = fromNWLine;
                        }
                    }
                }
            }

            return bestLine;
        }

        /// <summary>
        /// Distance from the network line's start to the station. A TransportPoint matches a rail
        /// line's start (length so far) or end (plus that line's length); a LineStation adds its
        /// offset to the lengths of lines before its own. Example: lines of 10 and 20 with a
        /// LineStation at 5 on the second give 15. Without a match the whole walked length is
        /// returned, or 0 for a LineStation without a line.
        /// </summary>
        private double GetLengthInNWLine(Station station, NetworkLine nwLine)
        {
            double length = 0;
            TransportLine[] lines = nwLine.RailLines;

            TransportLine line = GetStationLine(station);
            if (station is TransportPoint)
            {
                TransportPoint point = station as TransportPoint;
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].StartPoint.ID == point.ID) return length;
                    if (lines[i].EndPoint.ID == point.ID) return length + lines[i].Length;
                    length += lines[i].Length;
                }
            }
            else if (station is LineStation)
            {
                LineStation ls = station as LineStation;
                if (line != null)
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (lines[i].ID == line.ID)
                        {
                            return length + ls.Length;
                        }
                        length += lines[i].Length;
                    }
                }
            }

            return length;
        }

        /// <summary>
        /// Route along one network line: rail lines are skipped until the one holding the start,
        /// then lines, their line stations and end points are added until the target. Line stations
        /// on the start's own line at or before its offset are left out so the route only moves
        /// forward.
        /// </summary>
        private void BuildDirectRoute(Station from, Station to, NetworkLine nwLine,
            List<Station> stations, List<TransportLine> lines, ref double cost)
        {
            stations.Add(from);

            TransportLine currentLine = GetStationLine(from);
            // -1 for stations that are not LineStations, so the offset filter below skips nothing
            // for them.
            double currentLength = from is LineStation ? (from as LineStation).Length : -1;

            uint toStationId = to.ID;
            bool toIsLineStation = to is LineStation;

            bool passedCurrentLine = false;

            TransportLine[] navigationLines = nwLine.RailLines;

            foreach (var pastNavigationalLine in navigationLines)
            {
                if (!passedCurrentLine)
                {
                    if (currentLine != null && pastNavigationalLine.ID == currentLine.ID)
                    {
                        passedCurrentLine = true;
                    }
                    else if (currentLine == null)
                    {
                        // A start with no own line begins at the first rail line touching it.
                        if (pastNavigationalLine.StartPoint.ID == from.ID || pastNavigationalLine.EndPoint.ID == from.ID)
                        {
                            passedCurrentLine = true;
                        }
                    }
                    if (!passedCurrentLine) continue;
                }

                lines.Add(pastNavigationalLine);

                foreach (Station passedStation in pastNavigationalLine.LineStations)
                {
                    if (currentLine != null && pastNavigationalLine.ID == currentLine.ID && passedStation.Length <= currentLength) continue;

                    stations.Add(passedStation);
                
                    // Reaching the target ends the route. Its offset on its line is added, or only
                    // the gap between offsets when both ends are OhtRailLineStations on one line;
                    // a start at 3.0 and target at 8.5 add 5.5.
                    if (passedStation.ID == toStationId)
                    {
                        //from 이 같은 OHT 라인 위의 LineStation 인지 확인
                        OhtRailLineStation ohtRailLineStation = from as OhtRailLineStation;
                        if (ohtRailLineStation != null && ohtRailLineStation.Line.ID == (passedStation as OhtRailLineStation).Line.ID)
                        {
                            cost += (passedStation.Length - ohtRailLineStation.Length);
                            return;
                        }
                        cost = cost + passedStation.Length;
                        return;
                    }                   
                }

                // The first line added counts only beyond the start's offset; later lines add
                // their full GetCost.
                if (lines.Count == 1)
                {
                    cost += (pastNavigationalLine.GetCost() - currentLength);
                }
                else
                {
                    cost = cost + pastNavigationalLine.GetCost();
                }

                // A TransportPoint target is matched against the line's end point.
                if (!toIsLineStation && pastNavigationalLine.EndPoint.ID == toStationId)
                {
                    stations.Add(to);
                    return;
                }

                stations.Add(pastNavigationalLine.EndPoint);
            }
        }

        /// <summary>
        /// Same start handling as BuildDirectRoute, but runs to the end of the network line and
        /// adds each line's full GetCost; BuildCrossNWLineRoute later replaces that cost.
        /// </summary>
        private void BuildRouteToEnd(Station from, NetworkLine nwLine,
            List<Station> stations, List<TransportLine> lines, ref double cost)
        {
            stations.Add(from);

            TransportLine currentLine = GetStationLine(from);
            double currentLength = from is LineStation ? (from as LineStation).Length : -1;

            bool passedCurrentLine = false;

            TransportLine[] navigationLines = nwLine.RailLines;

            foreach (TransportLine line in navigationLines)
            {
                if (!passedCurrentLine)
                {
                    if (currentLine != null && line.ID == currentLine.ID)
                    {
                        passedCurrentLine = true;
                    }
                    else if (currentLine == null)
                    {
                        if (line.StartPoint.ID == from.ID || line.EndPoint.ID == from.ID)
                        {
                            passedCurrentLine = true;
                        }
                    }
                    if (!passedCurrentLine) continue;
                }

               
                lines.Add(line);
                cost += line.GetCost();
               

                foreach (Station station in line.LineStations)
                {
                    if (currentLine != null && line.ID == currentLine.ID && station.Length <= currentLength) continue;
                    stations.Add(station);
                }

                // Each line's end point follows its line stations so stations stay in travel
                // order.
                stations.Add(line.EndPoint);
            }
        }

        /// <summary>
        /// Last leg: from the target network line's start point to the target station, stopping as
        /// soon as it is reached. Adds no cost; the caller computes it.
        /// </summary>
        private void BuildRouteFromStart(Station to, NetworkLine nwLine,
            List<Station> stations, List<TransportLine> lines)
        {
            bool toIsLineStation = to is LineStation;
            uint toStationId = to.ID;

            // The junction point is skipped if the previous leg already ended on it, so it is not
            // listed twice.
            if (stations.Count == 0 || stations[stations.Count - 1].ID != nwLine.RailLines[0].StartPoint.ID)
            {
                stations.Add(nwLine.RailLines[0].StartPoint);
            }

            foreach (var pastNavigationalLine in nwLine.RailLines)
            {
                lines.Add(pastNavigationalLine);

                foreach (var passedStation in pastNavigationalLine.LineStations)
                {
                    stations.Add(passedStation);

                    if (passedStation.ID == toStationId)
                    {
                        return;
                    }
                }

                if (!toIsLineStation && pastNavigationalLine.EndPoint.ID == toStationId)
                {
                    stations.Add(to);
                    return;
                }

                stations.Add(pastNavigationalLine.EndPoint);
            }
        }

        /// <summary>
        /// Three legs: start to its first graph node, graph node to graph node through the
        /// predecessor matrix, then into the target. Without a start point or start line, or
        /// without a target point or target line, it returns early and keeps only what was added so
        /// far.
        /// </summary>
        private void BuildCrossNWLineRoute(Station from, Station to, NetworkPoint fromNWP, NetworkPoint toNWP,
            NetworkLine fromNWLine, NetworkLine toNWLine,
            List<Station> stations, List<TransportLine> lines, ref double cost)
        {
            NetworkPoint currentNWPoint;
            if (fromNWP != null)
            {
                currentNWPoint = fromNWP;
                stations.Add(from);
            }
            else if (fromNWLine != null)
            {
                currentNWPoint = fromNWLine.EndPoint;
                BuildRouteToEnd(from, fromNWLine, stations, lines, ref cost);
            }
            else
            {
                return;
            }

            NetworkPoint targetNWPoint;
            if (toNWP != null)
            {
                targetNWPoint = toNWP;
            }
            else if (toNWLine != null)
            {
                targetNWPoint = toNWLine.StartPoint;
            }
            else
            {
                return;
            }

            // If the matrix holds no path this adds nothing, and the last leg is still appended.
            BuildNWPointRoute(currentNWPoint, targetNWPoint, stations, lines);

            if (toNWP != null)
            {
                if (stations.Count == 0 || stations[stations.Count - 1].ID != to.ID)
                {
                    stations.Add(to);
                }
            }
            else
            {
                BuildRouteFromStart(to, toNWLine, stations, lines);
            }


            // Cost is recomputed from scratch from the collected lines using Length, discarding
            // what BuildRouteToEnd added. First line counts past the start offset, middle lines in
            // full, last line up to the target offset. Example: lines of 10, 20 and 30, start at 4
            // on the first, target at 12 on the third: 6 + 20 + 12 = 38.
            cost = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                if (i == 0)
                {
                    OhtRailLineStation f = stations.First() as OhtRailLineStation;
                    if (f != null)
                    {
                        cost = lines[i].Length - f.Length;
                    }
                    else
                    {
                        // A start that is not a line station counts the whole first line only when
                        // the route begins at that line's start point.
                        cost = stations.First().ID == lines[i].StartPoint.ID ? lines[i].Length : 0;
                    }
                    // With one line both ends sit on it, so the part beyond the target is
                    // subtracted; length 10, start at 2, target at 7 gives 8 - 3 = 5.
                    if (lines.Count == 1)
                    {
                        OhtRailLineStation l = stations.Last() as OhtRailLineStation;
                        if (l != null)
                        {
                            cost = cost - (l.Line.Length - l.Length);
                        }
                        else
                        {
                            cost = stations.Last().ID == lines[i].StartPoint.ID ? 0 : cost;
                        }
                    }
                }
                else if (i > 0 && i < lines.Count - 1)
                {
                    cost = cost + (lines[i].Length);
                }
                else
                {
                    OhtRailLineStation l = stations.Last() as OhtRailLineStation;
                    if (l != null)
                    {
                        cost += l.Length;
                    }
                    else
                    {
                        if (stations.Last().ID == lines[i].StartPoint.ID)
                        {
                            cost = cost + 0;
                        }
                        else
                        {
                            cost = cost + (lines[i].Length);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// NetworkPoint 사이의 경로를 계산한다.
        /// </summary>
        /// <param name="fromNWP"></param>
        /// <param name="toNWP"></param>
        /// <param name="stations"></param>
        /// <param name="lines"></param>
        private void BuildNWPointRoute(NetworkPoint fromNWP, NetworkPoint toNWP, List<Station> stations, List<TransportLine> lines)
        {
            // Nothing to add when both ends are the same graph node.
            if (fromNWP.ID == toNWP.ID) return;

            int to = (int)toNWP.ID;
            int from = (int)fromNWP.ID;

            int current = to;
            // A shortest path visits at most _nodeCount nodes, which bounds the backtrace buffer.
            int[] backTrace = new int[_nodeCount];
            int traceCount = 0;
            backTrace[traceCount++] = to;

            // Walks row from of the predecessor matrix from the target back to the source. With
            // n=4, from 0 and to 3, _refNode[3]=2 and _refNode[2]=0 give 3, 2, 0, expanded below
            // as hops 0→2 and 2→3. A -1 means no path and nothing is added.
            while (current != from)
            {
                current = _refNode[from * _nodeCount + current];
                if (current == -1)
                {
                    return;
                }
                backTrace[traceCount++] = current;
            } 

            // Expands each hop, source first, into the rail lines, line stations and end points of
            // its cheapest NetworkLine; a hop without a line stops here and leaves a partial
            // route.
            for (int i = traceCount - 1; i > 0; i--)
            {
                uint currentFromId = (uint)backTrace[i];
                uint currentToId = (uint)backTrace[i - 1];
                NetworkLine nwLine = FindBestNWLine(currentFromId, currentToId);
                if (nwLine == null) return;

                // The hop's start point is added only if the previous hop did not already end on
                // it.
                if (stations.Count == 0 || stations[stations.Count - 1].ID != nwLine.RailLines[0].StartPoint.ID)
                {
                    stations.Add(nwLine.RailLines[0].StartPoint);
                }

                foreach (var pastNavigationalLine in nwLine.RailLines)
                {
                    lines.Add(pastNavigationalLine);

                    foreach (var passedStation in pastNavigationalLine.LineStations)
                    {
                        stations.Add(passedStation);
                    }

                    stations.Add(pastNavigationalLine.EndPoint);
                }
            }
        }

        /// <summary>
        /// Cheapest NetworkLine for a hop: the cache when built, otherwise a TotalCost scan; null
        /// when no line joins the two points.
        /// </summary>
        private NetworkLine FindBestNWLine(uint fromId, uint toId)
        {
            var key = (fromId, toId);

            // 캐시 우선 조회 O(1)
            if (_bestNWLineCache != null &&
                _bestNWLineCache.TryGetValue(key, out var cached))
            {
                return cached;
            }

            // 캐시 미스 → TotalCost 기준 최솟값 선택
            if (!_networkLinesByFromTo.TryGetValue(key, out var nwLines))
            {
                return null;
            }

            NetworkLine bestNWLine = null;
            double minCost = double.MaxValue;
            foreach (var nwLine in nwLines)
            {
                if (nwLine.TotalCost < minCost)
                {
                    minCost = nwLine.TotalCost;
                    bestNWLine = nwLine;
                }
            }
            return bestNWLine;
        }

        /// <summary>
        /// NWNode 경로를 모두 찾는다.
        /// </summary>
        /// <param name="startNode"></param>
        /// <param name="endNode"></param>
        /// <returns></returns>
        public List<TXNode> GetRouteList(NWNode startNode, NWNode endNode)
        {
            List<TXNode> routeList = new List<TXNode>();
            // Nodes that never became NetworkPoints have no route, so an empty list is returned.
            if (_networkPointsByCoreId.ContainsKey((startNode as SimObj).ID) == false ||
                _networkPointsByCoreId.ContainsKey((endNode as SimObj).ID) == false)
            {
                return routeList;
            }

            NetworkPoint fromPt = _networkPointsByCoreId[(startNode as SimObj).ID];
            NetworkPoint toPt = _networkPointsByCoreId[(endNode as SimObj).ID];

            // Same graph node: a one-node route.
            if (fromPt.ID == toPt.ID)
            {
                routeList.Add((FactoryManager.Instance.MCS as MCS_GARDETRA).GetNWNode(fromPt.CoreID) as TXNode);
                return routeList;
            }

            #region Get Backtrace
            List<int> backTrace = new List<int>();
            int to = (int)toPt.ID;
            int from = (int)fromPt.ID;

            int current = to;
            backTrace.Add(to);
            // Same backward walk as BuildNWPointRoute; -1 means unreachable and yields an empty
            // list.
            while (current != from)
            {
                current = _refNode[from * _nodeCount + current];
                if (current == -1)
                {
                    return routeList;
                }
                backTrace.Add(current);
            }
            #endregion

            #region Backtracing으로 Route 경로를 구한다.
            // Reversed so the list runs from start to end; each ID is mapped back to its NW node
            // through the MCS.
            backTrace.Reverse();
            for (int i = 0; i < backTrace.Count; i++)
            {                
                NetworkPoint routePoint = _networkPointsById[(uint)backTrace[i]];
                routeList.Add((FactoryManager.Instance.MCS as MCS_GARDETRA).GetNWNode(routePoint.CoreID) as TXNode);                
            }
            #endregion

            return routeList;
        }

        /// <summary>
        /// TransportLine 기준 최단경로 탐색 함수
        /// </summary>
        /// <param name="fromLine"></param>
        /// <param name="toLine"></param>
        /// <returns></returns>
        public List<TransportLine> GetRouteList(TransportLine fromLine, TransportLine toLine)
        {
            // Delegates to the matrix-based search.
            return GetRouteListByCPlus(fromLine, toLine);
        }

        /// <summary>
        /// TransportLine 기준 최단경로 찾기(C++용)
        /// </summary>
        /// <param name="fromLine"></param>
        /// <param name="toLine"></param>
        /// <returns></returns>
        public List<TransportLine> GetRouteListByCPlus(TransportLine fromLine, TransportLine toLine)
        {
            List<TransportLine> routeList = new List<TransportLine>();

            // With two or more graph nodes the matrices are used; otherwise the line chain is
            // followed directly.
            if (_networkPointsById.Count > 1)
            {
                TransportPoint startPoint = fromLine.EndPoint;
                List<TransportLine> beginningLines = new List<TransportLine>();
                beginningLines.Add(fromLine);
                // Lead-in: follow first outgoing lines from fromLine's end until a graph node is
                // reached; null on a dead end or a repeated line.
                while (startPoint.NWPoint == null)
                {
                    if (startPoint.OutLines.Count > 0)
                    {
                        if (!(beginningLines.Contains(startPoint.OutLines[0])))
                        {
                            beginningLines.Add(startPoint.OutLines[0]);
                            startPoint = startPoint.OutLines[0].EndPoint;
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

                // If toLine is already on the lead-in, the route is the lead-in cut right after
                // it: lead-in A, B, C, D with toLine C removes one line and returns A, B, C.
                if (fromLine.ID != toLine.ID)
                {
                    int to = beginningLines.IndexOf(toLine);

                    if (to != -1)
                    {
                        beginningLines.RemoveRange(to + 1, beginningLines.Count - 1 - to);
                        return beginningLines;
                    }
                }

                // Tries every network line passing toLine and keeps the cheapest full route; the
                // running best also prunes later candidates.
                double totalCostThreshold = double.MaxValue;
                foreach (var item in toLine.NWLines)
                {
                    double tempTotalCost = 0;

                    // The candidate's start point, a graph node, is where the matrix walk from the
                    // lead-in's end node must arrive.
                    TransportPoint targetPoint = item.RailLines[0].StartPoint;
                    List<TransportLine> lines = new List<TransportLine>();

                    int from = (int)targetPoint.NWPoint.ID;
                    int currentTo = from;
                    int to = (int)startPoint.NWPoint.ID;

                    // Walks row to of the predecessor matrix backward from the candidate start,
                    // appending each hop's RailLinesReverse; the list is reversed afterwards so it
                    // runs from the lead-in end toward the candidate start.
                    from = _refNode[to * _nodeCount + from];
                    // The walk stops at -1, at a hop with no line, or once the partial cost
                    // exceeds the best so far.
                    while (from != -1)
                    {
                        var minimumNWLine = FindBestNWLine((uint)from, (uint)currentTo);
                        if (minimumNWLine == null) break;

                        tempTotalCost += minimumNWLine.TotalCost;
                        if (tempTotalCost > totalCostThreshold) break;

                        lines.AddRange(minimumNWLine.RailLinesReverse);
                        currentTo = from;
                        from = _refNode[to * _nodeCount + from];
                    }
                    lines.Reverse();

                    // Candidates that were pruned, that don't join the lead-in's end, or that
                    // don't arrive at the candidate start are discarded.
                    if (tempTotalCost > totalCostThreshold) continue;
                    if (lines.Count > 0)
                        if (beginningLines.Last().EndPoint.ID != lines.First().StartPoint.ID)
                            continue;
                    if (lines.Count > 0)
                        if (lines.Last().EndPoint.ID != targetPoint.ID)
                            continue;
                    // An empty walk is valid only when the lead-in already ends at the candidate
                    // start.
                    if (lines.Count == 0)
                        if (beginningLines.Last().EndPoint.ID != targetPoint.ID)
                            continue;

                    // Finishes inside the candidate line up to and including toLine, adding those
                    // rail lines' GetCost to the hop TotalCosts.
                    var lastLines = new List<TransportLine>();
                    foreach (TransportLine part in item.RailLines)
                    {
                        lastLines.Add(part);

                        if (part.ID == toLine.ID)
                        {
                            break;
                        }
                    }
                    tempTotalCost += lastLines.Sum(x => x.GetCost());

                    if (tempTotalCost > totalCostThreshold) continue;
                    lines.AddRange(lastLines);
                    // Only a strictly greater cost is rejected, so candidates totalling 40 then 35
                    // keep the 35 route, and a later 35 replaces it again.
                    totalCostThreshold = tempTotalCost;
                    routeList = lines;
                }

                if (routeList == null) return null;

                // If no candidate survived, routeList is still the empty list and the result is
                // just the lead-in.
                routeList.InsertRange(0, beginningLines);
            }
            else
            {
                // One graph node or none: follow the first TransportLine among each line's
                // OutLinkNodes until toLine is reached.
                routeList.Add(fromLine);

                TransportLine line = fromLine;
                while (line.ID != toLine.ID)
                {
                    line = line.OutLinkNodes.Find(x => x is TransportLine) as TransportLine;
                    routeList.Add(line);
                }
            }
            return routeList;
        }
    }
}

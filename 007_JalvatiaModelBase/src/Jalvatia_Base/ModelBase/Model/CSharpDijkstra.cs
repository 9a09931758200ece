/*
 * Computes shortest paths between every pair of TXNode objects by running Dijkstra once from each
 * node in parallel, then rebuilds routes from the stored results. The constructor builds a lookup
 * by ID and a predecessor table with one row per source: 0 for the source itself and -1 for every
 * other node. It then runs all searches at once. Each search fills its source's row in the
 * predecessor and cost tables, and GetRouteList walks that predecessor row backwards from the
 * target to rebuild the path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Logger;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Dijkstra 최단 경로 계산 클래스
    /// </summary>
    public class CSharpDijkstra
    {
        // 프로퍼티
        public List<TXNode> Nodes { get => _nodes; set => _nodes = value; }
        public Dictionary<uint, TXNode> DicNodes { get => _dicNode; set => _dicNode = value; }
        /// <summary>
        /// Keyed by source ID, then by target ID. The value is the ID of the node just before the
        /// target on the best path found, or -1 if no path was found.
        /// </summary>
        public ConcurrentDictionary<uint, Dictionary<uint, int>> RefNode { get => _refNode; set => _refNode = value; }
        /// <summary>
        /// Best path cost per source and target, filled by the searches. double.MaxValue marks a
        /// target that was never reached.
        /// </summary>
        public ConcurrentDictionary<uint, Dictionary<uint, double>> DicCost => _dicCost;
        public ConcurrentDictionary<uint, TXNode> NodesByID { get => _nodesByID; set => _nodesByID = value; }

        private List<TXNode> _nodes = new List<TXNode>(); // 노드 리스트
        private Dictionary<uint, TXNode> _dicNode = new Dictionary<uint, TXNode>(); // ID로 노드 찾기
        private ConcurrentDictionary<uint, Dictionary<uint, int>> _refNode = new ConcurrentDictionary<uint, Dictionary<uint, int>>(); // 이전 노드 참조
        private ConcurrentDictionary<uint, Dictionary<uint, double>> _dicCost = new ConcurrentDictionary<uint, Dictionary<uint, double>>(); // 비용 딕셔너리
        private ConcurrentDictionary<uint, TXNode> _nodesByID = new ConcurrentDictionary<uint, TXNode>(); // ID로 노드 찾기

        /// <summary>
        /// 생성자: 노드 리스트로 Dijkstra 객체 초기화
        /// </summary>
        /// <param name="nodes">노드 리스트</param>
        public CSharpDijkstra(List<TXNode> nodes)
        {
            // 노드 초기화 및 병렬 처리
            Parallel.For(0, nodes.Count, (i) =>
            {
                var node = nodes[i];
                // Each parallel iteration writes only the inner dictionary of its own node. Add
                // throws on a repeated key, so node IDs must be distinct.
                _refNode.TryAdd(node.ID, new Dictionary<uint, int>());
                _nodesByID.TryAdd(node.ID, node);

                for (int j = 0; j < nodes.Count; j++)
                {
                    var otherNode = nodes[j];
                    if (node.ID == otherNode.ID)
                    {
                        _refNode[node.ID].Add(otherNode.ID, 0);
                    }
                    else
                    {
                        _refNode[node.ID].Add(otherNode.ID, -1);
                    }
                }
            });

            // Must be assigned before RunDijkstra, which iterates Nodes.
            Nodes = nodes;
            RunDijkstra(); // Dijkstra 알고리즘 실행
        }

        /// <summary>
        /// Dijkstra 알고리즘 실행
        /// </summary>
        public void RunDijkstra()
        {
            try
            {
                var tempRefNode = _refNode;
                // Runs one search per source node. The tasks share the outer tables, but each task
                // writes only the rows keyed by its own source.
                Parallel.For(0, Nodes.Count, (index) =>
                    Dijkstra(Nodes[index], Nodes, ref tempRefNode));
                _refNode = tempRefNode;
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 단일 노드에서 시작하는 Dijkstra 알고리즘
        /// </summary>
        /// <param name="currentNode">시작 노드</param>
        /// <param name="nodes">전체 노드 리스트</param>
        /// <param name="refNode">이전 노드 참조</param>
        private void Dijkstra(TXNode currentNode, List<TXNode> nodes, ref ConcurrentDictionary<uint, Dictionary<uint, int>> refNode)
        {
            try
            {
                Dictionary<uint, double> costs = new Dictionary<uint, double>();
                // Entries are ordered by cost, then by ID. Entries with equal cost therefore stay
                // distinct, and a given (cost, node) pair can be found and removed again.
                SortedSet<Tuple<double, TXNode>> priority_queue = new SortedSet<Tuple<double, TXNode>>(
                    Comparer<Tuple<double, TXNode>>.Create((a, b) =>
                        a.Item1.CompareTo(b.Item1) == 0 ? a.Item2.ID.CompareTo(b.Item2.ID) : a.Item1.CompareTo(b.Item1)));

                // On a repeat run TryAdd keeps the existing row, and the loop below resets every
                // entry of it to MaxValue.
                _dicCost.TryAdd(currentNode.ID, new Dictionary<uint, double>());
                foreach (TXNode node in nodes)
                {
                    costs[node.ID] = double.MaxValue;
                    _dicCost[currentNode.ID][node.ID] = double.MaxValue;
                }

                costs[currentNode.ID] = 0;
                _dicCost[currentNode.ID][currentNode.ID] = 0;
                priority_queue.Add(new Tuple<double, TXNode>(0, currentNode));

                while (priority_queue.Count > 0)
                {
                    Tuple<double, TXNode> minItem = priority_queue.Min;
                    priority_queue.Remove(minItem);
                    TXNode current_vertex = minItem.Item2;
                    double distance = minItem.Item1;

                    // Skips an entry whose recorded cost has since been lowered.
                    if (distance > costs[current_vertex.ID])
                        continue;

                    var items = new List<Tuple<TXNode, double>>();
                    if (current_vertex is TransportPoint transportPoint)
                    {
                        // TransportPoint인 경우 처리
                        foreach (TransportLine line in transportPoint.OutLines)
                        {
                            items.Add(new Tuple<TXNode, double>(line.EndPoint, line.Cost));
                        }
                        // A two-way incoming line can also be travelled in reverse, at the same
                        // cost.
                        foreach (TransportLine line in transportPoint.InLines)
                        {
                            if (line.IsTwoWay)
                            {
                                items.Add(new Tuple<TXNode, double>(line.StartPoint, line.Cost));
                            }
                        }
                    }
                    else
                    {
                        // 일반 노드인 경우 처리
                        foreach (var outLinkNode in current_vertex.OutLinkNodes)
                        {
                            // Plain nodes count each link as 1, so their costs are hop counts.
                            items.Add(new Tuple<TXNode, double>(outLinkNode, 1));
                        }
                    }

                    foreach (var (adjacent, weight) in items)
                    {
                        // Neighbours that are not in the node list have no cost slot and are
                        // ignored.
                        if (!costs.ContainsKey(adjacent.ID)) continue;
                        double sumWeight = costs[current_vertex.ID] + weight;
                        if (!(sumWeight < costs[adjacent.ID])) continue;
                        // Removes the neighbour's old queue entry so that each node has at most
                        // one entry in the queue; this does nothing if the neighbour was never
                        // queued. Example: with A→B cost 2, B→C cost 3 and A→C cost 10, searching
                        // from A first sets C to 10 via A. Popping B then gives C a cost of 5, so
                        // (10, C) is removed, (5, C) is added and C's predecessor becomes B.
                        priority_queue.Remove(new Tuple<double, TXNode>(costs[adjacent.ID], adjacent));
                        costs[adjacent.ID] = sumWeight;
                        _dicCost[currentNode.ID][adjacent.ID] = sumWeight;
                        // Stored as int so that -1 can stand for "no predecessor". GetRouteList
                        // casts it back to uint.
                        refNode[currentNode.ID][adjacent.ID] = (int)current_vertex.ID;
                        priority_queue.Add(new Tuple<double, TXNode>(sumWeight, adjacent));
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 경로 리스트 추출
        /// </summary>
        /// <param name="from1">시작 노드</param>
        /// <param name="to1">종료 노드</param>
        /// <param name="cost">비용</param>
        /// <returns>경로 리스트</returns>
        public List<TXNode> GetRouteList(TXNode from1, TXNode to1, ref double cost)
        {
            try
            {
                var route = new List<TXNode>();

                if (!_refNode.ContainsKey(from1.ID))
                {
                    Console.WriteLine("Network에 From1 정보 없음");
                }
                else
                {
                    var refList = _refNode[from1.ID];
                    var node = to1;
                    route.Add(node);

                    // Follows predecessors from the target back to the source. In the example
                    // above this gives C, B, A, which is then reversed to A, B, C. If from1 equals
                    // to1, the route is just that node.
                    while (node.ID != from1.ID)
                    {
                        // For an unreachable target the walk stops here, leaving the route holding
                        // only to1.
                        if (!refList.ContainsKey(node.ID) || refList[node.ID] == -1)
                        {
                            Console.WriteLine("Network에 To 정보 없음");
                            break;
                        }
                        node = NodesByID[(uint)refList[node.ID]];
                        route.Add(node);
                    }

                    route.Reverse();
                }

                // MaxValue here means to1 was not reached. If from1 has no row, this lookup throws
                // and the catch returns null.
                cost = _dicCost[from1.ID][to1.ID];
                return route;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[CSharpDijkstra.FindPath] Error: " + ex.Message);
                return null;
            }
        }
    }
}

/*
 * Computes shortest routes across a set of transport nodes and answers route queries between two
 * of them. The constructor indexes nodes by ID and builds a fixed-width adjacency table from each
 * node's out-links and costs. It passes that table to a native parallel shortest-path routine,
 * which fills a flat predecessor matrix that GetRouteList walks backwards. A separate managed
 * path, SetNetworkLineStructure followed by RunDijkstra, fills the RefNode dictionary instead. For
 * JSON, node references are swapped for ID lists and later resolved through the model manager's
 * node table, so the two preprocessing calls must bracket serialization.
 */
using Logger;
using Newtonsoft.Json;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Every field is serialized except those marked JsonIgnore, so node objects travel only as the
    /// ID lists built in PreprocessForSerialization.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class TXNetworkDijkstra
    {
        [JsonIgnore]
        private List<TXNode> _nodes = new List<TXNode>();
        /// <summary>
        /// Per source node ID, maps other node IDs to a predecessor ID; SetNetworkLineStructure
        /// seeds it with 0 for the node itself and -1 entries, and RunDijkstra then overwrites
        /// entries with predecessors.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, int>> _refNode = new Dictionary<uint, Dictionary<uint, int>>();
        /// <summary>
        /// Per node ID, the chain of IDs reached by following single out-links; only the first
        /// chain recorded for an ID is kept.
        /// </summary>
        private Dictionary<uint, List<uint>> _networkLine = new Dictionary<uint, List<uint>>();

        [JsonIgnore]
        private Dictionary<uint, TXNode> nodesByID = new Dictionary<uint, TXNode>();
        /// <summary>
        /// Translate between simulation node IDs and the zero-based positions used by the native
        /// routine; both are rebuilt on every initCostGraph call, in the order of Nodes.
        /// </summary>
        private Dictionary<uint, uint> DijkstraIDBySimID = new Dictionary<uint, uint>();
        private Dictionary<uint, uint> SimIDByDijkstraID = new Dictionary<uint, uint>();

        /// <summary>
        /// Hold node IDs in place of _nodes and nodesByID between serialization and
        /// deserialization.
        /// </summary>
        private List<uint> _nodes4Serial;
        private List<uint> _nodesByID4Serial;

        /// <summary>
        /// 해당 NODE의 네트워크 라인
        /// </summary>
        private Dictionary<uint, List<uint>> NetworkLine
        {
            get { return _networkLine; }
            set { _networkLine = value; }
        }

        /// <summary>
        /// 해당 네트워크에 소속된 NODE
        /// </summary>
        public List<TXNode> Nodes
        {
            get { return _nodes; }
            set { _nodes = value; }
        }

        public Dictionary<uint, Dictionary<uint, int>> RefNode
        {
            get { return _refNode; }
            set { _refNode = value; }
        }

        public Dictionary<uint, TXNode> NodesByID
        {
            get { return nodesByID; }
            set { nodesByID = value; }
        }

        public TXNetworkDijkstra(List<TXNode> nodes)
        {
            foreach (TXNode node in nodes)
            {
                // Add throws on a duplicate ID, so every node in the list must have a distinct ID.
                NodesByID.Add(node.ID, node);
            }
            Nodes = nodes;
            // Routes are computed at once, so out-links and costs must already be set on the
            // nodes.
            RunDijkstraCPlus();
        }

        private uint GetDijkstraID(uint simID)
        {
            return DijkstraIDBySimID[simID];
        }

        /// <summary>
        /// Returns -1 when the index was never assigned.
        /// </summary>
        private int GetSimID(uint dijkstraID)
        {
            if (SimIDByDijkstraID.ContainsKey(dijkstraID))
            {
                return (int)SimIDByDijkstraID[dijkstraID];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 이중 포인터를 사용할 수 없으므로 CPP 넘길 때 볼 구조체리스트
        /// </summary>
        private CostGraph[] initCostGraph()
        {
            // Index i in the graph and in the result matrix is position i in Nodes; for example,
            // the third node gets index 2.
            DijkstraIDBySimID = new Dictionary<uint, uint>();
            SimIDByDijkstraID = new Dictionary<uint, uint>();
            CostGraph[] graph = new CostGraph[Nodes.Count];
            for (int i = 0; i < Nodes.Count; i++)
            {
                DijkstraIDBySimID.Add(Nodes[i].ID, (uint)i);
                SimIDByDijkstraID.Add((uint)i, Nodes[i].ID);
                graph[i].currentIndex = 0;
                // Each node's adjacency row has room for 50 out-links; a node with more makes the
                // write below throw, the catch logs it, and the graph is returned filled up to
                // that point.
                graph[i].data_list = new CostValue[50];
            }
            try
            {
                int outLinkMaxCount = 0;
                foreach (TXNode node in Nodes)
                {
                    if (DijkstraIDBySimID.ContainsKey(node.ID))
                    {
                        CostValue costValue = new CostValue();
                        if (outLinkMaxCount < node.OutLinkNodes.Count)
                        {
                            outLinkMaxCount = node.OutLinkNodes.Count;
                        }
                        foreach (TXNode linkNode in node.OutLinkNodes)
                        {
                            // Null links and links to nodes outside this network are skipped, so
                            // computed routes stay within the node set.
                            if ((linkNode != null) && DijkstraIDBySimID.ContainsKey(linkNode.ID))
                            {
                                costValue.id = (int)GetDijkstraID(linkNode.ID);
                                float cost = (float)node.GetCostForOutPath(linkNode);
                                // Negative costs are clamped to zero because shortest-path search
                                // assumes non-negative edge weights.
                                if (cost < 0) cost = 0;
                                costValue.cost = cost;
                                // currentIndex is both the next free slot and, after the loop, the
                                // number of out-links stored for the node.
                                int costValueIndex = graph[GetDijkstraID(node.ID)].currentIndex;
                                graph[GetDijkstraID(node.ID)].data_list[costValueIndex] = costValue;
                                graph[GetDijkstraID(node.ID)].currentIndex++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
            return graph;
        }

        public void RunDijkstraCPlus()
        {
            try
            {
                // Builds the index maps and adjacency table; the native call then fills
                // refNodeForCplus, a row-major nodeCount by nodeCount matrix whose entry
                // [source*nodeCount+target] is the predecessor index of target on the shortest
                // route from source.
                CostGraph[] graph = initCostGraph();
                int nodeCount = graph.Length;
                refNode = new int[nodeCount, nodeCount];
                refNodeForCplus = new int[nodeCount * nodeCount];
                // The last argument is the thread count handed to the native routine.
                exportCppParallelShortestPathQueue(refNodeForCplus, graph, nodeCount, 8);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }


        /// <summary>
        /// Dijkstra_Cpp.dll must be loadable at run time, and the cdecl convention must match the
        /// native export.
        /// </summary>
        [DllImport("Dijkstra_Cpp.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void exportCppParallelShortestPathQueue(int[] refNode, CostGraph[] graph, int nodeCount, int threadCount);

        int[,] refNode;
        int[] refNodeForCplus;

        /// <summary>
        /// 반드시 네트워크 구성이 완료된 노드만 bool 처리 및 refNode DIC 형태 네트워크 구성이 되어 있는 상태에서 다익스트라 수행할 수 있도록 함.
        /// </summary>
        /// <param name="nodes"></param>
        public void SetNetworkLineStructure(List<TXNode> nodes)
        {
            foreach (TXNode node in nodes)
            {
                // Adding throws if an ID repeats in the list or RefNode already holds it, so a
                // second call on the same nodes throws.
                RefNode.Add(node.ID, new Dictionary<uint, int>());
                NodesByID[node.ID] = node;
                foreach (TXNode rfNode in nodes)
                {
                    if (node.ID == rfNode.ID)
                    {
                        RefNode[node.ID].Add(rfNode.ID, 0);
                        continue;
                    }
                    List<uint> netPath = new List<uint>();

                    List<Tuple<uint, TXNode>> queue = new List<Tuple<uint, TXNode>>();
                    queue.Add(new Tuple<uint,TXNode>(rfNode.ID, rfNode));

                    // Follows the chain from rfNode through nodes with exactly one out-link and
                    // collects the IDs reached. It stops at a node with zero or several out-links,
                    // at a null link, or when an ID repeats; for example, A->B->C with C branching
                    // gives netPath [B, C] for rfNode A.
                    while (queue.Count != 0)
                    {
                        var curXNode = queue[0];
                        queue.Remove(curXNode);
                        
                        if (curXNode.Item2.OutLinkNodes.Count == 1)
                        {
                            var nextNode = curXNode.Item2.OutLinkNodes[0];
                            if (nextNode != null && !netPath.Contains(nextNode.ID))
                            {
                                netPath.Add(nextNode.ID);
                                queue.Add(new Tuple<uint, TXNode>(nextNode.ID, nextNode));
                            }
                        }
                    }
                    
                    // NetworkLine keeps the first chain found per rfNode. The statements below add
                    // a -1 entry to RefNode[node]: for rfNode when it has no chain, otherwise for
                    // the chain's last node unless that node is node itself or is already present;
                    // for chain [B, C] this sets RefNode[node][C] = -1.
                    if (!this.NetworkLine.ContainsKey(rfNode.ID))
                    {
                        this.NetworkLine.Add(rfNode.ID, netPath);
                    }
                    //각 노드에서 다른 노드로 a 가는 network에서 해당 라인 나열의 마지막 node를  network refnode에 넣음 다익스트라 때문에 위에 걸리면 0으로 들어감
                    if (netPath.Count == 0 && !this.RefNode[node.ID].ContainsKey(rfNode.ID))
                        this.RefNode[node.ID].Add(rfNode.ID, -1);
                    else if (netPath.Count != 0 &&
                        !this.RefNode[node.ID].ContainsKey(netPath.Last()) &&
                        netPath.Last() != node.ID)
                        this.RefNode[node.ID].Add(netPath.Last(), -1);
                    
                }
            }
            // Nodes is replaced, so later RunDijkstra and index lookups use this list.
            Nodes = nodes;
        }

        public void RunDijkstra()
        {
            try
            {
                // A property cannot be passed by ref, so the dictionary reference is copied to a
                // local; each parallel Dijkstra call writes its own source's row of this same
                // dictionary.
                var exRefNode = RefNode;
                // Runs one search per source node, in parallel.
                Parallel.For(0, Nodes.Count,
                    index => { Dijkstra(Nodes[(int)index], Nodes, ref exRefNode); }
                    );
                RefNode = exRefNode;
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Dijkstra 함수
        /// </summary>
        /// <param name="currentNode">Dijkstra 기준 Node</param>
        /// <param name="nodes">네트워크에 포함된 노드들</param>
        private void Dijkstra(TXNode currentNode, List<TXNode> nodes, ref Dictionary<uint, Dictionary<uint, int>> refNode)
        {
            try
            {
                // All distances start at double.MaxValue, so a node counts as unreached until
                // relaxed; only listed nodes are tracked, and links to other nodes are skipped
                // below.
                Dictionary<uint, double> minDistance = new Dictionary<uint, double>(); //해당 노드의 최소값이 갱신될때마다 갱신
                Dictionary<uint, bool> isPassed = new Dictionary<uint, bool>();
                for (int i = 0; i < nodes.Count; i++)
                {
                    minDistance.Add(nodes[i].ID, double.MaxValue);
                    isPassed.Add(nodes[i].ID, true);
                }
                minDistance[currentNode.ID] = 0;

                // The queue is a plain list scanned linearly for its smallest distance; entries
                // whose distance has since improved stay in it and are processed again.
                List<Tuple<double, TXNode>> queue = new List<Tuple<double, TXNode>>();
                queue.Add(new Tuple<double, TXNode>(0, currentNode));

                while (queue.Count != 0)
                {
                    double min = double.MaxValue;
                    Tuple<double, TXNode> curXNode = null;
                    foreach (var item in queue)
                    {
                        if (min > item.Item1)
                        {
                            min = item.Item1;
                            curXNode = item;
                        }
                    }
                    queue.Remove(curXNode);
                    isPassed[curXNode.Item2.ID] = true;
                    for (int i = 0; i < curXNode.Item2.OutLinkNodes.Count; i++)
                    {
                        var nextNode = curXNode.Item2.OutLinkNodes[i];
                        if ((nextNode == null)) continue;
                        if (!minDistance.ContainsKey(nextNode.ID)) continue;
                        double cost = curXNode.Item2.GetCostForOutPath(nextNode);
                        if (minDistance[nextNode.ID] > minDistance[curXNode.Item2.ID] + cost)
                        {
                            minDistance[nextNode.ID] = minDistance[curXNode.Item2.ID] + cost;
                            // Records the predecessor's simulation ID, not its index; for example,
                            // reaching C via B from A stores RefNode[A][C] = B's ID. The indexer
                            // adds a missing target key, but the source row must already exist
                            // from SetNetworkLineStructure.
                            refNode[currentNode.ID][nextNode.ID] = (int)curXNode.Item2.ID;
                            queue.Add(new Tuple<double, TXNode>(minDistance[nextNode.ID], nextNode));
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
        /// Requires RunDijkstraCPlus to have filled refNodeForCplus with Nodes in the same order
        /// and count as now. Returns false, with an empty or partial path, when either end is
        /// unknown or a predecessor index maps to no node.
        /// </summary>
        public virtual bool GetRouteList(TXNode from1, TXNode to1, out List<TXNode> paths)
        {
            paths = new List<TXNode>();
            uint fromID = from1.ID;
            uint toID = to1.ID;
            if(!DijkstraIDBySimID.ContainsKey(fromID) ||!DijkstraIDBySimID.ContainsKey(toID))
            {
                Console.WriteLine("Network에 해당 노드의 DijkstraID 정보 없음");
                return false;

            }
            var i = DijkstraIDBySimID[fromID];
            var count = Nodes.Count;
            TXNode to = to1;
            paths.Add(to);
            // Walks predecessors back from the target to the source. With source index 0 and
            // target index 2, entry [0*count+2] = 1 gives the middle node, then entry [0*count+1]
            // = 0 gives the source, so paths is [to, mid, from] before the reverse.
            while (to.ID != fromID)
            {
                if(!DijkstraIDBySimID.ContainsKey(to.ID))
                {
                    Console.WriteLine("Network에 경로 추적 중 오류 발생");
                    return false;
                }
                var j = DijkstraIDBySimID[to.ID];
                // Row i belongs to the source and column j to the current node; a value with no
                // entry in the map, including a negative one after the uint cast, ends the walk
                // with false.
                var route = refNodeForCplus[i * count + j];
                if(!SimIDByDijkstraID.ContainsKey((uint)route))
                {
                    Console.WriteLine(string.Format("Network에 To 정보 없음  FROM:{0} TO:{1}", fromID , to.ID));
                    return false;
                }
                var simID = SimIDByDijkstraID[(uint)route];
                to = NodesByID[simID];
                paths.Add(to);
            }
            // Reversed so the list runs from source to target with both ends included; when from1
            // is to1, it holds just that node.
            paths.Reverse();
            return true;
        }

        /// <summary>
        /// 클래스 SimObj 사용 제거하여 직렬화 가능하도록 변경(참조 제거)
        /// </summary>
        public void PreprocessForSerialization()
        {
            // uint 타입으로 변경
            if (_nodes != null)
            {
                // Only IDs are kept, and the lists are nulled so the serializer never sees node
                // objects; routing needs Nodes again, so PreprocessForDeserialization must run
                // before the next query.
                _nodes4Serial = new List<uint>(_nodes.Count);
                foreach (var node in _nodes)
                {
                    _nodes4Serial.Add(node.ID);
                }
                _nodes = null;
            }
            if (nodesByID != null)
            {
                _nodesByID4Serial = new List<uint>(nodesByID.Count);
                foreach (var kvp in nodesByID.Values)
                {
                    _nodesByID4Serial.Add(kvp.ID);
                }
                nodesByID = null;
            }
        }

        /// <summary>
        /// uint 타입으로 변경되어 있는 reference를 instance로 변경
        /// </summary>
        public void PreprocessForDeserialization()
        {
            // uint 타입으로 변경된 참조를 인스턴스로 다시 할당함.
            if (_nodes4Serial != null)
            {
                _nodes = new List<TXNode>(_nodes4Serial.Count);
                foreach (var id in _nodes4Serial)
                {
                    // Each ID must exist in ModelManager.Instance.SimNodes and be a TXNode, or the
                    // lookup or the cast throws.
                    _nodes.Add((TXNode)ModelManager.Instance.SimNodes[id]);
                }
                _nodes4Serial = null;
            }
            if (_nodesByID4Serial != null)
            {
                nodesByID = new Dictionary<uint, TXNode>();
                foreach (var id in _nodesByID4Serial)
                {
                    // The dictionary is rebuilt from the stored IDs, so each key again equals its
                    // node's ID.
                    nodesByID[id] = (TXNode)ModelManager.Instance.SimNodes[id];
                }
                _nodesByID4Serial = null;
            }
        }
    }
}

/*
 * Defines a junction point that joins incoming and outgoing transport lines and stations, plus a
 * small struct pairing an arrive flag with a time. Connecting a point to a station, a line or
 * another point updates the node-level in/out lists. It then links every incoming line to the
 * downstream line or lines, so line-to-line adjacency follows the point. InLines and OutLines are
 * caches filtered from the node lists. References are replaced by IDs before serialization and
 * resolved through ModelManager after loading.
 */
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// An arrive flag with the time it applies to. Both fields are public and set by the
    /// constructor.
    /// </summary>
    public struct EvtData
    {
        public bool _isArrive;
        public Time _time;

        public EvtData(bool isArrive, Time time)
        {
            _isArrive = isArrive;
            _time = time;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TransportPoint : Station
    {
        /// <summary>
        /// Filtered views of the node lists that hold only TransportLine entries.
        /// </summary>
        [JsonIgnore]
        private List<TransportLine> _inLines = new List<TransportLine>();
        [JsonIgnore]
        private List<TransportLine> _outLines = new List<TransportLine>();
        [JsonIgnore]
        private NetworkPoint _nwPoint;

        /// <summary>
        /// IDs that stand in for the ignored references during serialization.
        /// </summary>
        private List<uint> _inLines4Serial;
        private List<uint> _outLines4Serial;
        private uint _nwPoint4Serial;

        /// <summary>
        /// Assigning a whole list rebuilds the InLines cache from its TransportLine entries.
        /// Calling Add or Remove on the returned list does not, so InLines can differ from InNodes
        /// after in-place edits.
        /// </summary>
        public List<SimNode> InNodes
        {
            get { return _inNodes; }
            set
            {
                _inNodes = value;
                _inLines = _inNodes.Where(x => x is TransportLine).ToList().ConvertAll(x => (TransportLine)x);
            }
        }

        /// <summary>
        /// The same rule applies to OutNodes and the OutLines cache.
        /// </summary>
        public List<SimNode> OutNodes
        {
            get { return _outNodes; }
            set
            {
                _outNodes = value;
                _outLines = _outNodes.Where(x => x is TransportLine).ToList().ConvertAll(x => (TransportLine)x);
            }
        }

        public List<TransportLine> InLines { get { return _inLines; } }

        public List<TransportLine> OutLines { get { return _outLines; } }

        [Browsable(false)]
        public NetworkPoint NWPoint
        {
            get { return _nwPoint; }
            set { _nwPoint = value; }
        }

        public TransportPoint() { }

        public TransportPoint(string name)
            : base(name) { }

        public TransportPoint(uint id, string name)
            : base(id, name) { }

        /// <summary>
        /// Width, depth and height become the point's Size vector in that order.
        /// </summary>
        public TransportPoint(string name, int width, int depth, int height)
            : base(name)
        {
            Size = new PVector3(width, depth, height);
        }

        public TransportPoint(string name, double x, double y, double z)
            : base(name)
        {
            PosVec3 = new PVector3(x, y, z);
        }

        /// <summary>
        /// The type tests run in order, so the TXNode branch only sees nodes that are not
        /// LineStations. Nodes of other types are ignored.
        /// </summary>
        public override void ConnectNode(SimNode toNode)
        {
            if (toNode is LineStation)
            {
                LineStation toStation = toNode as LineStation;

                if (OutNodes.Contains(toStation) == false)
                    OutNodes.Add(toStation);
                if (toStation.InNodes.Contains(this) == false)
                    toStation.InNodes.Add(this);

                // Each incoming TransportLine is linked to the station's line, so that line can be
                // reached from every line entering this point.
                TXNode toLine = toStation.Line;

                foreach (SimNode node in this.InNodes)
                {
                    if (node is TransportLine)
                    {
                        TransportLine fromLine = node as TransportLine;
                        fromLine.AddOutLinkNode(toLine);
                        toLine.AddInLinkNode(fromLine);
                    }
                }
            }
            else if (toNode is TXNode)
            {
                // Only this point's OutNodes changes here. The target line's own node lists are
                // not touched.
                if (OutNodes.Contains(toNode) == false)
                    OutNodes.Add(toNode);

                TXNode toLine = toNode as TXNode;

                foreach (var node in this.InNodes)
                {
                    // Skips the target itself, so a line that both enters and leaves this point is
                    // not linked to itself.
                    if (node is TransportLine && toLine != node)
                    {
                        TransportLine fromLine = node as TransportLine;

                        fromLine.AddOutLinkNode(toLine);
                        toLine.AddInLinkNode(fromLine);
                    }
                }
            }
            else if (toNode is TransportPoint)
            {
                TransportPoint toPoint = toNode as TransportPoint;

                if (OutNodes.Contains(toNode) == false)
                    OutNodes.Add(toNode);
                if (toPoint.InNodes.Contains(this) == false)
                    toPoint.InNodes.Add(this);

                // Links every incoming line of this point to every outgoing line of the target
                // point. For example, 2 incoming and 3 outgoing lines give 6 line links.
                foreach (SimNode fromNode in InNodes)
                {
                    if (fromNode is TransportLine)
                    {
                        TransportLine fromLine = fromNode as TransportLine;
                        foreach (SimNode toNode2 in toPoint.OutNodes)
                        {
                            if (toNode2 is TransportLine)
                            {
                                TransportLine toLine = toNode2 as TransportLine;
                                fromLine.AddOutLinkNode(toLine);
                                toLine.AddInLinkNode(fromLine);
                            }
                        }
                    }
                }
            }
        }
        public override void UnconnectNode(SimNode toNode)
        {
            if (toNode is LineStation)
            {
                LineStation toStation = toNode as LineStation;

                OutNodes.Remove(toStation);
                toStation.InNodes.Remove(this);

                TXNode toLine = toStation.Line;

                foreach (var node in InNodes)
                {
                    if (node is TransportLine)
                    {
                        TransportLine fromLine = node as TransportLine;

                        fromLine.RemoveOutLinkNode(toLine);
                        toLine.RemoveInLinkNode(fromLine);
                    }
                }
            }
            else if (toNode is TXNode)
            {
                if (OutNodes.Contains(toNode))
                    OutNodes.Remove(toNode);

                // Only this branch edits the OutLines cache directly, because the OutNodes.Remove
                // above does not refresh it.
                if (toNode is TransportLine)
                {
                    TransportLine tmpLine = toNode as TransportLine;

                    //disconnect - to line
                    OutLines.Remove(tmpLine);
                }

                TXNode toLine = toNode as TXNode;

                foreach (var node in this.InNodes)
                {
                    if (node is TransportLine)
                    {
                        TransportLine fromLine = node as TransportLine;

                        fromLine.RemoveOutLinkNode(toLine);
                        toLine.RemoveInLinkNode(fromLine);
                    }
                }
            }
            else if (toNode is TransportPoint)
            {
                TransportPoint toPoint = toNode as TransportPoint;

                OutNodes.Remove(toNode);
                toPoint.InNodes.Remove(this);

                // Undoes the full set of in-to-out line links that ConnectNode makes for this pair
                // of points.
                foreach (var node in InNodes)
                {
                    if (node is TransportLine)
                    {
                        TransportLine fromLine = node as TransportLine;
                        foreach (var node2 in toPoint.OutNodes)
                        {
                            if (node2 is TransportLine)
                            {
                                TransportLine toLine = node2 as TransportLine;
                                fromLine.RemoveOutLinkNode(toLine);
                                toLine.RemoveInLinkNode(fromLine);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Drops an incoming line whose start point has no incoming lines and exactly one outgoing
        /// line. It also drops an outgoing line whose end point has exactly one incoming line and
        /// no outgoing lines. After a removal, i-- makes the loop revisit the same index, which now
        /// holds the next element. For example, removing index 1 of [a,b,c] leaves c at index 1 to
        /// be checked.
        /// </summary>
        public override void Clear()
        {
            for (int i = 0; i < InLines.Count; i++)
            {
                if (InLines[i].StartPoint.InLines.Count == 0 && InLines[i].StartPoint.OutLines.Count == 1)
                    InLines.Remove(InLines[i--]);
            }
            for (int i = 0; i < OutLines.Count; i++)
            {
                if (OutLines[i].EndPoint.InLines.Count == 1 && OutLines[i].EndPoint.OutLines.Count == 0)
                    OutLines.Remove(OutLines[i--]);
            }

            base.Clear();
        }

        /// <summary>
        /// Reports one LINK entry when the point has neither incoming nor outgoing lines, and
        /// returns an empty list otherwise. Parent and floor names fall back to empty strings when
        /// absent.
        /// </summary>
        public override List<SimNodeIntegrityLog> CheckIntegrity()
        {
            List<SimNodeIntegrityLog> integrityLogs = new List<SimNodeIntegrityLog>();

            if (_inLines.Count == 0 && _outLines.Count == 0)
            {
                integrityLogs.Add(new SimNodeIntegrityLog() { ErrorType = IntegrityErrors.Type.LINK.ToString(), ID = ID, Name = Name, LogDetail = IntegrityErrors.Details[IntegrityErrors.Type.LINK.ToString()], ParentNodeName = ParentNode != null ? ParentNode.Name : string.Empty, NodeType = GetType().Name, FloorName = Floor != null ? Floor.Name : string.Empty });
            }

            return integrityLogs;
        }

        /// <summary>
        /// Replaces the line lists and the network point with IDs and nulls the references.
        /// InLines, OutLines and NWPoint therefore return null until deserialization preprocessing
        /// runs. A null network point leaves its ID field unchanged.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            if (_inLines != null)
            {
                _inLines4Serial = new List<uint>();
                foreach (var line in _inLines)
                {
                    _inLines4Serial.Add(line.ID);
                }
                _inLines = null;
            }
            if (_outLines != null)
            {
                _outLines4Serial = new List<uint>();
                foreach (var line in _outLines)
                {
                    _outLines4Serial.Add(line.ID);
                }
                _outLines = null;
            }
            if (_nwPoint != null)
            {
                _nwPoint4Serial = _nwPoint.ID;
                _nwPoint = null;
            }
        }
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            // Line IDs are resolved without a check, so an ID not in the node table makes the
            // indexer throw. The network point comes from a separate table and is set only when
            // its ID is present.
            if (_inLines4Serial != null)
            {
                _inLines = new List<TransportLine>();
                foreach (var line in _inLines4Serial)
                {
                    _inLines.Add((TransportLine)ModelManager.Instance.SimNodes[line]);
                }
                _inLines4Serial = null;
            }
            if (_outLines4Serial != null)
            {
                _outLines = new List<TransportLine>();
                foreach (var line in _outLines4Serial)
                {
                    _outLines.Add((TransportLine)ModelManager.Instance.SimNodes[line]);
                }
                _outLines4Serial = null;
            }
            if (ModelManager.Instance.NetworkPoints.ContainsKey(_nwPoint4Serial))
            {
                _nwPoint = ModelManager.Instance.NetworkPoints[_nwPoint4Serial];
            }
        }
    }
}

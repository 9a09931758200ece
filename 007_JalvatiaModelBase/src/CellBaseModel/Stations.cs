/*
 * Models a station placed at a distance along a transport line and wires it into the simulation
 * graph. Its position and heading come from its line's start point and direction, so the line must
 * be set before it is positioned. ConnectNode and UnconnectNode update the node-level in/out lists
 * and also the link lists between the underlying lines, so the line graph follows station
 * connections. Before saving, references to the line, UTB and side STBs are swapped for IDs, and
 * after loading they are resolved back through the ModelManager node table. The two preprocessing
 * calls must run in that order around serialization.
 */
using Simulation.Engine;
using Jalvatia.Geometry;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class LineStation : Station, ILineComponent
    {
        /// <summary>
        /// Runtime references. PreprocessForSerialization copies their IDs into the matching
        /// 4Serial fields, and PreprocessForDeserialization restores them.
        /// </summary>
        [JsonIgnore]
        private TransportLine _line;
        [JsonIgnore]
        private UTB _utb;
        /// <summary>
        /// Keyed by a double and kept in ascending key order by SortedDictionary. Adding a key that
        /// is already present throws.
        /// </summary>
        [JsonIgnore]
        private SortedDictionary<double, LeftSTB> _leftSTBs;
        [JsonIgnore]
        private SortedDictionary<double, RightSTB> _rightSTBs;
        /// <summary>
        /// Hold IDs in place of the ignored references above during serialization. The STB maps
        /// keep the same double keys.
        /// </summary>
        private uint _line4Serial;
        private uint _utb4Serial;
        private SortedDictionary<double, uint> _leftSTBs4Serial;
        private SortedDictionary<double, uint> _rightSTBs4Serial;

        /// <summary>
        /// Distance along the line from its start point. GetPosition scales the line's direction by
        /// this value.
        /// </summary>
        [Storable(true)]
        public override double Length { get; set; }
        [Storable(true)]
        public uint LineID { get; set; }

        /// <summary>
        /// Setting Line keeps LineID in step: it becomes the line's ID, or 0 when Line is set to
        /// null.
        /// </summary>
        public TransportLine Line { get { return _line; } set { _line = value; if (_line != null) LineID = _line.ID; else LineID = 0; } }
        public UTB UTB
        {
            get { return _utb; }
            set
            {
                _utb = value;
            }
        }
        public SortedDictionary<double, LeftSTB> LeftSTBs
        {
            get { return _leftSTBs; }
            set
            {
                _leftSTBs = value;
            }
        }
        public SortedDictionary<double, RightSTB> RightSTBs
        {
            get { return _rightSTBs; }
            set
            {
                _rightSTBs = value;
            }
        }

        /// <summary>
        /// Raises the inherited _loadLevel by 2 after the base parent setup has run.
        /// </summary>
        protected override void SetParentNode(CoupledModel coupledModel)
        {
            base.SetParentNode(coupledModel);
            _loadLevel += 2;
        }

        /// <summary>
        /// Line stays null here, so GetPosition and UpdateAnimationPos cannot be used until it is
        /// set. Every constructor starts with empty side-STB maps.
        /// </summary>
        public LineStation()
        {
            LeftSTBs = new SortedDictionary<double, LeftSTB>();
            RightSTBs = new SortedDictionary<double, RightSTB>();
        }

        public LineStation(string name, TransportLine line)
            : base(name)
        {
            Line = line;

            LeftSTBs = new SortedDictionary<double, LeftSTB>();
            RightSTBs = new SortedDictionary<double, RightSTB>();
        }
        public LineStation(string name, TransportLine line, double length)
            : base(name)
        {
            Line = line;
            Length = length;

            LeftSTBs = new SortedDictionary<double, LeftSTB>();
            RightSTBs = new SortedDictionary<double, RightSTB>();
        }

        /// <summary>
        /// Moves the station to its point on the line and turns it about Z by the angle from +Y to
        /// the line direction. For example, a line along +Y gives angle 0. A NaN angle is replaced
        /// by 0 so the rotation stays defined.
        /// </summary>
        public override void UpdateAnimationPos()
        {
            PosVec3 = GetPosition();

            PVector3 lineVec = new PVector3(Line.Direction.X, Line.Direction.Y, Line.Direction.Z);

            double angle = PVector3.AngleRadian(new PVector3(0, 1, 0), lineVec, PVector3.Coordinate.Z);
            if (Double.IsNaN(angle))
                angle = 0;
            SetRotate(angle, PVector3.UnitZ);
        }

        /// <summary>
        /// Detaches from the line and the parent first, then runs the base cleanup.
        /// </summary>
        public override void Clear()
        {
            if (Line != null)
                Line.RemoveStation(this);
            if (ParentNode != null)
                ParentNode.RemoveChildNode(this);

            base.Clear();
        }
        /// <summary>
        /// Start point plus direction times Length. For example, start (0,0,0), direction (1,0,0)
        /// and Length 5 give (5,0,0). A direction longer than one unit stretches the offset by its
        /// magnitude.
        /// </summary>
        public virtual PVector3 GetPosition()
        {
            return Line.StartPoint.PosVec3 + (Line.Direction) * Length;
        }
        /// <summary>
        /// Only stores the event calendar and does not call the base implementation.
        /// </summary>
        public override void InitializeNode(EventCalendar evtCal)
        {
            EvtCalendar = evtCal;
        }


        public override void InternalFunction(Time simTime, SimPort port)
        {
            base.InternalFunction(simTime, port);
        }
        public override void ExternalFunction(Time simTime, Simulation.Engine.SimPort port)
        {
            base.ExternalFunction(simTime, port);
        }

        /// <summary>
        /// The type tests run in order, so a node matching TXNode is handled by the first branch
        /// even if it also matches a later one. Nodes of any other type are ignored.
        /// </summary>
        public override void ConnectNode(SimNode toNode)
        {
            if (toNode is TXNode)
            {
                LineStation fromStn = this;

                // Only this station's OutNodes is updated here. Unlike the other two branches, the
                // target's InNodes is left untouched.
                if (fromStn.OutNodes.Contains(toNode) == false)
                    fromStn.OutNodes.Add(toNode);

                TXNode fromLine = fromStn.Line;
                TXNode toLine = toNode as TXNode;
                // Lines are linked only when both exist. A station without a line still gets the
                // node-level link.
                if (fromLine != null && toLine != null)
                {
                    fromLine.AddOutLinkNode(toLine);
                    toLine.AddInLinkNode(fromLine);
                }
            }
            else if (toNode is LineStation)
            {
                LineStation fromStn = this;
                LineStation toStn = toNode as LineStation;

                //this stn -> to stn
                if (fromStn.OutNodes.Contains(toStn) == false)
                    fromStn.OutNodes.Add(toStn);
                if (toStn.InNodes.Contains(fromStn) == false)
                    toStn.InNodes.Add(fromStn);

                TXNode fromLine = fromStn.Line;
                TXNode toLine = toStn.Line;
                if (fromLine != null && toLine != null)
                {
                    fromLine.AddOutLinkNode(toLine);
                    toLine.AddInLinkNode(fromLine);
                }
            }
            else if (toNode is TransportPoint)
            {
                LineStation fromLine = this;
                TransportPoint toPoint = toNode as TransportPoint;

                if (fromLine.OutNodes.Contains(toNode) == false)
                    fromLine.OutNodes.Add(toNode);
                if (toPoint.InNodes.Contains(fromLine) == false)
                    toPoint.InNodes.Add(fromLine);

                // Links this station's line to every TransportLine currently leaving the point.
                // For example, a point with two outgoing lines gives two line links. Lines added
                // to the point later are not linked by this call.
                TXNode tmpLine = fromLine.Line;

                foreach (SimNode node in toPoint.OutNodes)
                {
                    if (node is TransportLine)
                    {
                        TransportLine line = node as TransportLine;

                        if (tmpLine != null && line != null)
                        {
                            tmpLine.AddOutLinkNode(line);
                            line.AddInLinkNode(tmpLine);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors ConnectNode branch by branch. List.Remove does nothing when the node is absent,
        /// so repeated calls leave the node lists unchanged.
        /// </summary>
        public override void UnconnectNode(SimNode toNode)
        {
            if (toNode is TXNode)
            {
                LineStation fromStn = this;

                fromStn.OutNodes.Remove(toNode);

                //remove network line from a fromNode
                TXNode fromLine = fromStn.Line;
                TXNode toLine = toNode as TXNode;
                if (fromLine != null && toLine != null)
                {
                    fromLine.RemoveOutLinkNode(toLine);
                    toLine.RemoveInLinkNode(fromLine);
                }
            }
            else if (toNode is LineStation)
            {
                LineStation fromStn = this;
                LineStation toStn = toNode as LineStation;

                fromStn.OutNodes.Remove(toStn);
                toStn.InNodes.Remove(fromStn);

                //remove network line from a fromNode
                TXNode fromLine = fromStn.Line;
                TXNode toLine = toStn.Line;
                if (fromLine != null && toLine != null)
                {
                    fromLine.RemoveOutLinkNode(toLine);
                    toLine.RemoveInLinkNode(fromLine);
                }
            }
            else if (toNode is TransportPoint)
            {
                LineStation fromStation = this;
                TransportPoint toPoint = toNode as TransportPoint;

                fromStation.OutNodes.Remove(toPoint);
                toPoint.InNodes.Remove(fromStation);

                TXNode fromLine = fromStation.Line;

                foreach (SimNode node in toPoint.OutNodes)
                {
                    if (node is TransportLine)
                    {
                        TransportLine toLine = node as TransportLine;

                        if (fromLine != null && toLine != null)
                        {
                            fromLine.RemoveOutLinkNode(toLine);
                            toLine.RemoveInLinkNode(fromLine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The STB maps are set to null after conversion, so LeftSTBs and RightSTBs return null
        /// until PreprocessForDeserialization rebuilds them. The line and UTB references stay in
        /// place. When the line or UTB is null, its ID field keeps its previous value.
        /// </summary>
        public override void PreprocessForSerialization()
        {
            base.PreprocessForSerialization();

            if (_line != null)
            {
                _line4Serial = _line.ID;
            }
            if (_utb != null)
            {
                _utb4Serial = _utb.ID;
            }
            if (_leftSTBs != null)
            {
                _leftSTBs4Serial = new SortedDictionary<double, uint>();
                foreach (var item in _leftSTBs)
                {
                    _leftSTBs4Serial.Add(item.Key, item.Value.ID);
                }
                _leftSTBs = null;
            }
            if (_rightSTBs != null)
            {
                _rightSTBs4Serial = new SortedDictionary<double, uint>();
                foreach (var item in _rightSTBs)
                {
                    _rightSTBs4Serial.Add(item.Key, item.Value.ID);
                }
                _rightSTBs = null;
            }
        }
        public override void PreprocessForDeserialization()
        {
            base.PreprocessForDeserialization();

            // The line and UTB are restored only if their ID is in the node table. Otherwise the
            // field keeps its current value.
            if (ModelManager.Instance.SimNodes.ContainsKey(_line4Serial))
            {
                _line = (TransportLine)ModelManager.Instance.SimNodes[_line4Serial];
            }
            if (ModelManager.Instance.SimNodes.ContainsKey(_utb4Serial))
            {
                _utb = (UTB)ModelManager.Instance.SimNodes[_utb4Serial];
            }
            // STB entries are looked up without a check. An ID missing from the table makes the
            // indexer throw, and a node of another type makes the cast throw.
            if (_leftSTBs4Serial != null)
            {
                _leftSTBs = new SortedDictionary<double, LeftSTB>();
                foreach (var item in _leftSTBs4Serial)
                {
                    _leftSTBs.Add(item.Key, (LeftSTB)ModelManager.Instance.SimNodes[item.Value]);
                }
                _leftSTBs4Serial = null;
            }
            if (_rightSTBs4Serial != null)
            {
                _rightSTBs = new SortedDictionary<double, RightSTB>();
                foreach (var item in _rightSTBs4Serial)
                {
                    _rightSTBs.Add(item.Key, (RightSTB)ModelManager.Instance.SimNodes[item.Value]);
                }
                _rightSTBs4Serial = null;
            }
        }
    }
}

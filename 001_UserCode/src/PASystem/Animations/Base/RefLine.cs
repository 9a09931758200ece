/*
 * Models a directed path segment between two RefPoint nodes, holding its routing settings (disable
 * flag, two-way flag, path weight, length, speed limit) and the stations placed on it. Links are
 * kept on both ends: the start point lists the line in its ToLine and the end point in its
 * FromLine. SetReverse, Delete, DeleteUndo_Connect and Copy each keep that pairing in step through
 * the shared nodeReferenceByID registry. Delete and DeleteUndo_Connect cascade to endpoints,
 * stations and the parent layer, and report affected nodes back to the caller through returnValues
 * or a list of restored IDs.
 */
using DevExpress.Utils.Extensions;
using Logger;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.ComponentModel;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefLine : NodeReference
    {
        protected uint _pathWeight = 0;
        protected bool _disable = false;
        /// <summary>
        /// Held in internal units; Distance converts through SettingList.Instance.UnitMaching on
        /// every read and write.
        /// </summary>
        protected double _distance = 0;
        protected bool _isTwoWay = false;
        /// <summary>
        /// Internal-unit value; the public SpeedLimit reads it back as 2000 / UnitMaching *
        /// TimeMatching, so the displayed default depends on those settings.
        /// </summary>
        protected double _speedLimit = 2000;
        /// <summary>
        /// ID of the start point; that point holds this line in its ToLine list.
        /// </summary>
        protected uint _fromPoint_ID;
        /// <summary>
        /// ID of the end point; that point holds this line in its FromLine list.
        /// </summary>
        protected uint _toPoint_ID;

        public uint FromPointID
        {
            get { return _fromPoint_ID; }
            set { _fromPoint_ID = value; }
        }

        public uint ToPointID
        {
            get { return _toPoint_ID; }
            set { _toPoint_ID = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("1.IsDisable")]
        [Description("Line disable setting")]
        public bool Disable { get => _disable; set => _disable = value; }

        [Category("1. Node Info")]
        [DisplayName("2.IsTwoWay")]
        [Description("Two-way setting")]
        public bool IsTwoWay { get => _isTwoWay; set => _isTwoWay = value; }

        [Category("1. Node Info")]
        [DisplayName("6.PathWeight")]
        [Description("Add this value to path calculation")]
        public uint PathWeight { get => _pathWeight; set => _pathWeight = value; }

        [Category("1. Node Info")]
        [DisplayName("7.Distance | ( millimeter )")]
        [Description("Line length")]
        public double Distance
        {
            // Example: with UnitMaching at 10, setting 500 stores 5000 and reading returns 500
            // again, so values round-trip through the conversion.
            get => _distance / SettingList.Instance.UnitMaching;
            set => _distance = value * SettingList.Instance.UnitMaching;
        }

        [Category("1. Node Info")]
        [DisplayName("8.SpeedLimit | mm/s")]
        [UnitVariable(true)]
        public double SpeedLimit
        {
            // Applies both the unit and time factors, inverse to the setter: with UnitMaching 10
            // and TimeMatching 1, setting 300 stores 3000 and reading gives back 300.
            get => _speedLimit / SettingList.Instance.UnitMaching * SettingList.Instance.TimeMatching;
            set => _speedLimit = value * SettingList.Instance.UnitMaching / SettingList.Instance.TimeMatching;
        }

        [StorableAttrubute(false)]
        private Vector3 _startPos;
        /// <summary>
        /// Copy sets this from the copied start point's position; EndPos is set the same way from
        /// the end point.
        /// </summary>
        public Vector3 StartPos
        {
            get { return _startPos; }
            set { _startPos = value; }
        }

        [StorableAttrubute(false)]
        private Vector3 _endPos;
        public Vector3 EndPos
        {
            get { return _endPos; }
            set { _endPos = value; }
        }
        /// <summary>
        /// Stations placed on this line; Delete, DeleteUndo_Connect and Copy each walk it to
        /// cascade to the stations.
        /// </summary>
        public List<RefStation> StationList { get => _stationList; set => _stationList = value; }

        protected List<RefStation> _stationList = new List<RefStation>();

        public RefLine()
        {
            // ParentID -1 marks no parent layer; the (uint) casts in Delete and DeleteUndo_Connect
            // turn it into uint.MaxValue for the registry lookup.
            ParentID = -1;
        }

        public RefLine(string name)
            : base(name)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Leaves ParentID as the base constructor sets it, unlike the other two constructors.
        /// </summary>
        public RefLine(uint id, string name)
            : base(id, name)
        {
        }

        /// <summary>
        /// Flips the line's direction: swaps the endpoint IDs, moves this line between the
        /// endpoints' FromLine and ToLine lists, and queues a ("Quaternion", rotation) entry for
        /// the new heading under this line's ID in returnData. Both points must be registered and
        /// be RefPoint; otherwise the exception is logged and swallowed, with the IDs already
        /// swapped.
        /// </summary>
        public void SetReverse(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, List<(string, object)>> returnData)
        {
            try
            {
                uint temp = _fromPoint_ID;
                uint temp2 = _toPoint_ID;

                _fromPoint_ID = temp2;
                _toPoint_ID = temp;

                // After the swap fromPoint is the old end point, which still lists this line as
                // incoming.
                RefPoint fromPoint = (RefPoint)nodeReferenceByID[_fromPoint_ID];
                RefPoint toPoint = (RefPoint)nodeReferenceByID[_toPoint_ID];

                // Only the first entry matching this ID is removed.
                for (int i = 0; i < fromPoint.FromLine.Count; i++)
                {
                    if (fromPoint.FromLine[i].ID == ID)
                    {
                        fromPoint.FromLine.RemoveAt(i);
                        break;
                    }
                }

                for (int i = 0; i < toPoint.ToLine.Count; i++)
                {
                    if (toPoint.ToLine[i].ID == ID)
                    {
                        toPoint.ToLine.RemoveAt(i);
                        break;
                    }
                }

                // Re-adding on the opposite lists makes the new start list the line as outgoing
                // and the new end list it as incoming.
                fromPoint.ToLine.Add(this);
                toPoint.FromLine.Add(this);

                Vector3 fromPointPos = fromPoint.Position;
                Vector3 toPointPos = toPoint.Position;

                Vector3 beginPos = new Vector3(fromPointPos.X, fromPointPos.Y, fromPointPos.Z);
                Vector3 lineDirVec = new Vector3(toPointPos.X, toPointPos.Y, toPointPos.Z) -
                                               beginPos;
                lineDirVec.Normalize();
                // Atan2(X, Y) measures the heading from the +Y axis toward +X: direction (0,1,0)
                // gives 0, direction (1,0,0) gives π/2.
                float lineAngle = MathF.Atan2(lineDirVec.X, lineDirVec.Y);

                // Rotates about Z by the negated heading, so a line pointing along +X gets -π/2.
                Quaternion quaternion = new Quaternion().SetFromAxisAngle(new Vector3(0, 0, 1), -lineAngle);
                (string, Quaternion) lineMotion = ("Quaternion", quaternion);
                // returnData may already hold entries for this ID, so the list is created only on
                // first use and appended to otherwise.
                if (!returnData.ContainsKey(base.ID))
                {
                    returnData[base.ID] = new List<(string, object)>();
                }

                returnData[base.ID].Add(lineMotion);
            }
            catch (Exception err)
            {
                ErrorLogger.SaveLog(err);
            }
        }
        /// <summary>
        /// Factory for endpoint objects; the base returns a plain RefPoint and derived line types
        /// can override it.
        /// </summary>
        public virtual RefPoint GetPoint()
        {
            return new RefPoint();
        }
        /// <summary>
        /// Factory for a fresh line; the base returns a plain RefLine.
        /// </summary>
        public virtual RefLine GetLine()
        {
            return new RefLine();
        }
        /// <summary>
        /// Reinstates a deleted line. It reattaches the line to its parent layer and endpoints,
        /// restoring any of those still held in lstDeleteNodes first, then restores its stations
        /// and registers itself. Returns the restored IDs in the order layer, start point, end
        /// point, stations, then this line.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            List<uint> lstUndoNodeIDs = new List<uint>();

            NodeReference fpoint;
            NodeReference tpoint;
            NodeReference layer;
            // A missing parent leaves layer null, which sends control to the deleted-nodes lookup.
            nodeReferenceByID.TryGetValue((uint)ParentID, out layer);
            if (layer != null)
            {
                layer.CoupledModels.Add(this);
            }
            else
            {
                // The parent was deleted too: it is restored recursively and its ID recorded so
                // the caller knows it came back.
                if (lstDeleteNodes.TryGetValue((uint)ParentID, out layer))
                {
                    layer.DeleteUndo_Connect(nodeReferenceByID, lstDeleteNodes);
                    lstUndoNodeIDs.Add(layer.ID);
                }
            }

            // Start point still live: this line only needs re-adding to its outgoing list.
            if (nodeReferenceByID.TryGetValue(_fromPoint_ID, out fpoint))
            {
                layer = null;
                var fromPoint = fpoint as RefPoint;
                nodeReferenceByID.TryGetValue((uint)fromPoint.ParentID, out layer);
                fromPoint.ToLine.Add(this);
            }
            else
            {
                // Start point was deleted alongside the line: it is restored first, then linked to
                // this line.
                if (lstDeleteNodes.TryGetValue(_fromPoint_ID, out fpoint))
                {
                    var fromPoint = fpoint as RefPoint;
                    fromPoint.DeleteUndo_Connect(nodeReferenceByID, lstDeleteNodes);
                    fromPoint.ToLine.Add(this);
                    lstUndoNodeIDs.Add(fromPoint.ID);
                }
            }

            // Mirror of the start-point branch, using FromLine because the end point lists this
            // line as incoming.
            if (nodeReferenceByID.TryGetValue(_toPoint_ID, out tpoint))
            {
                layer = null;
                var toPoint = tpoint as RefPoint;
                nodeReferenceByID.TryGetValue((uint)toPoint.ParentID, out layer);
                toPoint.FromLine.Add(this);
            }
            else
            {
                if (lstDeleteNodes.TryGetValue(_toPoint_ID, out tpoint))
                {
                    var toPoint = tpoint as RefPoint;
                    toPoint.DeleteUndo_Connect(nodeReferenceByID, lstDeleteNodes);
                    toPoint.FromLine.Add(this);
                    lstUndoNodeIDs.Add(toPoint.ID);
                }
            }

            foreach (var station in StationList)
            {
                station.DeleteUndo_Connect(nodeReferenceByID, lstDeleteNodes);
                // Duplicate entries in StationList yield a single ID in the result.
                if (!(lstUndoNodeIDs.Contains(station.ID)))
                    lstUndoNodeIDs.Add(station.ID);
            }

            lstUndoNodeIDs.Add(ID);
            // Dictionary.Add throws if this ID is already registered, so the line must be absent
            // from nodeReferenceByID when this runs.
            nodeReferenceByID.Add(ID, this);

            return lstUndoNodeIDs;
        }

        /// <summary>
        /// Removes the line after base.Delete by unlinking it from its parent layer and endpoints.
        /// Each endpoint left with no lines at all, and a parent layer left with no coupled models,
        /// is added to returnValues. Stations on the line that are not already being deleted are
        /// deleted through it.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);

            NodeReference fpoint;
            NodeReference tpoint;
            NodeReference layer;

            nodeReferenceByID.TryGetValue((uint)ParentID, out layer);
            if (layer != null)
            {
                // Find gives null when the line is not listed, and Remove(null) then leaves the
                // list unchanged.
                layer.CoupledModels.Remove(layer.CoupledModels.Find(x => (x.ID == ID)));
            }

            if (nodeReferenceByID.TryGetValue(_fromPoint_ID, out fpoint))
            {
                layer = null;
                var fromPoint = fpoint as RefPoint;
                nodeReferenceByID.TryGetValue((uint)fromPoint.ParentID, out layer);
                fromPoint.ToLine.Remove(fromPoint.ToLine.Find(x => (x.ID == ID)));

                // An endpoint with no incoming or outgoing lines is orphaned: it is detached from
                // the units that cover it and reported to the caller.
                if ((fromPoint.FromLine.Count == 0) && (fromPoint.ToLine.Count == 0))
                {
                    var AgvRailPoint = fromPoint as RefAgvRailPoint;
                    
                    if (AgvRailPoint != null)
                    {
                        #region "CheckOCU" 
                        // Each OCU drops this point; an OCU left with an empty POList is removed
                        // from the registry.
                        foreach (RefOCU ocu in AgvRailPoint.OCUList)
                        {
                            ocu.POList.Remove(AgvRailPoint);
                            if (ocu.POList.Count == 0)
                            {
                                nodeReferenceByID.Remove(ocu.ID);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region "Check ZCU"
                        // Checked only when the point is not an AGV rail point; ZCUs are handled
                        // the same way as the OCUs above.
                        var OhtRailPoint = fromPoint as RefOhtRailPoint;
                        if (OhtRailPoint != null)
                        {
                            foreach (RefZCU zcu in OhtRailPoint.ZCUList)
                            {
                                zcu.POList.Remove(OhtRailPoint);
                                if (zcu.POList.Count == 0)
                                {
                                    nodeReferenceByID.Remove(zcu.ID);
                                }
                            }
                        }
                        #endregion
                    }

                    // The Contains check keeps a point shared by several deleted lines from being
                    // reported twice.
                    if (!returnValues.Contains(fromPoint))
                    {
                        returnValues.Add(fromPoint);
                    }
                }
            }

            // Mirror of the start-point branch, using FromLine because the end point lists this
            // line as incoming.
            if (nodeReferenceByID.TryGetValue(_toPoint_ID, out tpoint))
            {
                layer = null;
                var toPoint = tpoint as RefPoint;
                nodeReferenceByID.TryGetValue((uint)toPoint.ParentID, out layer);
                toPoint.FromLine.Remove(toPoint.FromLine.Find(x => (x.ID == ID)));

                if ((toPoint.FromLine.Count == 0) && (toPoint.ToLine.Count == 0))
                {
                    var AgvRailPoint = toPoint as RefAgvRailPoint;

                    if (AgvRailPoint != null)
                    {
                        #region "CheckOCU" 
                        foreach (RefOCU ocu in AgvRailPoint.OCUList)
                        {
                            ocu.POList.Remove(AgvRailPoint);
                            if (ocu.POList.Count == 0)
                            {
                                nodeReferenceByID.Remove(ocu.ID);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        #region "Check ZCU"
                        var OhtRailPoint = toPoint as RefOhtRailPoint;
                        if (OhtRailPoint != null)
                        {
                            foreach (RefZCU zcu in OhtRailPoint.ZCUList)
                            {
                                zcu.POList.Remove(OhtRailPoint);
                                if (zcu.POList.Count == 0)
                                {
                                    nodeReferenceByID.Remove(zcu.ID);
                                }
                            }
                        }
                        #endregion
                    }

                    if (!returnValues.Contains(toPoint))
                    {
                        returnValues.Add(toPoint);
                    }
                }
            }


            //라인에 소속되어 있는 스테이션이 포함되어 있는지 없는지 확인
            if (StationList.Count > 0)
            {
                // Iterates a ToList snapshot of the non-null stations, so the loop is unaffected
                // if station.Delete changes StationList.
                foreach (var station in StationList.Where(model => model != null).Select(model => model).ToList())
                {
                    // Stations outside deleteNodeIDs are deleted here along with the line;
                    // stations the caller is already deleting only lose their entry in layer's
                    // CoupledModels.
                    if (!deleteNodeIDs.Contains(station.ID))
                    {
                        station.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
                    }
                    else
                    {
                        // layer is the parent looked up for the last endpoint found (end point,
                        // else start point) and may be null; the line's own parent applies only
                        // when neither endpoint is registered.
                        if (layer != null)
                        {
                            layer.CoupledModels.Remove(layer.CoupledModels.Find(x => (x.ID == station.ID)));
                        }
                    }
                }
            }



            //대상 지정
            if (layer != null && layer.CoupledModels.Count == 0)
            {
                // A layer with no coupled models left is reported to the caller along with the
                // orphaned points.
                returnValues.Add(layer);
            }


        }
        /// <summary>
        /// The line's position is not changed: its current Position is recorded once under this ID,
        /// an existing entry is kept, and false is returned.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!(returnValues.ContainsKey(ID)))
            {
                returnValues.Add(ID, Position);
            }
            return false;
            
        }
        /// <summary>
        /// Fills obj, which must be a RefLine supplied by the caller (a null or other type fails at
        /// the first assignment), with this line's settings. It then links obj to the copies of its
        /// endpoints and stations found in CopiedNodeByOriID.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference? obj = null)
        {
            RefLine line = obj as RefLine;
            // Copying through the public properties keeps the internal values: Distance divides by
            // UnitMaching and its setter multiplies back, and SpeedLimit works the same way.
            line.Distance = Distance;
            line.IsTwoWay = IsTwoWay;
            line.PathWeight = PathWeight;
            line.Disable = Disable;
            line.SpeedLimit = SpeedLimit;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, line);

            RefPoint point;
            // Endpoints not copied in the same operation are not linked; the new line's endpoint
            // IDs and positions stay as obj had them.
            if (CopiedNodeByOriID.ContainsKey(_fromPoint_ID))
            {
                point = (RefPoint)CopiedNodeByOriID[_fromPoint_ID];
                line.StartPos = point.Position;
                line.FromPointID = point.ID;
                point.ToLine.Add(line);
            }
            if (CopiedNodeByOriID.ContainsKey(_toPoint_ID))
            {
                point = (RefPoint)CopiedNodeByOriID[_toPoint_ID];
                line.EndPos = point.Position;
                line.ToPointID = point.ID;
                point.FromLine.Add(line);
            }
            RefStation station;
            foreach (RefStation childStation in StationList)
            {
                if (CopiedNodeByOriID.ContainsKey(childStation.ID))
                {
                    station = (RefStation)CopiedNodeByOriID[childStation.ID];
                    line.StationList.Add(station);
                    // Points the station at the new line's ID as it stands after base.Copy.
                    station.LineID = line.ID;
                }
            }
            return line;
        }
    }
}

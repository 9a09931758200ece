/*
 * Shuttle rail lines and the group nodes that own them, loaded from the database and edited as a
 * graph. A RefShuttleRailLine joins two RefShuttleRailPoint nodes: on load it registers itself in
 * the ToLine list of its from-point, the FromLine list of its to-point, and the CoupledModels of
 * its RefShuttleRailLines parent. The line loader skips a row whose endpoints are not in the
 * dictionary, and it attaches the line to a parent only if the parent is already there. Selection
 * moves up from a line to its group once every point of the group is selected. Copying a line also
 * copies its two endpoints and places them under a copied group.
 */
using DevExpress.Utils.Serializing.Helpers;
using Jalvatia.Database;
using Jalvatia.Database.Common;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using THREE;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// RefShuttleRailLine
    /// </summary>
    public class RefShuttleRailLine : RefLine
    {
        /// <summary>
        /// Marked with StorableAttrubute(false). The group class below uses level 1.
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 4;
        /// <summary>
        /// Loaded from the _isCrab column and carried over by Copy. This class does not read it
        /// otherwise.
        /// </summary>
        private bool _isCrab;

        public bool IsCrab 
        { 
            get 
            { 
                return _isCrab; 
            } 
            set 
            { 
                _isCrab = value; 
            } 
        }

        public RefShuttleRailLine() : base()
        {
            // Only the parameterless constructor sets two-way. LoadXml sets IsTwoWay itself for
            // lines it builds by name.
            _isTwoWay = true;
        }

        public RefShuttleRailLine(string blockName) : base(blockName)
        {
        }
        /// <summary>
        /// These overrides make point and line instances come back as their shuttle-rail types
        /// rather than the base types.
        /// </summary>
        public override RefPoint GetPoint()
        {
            return new RefShuttleRailPoint();
        }
        public override RefLine GetLine()
        {
            return new RefShuttleRailLine();
        }
        /// <summary>
        /// Each row becomes a line whose point, node and parent IDs are shifted by IndexFactor.
        /// Failures inside a row are caught per row, so one bad row does not stop the others.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            //  DB에서 조회
            System.Data.DataTable xmlTable = XmlDB.Instance.GetDataTablebyNodeName("ShuttleRailLine");

            foreach (System.Data.DataRow node in xmlTable.Rows)
            {
                try
                {
                    string nodeName = TryGetString(node, "_name", string.Empty);
                    uint fromPointID = TryGetUInt(node, "_fromPoint_ID", 0);
                    uint toPointID = TryGetUInt(node, "_toPoint_ID", 0);

                    uint nodeID = TryGetUInt(node, "_id", 0);
                    int parentId = TryGetInt(node, "_parentID", -1);

                    // The endpoint IDs are shifted the same way as the node ID, so a line still
                    // finds its points in the offset dictionary.
                    if (IndexFactor != 0)
                    {
                        fromPointID += IndexFactor;
                        toPointID += IndexFactor;
                        nodeID += IndexFactor;
                    }

                    // A row with a missing endpoint is dropped without any message.
                    if (NodeReferenceByID.TryGetValue(fromPointID, out var fromNode) == false)
                    {
                        continue;
                    }
                    if (NodeReferenceByID.TryGetValue(toPointID, out var toNode) == false)
                    {
                        continue;
                    }
                    RefShuttleRailLine line = new RefShuttleRailLine(nodeName);

                    line.FromPointID = fromNode.ID;
                    line.ToPointID = toNode.ID;
                    line.ObjectColor = TryGetColor(node);
                    if (parentId != -1)
                    {
                        line.ParentID = (int)(parentId + IndexFactor);
                    }
                    // When there is no parent, ParentID is -1, and casting it to uint gives
                    // uint.MaxValue. A line is attached only if some node really is stored under
                    // its parent's key.
                    if (NodeReferenceByID.ContainsKey((uint)line.ParentID))
                    {
                        NodeReferenceByID[(uint)line.ParentID].CoupledModels.Add(line);
                    }
                    // The next two casts throw if an endpoint is not a RefShuttleRailPoint, and
                    // the catch below reports the row.
                    line.Node_Layer = TryGetUInt(node, "Node_Layer", 1);
                    ((RefShuttleRailPoint)fromNode).ToLine.Add(line);
                    ((RefShuttleRailPoint)toNode).FromLine.Add(line);
                    line.SetName(nodeName);
                    line.SetID(nodeID);
                    // Start and end are copied from the endpoints. Position is their midpoint:
                    // points at (0,0,0) and (10,0,0) give (5,0,0) and a Distance of 10.
                    line.StartPos = fromNode.Position;
                    line.EndPos = toNode.Position;
                    line.Position = (fromNode.Position + toNode.Position) / 2;
                    line.IsTwoWay = true;
                    line.Distance = fromNode.Position.DistanceTo(toNode.Position);
                    line.IsCrab = TryGetBoolean(node, "_isCrab", false);
                    NodeReferenceByID.Add(line.ID, line);
                }
                catch (Exception)
                {
                    // The ID reported here is the raw column value, before the IndexFactor shift.
                    Console.WriteLine(typeof(RefShuttleRailLine).Name + " Load Error ID:" + Convert.ToUInt32(node["_id"]));
                }
            }
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            var LineModels = nodeReferenceByID.Values.ToList().FindAll(x => x is RefShuttleRailLine).ToList();
            LineModels = LineModels.FindAll(x => x.Node_Layer == this.Node_Layer);

            Vector3 pos1 = nodeReferenceByID[this.FromPointID].Position;
            Vector3 pos2 = nodeReferenceByID[this.ToPointID].Position;
            for (int i = 0; i < LineModels.Count; ++i)
            {
                if (LineModels[i].ID == this.ID)
                    continue;

                RefShuttleRailLine lineRefObj = (RefShuttleRailLine)LineModels[i];

                Vector3 RefObjPos1 = nodeReferenceByID[lineRefObj.FromPointID].Position;
                Vector3 RefObjPos2 = nodeReferenceByID[lineRefObj.ToPointID].Position;
            }
        }

        /// <summary>
        /// Decides which node a click on this line selects: the line, its group, or nothing.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            var additional = new List<uint>();

            // Lines are never marked as movable on selection, whatever the caller passes in.
            isMove = false;

            // A lone selection always selects the line itself and returns its ID as additional.
            if (selectIDs.Count == 1)
            {
                additional.Add(ID);

                return (this, additional, isMove);
            }

            // If the group is already selected, returning null means the line adds nothing of its
            // own.
            if (selectIDs.Contains((uint)this.ParentID))
            {
                return (null, additional, isMove);
            }

            nodeReferenceByID.TryGetValue((uint)this.ParentID, out NodeReference parent);

            if (parent is RefShuttleRailLines ReferenceLine)
            {
                var lineChildrenIds = ReferenceLine.CoupledModels.Where(model => model is RefShuttleRailPoint).Select(model => model.ID).ToList();

                // The group takes over only when it has at least one point and all of those points
                // are in selectIDs. For example, a group with points 10 and 11 and selectIDs {10,
                // 11, 42} adds the group's ID to the caller's list and returns the group.
                if (selectIDs.Contains(parent.ID) == false && lineChildrenIds.Any() == true && lineChildrenIds.All(id => selectIDs.Contains(id)))
                {
                    selectIDs.Add(parent.ID);

                    return (parent, additional, isMove);
                }
            }

            return (this, additional, isMove);
        }

        /// <summary>
        /// ParentID is set to the copied group before base.Copy runs, and then both endpoints are
        /// copied into the same group.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefShuttleRailLine();
            }
            RefShuttleRailLine newObj = (obj as RefShuttleRailLine);
            newObj.IsCrab = this.IsCrab;

            // The group is created or reused through CopiedNodeByOriID, so lines from one original
            // group share one copied group.
            RefShuttleRailLines copiedParent = CreateOrGetParent(nodeReferenceByID, CopiedNodeByOriID);
            newObj.ParentID = (int)copiedParent.ID;

            var ret = base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newObj) as RefShuttleRailLine;
            CopyPoint(this.FromPointID, nodeReferenceByID, CopiedNodeByOriID, pos, layerName, copiedParent);
            CopyPoint(this.ToPointID, nodeReferenceByID, CopiedNodeByOriID, pos, layerName, copiedParent);
            return ret;
        }

        /// <summary>
        /// Returns the copy of this line's group that was already made in this copy operation, or
        /// makes a new one.
        /// </summary>
        private RefShuttleRailLines CreateOrGetParent(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> copiedNodeByOriID)
        {
            // A line without a parent never matches here, so each such line gets its own new
            // group.
            if (this.ParentID != -1 && copiedNodeByOriID.TryGetValue((uint)this.ParentID, out var copiedParent))
            {
                return copiedParent as RefShuttleRailLines;
            }

            var newParent = new RefShuttleRailLines();

            // Recording the new group under the original parent ID lets sibling lines copied later
            // find it.
            copiedNodeByOriID[(uint)this.ParentID] = newParent;
            // TryAdd leaves any entry already under that ID in place instead of throwing.
            nodeReferenceByID.TryAdd(newParent.ID, newParent);

            return newParent;
        }

        /// <summary>
        /// The original point must be in the map, because the indexer throws on a missing ID. The
        /// result of Copy is cast to RefShuttleRailPoint and reparented to the copied group.
        /// </summary>
        private void CopyPoint(uint originalPointId, Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> copiedNodeByOriID, Vector3 deltaPos, uint layerName, RefShuttleRailLines copiedParent)
        {
            var originalPoint = nodeReferenceByID[originalPointId];
            var copiedPoint = originalPoint.Copy(ref nodeReferenceByID, copiedNodeByOriID, deltaPos, layerName, null) as RefShuttleRailPoint;
            copiedPoint.ParentID = (int)copiedParent.ID;
        }
    }

    /// <summary>
    /// The group node for shuttle rail lines. Its CoupledModels hold the lines that join it on load
    /// and the points that Select checks.
    /// </summary>
    public class RefShuttleRailLines : NodeReference
    {
        [StorableAttrubute(false)]
        public static int LoadLevel = 1;

        public RefShuttleRailLines() :base()
        {

        }

        public RefShuttleRailLines(string blockName) : base(blockName)
        {
        }


        /// <summary>
        /// Builds one group per ShuttleRailLines row, with node and parent IDs shifted by
        /// IndexFactor.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            //  DB에서 조회
            System.Data.DataTable xmlTable = XmlDB.Instance.GetDataTablebyNodeName("ShuttleRailLines");

            foreach (System.Data.DataRow node in xmlTable.Rows)
            {
                // Any error in a row, including a duplicate ID on Add, is swallowed, and that row
                // is skipped without any message.
                try
                {
                    string nodeName = TryGetString(node, "_name", string.Empty);

                    uint nodeID = TryGetUInt(node, "_id", 0);
                    int parentId = TryGetInt(node, "_parentID", -1);

                    if (IndexFactor != 0)
                    {
                        nodeID += IndexFactor;
                    }

                    // The block name is always "ShuttleRailLines". The row's own name is applied
                    // by SetName.
                    RefShuttleRailLines refObj = new RefShuttleRailLines("ShuttleRailLines");
                    refObj.SetID(nodeID);
                    refObj.SetName(nodeName);
                    refObj.Node_Layer = TryGetUInt(node, "Node_Layer", 1);
                    refObj.ObjectColor = TryGetColor(node);
                    refObj.Position = TryGetPosition(node, "Position", "0,0,0");
                    if (parentId != -1)
                    {
                        refObj.ParentID = (int)(parentId + IndexFactor);
                    }

                    NodeReferenceByID.Add(refObj.ID, refObj);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Restores the children first, then the group, and returns their IDs in that order. If an
        /// ID is already present, the error is logged and the IDs added up to that point are
        /// returned.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            List<uint> returnValue = new List<uint>();

            try
            {
                foreach (NodeReference item in CoupledModels)
                {
                    nodeReferenceByID.Add(item.ID, item);
                    returnValue.Add(item.ID);
                }

                nodeReferenceByID.Add(ID, this);
                returnValue.Add(ID);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Adds the group's children to returnValues after the base deletion has run.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            foreach (NodeReference model in CoupledModels)
            {
                returnValues.Add(model);
            }
        }


        /// <summary>
        /// Refuses purely vertical shifts. Otherwise it moves every child, records a MoveLink entry
        /// for each of their links, and moves the group last.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0)
            {
                return false;
            }

            foreach (NodeReference tmpModel in CoupledModels)
            {
                tmpModel.Position += changePos;

                foreach (RefLink fromLink in tmpModel.FromLinked)
                {
                    //기본 config의 FIX모드의 경우 자동으로 이동되는 Link에 대한 처리가 필요
                    var linkIds = (fromLink.FromNode.ID, fromLink.ToNode.ID);
                    var setValue = ("MoveLink", (object)linkIds);
                    if (!returnData.ContainsKey((fromLink).ID))
                    {
                        returnData[(fromLink).ID] = new List<(string methodName, object param)>();
                    }
                    returnData[(fromLink).ID].Add(setValue);
                }

                foreach (RefLink toLink in tmpModel.ToLinked)
                {
                    //기본 config의 FIX모드의 경우 자동으로 이동되는 Link에 대한 처리가 필요
                    var linkIds = (toLink.FromNode.ID, toLink.ToNode.ID);
                    var setValue = ("MoveLink", (object)linkIds);
                    if (!returnData.ContainsKey((toLink).ID))
                    {
                        returnData[(toLink).ID] = new List<(string methodName, object param)>();
                    }
                    returnData[(toLink).ID].Add(setValue);
                }
            }

            Position += changePos;

            return true;
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefShuttleRailLines();
            }
            RefShuttleRailLines newObj = (obj as RefShuttleRailLines);

            // Copies the group first, then each child with a null target, so each child's own Copy
            // override creates its copy.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newObj);
            for (int i = 0; i < this.CoupledModels.Count; i++)
            {
                this.CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, null);
            }

            return newObj;
        }
    }
}

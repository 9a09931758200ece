/*
 * Acts as a junction between conveyors, keeping FromLine for conveyors that end here and ToLine
 * for those that start here, and keeps their geometry in step with the point's position. Move
 * shifts the point, then for every attached conveyor recomputes length, midpoint and orientation
 * from both endpoint nodes. It reports these through returnValues and returnData and moves any
 * station bound to that conveyor to the new midpoint. Copy rewires already-copied conveyors to the
 * copied point. ApplyQuaternionToMesh supplies the rotation that lines a conveyor's +Y axis up
 * with its direction. LoadXml creates points from "ConveyorPoint" rows but fills neither list.
 */
namespace Jalvatia.Animation.User
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using Jalvatia.Animation;
    using Jalvatia.Database;
    using THREE;

    public class RefConveyorPoint : NodeReference
    {
        #region Fields(3)

        /// <summary>
        /// memory load level
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 3;

        /// <summary>
        /// Conveyors whose FromPoint_ID is this point; Copy sets their StartPos to this point's
        /// position.
        /// </summary>
        [Category("1. Node Info"), Description("InLine List")]
        public List<RefConveyor> ToLine = new List<RefConveyor>();

        /// <summary>
        /// Conveyors whose ToPoint_ID is this point; Copy sets their EndPos to this point's
        /// position.
        /// </summary>
        [Category("1. Node Info"), Description("OutLine List")]
        public List<RefConveyor> FromLine = new List<RefConveyor>();

        #endregion Fields

        #region Constructors(2)

        public RefConveyorPoint(string blockName)
            : base(blockName)
        {
            ;
        }

        public RefConveyorPoint()
        {
            ;
        }

        #endregion Constructors

        #region StaticMethods(1)

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // Each row becomes one point. A row that throws, including on a duplicate ID in Add,
            // is skipped.
            foreach (DataRow item in XmlDB.Instance.GetDataTablebyNodeName("ConveyorPoint").Rows)
            {
                try
                {
                    string Name = RefConveyorLines.TryGetString(item, "_name", string.Empty);
                    uint ParentID = RefConveyorLines.TryGetUInt(item, "_id", 0);
                    int pId = (int)RefConveyorLines.TryGetInt(item, "_parentID", -1);


                    // The row's _id gets the IndexFactor offset, so 1000 turns _id 5 into 1005.
                    if (IndexFactor != 0)
                    {
                        ParentID += IndexFactor;
                    }

                    RefConveyorPoint linePoint = new RefConveyorPoint(Name);

                    // A _parentID of -1 is never assigned, so ParentID keeps its default; any
                    // other value gets the same offset.
                    if (pId != -1)
                    {
                        linePoint.ParentID = pId + (int)IndexFactor;
                    }

                    linePoint.Position = TryGetPosition(item, "Position", "0,0,0");
                    linePoint.Node_Layer = TryGetUInt(item, "Node_Layer", 1);
                    linePoint.SetName(Name);

                    linePoint.SetID(ParentID);
                    NodeReferenceByID.Add(linePoint.ID, linePoint);
                }
                catch { }
            }
        }

        #endregion StaticMethods

        #region Methods(8)

        // Public Methods (6) 

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            if (this.ToLine.Count == 0)
            {
                return;
            }

            if (this.FromLine.Count == 0)
            {
                return;
            }

            return;
        }

        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            // Only this point's ID is returned. Unlike the group and station versions, nothing is
            // put back into the dictionary here.
            List<uint> values = new List<uint>();

            values.Add(this.ID);


            return values;
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            // Deleting a point neither calls base.Delete nor adds anything to returnValues.
            return;
        }

        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            // isMove is passed back unchanged. With more than one ID selected, the result is null
            // with an empty list.
            List<uint> ids = new List<uint>();
            if (selectIDs.Count == 1)  // 1 개일 경우에만 점 선택 가능
            {
                ids.Add(this.ID);
                return (this, ids, isMove);
            }
            else return (null, ids, isMove);


        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {

            // A fresh instance is created only when no subclass instance was passed in.
            if (obj == null)
                obj = new RefConveyorPoint();
            var ConveyorPoint = obj as RefConveyorPoint;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, ConveyorPoint);



            // Only conveyors already present in CopiedNodeByOriID are reattached. Each incoming
            // one has its EndPos set to the copy's position and its ToPoint_ID set to the copy's
            // ID. Conveyors not yet copied are left off the new point.
            foreach (var item in FromLine)
            {
                if (CopiedNodeByOriID.ContainsKey(item.ID))
                {
                    RefConveyor from = (RefConveyor)CopiedNodeByOriID[item.ID];
                    ConveyorPoint.FromLine.Add(from);
                    from.ToPoint_ID = ConveyorPoint.ID;
                    from.EndPos = ConveyorPoint.Position;
                }
            }
            // Outgoing conveyors get the mirror treatment, with StartPos and FromPoint_ID pointing
            // at the copy.
            foreach (var item in ToLine)
            {
                if (CopiedNodeByOriID.ContainsKey(item.ID))
                {
                    RefConveyor to = (RefConveyor)CopiedNodeByOriID[item.ID];
                    ConveyorPoint.ToLine.Add(to);
                    to.FromPoint_ID = ConveyorPoint.ID;
                    to.StartPos = ConveyorPoint.Position;
                }
            }
            return ConveyorPoint;
        }

        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            // Add throws if this ID is already in returnValues, so the map must not contain it
            // yet.
            Position += changePos;
            returnValues.Add(ID, this.Position);

            // A ParentID of -1 casts to uint 4294967295. Unless that key exists, a point without a
            // parent moves alone and its conveyors are not updated.
            if (nodeReferenceByID.ContainsKey((uint)ParentID))
            {
                NodeReference parentNode = nodeReferenceByID[(uint)ParentID];
                if (parentNode != null)
                {
                    // Stations come from the parent's CoupledModels, so only stations coupled to
                    // the same parent follow their conveyor.
                    var stations = parentNode.CoupledModels.Where(obj => obj is RefConveyorStation).ToList();

                    foreach (var item in this.FromLine)
                    {
                        // Both endpoints are looked up by ID. A missing ID throws, while a node
                        // that is not a point skips that conveyor.
                        RefConveyorPoint start_RefConveyorPoint = nodeReferenceByID[item.FromPoint_ID] as RefConveyorPoint;
                        if (start_RefConveyorPoint == null) continue;
                        RefConveyorPoint end_RefConveyorPoint = nodeReferenceByID[item.ToPoint_ID] as RefConveyorPoint;
                        if (end_RefConveyorPoint == null) continue;

                        Vector3 startPos = start_RefConveyorPoint.Position;
                        Vector3 endPos = end_RefConveyorPoint.Position;
                        var oldDis = item.Distance;
                        // Length and midpoint come from the endpoints' current positions. For
                        // example, (0,0,0) and (1000,0,0) give distance 1000, Scale (0,1000,0) and
                        // centre (500,0,0).
                        double distance = startPos.DistanceTo(endPos);
                        var scale = new Vector3(0, (float)distance, 0);
                        var scaleInfo = ("Scale", (object)scale);

                        item.Distance = distance;


                        // The midpoint is written into the conveyor's existing Position vector,
                        // and that same object is what gets stored in returnValues below.
                        var Xcentre = (startPos.X + endPos.X) / 2.0;
                        var Ycentre = (startPos.Y + endPos.Y) / 2.0;
                        var Zcentre = (startPos.Z + endPos.Z) / 2.0;

                        ((ObjectReference)item).Position.X = (float)Xcentre;
                        ((ObjectReference)item).Position.Y = (float)Ycentre;
                        ((ObjectReference)item).Position.Z = (float)Zcentre;

                        // Clone keeps endPos intact, because ApplyQuaternionToMesh normalises its
                        // argument in place.
                        Vector3 difference = endPos.Clone().Sub(startPos);
                        var itemQuaternion = ApplyQuaternionToMesh(difference);
                        var itemQuaternionInfo = ("Quaternion", (object)itemQuaternion);
                        if (!returnData.ContainsKey(((ObjectReference)item).ID))
                            returnData[((ObjectReference)item).ID] = new List<(string paraName, object value)>();
                        // Scale and rotation are appended, so a conveyor reached twice in one move
                        // gets two entries of each.
                        returnData[((ObjectReference)item).ID].Add(scaleInfo);
                        returnData[((ObjectReference)item).ID].Add(itemQuaternionInfo);

                        // A conveyor already reported, for example by its other endpoint, has its
                        // entry overwritten rather than added.
                        if (!returnValues.ContainsKey(item.ID)) returnValues.Add(((ObjectReference)item).ID, ((ObjectReference)item).Position);
                        else returnValues[((ObjectReference)item).ID] = ((ObjectReference)item).Position;

                        if (stations.Count > 0)
                        {
                            // The first station whose ConveyorID matches takes a clone of the
                            // midpoint, so it does not share the vector the conveyor keeps
                            // changing.
                            var staion = stations.FirstOrDefault(station => (station as RefConveyorStation).ConveyorID == item.ID);
                            if (staion != null)
                            {
                                staion.Position = item.Position.Clone();
                                if (!returnValues.ContainsKey(staion.ID)) returnValues.Add(staion.ID, staion.Position);
                                else returnValues[staion.ID] = staion.Position;
                            }
                        }




                    }

                    // Repeats the same recomputation for conveyors that start at this point.
                    foreach (var item in this.ToLine)
                    {
                        RefConveyorPoint start_RefConveyorPoint = nodeReferenceByID[item.FromPoint_ID] as RefConveyorPoint;
                        if (start_RefConveyorPoint == null) continue;
                        RefConveyorPoint end_RefConveyorPoint = nodeReferenceByID[item.ToPoint_ID] as RefConveyorPoint;
                        if (end_RefConveyorPoint == null) continue;

                        Vector3 startPos = start_RefConveyorPoint.Position;
                        Vector3 endPos = end_RefConveyorPoint.Position;
                        var oldDis = item.Distance;
                        double distance = startPos.DistanceTo(endPos);
                        var scale = new Vector3(0, (float)distance, 0);
                        var scaleInfo = ("Scale", (object)scale);

                        item.Distance = distance;

                        var Xcentre = (startPos.X + endPos.X) / 2.0;
                        var Ycentre = (startPos.Y + endPos.Y) / 2.0;
                        var Zcentre = (startPos.Z + endPos.Z) / 2.0;

                        ((ObjectReference)item).Position.X = (float)Xcentre;
                        ((ObjectReference)item).Position.Y = (float)Ycentre;
                        ((ObjectReference)item).Position.Z = (float)Zcentre;

                        Vector3 difference = endPos.Clone().Sub(startPos);
                        var itemQuaternion = ApplyQuaternionToMesh(difference);
                        var itemQuaternionInfo = ("Quaternion", (object)itemQuaternion);
                        if (!returnData.ContainsKey(((ObjectReference)item).ID)) returnData[((ObjectReference)item).ID] = new List<(string paraName, object value)>();
                        returnData[((ObjectReference)item).ID].Add(scaleInfo);
                        returnData[((ObjectReference)item).ID].Add(itemQuaternionInfo);

                        if (!returnValues.ContainsKey(item.ID)) returnValues.Add(((ObjectReference)item).ID, ((ObjectReference)item).Position);
                        else returnValues[((ObjectReference)item).ID] = ((ObjectReference)item).Position;

                        if (stations.Count > 0)
                        {
                            var staion = stations.FirstOrDefault(station => (station as RefConveyorStation).ConveyorID == item.ID);
                            if (staion != null)
                            {
                                staion.Position = item.Position.Clone();
                                if (!returnValues.ContainsKey(staion.ID)) returnValues.Add(staion.ID, staion.Position);
                                else returnValues[staion.ID] = staion.Position;
                            }
                        }
                    }
                }

            }

            // Always returns true, including when no parent node is found.
            return true;
        }

        public Quaternion ApplyQuaternionToMesh(Vector3 direction)
        {
            // The caller's vector is normalised in place. The basis uses the direction as its
            // first column, localY = Z × direction and localZ = direction × localY, so the matrix
            // turns local +X onto the direction.
            direction.Normalize();
            var rotationAxis = new Vector3(0, 0, 1);
            var target = direction.Clone().Normalize();
            var localY = rotationAxis.Clone().Cross(target).Normalize();
            var localZ = target.Clone().Cross(localY).Normalize();
            Matrix4 targetMatrix = new Matrix4();
            targetMatrix.Set(
                target.X, localY.X, localZ.X, 0,
                target.Y, localY.Y, localZ.Y, 0,
                target.Z, localY.Z, localZ.Z, 0,
                0, 0, 0, 1);
            var targetQuaternions = new Quaternion();
            // A 90° turn about -Z maps +Y to +X. Because it is multiplied on the right, it is
            // applied first, so the combined rotation carries the mesh's +Y onto the direction,
            // matching the +Y convention in RefConveyorLines.SetReverse.
            targetQuaternions.SetFromAxisAngle(new Vector3(0, 0, -1), (float)(Math.PI / 2));
            Quaternion destQuaternion = new Quaternion();
            destQuaternion.SetFromRotationMatrix(targetMatrix);
            destQuaternion.Multiply(targetQuaternions);
            return destQuaternion;
        }

        #endregion Methods
    }
}

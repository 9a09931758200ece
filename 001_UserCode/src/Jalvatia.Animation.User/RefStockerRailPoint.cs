/*
 * Represents one end of a stocker rail. The rail loader looks these points up by ID, so they must
 * be in the dictionary before rails are built. Dragging a point is how a rail is resized. Move
 * keeps the point on the rail's main axis and stops it 100 units short of the nearest or farthest
 * station. It then recenters the rail and reports its new length as a Scale entry. Select keeps a
 * lone point selected by itself and otherwise may escalate to the stocker. Copy rewires the copied
 * rail's start or end to the new point.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using THREE;
using Jalvatia.Animation.UI;
using Jalvatia.Database;



namespace Jalvatia.Animation.User
{
    public class RefStockerRailPoint : NodeReference
    {
        /// <summary>
        /// ID of the rail whose start or end this point is; Move and Copy look the rail up through
        /// it.
        /// </summary>
        uint _line_ID;
        public uint Line_ID { get => _line_ID; set => _line_ID = value; }

        [StorableAttrubute(false)]
        public static int LoadLevel = 1;

        public RefStockerRailPoint(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public RefStockerRailPoint()
        {
            ParentID = -1;

        }

        /// <summary>
        /// Rows are not wrapped in a try block, so a duplicate ID makes Dictionary.Add throw out of
        /// the whole load.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow i in XmlDB.Instance.GetDataTablebyNodeName("StockerRailPoint").Rows)
            {
                string name = TryGetString(i, "_name", string.Empty);
                uint tempID = TryGetUInt(i, "_id", 0);
                int tempParentID = TryGetInt(i, "_parentID", -1);

                // Rows without _parentID fall back to the _stocker_id column for the owning
                // stocker.
                if (tempParentID == -1)
                {
                    tempParentID = TryGetInt(i, "_stocker_id", -1);
                }

                if (IndexFactor != 0)
                {
                    tempID += IndexFactor;
                }

                RefStockerRailPoint tempObj = new RefStockerRailPoint(name);

                // The parent offset is added whenever a parent exists; with IndexFactor 0 the
                // value is unchanged.
                if (tempParentID != -1)
                {
                    tempObj.ParentID = (tempParentID + (int)IndexFactor);
                }

                tempObj.SetID(tempID);
                tempObj.SetName(name);
                tempObj.Node_Layer = TryGetUInt(i, "Node_Layer", 1);
                // _line_ID is stored as read, without the IndexFactor offset. The rail loader
                // later overwrites it with the offset rail ID.
                tempObj.Line_ID = TryGetUInt(i, "_line_ID", 0);
                tempObj.ObjectColor = NodeReference.TryGetColor(i);

                tempObj.Position = NodeReference.TryGetPosition(i, "Position", "0,0,0");






                NodeReferenceByID.Add(tempObj.ID, tempObj);

            }
        }


        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }



        /// <summary>
        /// A purely vertical change is ignored and returns false, leaving the point where it was.
        /// Every other path returns true.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0)
            {
                return false;
            }

            // The indexer throws if Line_ID is not in the dictionary. A node that is not a rail
            // gives null, and the point's position is then left unchanged.
            RefStockerRail parentLine = nodeReferenceByID[this.Line_ID] as RefStockerRail;
            if (parentLine != null)
            {
                Vector3 fromPos = nodeReferenceByID[parentLine.StartPoint_ID].Position;

                Vector3 toPos = nodeReferenceByID[parentLine.EndPoint_ID].Position;

                // With no stations, minPos defaults to the end point and maxPos to the start
                // point, so each end is limited by the other end.
                Vector3 minPos = toPos;

                Vector3 maxPos = fromPos;

                double dis1 = double.MaxValue;

                double dis2 = double.MinValue;
                Vector3 dir = new Vector3(toPos.X - fromPos.X, toPos.Y - fromPos.Y, toPos.Z - fromPos.Z);

                double gradientX = Math.Abs(dir.X);
                double gradientY = Math.Abs(dir.Y);
                double gradientZ = Math.Abs(dir.Z);

                // The main axis is X only when |dx| is strictly larger than both |dy| and |dz|;
                // otherwise it is Y. For start (0,0,0) and end (3000,500,0) it is X; for a tie
                // such as (1000,1000,0) it is Y.
                string BiginDir = "Y";

                if (gradientX > gradientY && gradientX > gradientZ)
                {
                    BiginDir = "X";
                }




                // minPos becomes the station nearest the start point and maxPos the station
                // farthest from it, measured by straight-line distance.
                foreach (RefStockerRailStation station in parentLine.StationList)
                {
                    Vector3 cPos = station.Position;

                    double onceDis = Math.Sqrt(Math.Pow(cPos.X - fromPos.X, 2) + Math.Pow(cPos.Y - fromPos.Y, 2) + Math.Pow(cPos.Z - fromPos.Z, 2));

                    if (onceDis < dis1)
                    {
                        dis1 = onceDis;
                        minPos = cPos;
                    }

                    if (onceDis > dis2)
                    {
                        dis2 = onceDis;
                        maxPos = cPos;
                    }
                }

                if (parentLine.StartPoint_ID == ID)
                {
                    // The dragged position keeps only its main-axis coordinate; the other two are
                    // reset to the start point's, so the point slides along the rail.
                    Vector3 testPos = Position + changePos;

                    if (BiginDir == "Y")
                    {
                        testPos = new Vector3(fromPos.X, testPos.Y, fromPos.Z);
                        // If the start would pass the nearest station, it is placed 100 units
                        // before it. With start Y 0, end Y 5000 and nearest station Y 1000,
                        // dragging to Y 1200 gives Y 900. Equal Y values at both ends skip the
                        // check.
                        if (fromPos.Y < toPos.Y)
                        {
                            if (testPos.Y > minPos.Y)
                            {
                                testPos.Y = minPos.Y - 100;
                            }
                        }
                        else if (fromPos.Y > toPos.Y)
                        {
                            if (testPos.Y < minPos.Y)
                            {
                                testPos.Y = minPos.Y + 100;
                            }
                        }
                        // fromPos is updated so the length and midpoint below use the new start.
                        fromPos = testPos;
                        this.Position = testPos;
                        returnValues.Add(ID, testPos);
                    }

                    else if (BiginDir == "X")
                    {
                        testPos = new Vector3(testPos.X, fromPos.Y, fromPos.Z);
                        if (fromPos.X < toPos.X)
                        {
                            if (testPos.X > minPos.X)
                            {
                                testPos.X = minPos.X - 100;
                            }
                        }
                        else if (fromPos.X > toPos.X)
                        {
                            if (testPos.X < minPos.X)
                            {
                                testPos.X = minPos.X + 100;
                            }
                        }
                        fromPos = testPos;
                        this.Position = testPos;
                        returnValues.Add(ID, testPos);
                    }
                }
                else if (parentLine.EndPoint_ID == ID)
                {
                    // The end point is clamped the same way against the farthest station, staying
                    // 100 units beyond it on the end's side.
                    Vector3 testPos = Position + changePos;

                    if (BiginDir == "Y")
                    {
                        testPos = new Vector3(toPos.X, testPos.Y, toPos.Z);
                        if (toPos.Y > fromPos.Y)
                        {
                            if (testPos.Y < maxPos.Y)
                            {
                                testPos.Y = maxPos.Y + 100;
                            }
                        }
                        else if (toPos.Y < fromPos.Y)
                        {
                            if (testPos.Y > maxPos.Y)
                            {
                                testPos.Y = maxPos.Y - 100;
                            }
                        }
                        toPos = testPos;
                        this.Position = testPos;
                        returnValues.Add(ID, testPos);
                    }

                    else if (BiginDir == "X")
                    {

                        testPos = new Vector3(testPos.X, toPos.Y, toPos.Z);
                        if (toPos.X > fromPos.X)
                        {
                            if (testPos.X < maxPos.X)
                            {
                                testPos.X = maxPos.X + 100;
                            }
                        }
                        else if (toPos.X < fromPos.X)
                        {
                            if (testPos.X > maxPos.X)
                            {
                                testPos.X = maxPos.X - 100;
                            }
                        }
                        toPos = testPos;
                        this.Position = testPos;
                        returnValues.Add(ID, testPos);
                    }
                }

                // The rail's new length is sent as the Y component of a Scale entry; for example,
                // ends at Y 900 and Y 5000 give (0, 4100, 0).
                double dis = fromPos.DistanceTo(toPos);

                object value = new Vector3(0, (float)dis, 0);

                (string Name, object value) Data = ("Scale", value);

                double x = (fromPos.X + toPos.X) / 2;
                double y = (fromPos.Y + toPos.Y) / 2;
                double z = (fromPos.Z + toPos.Z) / 2;

                // The rail's position is overwritten in place with the midpoint of its two ends.
                nodeReferenceByID[parentLine.ID].Position.X = (float)x;
                nodeReferenceByID[parentLine.ID].Position.Y = (float)y;
                nodeReferenceByID[parentLine.ID].Position.Z = (float)z;


                if (!returnData.ContainsKey(nodeReferenceByID[parentLine.ID].ID))
                {
                    returnData[nodeReferenceByID[parentLine.ID].ID] = new List<(string Name, object value)>();
                }

                returnData[nodeReferenceByID[parentLine.ID].ID].Add(Data);

                // Add requires that returnValues does not already hold this point's ID or the
                // rail's ID.
                returnValues.Add(nodeReferenceByID[parentLine.ID].ID, nodeReferenceByID[parentLine.ID].Position);

            }

            return true;
        }

        /// <summary>
        /// A lone point stays selected by itself. In a larger selection, the parent stocker is
        /// added and returned only when at least two of its coupled models are already selected;
        /// otherwise null is returned.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> selectChildModelIds = new List<uint>();

            if (selectIDs.Count == 1)
            {
                selectChildModelIds.Add(ID);
                return (this, selectChildModelIds, isMove);
            }
            if (ParentID != -1 && !selectIDs.Contains((uint)ParentID))
            {
                NodeReference link = nodeReferenceByID[(uint)ParentID];

                List<uint> ls = link.CoupledModels.Select(model => model.ID).ToList();
                if (selectIDs.Intersect(ls).Count() >= 2)
                {
                    selectIDs.Add(link.ID);
                    return (link, selectChildModelIds, isMove);
                }
            }

            return (null, selectChildModelIds, isMove);
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefStockerRailPoint();
            RefStockerRailPoint NewObj = obj as RefStockerRailPoint;


            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, NewObj);

            // If the rail was copied too, the new point takes the new rail's ID. It replaces the
            // start or end of that rail, matching the role this point had on the original rail.
            if (CopiedNodeByOriID.ContainsKey(Line_ID))
            {
                RefStockerRail line = (RefStockerRail)CopiedNodeByOriID[Line_ID];
                NewObj.Line_ID = line.ID;
                RefStockerRail OriLine = (RefStockerRail)nodeReferenceByID[Line_ID];
                if (OriLine.StartPoint_ID == ID)
                {
                    line.StartPoint = NewObj;
                }
                else if (OriLine.EndPoint_ID == ID)
                {
                    line.EndPoint = NewObj;

                }
            }


            return NewObj;
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {

        }
    }


}

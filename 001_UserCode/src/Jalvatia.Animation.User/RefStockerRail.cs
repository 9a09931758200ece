/*
 * Represents a stocker rail: a segment between a start and an end RefStockerRailPoint, with a list
 * of stations along it. LoadXml builds each rail from a row once its two points are in the ID
 * dictionary. It places the rail at the midpoint of the points, stores the rail ID in each point's
 * Line_ID, and couples the rail and both points to the parent stocker. The rail's own Move does
 * not reposition it; its midpoint and displayed scale are updated by RefStockerRailPoint.Move.
 * Copy rebuilds the links from the new rail to the copied points and stations, and to the cranes
 * of the copied stocker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel;
using THREE;
using Jalvatia.Animation.UI;
using Jalvatia.Database;

namespace Jalvatia.Animation.User
{
    public class RefStockerRail : NodeReference
    {
        /// <summary>
        /// Stations along the rail; RefStockerRailPoint.Move uses their positions to limit how far
        /// an end point can be dragged.
        /// </summary>
        List<RefStockerRailStation> _stationList = new List<RefStockerRailStation>();

        [Category("1. Node Info"), Description("레일의 길이"), ReadOnly(true)]
        public double Legnth { get => _length; set => _length = value; }

        [Category("1. Node Info"), ReadOnly(true)]
        public Vector3 StartPos { get => _startPos; set => _startPos = value; }
        [Category("1. Node Info"), ReadOnly(true)]
        public Vector3 EndPos { get => _endPos; set => _endPos = value; }



        /// <summary>
        /// Within this class these IDs are set only through the StartPoint and EndPoint setters, so
        /// each matches the last point assigned.
        /// </summary>
        uint _startPoint_id = 0;
        uint _endPoint_id = 0;
        [ReadOnly(true)]
        public uint StartPoint_ID { get => _startPoint_id; }
        [ReadOnly(true)]
        public uint EndPoint_ID { get => _endPoint_id; }
        [Category("1. Node Info"), ReadOnly(true)]
        public List<RefStockerRailStation> StationList { get => _stationList; set => _stationList = value; }

        /// <summary>
        /// Keeps 5 until Copy assigns a value; LoadXml does not read it from the row.
        /// </summary>
        double _length = 5;
        [StorableAttrubute(false)]
        Vector3 _startPos;
        [StorableAttrubute(false)]
        Vector3 _endPos;

        RefStockerRailPoint _startPoint;

        public RefStockerRailPoint StartPoint
        {
            get { return _startPoint; }
            // Assigning a point also records its ID, which keeps StartPoint_ID usable for lookups
            // in the ID dictionary.
            set
            {
                _startPoint = value;
                _startPoint_id = _startPoint.ID;
            }
        }

        RefStockerRailPoint _endPoint;

        public RefStockerRailPoint EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
                _endPoint_id = _endPoint.ID;
            }
        }


        [StorableAttrubute(false)]
        public static int LoadLevel = 2;
        public RefStockerRail(string blockName) : base(blockName)
        {
            ParentID = -1;
        }



        public RefStockerRail()
        {
            ParentID = -1;
        }

        /// <summary>
        /// The rail's start and end points, and the parent stocker when one is given, must already
        /// be in NodeReferenceByID. A missing one throws inside the try, and that row is skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow i in XmlDB.Instance.GetDataTablebyNodeName(ObjectType.StockerRail.ToString()).Rows)
            {
                try
                {
                    string name = TryGetString(i, "_name", string.Empty);
                    uint tempID = TryGetUInt(i, "_id", 0);
                    int tempParentID = TryGetInt(i, "_parentID", -1);
                    uint tempfromPointID = TryGetUInt(i, "_startPoint_id", 0);
                    uint temptoPointID = TryGetUInt(i, "_endPoint_id", 0);
                    // Rows that carry neither _startPoint_id nor _endPoint_id are read through the
                    // _fromPoint_ID and _toPoint_ID columns instead.
                    if (tempfromPointID == 0 && temptoPointID == 0)
                    {
                        tempfromPointID = TryGetUInt(i, "_fromPoint_ID", 0);
                        temptoPointID = TryGetUInt(i, "_toPoint_ID", 0);

                    }


                    // IDs are offset only when the row has a parent. With IndexFactor 500, _id 10,
                    // parent 2 and points 11 and 12 become 510, 502, 511 and 512. A row without a
                    // parent keeps its IDs.
                    if (tempParentID != -1)
                    {
                        tempID += IndexFactor;
                        tempParentID += (int)IndexFactor;
                        tempfromPointID += IndexFactor;
                        temptoPointID += IndexFactor;
                    }

                    RefStockerRail tempObj = new RefStockerRail(name);
                    RefStockerRailPoint tempStartPoint = (RefStockerRailPoint)NodeReferenceByID[tempfromPointID];
                    RefStockerRailPoint tempEndPoint = (RefStockerRailPoint)NodeReferenceByID[temptoPointID];
                    RefStocker tempParent = tempParentID != -1 ? (RefStocker)NodeReferenceByID[(uint)tempParentID] : null;

                    if (tempParentID != -1)
                    {
                        tempObj.ParentID = tempParentID;

                        // The stocker holds the rail and both of its end points as coupled models.
                        tempParent.CoupledModels.Add(tempObj);
                        tempParent.CoupledModels.Add(tempStartPoint);
                        tempParent.CoupledModels.Add(tempEndPoint);
                    }

                    // Setting the points through the properties also fills StartPoint_ID and
                    // EndPoint_ID.
                    tempObj.StartPoint = tempStartPoint;
                    tempObj.EndPoint = tempEndPoint;

                    tempObj.SetID(tempID);
                    tempObj.SetName(name);
                    tempObj.ObjectColor = NodeReference.TryGetColor(i);
                    tempObj.StartPos = tempStartPoint.Position;
                    tempObj.EndPos = tempEndPoint.Position;
                    // The rail sits at the midpoint of its points; for example, start (0,0,0) and
                    // end (0,4000,0) give (0,2000,0).
                    tempObj.Position = (tempStartPoint.Position + tempEndPoint.Position) / 2;

                    // A parent still at X = 0 and Y = 0 is moved to the rail's midpoint. Z is not
                    // checked.
                    if (tempParent != null && tempParent.Position.X == 0 && tempParent.Position.Y == 0)
                    {
                        tempParent.Position = tempObj.Position;
                    }

                    tempObj.Node_Layer = TryGetUInt(i, "Node_Layer", 1);
                    // Each point stores the offset rail ID, which RefStockerRailPoint.Move and
                    // Copy use to find this rail.
                    tempStartPoint.Line_ID = tempID;
                    tempEndPoint.Line_ID = tempID;


                    NodeReferenceByID.Add(tempObj.ID, tempObj);


                }

                catch
                {

                }
            }
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {

        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        /// <summary>
        /// The rail is not moved directly: its current position is recorded once, and false is
        /// returned.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(ID))
            {
                returnValues.Add(ID, this.Position);
            }

            return false;
        }

        /// <summary>
        /// A rail picked alone stays selected by itself, and isMove is forced to false. In a larger
        /// selection, an unselected parent stocker is added and returned; otherwise null is
        /// returned.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> selectChildModelIds = new List<uint>();

            if (selectIDs.Count == 1)
            {
                selectChildModelIds.Add(ID);
                isMove = false;
                return (this, selectChildModelIds, isMove);
            }

            if (ParentID != -1 && !selectIDs.Contains((uint)ParentID))
            {
                NodeReference link = nodeReferenceByID[(uint)ParentID];
                selectIDs.Add(link.ID);
                return (link, selectChildModelIds, isMove);
            }

            return (null, selectChildModelIds, isMove);
        }

        /// <summary>
        /// The length is copied before base.Copy. The links below need NewObj.ID, so they follow
        /// it.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefStockerRail();
            RefStockerRail NewObj = obj as RefStockerRail;

            NewObj._length = this.Legnth;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, NewObj);

            // Each end point that was copied becomes the new rail's point, and that point's
            // Line_ID is set back to the new rail.
            if (CopiedNodeByOriID.ContainsKey(StartPoint_ID))
            {
                RefStockerRailPoint link = (RefStockerRailPoint)CopiedNodeByOriID[StartPoint_ID];
                NewObj.StartPoint = link;
                link.Line_ID = NewObj.ID;
            }
            if (CopiedNodeByOriID.ContainsKey(EndPoint_ID))
            {
                RefStockerRailPoint link = (RefStockerRailPoint)CopiedNodeByOriID[EndPoint_ID];
                NewObj.EndPoint = link;
                link.Line_ID = NewObj.ID;
            }
            // Only stations copied in the same operation are added to the new rail, and each gets
            // both its Line reference and its Lineid set.
            foreach (RefStockerRailStation station in this.StationList)
            {
                if (CopiedNodeByOriID.ContainsKey(station.ID))
                {
                    RefStockerRailStation link = (RefStockerRailStation)CopiedNodeByOriID[station.ID];
                    NewObj.StationList.Add(link);
                    link.Line = NewObj;
                    link.Lineid = NewObj.ID;
                }
            }

            // Every RefStockerCrane coupled to the copied stocker is re-linked to the new rail
            // through Line_ID. Other coupled models give null from the as cast and are skipped.
            if (this.ParentID != -1)
            {
                if (CopiedNodeByOriID.ContainsKey((uint)this.ParentID))
                {
                    RefStocker Stocker = ((RefStocker)CopiedNodeByOriID[(uint)ParentID]);
                    foreach(NodeReference obj1 in Stocker.CoupledModels)
                    {
                        RefStockerCrane link = obj1 as RefStockerCrane;
                        if(link != null)
                        {
                            link.Line_ID = NewObj.ID;
                        }
                    }
                }
            }


            return NewObj;
        }
    }
}

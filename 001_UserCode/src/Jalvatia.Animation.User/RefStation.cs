/*
 * Represents a station placed on a RefLine, tracked by its distance from the line's start point.
 * SetPositionToDistance moves the station along the line between its From and To points, and
 * SetDistance recomputes that distance from a position. DeleteUndo_Connect re-registers a deleted
 * station and its links to parent, controllers and line. IsBetween is a projection test for a
 * point against a segment. Copy moves the line link to a copied line when there is one.
 */
using Jalvatia.Animation;
using Jalvatia.Model.Base;
using Jalvatia.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefStation : NodeReference
    {
        protected uint _lineID;
        protected int _type;
        protected double _distanceFromStart;

        public uint LineID
        {
            get { return _lineID; }
            set { _lineID = value; }
        }

        [StorableAttrubute(true)]
        public double stationSize = 1;

        [Category("1. Node Info")]
        [DisplayName("2.Station Size")]
        [Description("Station의 Size입니다.")]
        [StorableAttrubute(false)]
        public double StationSize
        {
            get { return stationSize; }
            set { stationSize = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("1.Type")]
        [Description("Point 타입")]
        public STATION_TYPE Type
        {
            get { return (STATION_TYPE)_type; }
            // The setter parses the enum from its own name and stores the integer, so setting any
            // defined value stores its numeric value.
            set { _type = (int)Enum.Parse(typeof(STATION_TYPE), value.ToString()); }
        }

        [Category("1. Node Info")]
        [DisplayName("3.Distance")]
        [Description("Station 위치")]
        public double DistanceFromStart
        {
            get { return _distanceFromStart; }
            set { _distanceFromStart = value; }
        }

        public RefStation()
        {
            ParentID = -1;
        }

        public RefStation(string name) : base(name)
        {
            ParentID = -1;
        }

        /// <summary>
        /// Straight-line distance from startPosition to the current Position, not a distance
        /// measured along the line.
        /// </summary>
        public void SetDistance(Vector3 startPosition)
        {
            double dis = startPosition.DistanceTo(Position);
            DistanceFromStart = dis;
        }

        /// <summary>
        /// Places the station distance units from the line's From point toward its To point.
        /// Example: From (0,0,0), To (10,0,0) and distance 4 give Position (4,0,0) and
        /// DistanceFromStart 4. Nothing happens if the line or either endpoint is missing from the
        /// dictionary.
        /// </summary>
        public void SetPositionToDistance(Dictionary<uint, NodeReference> nodeReferenceByID, double distance)
        {
            if (nodeReferenceByID.ContainsKey(LineID))
            {
                RefLine parent = nodeReferenceByID[LineID] as RefLine;
                if (nodeReferenceByID.ContainsKey(parent.FromPointID) && nodeReferenceByID.ContainsKey(parent.ToPointID))
                {
                    RefPoint from = nodeReferenceByID[parent.FromPointID] as RefPoint;
                    RefPoint to = nodeReferenceByID[parent.ToPointID] as RefPoint;
                    double length = from.Position.DistanceTo(to.Position);
                    // A distance past the segment's end does not move the station. Only
                    // DistanceFromStart is recomputed from the From point, so a request of 12 on a
                    // 10-long line keeps the old Position.
                    if (distance > length)
                    {
                        SetDistance(from.Position);
                        return;
                    }
                    Vector3 dir = (to.Position - from.Position).Normalize();
                    Vector3 setPos = from.Position + dir * (float)distance;
                    Position = setPos;
                    DistanceFromStart = (float)from.Position.DistanceTo(Position);
                }
            }
        }

        /// <summary>
        /// Undoes a delete by re-adding the station to its parent's CoupledModels, re-linking rail
        /// stations to their OCU or ZCU controllers, registering the station and re-adding it to
        /// its line's StationList. Any exception is logged, and the station's ID is returned either
        /// way.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            try
            {
                NodeReference ParentNode;
                nodeReferenceByID.TryGetValue((uint)ParentID, out ParentNode);
                if (ParentNode != null)
                    ParentNode.CoupledModels.Add(this);

                if (this as RefAgvRailLineStation != null)
                {
                    var railStation = this as RefAgvRailLineStation;
                    // Each controller gets this station back in its POList and is registered in
                    // the dictionary if absent. Contains checks keep repeated undos from adding
                    // duplicates.
                    foreach (var ocu in railStation.OCUList)
                    {
                        if (!ocu.POList.Contains(railStation))
                            ocu.POList.Add(railStation);

                        if (!nodeReferenceByID.ContainsKey(ocu.ID))
                            nodeReferenceByID.Add(ocu.ID, ocu);
                    }
                }
                else if (this as RefOhtRailLineStation != null)
                {
                    var railStation = this as RefOhtRailLineStation;
                    foreach (var zcu in railStation.ZCUList)
                    {
                        if(!zcu.POList.Contains(railStation))
                            zcu.POList.Add(railStation);

                        if (!nodeReferenceByID.ContainsKey(zcu.ID))
                            nodeReferenceByID.Add(zcu.ID, zcu);
                    }
                }

                // Add throws if the ID is already registered. The catch then logs the error, and
                // the line's StationList is not updated.
                nodeReferenceByID.Add(ID, this);
                if (nodeReferenceByID.ContainsKey(LineID) && !(nodeReferenceByID[LineID] as RefLine).StationList.Contains(this))
                    (nodeReferenceByID[LineID] as RefLine).StationList.Add(this);
            }
            catch (Exception ex) { Logger.ErrorLogger.SaveLog(ex); }
            return new List<uint> { ID };
        }

        /// <summary>
        /// Returns true when checkPoint projects onto segment p1p2 (0 &lt;= dot &lt;= squared
        /// length). It does not measure distance from the line. Example: with p1 (0,0,0) and p2
        /// (10,0,0), point (5,3,0) gives dot 50 &lt;= 100 and returns true, while (12,0,0) gives
        /// 120 and returns false. If p1 equals p2, both values are 0 and any point returns true.
        /// </summary>
        public static bool IsBetween(Vector3 p1, Vector3 p2, Vector3 checkPoint)
        {
            // 두 점 p1, p2으로 이루워진 벡터 p1p2
            Vector3 v1 = new Vector3(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);

            // 체크 포인트와 p1점으로 구성된 벡터 cpp1
            Vector3 v2 = new Vector3(checkPoint.X - p1.X, checkPoint.Y - p1.Y, checkPoint.Z - p1.Z);

            // p1p2 • cpp1 의 내적값을 KK라 할때 만약 KK가 0 보다 작으면, vec1에 대해 정사영한 벡터는 
            // 음의 방향이 된다... 즉 선분 p1p2 안에 checkpoint가 없다...

            float dotV1V2 = v1.X * v2.X + v1.Y * v2.Y + v1.Z * v2.Z;

            if (dotV1V2 < 0) // 각 p1이 체크각이 되는 값
            {
                return false;
            }

            // 점 p1, p2으로 이루어진 p1p2 벡터의 길이의 제곱 구하기...
            float KK_2 = v1.X * v1.X + v1.Y * v1.Y + v1.Z * v1.Z;

            // p1p2 • cpp1 의 내적값을 KK라 한다
            // KK의 값이 위에서 구한 v1p1의 길의 제곱의 값보다 크면 
            // 이것은 vec1에 대해서 정사영한 벡터가 vec1의 평행하고 방향이 일치하며...
            // 그 길이가 원래 길이길의 혹은 이상이라는 것이다... 즉 선분 p1p2를 벋어났다...
            if (dotV1V2 > KK_2) // 각 p2가 체크각이 되는 값
            {
                return false;
            }

            return true;
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            // No instance is created here, so the caller must pass a RefStation (a subclass's
            // Copy) for newnode to be usable.
            RefStation newnode = obj as RefStation;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newnode);

            // The copy joins the copied line only when that line was copied in the same operation
            // and _lineID is nonzero. DistanceFromStart is carried over only in that case.
            if (_lineID != 0 && CopiedNodeByOriID.ContainsKey(_lineID))
            {
                RefLine newRefLine = (RefLine)CopiedNodeByOriID[_lineID];
                newnode.DistanceFromStart = DistanceFromStart;
                newnode.LineID = newRefLine.ID;
                newRefLine.StationList.Add(newnode);
            }

            return newnode;
        }

    }
}

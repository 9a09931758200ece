/*
 * Represents a point node that rail lines attach to. It keeps the lines that end at it (FromLine)
 * and the lines that start from it (ToLine). Undoing a delete puts the point back in the shared ID
 * dictionary and reattaches it to its parent; for AGV and OHT rail points it also reattaches the
 * point to its controllers' point lists. Copying rewires only the connected lines that were copied
 * in the same operation. When a point moves, MoveProcess rebuilds an attached line's length,
 * midpoint and rotation, slides the line's stations, and writes the results into the two
 * dictionaries the caller passes for undo/redo and for updating models.
 */
using Logger;
using Jalvatia.Animation.User.SyntheticData;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using THREE;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// Point 객체
    /// </summary>
    public class RefPoint : NodeReference
    {
        /// <summary>
        /// Point type is kept as a raw int; the Type setter stores the enum's underlying value by
        /// parsing its name back.
        /// </summary>
        protected int _type = 0;
        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.DisplayName("1.Type"),
        System.ComponentModel.Description("Point 타입")]
        public STATION_TYPE Type { get { return (STATION_TYPE)_type; } set { _type = (int)Enum.Parse(typeof(STATION_TYPE), value.ToString()); } }
        #region FromLine/ToLine
        /// <summary>
        /// Lines whose ToPointID is this point; Copy sets a copied line's ToPointID and EndPos to
        /// the copied point.
        /// </summary>
        private List<RefLine> _fromLine = new List<RefLine>();
        /// <summary>
        /// Lines whose FromPointID is this point; Copy sets a copied line's FromPointID and
        /// StartPos to the copied point.
        /// </summary>
        private List<RefLine> _toLine = new List<RefLine>();
        public List<RefLine> FromLine { get { return _fromLine; } set { _fromLine = value; } }
        public List<RefLine> ToLine { get { return _toLine; } set { _toLine = value; } }
        #endregion
        public RefPoint()
        {
            // -1 marks no parent; cast to uint it becomes uint.MaxValue, so DeleteUndo_Connect's
            // parent lookup finds nothing for it.
            ParentID = -1;
        }
        /// <summary>
        /// Point정보를 가진 RefPoint 생성
        /// </summary>
        /// <param name="id">Point의 ID</param>
        public RefPoint(uint id) : base(id)
        {
            SetID(id);
        }
        public RefPoint(int type, uint id) : base(id)
        {
            _type = type;
            SetID(id);
        }

        public RefPoint(uint id, string name) : base(id, name)
        {
        }

        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            try
            {
                // The parent is reattached first; a ParentID of -1 casts to uint.MaxValue and is
                // skipped unless that key exists.
                if (nodeReferenceByID.TryGetValue((uint)ParentID, out var parent))
                    parent.CoupledModels.Add(this);
                if (this is RefAgvRailPoint agvPoint)
                {
                    // Each OCU that listed this point gets it back in its POList without
                    // duplicates, and an OCU missing from the dictionary is registered again under
                    // its own ID.
                    foreach (var ocu in agvPoint.OCUList)
                    {
                        if (!ocu.POList.Contains(agvPoint))
                        {
                            ocu.POList.Add(agvPoint);
                        }
                        if (!nodeReferenceByID.ContainsKey(ocu.ID))
                        {
                            nodeReferenceByID.Add(ocu.ID, ocu);
                        }
                    }
                }
                else if (this is RefOhtRailPoint ohtPoint)
                {
                    // OHT points are relinked the same way through their ZCU controllers.
                    foreach (var zcu in ohtPoint.ZCUList)
                    {
                        if (!zcu.POList.Contains(ohtPoint))
                        {
                            zcu.POList.Add(ohtPoint);
                        }
                        if (!nodeReferenceByID.ContainsKey(zcu.ID))
                        {
                            nodeReferenceByID.Add(zcu.ID, zcu);
                        }
                    }
                }
                // The point is added last, so a duplicate ID throws here after the relinking above
                // has already happened; the exception is logged, not raised.
                nodeReferenceByID.Add(ID, this);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
            // The returned list holds just this point's ID, including when the catch ran.
            return new List<uint>() { ID };
        }
        /// <summary>
        /// Point 정보를 복사
        /// </summary>
        /// <param name="nodeReferenceByID">모델 Dictionary</param>
        /// <param name="CopiedNodeByOriID">원본 ID별 복사된 모델</param>
        /// <param name="pos">클릭한 pos</param>
        /// <param name="obj">저장 할 new Object</param>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            // obj must be a RefPoint created by the caller; Type is copied before base.Copy
            // handles the shared node data.
            var CopiedModel = obj as RefPoint;
            CopiedModel.Type = Type;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, CopiedModel);

            // Only lines present in CopiedNodeByOriID are reattached; lines that were not copied
            // stay on the original point. Each copied incoming line now ends at the copy, so it
            // takes the copy's ID and Position as they stand after base.Copy.
            foreach (var fromLine in FromLine)
            {
                if (CopiedNodeByOriID.ContainsKey(fromLine.ID))
                {
                    RefLine line = (RefLine)CopiedNodeByOriID[fromLine.ID];
                    CopiedModel.FromLine.Add(line);
                    line.ToPointID = CopiedModel.ID;
                    line.EndPos = CopiedModel.Position;
                }
            }
            // Outgoing lines are rewired the same way at their start, through FromPointID and
            // StartPos.
            foreach (var toLine in ToLine)
            {
                if (CopiedNodeByOriID.ContainsKey(toLine.ID))
                {
                    RefLine line = (RefLine)CopiedNodeByOriID[toLine.ID];
                    CopiedModel.ToLine.Add(line);
                    line.FromPointID = CopiedModel.ID;
                    line.StartPos = CopiedModel.Position;
                }
            }
            return CopiedModel;
        }
        /// <summary>
        /// 링크 모델 이동시 회전값 적용
        /// </summary>
        /// <param name="direction">link, station 방향</param>
        /// <returns></returns>
        public Quaternion ApplyQuaternionToMesh(THREE.Vector3 direction)
        {
            // Returns the rotation that turns +Y onto direction; MoveProcess scales lines along Y,
            // so this aligns the mesh with the line. Direction is normalised so the dot product
            // below is a cosine. Example: direction (1,0,0) gives axis Y×X = (0,0,-1) and angle
            // acos(0) = π/2, which carries (0,1,0) to (1,0,0).
            direction.Normalize();

            // 기본 기준 벡터 (Y축 방향을 기본 축으로 설정)
            Vector3 defaultAxis = new Vector3(0, 1, 0);
            Quaternion targetQuaternion = new Quaternion();
            Vector3 opD = new Vector3(-defaultAxis.X, -defaultAxis.Y, -defaultAxis.Z);

            // Straight down has no usable cross-product axis, so it is handled first as a half
            // turn about X.
            if (direction.Equals(new Vector3(0, -1, 0)))
                return targetQuaternion.SetFromAxisAngle(new Vector3(1f, 0, 0), (float)Math.PI);
            // 두 벡터가 평행한 경우 (내각이 π 또는 0)
            if (direction == defaultAxis || direction == opD)
                return targetQuaternion;

            float angle = 0;
            // 회전축 계산 (기본 축과 목표 방향의 외적)
            Vector3 axis = new Vector3().CrossVectors(defaultAxis, direction).Normalize();
            angle = MathF.Acos(Vector3.Dot(defaultAxis, direction));  // 내적을 이용한 회전 각도 계산
            // Rounding can push the dot product just outside [-1, 1], which makes Acos return NaN;
            // the fallback is then a half turn about X.
            if (float.IsNaN(angle) || float.IsInfinity(angle))
            {
                angle = (float)Math.PI;
                axis = new Vector3(1f, 0, 0);
            }
            targetQuaternion = new Quaternion().SetFromAxisAngle(axis, angle);   // 회전축과 각도를 이용해 쿼터니언 생성
            return targetQuaternion;
        }
        /// <summary>
        /// Point 이동 로직
        /// </summary>
        /// <param name="line">변경값을 적용하려는 line</param>
        /// <param name="sPoint">line의 fromPoint</param>
        /// <param name="ePoint">line의 toPoint</param>
        /// <param name="returnValues">Undo&Redo를 위한 Dictionary</param>
        /// <param name="returnData">model들을 변경시키기위한 Dictionary</param>
        public void MoveProcess(RefLine line, RefPoint sPoint, RefPoint ePoint, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData)
        {
            // Recomputes one line after its end points moved. Example: sPos (0,0,0) and ePos
            // (3,4,0) give distance 5, scale (0,5,0) and midpoint (1.5,2,0).
            Vector3 sPos = sPoint.Position;
            Vector3 ePos = ePoint.Position;
            // The old length is kept because station offsets were measured against it.
            double pastDistance = line.Distance;

            // The length is rounded, so a span of 4.6 becomes 5 for both the Y scale and Distance.
            double fDistance = Math.Round(sPos.DistanceTo(ePos));
            Vector3 fDir = new Vector3(0, (float)fDistance, 0);
            (string type, object value) scaleData = ("Scale", fDir);
            line.Distance = fDistance;

            // 중점 계산
            double cx = (sPos.X + ePos.X) / 2;
            double cy = (sPos.Y + ePos.Y) / 2;
            double cz = (sPos.Z + ePos.Z) / 2;

            // 위치 갱신
            line.Position.X = (float)(cx);
            line.Position.Y = (float)(cy);
            line.Position.Z = (float)(cz);

            // 증가량 계산
            Vector3 loc = ePos - sPos;
            loc.Normalize();  // 정규화
                              // 쿼터니언 적용
            var result = ApplyQuaternionToMesh(loc);
            (string type, Quaternion value) movementData = ("Quaternion", result);

            // returnData collects tagged (key, value) changes per model ID; the list is created on
            // first use so later steps can append to it.
            if (!returnData.ContainsKey(line.ID))
            {
                returnData[line.ID] = new List<(string, object)>();
            }

            returnData[line.ID].Add(scaleData);
            returnData[line.ID].Add(movementData);

            // returnValues에 라인의 위치 추가
            if (!returnValues.ContainsKey(line.ID))
            {
                // returnValues maps the line ID to its new Position and replaces any earlier
                // entry.
                returnValues.Add(line.ID, line.Position);
            }
            else
            {
                returnValues[line.ID] = line.Position;
            }
            // 내부 Station 이동
            if (line.StationList.Count > 0)
            {
                foreach (var station in line.StationList)
                {
                    // A station keeps its fraction of the old length, clamped to 0..1. Example:
                    // old length 10 and a station at 4 give 0.4; on the 3-4-5 line above it lands
                    // at (1.2,1.6,0) with DistanceFromStart 2.
                    float stationProgress = (float)((station.DistanceFromStart) / pastDistance);
                    stationProgress = Math.Max(0, Math.Min(1, stationProgress));

                    // 선분을 따라 새로운 위치 계산
                    Vector3 newPosition = sPos + (ePos - sPos) * stationProgress;
                    // Station의 위치 설정
                    station.Position = newPosition;
                    // The offset is measured again on the new line so the next move scales from
                    // the current length.
                    station.DistanceFromStart = (float)sPos.DistanceTo(station.Position);
                    if (!returnValues.ContainsKey(station.ID))
                    {
                        returnValues.Add(station.ID, station.Position);
                    }
                    else
                    {
                        returnValues[station.ID] = station.Position;
                    }
                    // 링크 처리
                    foreach (var fromLink in station.FromLinked)
                    {
                        // Each link touching the station gets a MoveLink entry holding its end
                        // node IDs, so the caller can redraw it.
                        var updatedLinks = (fromLink.FromNode.ID, fromLink.ToNode.ID);
                        (string type, object value) linlinklink = ("MoveLink", updatedLinks);
                        if (!returnData.ContainsKey(fromLink.ID))
                        {
                            returnData[fromLink.ID] = new List<(string, object)>();
                        }
                        returnData[fromLink.ID].Add(linlinklink);
                    }
                    foreach (var tpLink in station.ToLinked)
                    {
                        var updatedLinks = (tpLink.FromNode.ID, tpLink.ToNode.ID);
                        (string type, object value) linlinklink = ("MoveLink", updatedLinks);
                        if (!returnData.ContainsKey(tpLink.ID))
                        {
                            returnData[tpLink.ID] = new List<(string, object)>();
                        }
                        returnData[tpLink.ID].Add(linlinklink);
                    }
                }
            }
        }
    }
}

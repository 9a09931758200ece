/*
 * Splits pairs of crossing lines at a shared merge point and records enough to reverse the split.
 * Execute works through a queue copied from MargeData: for each pair it joins the two lines'
 * groups if they differ, cuts each line at the crossing, and adds a new tail line from the merge
 * point to the old end. Queued pairs that touch a line just cut are re-pointed at the new tail
 * when their crossing lies past the merge point. Position, scale and rotation changes collect in
 * two dictionaries that are sent to the designer once at the end. Undo uses the recorded
 * endpoints, stations and groups to restore the lines, delete the tails and rebuild the absorbed
 * groups.
 */
using Logger;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Designer.DataClass.Command
{
    public class MargeObjectCommand : Command
    {
        /// <summary>
        /// New tail lines created by Execute, keyed by ID; Undo deletes each of them, and its
        /// Delete call receives these keys.
        /// </summary>
        private Dictionary<uint, RefLine> UndoRemove = new Dictionary<uint, RefLine>();
        /// <summary>
        /// Original (FromPointID, ToPointID) of every line named in MargeData, taken in the
        /// constructor, so it holds the endpoints from before any cut.
        /// </summary>
        private Dictionary<uint, (uint, uint)> UndoLineData = new Dictionary<uint, (uint, uint)>();

        /// <summary>
        /// Station ID mapped to the line it sat on and its DistanceFromStart before it moved to a
        /// tail line, so Undo can put it back.
        /// </summary>
        private Dictionary<uint, (uint, double)> UndoStation = new Dictionary<uint, (uint, double)>();
        private List<(NodeReference, List<NodeReference>)> UndoGroup = new List<(NodeReference, List<NodeReference>)>(); // 합치며 없앤 그룹과 그 자식들
        /// <summary>
        /// Owning model; it supplies the node lookup, tree sources and the designer view that
        /// receives updates.
        /// </summary>
        private ModelDesigner Designer;

        /// <summary>
        /// Each entry is two lines to merge plus their crossing point, given at one hundredth of
        /// the scale of node positions.
        /// </summary>
        private List<(RefLine, RefLine, THREE.Vector3)> MargeData;
        public MargeObjectCommand(List<(RefLine, RefLine, THREE.Vector3)> margeData, ModelDesigner model)
        {
            this.Designer = model;
            MargeData = margeData;
            foreach (var v in margeData)
            {
                // A line can appear in several pairs; only its first record is kept, and all are
                // taken before Execute changes anything.
                if (!UndoLineData.ContainsKey(v.Item1.ID))
                {
                    UndoLineData.Add(v.Item1.ID, (v.Item1.FromPointID, v.Item1.ToPointID));
                }

                if (!UndoLineData.ContainsKey(v.Item2.ID))
                {
                    UndoLineData.Add(v.Item2.ID, (v.Item2.FromPointID, v.Item2.ToPointID));
                }
            }
        }

        public override void Execute()
        {
            try
            {

                // ReturnValues maps node IDs to new positions; ReturnData maps line IDs to
                // property changes such as Scale and Quaternion; both are sent once after the
                // loop.
                Dictionary<uint, THREE.Vector3> ReturnValues = new Dictionary<uint, THREE.Vector3>();
                Dictionary<uint, List<(string, object)>> ReturnData = new Dictionary<uint, List<(string, object)>>();

                // Working copy used as a queue, so removing and re-adding entries leaves MargeData
                // as it was.
                var list = new List<(RefLine, RefLine, THREE.Vector3)>(this.MargeData);

                while (list.Count > 0)
                {

                    var data = list[0];
                    list.RemoveAt(0);

                    var line1 = data.Item1;
                    var line2 = data.Item2;





                    // Lines in different groups are combined first; group2's children are recorded
                    // beforehand because Undo has to rebuild that group after the combine.
                    if (line1.ParentID != line2.ParentID)
                    {
                        if (Designer.NodeReferenceByID.TryGetValue((uint)line2.ParentID, out var group2))
                            UndoGroup.Add((group2, group2.CoupledModels.ToList()));
                        Designer.LinesGroupCombine(line1.ParentID, line2.ParentID);
                    }




                    // Moves the crossing point into position scale; for example an Item3 of (1.5,
                    // 0, 2) becomes (150, 0, 200).
                    THREE.Vector3 centerPoint = data.Item3 * 100;

                    // The point and two lines taken from line1 become the merge point and the two
                    // tail segments; all three adopt line1's group below.
                    RefPoint combinePoint = line1.GetPoint();
                    RefLine line3 = line1.GetLine();

                    RefLine line4 = line1.GetLine();



                    // Recorded so Undo can delete both tails.
                    UndoRemove.Add(line3.ID, line3);

                    UndoRemove.Add(line4.ID, line4);



                    combinePoint.ParentID = line1.ParentID;


                    line3.ParentID = line1.ParentID;
                    line4.ParentID = line1.ParentID;

                    // Each tail keeps the direction setting of the line it continues.
                    line3.IsTwoWay = line1.IsTwoWay;
                    line4.IsTwoWay = line2.IsTwoWay;


                    // Lookups by start and end IDs; the end points are read before line1 and line2
                    // are re-pointed at the merge point.
                    var sPoint1 = this.Designer.NodeReferenceByID[line1.FromPointID] as RefPoint;
                    var sPoint2 = this.Designer.NodeReferenceByID[line2.FromPointID] as RefPoint;

                    var ePoint1 = this.Designer.NodeReferenceByID[line1.ToPointID] as RefPoint;
                    var ePoint2 = this.Designer.NodeReferenceByID[line2.ToPointID] as RefPoint;

                    // In this code a point's FromLine holds the lines whose ToPointID is that
                    // point. The match swaps line1 out for line3 at the old end point, so line1
                    // now runs start to merge point and line3 runs merge point to the old end. The
                    // break leaves the loop right after the list is changed.
                    foreach (RefLine line in ePoint1.FromLine)
                    {
                        if (line1.ID == line.ID)
                        {
                            ePoint1.FromLine.Remove(line);
                            combinePoint.FromLine.Add(line);
                            combinePoint.ToLine.Add(line3);
                            ePoint1.FromLine.Add(line3);
                            line3.ToPointID = line.ToPointID;
                            line.ToPointID = combinePoint.ID;
                            line3.FromPointID = combinePoint.ID;
                            break;
                        }
                    }

                    // Re-fits line1 to start–merge point and line3 to merge point–old end, with
                    // length, midpoint and rotation.
                    SetMoveLine(sPoint1.Position, centerPoint, line1, ReturnValues, ReturnData);
                    SetMoveLine(centerPoint, ePoint1.Position, line3, ReturnValues, ReturnData);

                    // Rounded like the length SetMoveLine stores. Example: start (0,0,0) and merge
                    // point (150,0,200) give 250.
                    double lineLength = Math.Round(sPoint1.Position.DistanceTo(centerPoint));


                    // Stations beyond the cut move to line3 with distances measured from the merge
                    // point; with a cut at 250, a station at 300 moves and becomes 50, while one
                    // at exactly 250 stays on line1. ToList lets the loop remove from the list it
                    // reads.
                    foreach (var station in line1.StationList.ToList())
                    {
                        if (lineLength < station.DistanceFromStart)
                        {
                            UndoStation.Add(station.ID, (line1.ID, station.DistanceFromStart));
                            line1.StationList.Remove(station);
                            line3.StationList.Add(station);
                            station.DistanceFromStart -= lineLength;
                        }
                    }




                    // Same rewiring for line2: it now ends at the merge point, and line4 runs on
                    // to line2's old end point.
                    foreach (RefLine line in ePoint2.FromLine)
                    {
                        if (line2.ID == line.ID)
                        {
                            ePoint2.FromLine.Remove(line);
                            combinePoint.FromLine.Add(line);
                            combinePoint.ToLine.Add(line4);
                            ePoint2.FromLine.Add(line4);
                            line4.ToPointID = line.ToPointID;
                            line.ToPointID = combinePoint.ID;
                            line4.FromPointID = combinePoint.ID;
                            break;
                        }
                    }




                    SetMoveLine(sPoint2.Position, centerPoint, line2, ReturnValues, ReturnData);
                    SetMoveLine(centerPoint, ePoint2.Position, line4, ReturnValues, ReturnData);



                    // Cut distance along line2, used like the one for line1 to move stations onto
                    // line4.
                    lineLength = Math.Round(sPoint2.Position.DistanceTo(centerPoint));

                    foreach (var station in line2.StationList.ToList())
                    {
                        if (lineLength < station.DistanceFromStart)
                        {
                            UndoStation.Add(station.ID, (line2.ID, station.DistanceFromStart));

                            line2.StationList.Remove(station);
                            line4.StationList.Add(station);
                            station.DistanceFromStart -= lineLength;
                        }
                    }



                    // Called after both lines are rewired, so the merge point and both tails
                    // already have their final endpoints.
                    this.Designer.DESIGNER.sm.AddMargeLineMesh(this.Designer, combinePoint, line3, line4);


                    // The merge point's position is set only here, after the mesh call, and then
                    // reported with the other moved nodes.
                    combinePoint.Position = centerPoint;

                    // A point met again in a later pair overwrites its earlier entry instead of
                    // adding a second one.
                    if (ReturnValues.ContainsKey(combinePoint.ID))
                    {
                        ReturnValues[combinePoint.ID] = combinePoint.Position;
                    }

                    else
                    {
                        ReturnValues.Add(combinePoint.ID, combinePoint.Position);
                    }

                    //혹시 라벨이 존재하면 바뀐  포인트에 맞게 교체
                    if (this.Designer.DESIGNER.DicNameLabel.ContainsKey(combinePoint.ID))
                    {
                        // Labels are stored at the reduced scale, hence the division by 100.
                        this.Designer.DESIGNER.DicNameLabel[combinePoint.ID] = (combinePoint.Name, combinePoint.Position.Clone() / 100);
                    }



                    // The new tails join the designer's selection group.
                    this.Designer.DESIGNER._selectGroup.Add(line3.ID);
                    this.Designer.DESIGNER._selectGroup.Add(line4.ID);


                    // Pairs re-pointed at the new tails; they go back on the queue after the scan
                    // so the scan does not meet them.
                    var startLineMarge1 = new List<(RefLine, RefLine, THREE.Vector3)>();


                    // Scans a copy so matching entries can be removed from the queue. An entry
                    // whose crossing lies past the merge point, toward the old end, now crosses
                    // the tail instead, so the cut line is swapped for line3 or line4. Entries
                    // still on the start side keep the cut line unchanged. The else-if order means
                    // only the first matching case is applied to an entry.
                    foreach (var item in list.ToList())
                    {
                        if (item.Item1.ID == line1.ID || item.Item2.ID == line2.ID || item.Item1.ID == line2.ID || item.Item2.ID == line1.ID)
                        {






                            if (item.Item1.ID == line1.ID)
                            {
                                // Positions are divided by 100 to match the scale of item.Item3.
                                if (!GetIsNearStart(centerPoint / 100, sPoint1.Position / 100, ePoint1.Position / 100, item.Item3))
                                {
                                    startLineMarge1.Add((line3, item.Item2, item.Item3));
                                    list.Remove(item);
                                }
                            }
                            else if (item.Item2.ID == line2.ID)
                            {
                                if (!GetIsNearStart(centerPoint / 100, sPoint2.Position / 100, ePoint2.Position / 100, item.Item3))
                                {
                                    startLineMarge1.Add((item.Item1, line4, item.Item3));
                                    list.Remove(item);
                                }
                            }
                            else if (item.Item1.ID == line2.ID)
                            {
                                if (!GetIsNearStart(centerPoint / 100, sPoint2.Position / 100, ePoint2.Position / 100, item.Item3))
                                {
                                    startLineMarge1.Add((line4, item.Item2, item.Item3));
                                    list.Remove(item);
                                }


                            }
                            else if (item.Item2.ID == line1.ID)
                            {
                                if (!GetIsNearStart(centerPoint / 100, sPoint1.Position / 100, ePoint1.Position / 100, item.Item3))
                                {
                                    startLineMarge1.Add((item.Item1, line3, item.Item3));
                                    list.Remove(item);
                                }

                            }

                        }
                    }

                    // Re-queued pairs are handled after the entries already waiting.
                    list.AddRange(startLineMarge1);
                }





                // 변경된 라인 메쉬에 상세 정보 업데이트.

                if (ReturnValues.Count > 0)
                {
                    // Sends every moved node's position together with the IDs of lines whose
                    // properties changed.
                    this.Designer.DESIGNER.UpdatePositionReturn(ReturnValues, ReturnData.Keys);
                }

                if (ReturnData.Count > 0)
                {
                    this.Designer.DESIGNER.SendReturnData(ReturnData);
                }








            }
            catch (Exception ex)
            {
                // Any exception is logged and ends Execute; changes made before it stay in place
                // and no updates are sent.
                Logger.ErrorLogger.SaveLog(ex);
            }


        }

        /// <summary>
        /// Undoes in three stages: restore original line ends, delete the tail lines while
        /// returning their stations, then rebuild the absorbed groups in reverse order.
        /// </summary>
        public override void Undo(List<uint> ids)
        {



            try
            {
                Dictionary<uint, THREE.Vector3> ReturnValues = new Dictionary<uint, THREE.Vector3>();
                Dictionary<uint, List<(string, object)>> ReturnData = new Dictionary<uint, List<(string, object)>>();

                // 라인 데이터 되돌리기
                foreach (var _data in UndoLineData)
                {

                    // Lines or endpoints no longer in the model are skipped.
                    if (this.Designer.NodeReferenceByID.ContainsKey(_data.Key) &&
                        this.Designer.NodeReferenceByID.ContainsKey(_data.Value.Item1) &&
                        this.Designer.NodeReferenceByID.ContainsKey(_data.Value.Item2))
                    {
                        RefLine line = this.Designer.NodeReferenceByID[_data.Key] as RefLine;
                        RefPoint point1 = this.Designer.NodeReferenceByID[_data.Value.Item1] as RefPoint;
                        RefPoint point2 = this.Designer.NodeReferenceByID[_data.Value.Item2] as RefPoint;



                        // Only the end is re-attached; point1 is used just to measure the restored
                        // length and midpoint.
                        SetUndoLine(line, point1, point2);

                        // Updates length and midpoint only; no Quaternion entry is produced here.
                        GetMoveLine(point1.Position, point2.Position, line, ReturnValues, ReturnData);
                    }
                }

                var datasource = this.Designer.insertedNodeDataSource;

                foreach (var item in UndoRemove)
                {
                    RefLine line = item.Value;
                    List<NodeReference> removed = new List<NodeReference>();


                    // Each moved station goes back to its recorded line with its original
                    // distance, if that line still exists.
                    foreach (var station in line.StationList)
                    {
                        if (UndoStation.ContainsKey(station.ID))
                        {
                            var _data = UndoStation[station.ID];
                            var lineID = _data.Item1;
                            var l = _data.Item2;

                            if (this.Designer.NodeReferenceByID.ContainsKey(lineID))
                            {

                                var line1 = this.Designer.NodeReferenceByID[lineID] as RefLine;
                                line1.StationList.Add(station);
                                station.DistanceFromStart = l;
                            }
                        }
                    }


                    // The tail's list is emptied before the tail is deleted.
                    line.StationList.Clear();
                    // Delete fills removed with the nodes it takes out; each is then unregistered
                    // from the model and removed from the inserted-node data source.
                    line.Delete(this.Designer.NodeReferenceByID, ref removed, UndoRemove.Keys.ToList());


                    //map id 컨트롤러에서 제거하기
                    for (int i = 0; i < removed.Count; i++)
                    {
                        var nodeRef = removed[i];
                        this.Designer.RemoveObjReference(nodeRef);
                        var nodeTREE = this.Designer.treeSourceBysimId[nodeRef.ID];

                        if (nodeTREE != null)
                        {
                            if (this.Designer.treeSourceByTreeId.ContainsKey(nodeTREE.ParentID))
                            {
                                var parentNode = this.Designer.treeSourceByTreeId[nodeTREE.ParentID];
                                datasource.Remove(nodeTREE);
                            }
                            else
                            {
                                datasource.Remove(nodeTREE);
                            }
                        }
                    }
                }

                // 합친 그룹을 되살리고 그 자식들을 돌려준다
                foreach (var (group, children) in Enumerable.Reverse(UndoGroup))
                {
                    this.Designer.AddNodeReference(group);
                    // The group's child list starts empty and is refilled only with children that
                    // still exist.
                    this.Designer.DESIGNER._GroupByChildID[group.ID] = new List<uint>();
                    foreach (var child in children.Where(x => this.Designer.NodeReferenceByID.ContainsKey(x.ID)))
                    {
                        // Each child is detached from the group that currently holds it, in both
                        // CoupledModels and the designer's child map, before being moved back.
                        if (this.Designer.NodeReferenceByID.TryGetValue((uint)child.ParentID, out var other))
                            other.CoupledModels.Remove(child);
                        if (this.Designer.DESIGNER._GroupByChildID.TryGetValue((uint)child.ParentID, out var otherChildren))
                            otherChildren.Remove(child.ID);
                        child.ParentID = (int)group.ID;
                        group.CoupledModels.Add(child);
                        this.Designer.DESIGNER._GroupByChildID[group.ID].Add(child.ID);
                        // The tree view node is re-parented to match the restored group.
                        this.Designer.treeSourceBysimId[child.ID].SetParentID(this.Designer.treeSourceBysimId[group.ID].ID, this.Designer);
                    }
                }
                this.Designer.RefrashDataInsertedTreeView();

                if (ReturnValues.Count > 0)
                {
                    this.Designer.DESIGNER.UpdatePositionReturn(ReturnValues, ReturnData.Keys);
                }

                if (ReturnData.Count > 0)
                {
                    this.Designer.DESIGNER.SendReturnData(ReturnData);
                }

                this.Designer.OCUZCUListGridUpdate();
                // Selection switches to the lines whose properties were restored.
                this.Designer.UpdateSelect(ReturnData.Keys.ToList());







            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Returns true when addPos lies on the start side of centerPos along the line. The line's
        /// direction is (end − center) − (start − center), which is end − start, normalised.
        /// Example: start (0,0,0), end (10,0,0), center (4,0,0), addPos (7,0,0) gives direction
        /// (1,0,0) and dot 3, so false, meaning the point lies toward the end.
        /// </summary>
        private bool GetIsNearStart(THREE.Vector3 centerPos, THREE.Vector3 startPos, THREE.Vector3 endPos, THREE.Vector3 addPos)
        {
            Console.WriteLine(centerPos + " / " + startPos + " / " + endPos + " / " + addPos);

            var dirVector1 = addPos.Clone().Sub(centerPos);
            var dirVector2 = startPos.Clone().Sub(centerPos);

            var dirVector22 = endPos.Clone().Sub(centerPos).Clone().Sub(dirVector2).Normalize();

            var dot = dirVector1.Dot(dirVector22);







            if (dot < 0)
            {

                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Re-attaches line to ePoint's FromLine and removes it from the FromLine of the point it
        /// currently ends at, which after Execute is the merge point.
        /// </summary>
        private void SetUndoLine(RefLine line, RefPoint sPoint, RefPoint ePoint)
        {
            if (!ePoint.FromLine.Contains(line))
            {
                ePoint.FromLine.Add(line);
            }


            if (this.Designer.NodeReferenceByID.ContainsKey(line.ToPointID))
            {
                var op = this.Designer.NodeReferenceByID[line.ToPointID] as RefPoint;

                if (op.FromLine.Contains(line))
                {
                    op.FromLine.Remove(line);

                }
            }

            line.ToPointID = ePoint.ID;
        }



        /// <summary>
        /// Sets length to the rounded distance and position to the midpoint, reporting Scale and
        /// position; unlike SetMoveLine it does not send a new rotation.
        /// </summary>
        private void GetMoveLine(THREE.Vector3 startPos, THREE.Vector3 endPos, RefLine line, Dictionary<uint, THREE.Vector3> returnValues,
           Dictionary<uint, List<(string, object)>> returnData)
        {



            double distance = Math.Round(startPos.DistanceTo(endPos));

            var newScale = new THREE.Vector3(0, (float)distance, 0);


            var p2 = ("Scale", (object)newScale);
            line.Distance = distance;


            double centerX = (startPos.X + endPos.X) / 2;
            double centerY = (startPos.Y + endPos.Y) / 2;
            double centerZ = (startPos.Z + endPos.Z) / 2;


            line.Position.X = (float)centerX;
            line.Position.Y = (float)centerY;
            line.Position.Z = (float)centerZ;


            if (!returnData.ContainsKey(line.ID))
            {
                returnData[line.ID] = new List<(string, object)>();
            }

            returnData[line.ID].Add(p2);

            if (!returnValues.ContainsKey(line.ID))
            {
                returnValues.Add(line.ID, line.Position);
            }
            else
            {
                returnValues[line.ID] = line.Position;
            }
        }


        /// <summary>
        /// Fits a line between two positions. The Scale entry stretches along Y, the axis
        /// ApplyQuaternionToMesh rotates from, and the Quaternion turns Y toward the line. Example:
        /// (0,0,0) to (0,0,300) gives length 300, position (0,0,150) and a quarter turn about X.
        /// </summary>
        private void SetMoveLine(THREE.Vector3 startPos, THREE.Vector3 endPos, RefLine line, Dictionary<uint, THREE.Vector3> returnValues,
            Dictionary<uint, List<(string, object)>> returnData)
        {



            double distance = Math.Round(startPos.DistanceTo(endPos));

            var newScale = new THREE.Vector3(0, (float)distance, 0);


            var p2 = ("Scale", (object)newScale);


            line.Distance = distance;


            double centerX = (startPos.X + endPos.X) / 2;
            double centerY = (startPos.Y + endPos.Y) / 2;
            double centerZ = (startPos.Z + endPos.Z) / 2;


            line.Position.X = (float)centerX;
            line.Position.Y = (float)centerY;
            line.Position.Z = (float)centerZ;

            var direction = endPos - startPos;

            direction.Normalize();
            var quternion = ApplyQuaternionToMesh(direction);

            var p1 = ("Quaternion", (object)quternion);
            if (!returnData.ContainsKey(line.ID))
            {
                returnData[line.ID] = new List<(string, object)>();
            }

            returnData[line.ID].Add(p2);
            returnData[line.ID].Add(p1);



            if (!returnValues.ContainsKey(line.ID))
            {
                returnValues.Add(line.ID, line.Position);
            }
            else
            {
                returnValues[line.ID] = line.Position;
            }
        }



        /// <summary>
        /// Builds the rotation from +Y to direction using axis = Y × direction and angle = acos(Y ·
        /// direction); for (0,0,1) that is axis (1,0,0) and angle π/2.
        /// </summary>
        private THREE.Quaternion ApplyQuaternionToMesh(THREE.Vector3 direction)
        {
            // 메시의 방향 벡터를 정규화합니다.
            direction.Normalize();

            // 메시의 기본 방향 벡터 (Y 축 방향으로 가정)을 정의합니다.
            THREE.Vector3 defaultUp = new THREE.Vector3(0, 1, 0);

            // 쿼터니언을 초기화합니다.
            THREE.Quaternion quaternion = new THREE.Quaternion();

            var newDirection = new THREE.Vector3(-defaultUp.X, -defaultUp.Y, -defaultUp.Z);

            // Straight down makes the cross product zero, so a half turn about X is returned
            // directly.
            if (direction.Equals(new THREE.Vector3(0, -1, 0)))
            {
                return quaternion.SetFromAxisAngle(new THREE.Vector3(1, 0, 0), (float)Math.PI);
            }

            if (!ReferenceEquals(direction, defaultUp) && !ReferenceEquals(direction, newDirection))
            {
                // 방향 벡터와 기본 방향 벡터의 크로스 곱으로 회전 축을 계산합니다.
                THREE.Vector3 crossProduct = new THREE.Vector3().CrossVectors(defaultUp, direction).Normalize();

                // 방향 벡터와 기본 방향 벡터의 내적을 통해 회전 각도를 계산합니다.
                float angle = MathF.Acos(THREE.Vector3.Dot(defaultUp, direction));
                // Acos gives NaN when rounding pushes the dot product outside −1..1; a half turn
                // about X is used then.
                if (float.IsNaN(angle) || float.IsInfinity(angle))
                {
                    angle = (float)Math.PI;
                    crossProduct = new THREE.Vector3(1, 0, 0);
                }
                // 계산된 회전 축과 각도를 사용하여 쿼터니언을 생성합니다.
                quaternion = new THREE.Quaternion().SetFromAxisAngle(crossProduct, angle);
            }

            // 쿼터니언을 반환합니다.
            return quaternion;
        }
    }
}

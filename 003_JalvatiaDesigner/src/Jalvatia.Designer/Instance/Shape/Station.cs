/*
 * Places a station on an existing rail line in the designer. Create puts a temporary station mesh
 * in the scene, MouseMove drags it, snaps it onto the line hit by the ray cast and labels its
 * distance from that line's start point, and a right-button MouseUp turns it into a station node
 * attached to the line. StationNodeID is the hand-off between the two events: MouseMove sets it,
 * and MouseUp ignores the click while it is zero. After each placement a fresh Station is created
 * so the user can keep placing.
 */
namespace Jalvatia.Designer
{
    using Jalvatia.Animation;
    using Jalvatia.Animation.User;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using THREE;

    public class Station : Shape
    {
        /// <summary>
        /// ParentID -1 marks the station as not yet in any group; MouseUp later copies the parent
        /// of the line it is dropped on.
        /// </summary>
        public Station(ShapeManager shapeManager) : base(shapeManager)
        {
            this.Color = new THREE.Color(255f, 255f, 0f);
            // 뭔지 모르겠지만 넣어줘야한다...
            shapeManager.Object = this;
            this.ParentID = -1;
            // Zero means no line is under the cursor; MouseMove sets it to the hit line's ID and
            // MouseUp returns early while it stays zero.
            this.StationNodeID = 0;
        }
        public uint StationNodeID { get; set; }
        public THREE.Color Color { get; set; }

        public override void Create(ModelDesigner editor)
        {
            Mesh mesh = this.GetStationUnit();
            // Turns the unit mesh a quarter turn about X, then scales it by 1.5, 0.5 and 1.5.
            mesh.Rotation.X = (float)Math.PI / 2;
            mesh.Scale = new Vector3(1.5f, 0.5f, 1.5f);

            this.TempMeshs.Add(mesh);

            // Keeps the mesh at a fixed spot until the first MouseMove moves it to the cursor.
            mesh.Position.Set(999, 999, 999);

            editor.DESIGNER._scene.Add(mesh);

        }

        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
        }

        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Right)
            {
                if(StationNodeID == 0)
                {
                    return;
                }

                Dictionary<Object3D, NodeReference> createdMeshs = new Dictionary<Object3D, NodeReference>();
                uint lineID = 0;
                // Half-width, in node units, of the square around the cursor in which an existing
                // station on the same line blocks a new one.
                double mouseSize = 200;
                if (editor.NodeReferenceByID.ContainsKey(this.StationNodeID))
                {
                    RefLine line = editor.NodeReferenceByID[this.StationNodeID] as RefLine;

                    if(line != null)
                    {
                        Mesh tempMesh = this.TempMeshs[0];
                        RefPoint fromPoint = editor.NodeReferenceByID[line.FromPointID] as RefPoint;
                        RefPoint toPoint = editor.NodeReferenceByID[line.ToPointID] as RefPoint;
                        // Node positions are divided by 100 to match scene coordinates before
                        // snapping, and scene positions are multiplied by 100 when compared or
                        // measured against nodes.
                        THREE.Vector3 fromPos = fromPoint.Position / 100;
                        THREE.Vector3 toPos = toPoint.Position / 100;

                        tempMesh.Position = SnapMouseToLine(editor, fromPos, toPos, mousePos);

                        if (line.StationList.Count > 0)
                        {
                            foreach (var s in line.StationList)
                            {

                                // Uses the raw cursor rather than the snapped position, scaled up
                                // to node units, and both X and Y must be close to block. For
                                // example, a station at X 500 and the cursor at X 6.5 give 500 -
                                // 650 = -150, which is within 200, so the click is dropped if Y is
                                // also within 200.
                                var diffX = s.Position.X - mousePos.X * 100;
                                var diffY = s.Position.Y - mousePos.Y * 100;

                                if (System.Math.Abs(diffX) <= mouseSize && System.Math.Abs(diffY) <= mouseSize)
                                {
                                    return;
                                }
                            }
                        }

                        RefStation refLineStation = null;

                        // Only AGV and OHT rail lines get a station, and each station receives the
                        // bays listed on both end points, so a bay found on only one end is left
                        // out.
                        if (line is RefAgvRailLine)
                        {
                            refLineStation = new RefAgvRailLineStation();

                            var tempFrom = fromPoint as RefAgvRailPoint;
                            var tempTo = toPoint as RefAgvRailPoint;

                            if (tempFrom.BayList.Count > 0)
                            {
                                foreach (var t in tempFrom.BayList)
                                {
                                    if (tempTo.BayList.Contains(t))
                                    {
                                        (refLineStation as RefAgvRailLineStation).AddBay(t);
                                    }
                                }
                            }
                        }
                        else if(line is RefOhtRailLine)
                        {
                            refLineStation = new RefOhtRailLineStation();

                            var tempFrom = fromPoint as RefOhtRailPoint;
                            var tempTo = toPoint as RefOhtRailPoint;

                            if (tempFrom.BayList.Count > 0)
                            {
                                foreach (var t in tempFrom.BayList)
                                {
                                    if (tempTo.BayList.Contains(t))
                                    {
                                        (refLineStation as RefOhtRailLineStation).AddBay(t);
                                    }
                                }
                            }
                        }
                        
                        // Despite its name, lineID holds the new station's ID, which becomes the
                        // instance key and must be nonzero for the commit below.
                        lineID = refLineStation.ID;

                        this.ParentID = line.ParentID;

                        refLineStation.LineID = line.ID;
                        refLineStation.stationSize = 1.5;

                        line.StationList.Add(refLineStation);


                        // Distance in node units from the line's start point to the snapped mesh.
                        // With the start at the origin and a snapped position of (3, 4, 0), this
                        // is 300 by 400, giving 500.
                        double tempDistance = fromPoint.Position.DistanceTo((tempMesh.Position * 100));

                        refLineStation.DistanceFromStart = tempDistance;

                        // Adds the station to the child list of the line's parent group, so it is
                        // grouped with the line.
                        if (editor.NodeReferenceByID[(uint)this.ParentID] != null)
                        {
                            editor.DESIGNER._GroupByChildID[(uint)this.ParentID].Add(refLineStation.ID);
                        }

                        createdMeshs.Add(tempMesh, refLineStation);


                        if (createdMeshs.Count > 0 && lineID != 0)
                        {

                            // Commits the placement. It draws the mesh as an instance under the
                            // station ID, hands the mesh and node to CreatesComplete, removes the
                            // temporary line segments and starts a new Station with the same
                            // ClassName.
                            this.SM.SetInstanceMesh(tempMesh, lineID, this.Color, editor.DESIGNER);


                            this.CreatesComplete(editor, createdMeshs);

                            this.TempLineSegments.ForEach(mesh => editor.DESIGNER._scene.Remove(mesh));
                            this.TempLineSegments.Clear();

                            Station station = new Station(shapeManager);
                            station.ClassName = this.ClassName;

                            station.Create(editor);

                        }
                    }
                }                
            }
        }
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (this.TempMeshs.Count > 0)
            {
                // Cleared on every move so that a click only targets the line hit by the latest
                // ray cast.
                this.StationNodeID = 0;
                // 위치 초기에 이동
                this.TempMeshs[0].Position = mousePos;

                var id = this.GetLineIDByRayCast(editor);

                if (id != 0)
                {
                    this.StationNodeID = id;

                    ///라인이랑 겹치면 라벨 띄워서 포지션 설정하게 하기

                    RefLine line = editor.NodeReferenceByID[this.StationNodeID] as RefLine;
                    THREE.Vector3 fromPos = editor.NodeReferenceByID[line.FromPointID].Position / 100;
                    THREE.Vector3 toPos = editor.NodeReferenceByID[line.ToPointID].Position / 100;

                    this.TempMeshs[0].Position = SnapMouseToLine(editor, fromPos, toPos, mousePos);

                    // Distance from the start point in node units, rounded to two places; a mesh
                    // snapped 3.456 scene units from the start reads Distance : 345.6.
                    float length = (float)Math.Round((fromPos.DistanceTo(this.TempMeshs[0].Position) * 100), 2);

                    // The label is keyed by the temporary mesh's ID and placed 5 units right of
                    // the mesh and 5 units below it.
                    editor.DESIGNER.ColorLabelAdd((uint)this.TempMeshs[0].Id, $"Distance : {length}", new THREE.Vector3(this.TempMeshs[0].Position.X + 5, this.TempMeshs[0].Position.Y - 5, this.TempMeshs[0].Position.Z));

                }
                else
                {
                    // With no line under the cursor, the labels are cleared.
                    editor.DESIGNER.ColorLabelClear();
                }
            }
        }
        /// <summary>
        /// Copying is handed to the shape manager's equipment copy at the given position.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return this.SM.CopyEqp(editor, mesh, pos);
        }
    }
}

/*
 * Lets the user draw networks of points joined by lines in a 3D designer scene, and rebuilds such
 * networks from saved data. A Lines object works as a small state machine. Mouse moves place
 * preview markers that snap to a grid, to existing points or onto existing lines. Left-button
 * releases turn the previews into RefPoint and RefLine nodes inside a group, link them, and hand
 * over to a new Lines shape that continues from the last point. Node positions are kept at 100
 * times scene units, so each conversion multiplies or divides by 100. Subclasses pick the node
 * types through the ByClass hooks, which call the protected Gen and Process helpers; the base
 * hooks do nothing or return null.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using THREE;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Designer;

/// <summary>
/// One drawing step: a start marker, an end marker and the line between them. After each committed
/// segment a fresh Lines object carries the drawing on.
/// </summary>
public class Lines : Shape
{
    /// <summary>
    /// Helpers such as Create, GenPoint and GenCon use this stored editor, not the editor argument
    /// passed to the event methods.
    /// </summary>
    protected ModelDesigner _editor;

    /// <summary>
    /// Stays true until the left-button release that fixes the start point. MouseMove uses it to
    /// choose between moving the start marker and stretching the end marker.
    /// </summary>
    protected bool FirstClick { get; set; }

    /// <summary>
    /// 라인 색상
    /// </summary>
    public THREE.Color LineColor { get; set; }
    /// <summary>
    /// 포인트, 컨베이너 색상
    /// </summary>
    protected THREE.Color PointColor { get; set; }
    /// <summary>
    /// Scene object for the current segment's start. GenPointLine moves it to each new end point,
    /// so it walks along the chain as segments are committed.
    /// </summary>
    protected THREE.Object3D StartPointMesh { get; set; }
    /// <summary>
    /// Preview marker for the segment end, which follows the mouse once the start is fixed.
    /// </summary>
    protected THREE.Object3D EndPointMesh { get; set; }
    /// <summary>
    /// Preview line between the two markers. With curves it is repointed to one of LstCurveLineMesh
    /// while segments are committed.
    /// </summary>
    protected THREE.Object3D LineMesh { get; set; }
    /// <summary>
    /// Rounded length, in scene units, from the last DrawTempLines call in MouseMove. The split
    /// paths store it times 100 as the rail's Distance.
    /// </summary>
    protected float Distance { get; set; } = 0;
    /// <summary>
    /// When true, GenCon adds a second connector and marks each new line IsTwoWay.
    /// </summary>
    protected bool Twoway { get; set; } = false;

    /// <summary>
    /// ID of an existing point that the cursor snapped to as the segment end, or 0 for none.
    /// MouseMove resets it on every move, and MouseUp reads it to close the drawing onto that
    /// point.
    /// </summary>
    protected uint EndNodeID { get; set; }

    /// <summary>
    /// Cleared when the start comes from an existing point or from a split, and when a following
    /// shape is handed over by ProcessSplitToParent.
    /// </summary>
    protected bool StartCreate { get; set; }

    /// <summary>
    /// IDs handed to GetPointOrLineIDByRayCast on each mouse move: the current chain's recent
    /// points and lines, and the neighbours of an existing start point.
    /// </summary>
    public List<uint> TempSimID { get; set; }

    /// <summary>
    /// Registers itself as the shape manager's current object. Everything starts in the "nothing
    /// fixed yet" state.
    /// </summary>
    public Lines(ModelDesigner editor, ShapeManager shapeManager) : base(shapeManager)
    {
            
        _editor = editor;
        FirstClick = true;
        Distance = 0;
        Twoway = false;
        SplitID = 0; // 초기화
        StartCreate = true;
        SM.Object = this;
        // With -1 left in place, the second click creates a new group through
        // ProcessGenGroupByClass.
        ParentID = -1; // Line 최조 생성 시 -1     
        EndNodeID = 0;
        TempSimID = new List<uint>();

        DrawCurve = false;
        IsRightCurve = false;
        LstCurveLineMesh = new List<THREE.Object3D>();
        LstCurvePointMesh = new List<THREE.Object3D>();
        AddNodes = new List<NodeReference>();
    }
    /// <summary>
    /// Nodes created since the last undoable command. They are submitted together through
    /// AdddObjectCommand and then cleared.
    /// </summary>
    protected List<NodeReference> AddNodes { get; set; } = new List<NodeReference>();
    /// <summary>
    /// Does not touch SM. The split helpers assign SM and SM.Object themselves on shapes built this
    /// way.
    /// </summary>
    public Lines(ModelDesigner editor)
    {
        _editor = editor;
        FirstClick = true;
        Distance = 0;
        Twoway = false;
        SplitID = 0; // 초기화
        StartCreate = true;
        ParentID = -1; // Line 최조 생성 시 -1     
        EndNodeID = 0;
        TempSimID = new List<uint>();

        DrawCurve = false;
        IsRightCurve = false;
        LstCurveLineMesh = new List<THREE.Object3D>();
        LstCurvePointMesh = new List<THREE.Object3D>();

    }
    /// <summary>
    /// Called once with no StartPointMesh to add the start preview marker. Called on a continuation
    /// shape, which already has a StartPointMesh, it adds the end marker and a line placed at the
    /// start position.
    /// </summary>
    public override void Create(ModelDesigner editor)
    {
        var pointObject = AddPointTemp(_editor.DESIGNER._scene, PointColor);
        
        if (StartPointMesh == null)
        {
            StartPointMesh = pointObject;
        }
        else
        {
            EndPointMesh = pointObject;
            LineMesh = AddLineTemp(_editor.DESIGNER._scene, LineColor);
            LineMesh.Position = StartPointMesh.Position.Clone();
        }



        // Two-way connectors are chosen here by class name, not by a constructor argument.
        if (ClassName == "ShuttleRailLines")
        {
            Twoway = true;
        }
    }

    /// <summary>
    /// Rebuilds the instanced meshes for saved groups. Each data row names a group by "_id", and
    /// each of its coupled nodes is drawn as a point, line connector or station.
    /// </summary>
    public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
    {
        try
        {
            Mesh pointMesh = GetPointUnit(PointColor);
            Mesh lineMesh = GetLineUnit(LineColor);
            Mesh conMesh = GetConUnit(PointColor);
            Mesh stationMesh = GetStationUnit();
            // A quarter turn about X, applied once to the shared station template before the loop.
            stationMesh.Rotation.X = (float)(Math.PI / 2);
            pointMesh.Scale = new Vector3(1, 1, 1);
            string strID;
            foreach (Dictionary<string, string> lstAttribute in data)
            {
                // Rows without "_id" fall back to the string "1", which is then looked up like any
                // other ID.
                strID = lstAttribute.GetValueOrDefault("_id", "1");

                // Rows whose ID does not parse, or is not a known node, are skipped silently.
                if (uint.TryParse(strID, out var parseID) && editor.NodeReferenceByID.ContainsKey(parseID))
                {
                    NodeReference quadNode = editor.NodeReferenceByID[parseID];
                    // Starts an empty child list for this group; the loop below fills it with
                    // every coupled node ID.
                    editor.DESIGNER._GroupByChildID.Add(quadNode.ID, new List<uint>());

                    // Later calls such as GenPoint index _GroupByChildID through ParentID, so it
                    // must point at the group being loaded.
                    ParentID = (int)quadNode.ID;

                    Mesh drawMesh = null;
                    THREE.Color color = default;

                    foreach (NodeReference node in quadNode.CoupledModels)
                    {
                        editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(node.ID);
                        if (node is Jalvatia.Animation.User.RefPoint)
                        {
                            Jalvatia.Animation.User.RefPoint refPt = (Jalvatia.Animation.User.RefPoint)node;
                            // One template mesh per kind is repositioned for every node and handed
                            // to SM.SetInstanceMesh, so no new Mesh is created per node.
                            pointMesh.Position = refPt.Position / 100f;
                            drawMesh = pointMesh;
                            color = PointColor;
                        }
                        else if (node is Jalvatia.Animation.User.RefLine)
                        {
                            Jalvatia.Animation.User.RefLine refLine = (Jalvatia.Animation.User.RefLine)node;
                            uint fromPtID = refLine.FromPointID;
                            uint toPtID = refLine.ToPointID;

                            if (editor.NodeReferenceByID.ContainsKey(toPtID))
                            {
                                Jalvatia.Animation.User.RefPoint toPt = editor.NodeReferenceByID[toPtID] as Jalvatia.Animation.User.RefPoint;


                                if (toPt != null && editor.NodeReferenceByID.ContainsKey(fromPtID))
                                {
                                    Jalvatia.Animation.User.RefPoint fromPt = editor.NodeReferenceByID[fromPtID] as Jalvatia.Animation.User.RefPoint;
                                    if (fromPt != null)
                                    {
                                        Vector3 pos = fromPt.Position / 100f;
                                        Vector3 toPos = toPt.Position / 100f;
                                        // The line template sits at the midpoint of its two end
                                        // points. For ends at model (0,0,0) and (300,400,0), scene
                                        // positions are (0,0,0) and (3,4,0) and the midpoint is
                                        // (1.5,2,0).
                                        lineMesh.Position = new Vector3().AddVectors(pos, toPos).MultiplyScalar(0.5f);
                                        color = LineColor;

                                        Vector3 direction = toPos - pos;

                                        // Orients the line along from-to and sizes it by the
                                        // stored Distance scaled to scene units, so 500 becomes a
                                        // length of 5.
                                        SM.ApplyQuaternionToMesh(lineMesh, direction, (float)refLine.Distance / 100f, 1);

                                        drawMesh = lineMesh;
                                        color = LineColor;

                                        // The connector copies the line's rotation and centre and
                                        // is lifted 0.1 in Z to sit above the line.
                                        conMesh.Quaternion.Copy(lineMesh.Quaternion);
                                        conMesh.Position = lineMesh.Position.Clone();
                                        conMesh.Position.Z += 0.1f;


                                        // Two-way lines get two connector instances, both in
                                        // TwoConColor; one-way lines get one in PointColor.
                                        if (refLine.IsTwoWay)
                                        {
                                            var conMesh2 = GetTwoConUnit(TwoConColor);
                                            conMesh2.Quaternion.Copy(conMesh.Quaternion);
                                            conMesh2.Position = conMesh.Position.Clone();

                                            SM.SetInstanceMesh(conMesh, node.ID, TwoConColor, editor.DESIGNER);
                                            SM.SetInstanceMesh(conMesh2, node.ID, TwoConColor, editor.DESIGNER);

                                        }
                                        else
                                        {
                                            SM.SetInstanceMesh(conMesh, node.ID, PointColor, editor.DESIGNER);
                                        }
                                    }
                                }
                            }
                        }
                        else if (node is Jalvatia.Animation.User.RefStation)
                        {
                            Jalvatia.Animation.User.RefStation station = (Jalvatia.Animation.User.RefStation)node;
                            stationMesh.Position = station.Position / 100f;

                            // The station template is scaled by StationSize in X and Z, with Y
                            // fixed at 0.5. A size of 2 gives (2, 0.5, 2).
                            if(station.StationSize != 1) 
                            {
                                stationMesh.Scale = new Vector3((float)station.StationSize, 0.5f, (float)station.StationSize);
                            }
                            else
                            {
                                stationMesh.Scale = new Vector3(1, 0.5f, 1);
                            }
                            drawMesh = stationMesh;
                            color = new THREE.Color(255, 255, 0);
                        }

                        // A node colour whose Name is neither "ffffff" nor "Transparent" replaces
                        // the default colour picked above.
                        if(node.ObjectColor.Name != "ffffff")
                        {
                            if (node.ObjectColor.Name != "Transparent")
                            {
                                color = SM.ConvertDrawingColorToTHREEColor(node.ObjectColor);
                            }
                        }

                        // Draws the mesh chosen for this node under the node's ID.
                        SM.SetInstanceMesh(drawMesh, node.ID, color, editor.DESIGNER);
                    }
                }
            }
        }
        catch (Exception ex)
        {

        }
    }


    /// <summary>
    /// Meshes added here are later removed from the scene through TempMeshs, on Escape, on a
    /// segment commit or on completion.
    /// </summary>
    protected void AddTemp(THREE.Scene scene, THREE.Object3D mesh)
    {
        this.TempMeshs.Add(mesh as Mesh);
        scene.Add(mesh);
    }

    /// <summary>
    /// Preview point marker at unit scale, registered as temporary.
    /// </summary>
    protected THREE.Mesh AddPointTemp(THREE.Scene scene, THREE.Color color)
    {
        var mesh = GetPointUnit(color);
        mesh.Scale = new Vector3(1, 1, 1);


        AddTemp(scene, mesh);

        return mesh;
    }

    /// <summary>
    /// Preview line, registered as temporary; its placement comes later from DrawTempLines.
    /// </summary>
    protected THREE.Mesh AddLineTemp(THREE.Scene scene, THREE.Color color)
    {
        var mesh = GetLineUnit(color);

        AddTemp(scene, mesh);

        return mesh;
    }

    /// <summary>
    /// ID of the existing line under the cursor, or before the first click also a snapped point.
    /// MouseMove clears it on every move, and 0 means nothing is under the cursor.
    /// </summary>
    protected uint SplitID { get; set; }

    /// <summary>
    /// When set, the segment is drawn as a chain of short lines along a quadratic curve instead of
    /// a single line.
    /// </summary>
    protected bool DrawCurve { get; set; }

    /// <summary>
    /// Chooses which side of the start-end line the curve bulges toward; see UpdateArcPoints.
    /// </summary>
    protected bool IsRightCurve { get; set; }

    /// <summary>
    /// Curve preview meshes. There is one line per gap between consecutive curve points, so
    /// MouseMove expects one fewer line mesh than point mesh.
    /// </summary>
    protected List<THREE.Object3D> LstCurveLineMesh { get; set; }    
    protected List<THREE.Object3D> LstCurvePointMesh { get; set; }

    /// <summary>
    /// 첫 포인트 그린 후 라인, 에로우, 포인트 생성
    /// 두번째 클릭하면 포인트 마지막 포인트 생성
    /// 마우스 릴리즈 하면 그전 포인트에 마지막 포인트 넣고 그림
    /// </summary>
    /// <param name="editor"></param>
    /// <param name="eventArgs"></param>
    /// <param name="mousePos"></param>
    /// <param name="shapeManager"></param>
    public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
    {
        // Both the split and the normal path work on the position snapped to a 0.01 grid.
        mousePos = SnapToGrid(mousePos, 0.01f);
        if (eventArgs.Button == MouseButtons.Left)
        {
            // Releasing over an existing line splits it. A line of the same group goes to the
            // parent split, a line of another group to the other-group split, which also merges or
            // adopts groups.
            if (SplitID != 0 && checkLineType(editor.NodeReferenceByID[SplitID]))
            {
                if (editor.NodeReferenceByID[SplitID].ParentID == ParentID)
                {
                    ProcessSplitToParentByClass(shapeManager);
                }
                else
                {
                    ProcessSplitToOtherByClass(shapeManager);
                }
            }
            else
            {
                // First release: fix the start, then create the end marker and line preview at the
                // cursor.
                if (FirstClick)
                {
                    FirstClick = false;

                    // Starting on an existing point reuses it. The preview start marker leaves the
                    // scene, takes that point's ID, and the drawing joins the point's group.
                    if (SplitID != 0 && checkPointType(editor.NodeReferenceByID[SplitID]))
                    {
                        var extStartPt = editor.NodeReferenceByID[SplitID] as Jalvatia.Animation.User.RefPoint;

                        editor.DESIGNER._scene.Remove(StartPointMesh);

                        StartPointMesh.SimID = SplitID;

                        ParentID = editor.NodeReferenceByID[SplitID].ParentID; ;
                        StartCreate = false;

                        // FromLine holds lines ending at this point and ToLine holds lines leaving
                        // it, so FromPointID and ToPointID give the neighbour at the far end.
                        // Those lines and neighbours go into TempSimID.
                        foreach(var line in extStartPt.FromLine)
                        {
                            TempSimID.Add(line.ID);
                            TempSimID.Add(line.FromPointID);
                        }
                        foreach (var line in extStartPt.ToLine)
                        {
                            TempSimID.Add(line.ID);
                            TempSimID.Add(line.ToPointID);
                        }
                    }

                    // Scene objects are created through _editor, while node lookups use the editor
                    // argument.
                    EndPointMesh = this.AddPointTemp(_editor.DESIGNER._scene, PointColor);
                    EndPointMesh.Position = mousePos.Clone();

                    LineMesh = this.AddLineTemp(_editor.DESIGNER._scene, LineColor);
                    LineMesh.Position = mousePos.Clone();

                }
                else
                {
                    // No group yet, as for a drawing started in empty space, so one is created
                    // around the start point first.
                    if (ParentID == -1)
                    {
                        ProcessGenGroupByClass();
                    }

                    if (DrawCurve)
                    {
                        for (int i = 1; i < LstCurvePointMesh.Count - 1; i++)
                        {
                            GenPointLineByClass(StartPointMesh, LstCurvePointMesh[i], LstCurveLineMesh[i - 1]);
                            LineMesh = LstCurveLineMesh[i];

                        }

                    }


                    // Ending on an existing point closes the chain: it is linked into that point
                    // and no follow-up shape is created.
                    if (EndNodeID != 0 && editor.NodeReferenceByID.ContainsKey(EndNodeID)) // 마지막 라인들어가는 노드에 스냅되어 있는지 체크
                    {
                        ProcessCompleteDrawingByClass();
                        editor.AdddObjectCommand(AddNodes);
                        AddNodes.Clear();
                        editor.DESIGNER.ColorLabelClear();
                    }
                    else
                    {

                        // GenPointLineByClass moves StartPointMesh to the new end point, so the
                        // next shape starts exactly where this segment ended.
                        var refLine = GenPointLineByClass(StartPointMesh, EndPointMesh, LineMesh);
                        editor.AdddObjectCommand(AddNodes);
                        AddNodes.Clear();

                        // The new shape gets this segment's point and line IDs in TempSimID.
                        Lines newLines = GenShapeByClass(StartPointMesh, refLine.FromPointID, refLine.ToPointID, refLine.ID);



                        // Previews are removed only after the nodes exist, because the committed
                        // meshes above are those same preview objects.
                        TempLineSegments.ForEach(mesh => editor.DESIGNER._scene.Remove(mesh));
                        TempLineSegments.Clear();

                        TempMeshs.ForEach(mesh => editor.DESIGNER._scene.Remove(mesh));
                        TempMeshs.Clear();


                        editor.DESIGNER.ColorLabelClear();
                        // StartPointMesh is already set on the new shape, so Create adds only the
                        // end marker and line preview for the next segment.
                        newLines.Create(editor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 이동 시 마우스 포인터 따라 그리기
    /// </summary>
    /// <param name="editor"></param>
    /// <param name="eventArgs"></param>
    /// <param name="mousePos"></param>
    /// <param name="shapeManager"></param>
    public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
    {

        // Cleared first, so a split target is kept only while the cursor is actually over it.
        SplitID = 0;

        // Returns the ID of a point or line under the cursor, or 0. TempSimID is passed along with
        // the request.
        var refID = GetPointOrLineIDByRayCast(editor, TempSimID);

        if (refID != 0 && checkLineType(editor.NodeReferenceByID[refID]))
        {
            SplitID = refID;
        }

        // Before the first click the start marker follows the cursor. TempMeshs is empty until
        // Create has added the start marker.
        if (FirstClick && TempMeshs.Count > 0)
        {
            #region 스냅 없이 그리는 기본 라인
            mousePos = SnapToGrid(mousePos, 0.01f);
            // Default placement on the 0.01 grid. The snaps below override it.
            StartPointMesh.Position = mousePos;

            if (refID != 0)
            {

                // Over an existing point the marker jumps to that point, and SplitID records it so
                // MouseUp can reuse the point.
                if (checkPointType(editor.NodeReferenceByID[refID]))
                {
                    var ptObj = editor.NodeReferenceByID[refID] as RefPoint;
                    SplitID = refID;
                    var pos = ptObj.Position / 100f;
                    StartPointMesh.Position = pos.Clone();
                }
                else if (checkLineType(editor.NodeReferenceByID[refID]))
                {
                    // Over an existing line the marker is placed by SnapMouseToLine using the
                    // line's two end points in scene units.
                    var lineObj = editor.NodeReferenceByID[refID] as RefLine;

                    var y1 = editor.NodeReferenceByID[lineObj.FromPointID].Position / 100f;
                    var y2 = editor.NodeReferenceByID[lineObj.ToPointID].Position / 100f;

                    StartPointMesh.Position = SnapMouseToLine(editor, y1, y2, mousePos);

                }
            }
            #endregion
        }
        else if (TempMeshs.Count > 0)
        {
            // Shift constrains the segment. SM.GetSnapPosition gives a direction, which is scaled
            // by the cursor's distance from the start, so only the direction changes.
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                var direction = SM.GetSnapPosition(StartPointMesh.Position, mousePos).Clone();
                var distance = StartPointMesh.Position.DistanceTo(mousePos);
                direction.MultiplyScalar(distance);
                mousePos = new Vector3().AddVectors(StartPointMesh.Position, direction);
            }

            // Re-evaluated on every move, so moving away from a point releases the end snap.
            EndNodeID = 0;
            if (EndPointMesh != null && LineMesh != null)
            {
                if (refID != 0)
                {
                    // An existing point under the cursor becomes the end node; the preview later
                    // jumps to its exact position.
                    if (checkPointType(editor.NodeReferenceByID[refID]))
                    {
                        EndNodeID = refID;
                    }
                    else
                    {
                        var lineObj = editor.NodeReferenceByID[refID] as RefLine;

                        var y1 = editor.NodeReferenceByID[lineObj.FromPointID].Position / 100f;
                        var y2 = editor.NodeReferenceByID[lineObj.ToPointID].Position / 100f;

                        // Over another line the end slides onto that line.
                        mousePos = SnapMouseToLine(editor, y1, y2, mousePos);

                        if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                        {
                            // With Shift held the constrained position is projected onto the line,
                            // which extends past its end points. For a line from (0,0,0) to
                            // (10,0,0) and a constrained point (4,3,0), the projection length is 4
                            // and the end lands at (4,0,0).
                            Vector3 pos = StartPointMesh.Position;
                            Vector3 nextP = SM.GetSnapPosition(pos, mousePos);

                            var dist = (mousePos - pos).Length();
                            Vector3 mowPos = pos + nextP * dist;

                            var direction = (y2 - y1).Normalize();

                            var projLength = Vector3.Dot(mowPos - y1, direction);

                            var mnp = y1 + direction * projLength;

                            mousePos = mnp;
                            EndPointMesh.Position = mousePos;
                        }
                    }
                }

                // The grid snap is applied last, after the line and Shift snaps, and also to
                // points snapped onto a line.
                mousePos = SnapToGrid(mousePos, 0.01f);

                EndPointMesh.Position = mousePos;

                // With no end node the preview stretches to the cursor. With one it stretches to
                // the node's scene position, and the marker moves there too.
                if (EndNodeID == 0)
                {
                    Distance = DrawTempLines(editor, LineMesh, StartPointMesh.Position, EndPointMesh.Position);
                }
                else
                {
                    var endPt = editor.NodeReferenceByID[EndNodeID] as RefPoint;
                    var endPos = endPt.Position / 100f;

                    Distance = DrawTempLines(editor, LineMesh, StartPointMesh.Position, endPos);

                    EndPointMesh.Position = endPos;

                }

                #region 커브
                // The curve points are recomputed from the current start and end markers before
                // each curve line is redrawn between neighbouring points.
                if (DrawCurve)
                {
                    UpdateArcPoints();

                    for (int i = 0; i < LstCurveLineMesh.Count; i++)
                    {
                        // The last curve line ends on the snapped node instead of the last curve
                        // point, and its length becomes the stored Distance.
                        if (EndNodeID != 0 && i == LstCurveLineMesh.Count - 1)
                        {
                            var endPt = editor.NodeReferenceByID[EndNodeID] as RefPoint;
                            Distance = DrawTempLines(editor, LstCurveLineMesh[i], LstCurvePointMesh[i].Position, new Vector3((float)endPt.Position.X / 100f, (float)endPt.Position.Y / 100f, (float)endPt.Position.Z / 100f), true);
                        }
                        else
                        {
                            DrawTempLines(editor, LstCurveLineMesh[i], LstCurvePointMesh[i].Position, LstCurvePointMesh[i + 1].Position, true);
                        }

                    }
                }

                #endregion
            }
        }
    }

    /// <summary>
    /// Escape removes all preview meshes from the scene. It returns ClassName once the start has
    /// been fixed and an empty string before that. The lists themselves are not cleared here.
    /// </summary>
    public override string KeyDown(ModelDesigner editor, PreviewKeyDownEventArgs eventArgs, ShapeManager shapeManager)
    {
        if (eventArgs.KeyCode == Keys.Escape)
        {
            editor.DESIGNER.ColorLabelClear();

            // Only scene membership changes; TempMeshs and TempLineSegments keep their entries.
            TempMeshs.ForEach(mesh => editor.DESIGNER._scene.Remove(mesh));
            TempLineSegments.ForEach(mesh => editor.DESIGNER._scene.Remove(mesh));

            if (FirstClick)
            {
                return string.Empty;
            }

            return ClassName;
        }

        return string.Empty;
    }

    /// <summary>
    /// Places the curve preview points on a quadratic Bezier from start to end. Its control point
    /// lies off the midpoint along a perpendicular, at half the start-end distance in the XY plane.
    /// </summary>
    protected void UpdateArcPoints()
    {
        if (TempMeshs.Count == 0 || !DrawCurve)
        {
            return;
        }

        var p1 = StartPointMesh.Position;
        var p2 = EndPointMesh.Position;

        // P1, P2의 중앙점 계산
        var midX = (p1.X + p2.X) / 2;
        var midY = (p1.Y + p2.Y) / 2;

        // 두 점 간의 방향 벡터 계산 (정규화)
        var dirX = (p2.X - p1.X);
        var dirY = (p2.Y - p1.Y);
        var length = MathF.Sqrt(dirX * dirX + dirY * dirY);

        if (length < 0.0001) // 길이가 0에 가까우면 처리하지 않음.
        {
            return;
        }

        dirX /= length;
        dirY /= length;

        // 수직 방향 벡터 계산
        var perpX = -dirY;
        var perpY = dirX;

        // Example: start (0,0) and end (2,0) give direction (1,0). The perpendicular is (0,1) when
        // IsRightCurve is set and (0,-1) otherwise, so with an offset of 1 the control point is
        // (1,1) or (1,-1), at the start's Z.
        if (!IsRightCurve)
        {
            perpX = dirY;
            perpY = -dirX;
        }


        // 수직 방행으로 P1, P2의 중앙점에서 P3, P4을 결정하기 위한 거리
        var offset = length / 2;

        // P3, P4 좌표 계산
        var p3X = midX + perpX * offset;
        var p3Y = midY + perpY * offset;

        // create new Vector3 for P3
        var p3 = new THREE.Vector3(p3X, p3Y, p1.Z);

        // create new array to store points on the quadratic Bezier curve
        var points = new THREE.QuadraticBezierCurve3(p1, p3, p2).GetPoints(6);

        // GetPoints(6) returns divisions+1 points in three.js, so LstCurvePointMesh needs at least
        // that many entries. The first and last points equal the start and end.
        for (int i = 0; i < points.Count; i++)
        {
            LstCurvePointMesh[i].Position = points[i];
        }


    }

    /// <summary>
    /// 라인그리기
    /// </summary>
    /// <param name="editor"></param>
    /// <param name="line"></param>
    /// <param name="startP"></param>
    /// <param name="endP"></param>
    /// <param name="isOhtCurve"></param>
    /// <returns></returns>
    protected float DrawTempLines(ModelDesigner editor, THREE.Object3D line, THREE.Vector3 startP, THREE.Vector3 endP, bool isOhtCurve = false)
    {
        // Centres the line between the ends and orients and sizes it along start-to-end. It labels
        // the length in model units and returns it rounded back to scene units.
        var scale = new THREE.Vector3().SubVectors(endP, startP);
        var distance = endP.DistanceTo(startP);
        line.Position = new THREE.Vector3().AddVectors(startP, endP).MultiplyScalar(0.5f);
        SM.ApplyQuaternionToMesh(line, scale, distance, 1);
        // The label uses model units. Ends at (0,0,0) and (3,4,0) give distance 5 and the label
        // "Distance : 500".
        editor.DESIGNER.ColorLabelAdd((uint)ParentID, $"Distance : {Math.Round(FixFloat(distance * 100f))}", new THREE.Vector3(line.Position.X + 5, line.Position.Y - 5, line.Position.Z));
        // Same example: Math.Round(500) / 100 returns 5, so Distance keeps a two-decimal scene
        // length.
        return (float)(Math.Round(FixFloat(distance * 100f)) / 100);

    }
    /// <summary>
    /// Turns a preview point mesh into the committed mesh for node pt. It joins the current group,
    /// gets an instance under pt's ID, takes pt's ID as SimID and is passed to CreatesComplete.
    /// ParentID must name an existing group entry.
    /// </summary>
    private Jalvatia.Animation.User.RefPoint GenPoint(Jalvatia.Animation.User.RefPoint pt, THREE.Object3D objPt)
    {
        _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(pt.ID);
        SM.SetInstanceMesh(objPt, pt.ID, PointColor, _editor.DESIGNER);
        objPt.SimID = pt.ID;
        objPt.UpdateMatrix();
        CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(objPt, pt));

        return pt;
    }
    /// <summary>
    /// Commits a line mesh the same way as GenPoint and adds its connector through GenCon. In curve
    /// mode, OHT rail lines are flagged as curved.
    /// </summary>
    protected Jalvatia.Animation.User.RefLine GenLine(Jalvatia.Animation.User.RefLine line, THREE.Object3D objLine)
    {
        // Resets the X scale to 1 before the instance is created.
        objLine.Scale.X = 1;
        _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(line.ID);
        SM.SetInstanceMesh(objLine, line.ID, LineColor, _editor.DESIGNER);
        if (DrawCurve)
        {
            if (line is Jalvatia.Animation.User.RefOhtRailLine railLine)
            {
                railLine.IsCurve = true;
            }
        }

        objLine.SimID = line.ID;
        objLine.UpdateMatrix();

        CreatesComplete(_editor, new KeyValuePair<Object3D, NodeReference>(objLine, line));
        GenCon(objLine, line);

        AddNodes.Add(line);

        return line;
    }

    /// <summary>
    /// Adds the direction connector for a committed line: same rotation and centre as the line,
    /// raised 0.1 in Z.
    /// </summary>
    void GenCon(THREE.Object3D obj, RefLine line)
    {
        var conMesh = GetConUnit(PointColor);
        conMesh.Quaternion.Copy(obj.Quaternion);
        conMesh.Position = obj.Position.Clone();
        conMesh.Position.Z += 0.1f;

        // In two-way mode both connector instances use TwoConColor and the line is marked
        // IsTwoWay.
        if (Twoway)
        {
            SM.SetInstanceMesh(conMesh, line.ID, TwoConColor, _editor.DESIGNER);

            var conMesh2 = GetTwoConUnit(PointColor);
            conMesh2.Position = conMesh.Position.Clone();
            conMesh2.Quaternion = conMesh.Quaternion;

            SM.SetInstanceMesh(conMesh2, line.ID, TwoConColor, _editor.DESIGNER);


            line.IsTwoWay = true;
        }
        else
        {
            SM.SetInstanceMesh(conMesh, line.ID, PointColor, _editor.DESIGNER);
        }
    }
    /// <summary>
    /// Commits one segment: the end point, then the line, then the from/to links. It then moves
    /// StartPointMesh to the new end point so the next segment chains on.
    /// </summary>
    protected Jalvatia.Animation.User.RefLine GenPointLine(THREE.Object3D objExtStartPt, THREE.Object3D objEndPt, THREE.Object3D objLine, Jalvatia.Animation.User.RefPoint refEndPt, Jalvatia.Animation.User.RefLine refLine)
    {
        GenPoint(refEndPt, objEndPt);
        GenLine(refLine, objLine);

        // The start mesh's SimID must already name a registered RefPoint, through ProcessGenGroup,
        // an existing start point or an earlier segment.
        var refExtStartPt = _editor.NodeReferenceByID[objExtStartPt.SimID] as RefPoint;

        refExtStartPt.ToLine.Add(refLine);
        refEndPt.FromLine.Add(refLine);
        // Length is measured between the meshes in scene units and stored in model units. Scene
        // ends 2.5 apart give a Distance of 250.
        var distance = new Vector3().SubVectors(objEndPt.Position.Clone(), objExtStartPt.Position.Clone()).Length();
        refLine.Distance = Math.Round(FixFloat(distance * 100f));
        refLine.FromPointID = refExtStartPt.ID;
        refLine.ToPointID = refEndPt.ID;

        if (DrawCurve)
        {
            if (refLine is Jalvatia.Animation.User.RefOhtRailLine railLine)
            {
                railLine.IsCurve = true;
            }
        }

        // The chain advances here; later segments start from this end point.
        StartPointMesh = objEndPt;
        StartPointMesh.SimID = refEndPt.ID;

        // Both nodes join the pending command that MouseUp submits.
        AddNodes.Add(refEndPt);
        AddNodes.Add(refLine);




        return refLine;
    }

    /// <summary>
    /// Creates a new group at the start marker's position, makes it current through ParentID, and
    /// commits the start point as its first child.
    /// </summary>
    protected void ProcessGenGroup(NodeReference group, NodeReference startP)
    {
        var meshList = new Dictionary<THREE.Object3D, NodeReference>();

        // The group must exist before ParentID is read below and before children are added to
        // _GroupByChildID.
        CreateGroup(_editor, group, StartPointMesh.Position.Clone());

        ParentID = (int)group.ID;

        _editor.DESIGNER._GroupByChildID.Add((uint)ParentID, new List<uint>());
        _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(startP.ID);
        meshList.Add(StartPointMesh, startP);

        CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(StartPointMesh, startP));

        AddNodes.Add(startP);

        meshList.Clear();
        SM.SetInstanceMesh(StartPointMesh, startP.ID, PointColor, _editor.DESIGNER);
    }
    /// <summary>
    /// Ends the segment on a line of the same group. The new end point eP is placed on that line,
    /// rail joins start to eP, a split command is recorded for eP and the line, and shape continues
    /// the drawing from eP.
    /// </summary>
    protected void ProcessSplitToParent(Jalvatia.Animation.User.RefLine rail, Jalvatia.Animation.User.RefPoint eP, Lines shape, ShapeManager shapeManager)

    {
        var pos = EndPointMesh.Position.Clone();
        Dictionary<THREE.Object3D, NodeReference> meshList = new Dictionary<THREE.Object3D, NodeReference>();

        // The end position is projected onto the split line and clamped to its extent.
        if (SplitID != 0 && checkLineType(_editor.NodeReferenceByID[SplitID]))
        {
            var rf = _editor.NodeReferenceByID[SplitID] as RefLine;
            pos = ProjectMouseToLine(rf, pos.Clone());

            CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(EndPointMesh, eP));
        }
        else
        {
            CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(EndPointMesh, eP));

            AddNodes.Add(eP);
        }

        // The node stores the position in model units while the mesh keeps scene units.
        eP.Position = pos * 100f;

        EndPointMesh.Position = pos;

        uint pID = 0;


        _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(eP.ID);


        SM.SetInstanceMesh(EndPointMesh, eP.ID, PointColor, _editor.DESIGNER);

        _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(rail.ID);

        NodeReference refStart;
        THREE.Vector3 scale;
        float distance;

        // In curve mode the single preview line is removed and the inner curve points are
        // committed first, so the final rail joins the last curve point to eP.
        if (DrawCurve)
        {
            _editor.DESIGNER._scene.Remove(LineMesh);
            for (int i = 1; i < LstCurvePointMesh.Count - 1; i++)
            {
                GenPointLineByClass(StartPointMesh, LstCurvePointMesh[i], LstCurveLineMesh[i - 1]);
                LineMesh = LstCurveLineMesh[i];

            }


            scale = new THREE.Vector3().SubVectors(EndPointMesh.Position, StartPointMesh.Position);
            distance = EndPointMesh.Position.DistanceTo(StartPointMesh.Position);
            LineMesh.Position = new THREE.Vector3().AddVectors(StartPointMesh.Position, EndPointMesh.Position).MultiplyScalar(0.5f);

            refStart = _editor.NodeReferenceByID[StartPointMesh.SimID];
        }
        else
        {
            // Without a curve, direction and length are taken from the node positions. The length
            // is divided by 100 for the mesh, and the midpoint uses scene positions.
            refStart = _editor.NodeReferenceByID[StartPointMesh.SimID];

            scale = (eP as RefPoint).Position - (refStart as RefPoint).Position;

            distance = (eP as RefPoint).Position.DistanceTo((refStart as RefPoint).Position) / 100f;
            LineMesh.Position = new THREE.Vector3().AddVectors((refStart as RefPoint).Position / 100f, (eP as RefPoint).Position / 100f).MultiplyScalar(0.5f);
        }

        CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(LineMesh, rail));

        AddNodes.Add(rail);

        SM.ApplyQuaternionToMesh(LineMesh, scale, distance, 1f);

        SM.SetInstanceMesh(LineMesh, rail.ID, LineColor, _editor.DESIGNER);

        GenCon(LineMesh, rail);

        (refStart as RefPoint).ToLine.Add(rail);
        eP.FromLine.Add(rail);
        // Uses the rounded preview length from the last mouse move, not the length recomputed
        // above.
        rail.Distance = Distance * 100f;
        rail.FromPointID = refStart.ID;
        rail.ToPointID = eP.ID;


        TempLineSegments.ForEach(mesh => _editor.DESIGNER._scene.Remove(mesh));
        TempLineSegments.Clear();

        pID = eP.ID;

        // The list is cleared and then handed on by reference, so the following shape starts with
        // only the three IDs added below.
        TempSimID.Clear();

        _editor.AddSplitCommand(pID, SplitID);
        _editor.AdddObjectCommand(AddNodes);

        // The following shape inherits the manager, class name, group and FirstClick state, and
        // starts at this segment's end mesh.
        shape.SM = shapeManager;
        shape.SM.Object = shape;
        shape.ClassName = ClassName;
        shape.StartPointMesh = EndPointMesh;
        shape.StartCreate = false;
        shape.ParentID = ParentID;
        shape.FirstClick = FirstClick;
        shape.TempSimID = TempSimID;
        shape.TempSimID.Add(eP.ID);
        shape.TempSimID.Add(rail.ID);
        shape.TempSimID.Add(refStart.ID);

        // StartPointMesh is set, so Create adds only the end and line previews.
        shape.Create(_editor);
    }
    protected virtual void ProcessSplitToParentByClass(ShapeManager shapeManager)
    {
    }
    /// <summary>
    /// Handles a split on a line of another group. On the first click it starts the drawing on that
    /// line. Later it ends the segment on the line, joins the two groups, links the rail and starts
    /// a new Lines shape.
    /// </summary>
    protected void ProcessSplitToOther(Jalvatia.Animation.User.RefPoint sP, Jalvatia.Animation.User.RefLine rail, Jalvatia.Animation.User.RefPoint eP, Lines lines, ShapeManager shapeManager)
    {
        // TempMeshs[0] is the start marker added by Create, so the split position starts from the
        // marker's place.
        var pos = TempMeshs[0].Position;
        if (SplitID != 0 && checkLineType(_editor.NodeReferenceByID[SplitID]))
        {
            var rf = _editor.NodeReferenceByID[SplitID] as RefLine;
            pos = ProjectMouseToLine(rf, pos.Clone());
        }
        Dictionary<THREE.Object3D, NodeReference> meshList = new Dictionary<THREE.Object3D, NodeReference>();
        uint pID = 0;

        // If this drawing already has a group it is combined with the split line's group.
        // Otherwise the drawing adopts the line's group.
        if (ParentID != -1 && _editor.NodeReferenceByID.ContainsKey((uint)ParentID))
        {
            _editor.LinesGroupCombine(ParentID, _editor.NodeReferenceByID[SplitID].ParentID);
        }
        else
        {
            ParentID = _editor.NodeReferenceByID[SplitID].ParentID;
        }


        // Start on a line: the start point is committed at the projected position and a split is
        // recorded. The end and line previews are then built by hand as Create would.
        if (FirstClick)
        {
            _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(sP.ID);

            meshList.Add(StartPointMesh, sP);
            StartPointMesh.Position = pos;
            CreatesComplete(_editor, meshList);
            SM.SetInstanceMesh(StartPointMesh, sP.ID, PointColor, _editor.DESIGNER);



            pID = sP.ID;

            _editor.AddSplitCommand(pID, SplitID);


            FirstClick = false;
            StartCreate = false;

            var newPt = GetPointUnit(PointColor);


            newPt.Scale = new Vector3(1, 1, 1);

            EndPointMesh = newPt;

            TempMeshs.Add(newPt);

            newPt.Position = pos.Clone();

            _editor.DESIGNER._scene.Add(newPt);

            var newLine = GetLineUnit(LineColor);
            LineMesh = newLine;

            TempMeshs.Add(newLine);

            newLine.Position = pos.Clone();

            _editor.DESIGNER._scene.Add(newLine);

        }
        else
        {
            // When sP is not given, the start is taken from the node behind the start mesh.
            if (sP == null)
            {
                sP = _editor.NodeReferenceByID[StartPointMesh.SimID] as RefPoint;
            }

            // An uncommitted start point is committed here along with the segment.
            if (!_editor.NodeReferenceByID.ContainsKey(sP.ID))
            {
                CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(StartPointMesh, sP));

                AddNodes.Add(sP);

                _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(sP.ID);

                SM.SetInstanceMesh(StartPointMesh, sP.ID, PointColor, _editor.DESIGNER);
            }

            // Curve mode commits the inner curve points first, as ProcessSplitToParent does,
            // before the final rail and eP.
            if (DrawCurve)
            {
                _editor.DESIGNER._scene.Remove(LineMesh);
                for (int i = 1; i < LstCurvePointMesh.Count - 1; i++)
                {
                    GenPointLineByClass(StartPointMesh, LstCurvePointMesh[i], LstCurveLineMesh[i - 1]);
                    LineMesh = LstCurveLineMesh[i];

                }


                var scale = new THREE.Vector3().SubVectors(EndPointMesh.Position, StartPointMesh.Position);
                var distance = EndPointMesh.Position.DistanceTo(StartPointMesh.Position);
                LineMesh.Position = new THREE.Vector3().AddVectors(StartPointMesh.Position, EndPointMesh.Position).MultiplyScalar(0.5f);

                var refStart = _editor.NodeReferenceByID[StartPointMesh.SimID];

                CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(LineMesh, rail));
                CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(EndPointMesh, eP));

                AddNodes.Add(rail);
            }
            else
            {
                CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(LineMesh, rail));
                CreatesComplete(_editor, new KeyValuePair<THREE.Object3D, NodeReference>(EndPointMesh, eP));

                AddNodes.Add(rail);
                AddNodes.Add(eP);
            }
            _editor.AdddObjectCommand(AddNodes);

            LineMesh.UpdateMatrix();

            _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(eP.ID);
            _editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(rail.ID);


            SM.SetInstanceMesh(EndPointMesh, eP.ID, PointColor, _editor.DESIGNER);
            SM.SetInstanceMesh(LineMesh, rail.ID, LineColor, _editor.DESIGNER);
            GenCon(LineMesh, rail);

            // A registered start point is linked through its registered instance; otherwise sP is
            // linked directly and given the current group.
            if (_editor.NodeReferenceByID.ContainsKey(StartPointMesh.SimID))
            {
                RefPoint refXSP = _editor.NodeReferenceByID[StartPointMesh.SimID] as RefPoint;
                refXSP.ToLine.Add(rail);
                rail.FromPointID = refXSP.ID;
            }
            else
            {
                sP.ParentID = ParentID;
                sP.ToLine.Add(rail);
                rail.FromPointID = sP.ID;
            }

            eP.FromLine.Add(rail);
            // Stores the last preview length in model units, as in ProcessSplitToParent.
            rail.Distance = Distance * 100f;
            rail.ToPointID = eP.ID;

            TempLineSegments.ForEach(mesh => _editor.DESIGNER._scene.Remove(mesh));
            TempLineSegments.Clear();



            _editor.DESIGNER.ColorLabelClear();


            _editor.AddSplitCommand(eP.ID, SplitID);

            // Only SM and ClassName are set here, so unless lines already holds a start mesh,
            // Create begins a new drawing with a new start marker.
            lines.SM = shapeManager;
            lines.SM.Object = lines;

            lines.ClassName = ClassName;
            lines.Create(_editor);
        }
    }
    /// <summary>
    /// Hook for subclasses; the base class does nothing.
    /// </summary>
    protected virtual void ProcessSplitToOtherByClass(ShapeManager shapeManager) 
    {
    }
    /// <summary>
    /// Hook called on the second click when no group exists yet; the base class does nothing.
    /// </summary>
    protected virtual void ProcessGenGroupByClass() 
    {
    }
    /// <summary>
    /// Hook that builds the concrete point and line and calls GenPointLine; the base returns null.
    /// </summary>
    protected virtual Jalvatia.Animation.User.RefLine GenPointLineByClass(THREE.Object3D objExtStartPt, THREE.Object3D objEndPt, THREE.Object3D objLine)
    {
        return null;
    }

    /// <summary>
    ///  첫 포인트 그린 후 다음 샵 create
    /// </summary>
    /// <param name="shape"></param>
    /// <param name="objNextPt"></param>
    /// <param name="startPtID"></param>
    /// <param name="endPtID"></param>
    /// <param name="lineID"></param>
    /// <returns></returns>
    protected Lines GenShape(Lines shape, THREE.Object3D objNextPt, uint startPtID, uint endPtID, uint lineID)
    {
        // Copies the state needed to continue: class, start mesh, group and FirstClick. The three
        // IDs go into TempSimID.
        shape.ClassName = ClassName;
        shape.StartPointMesh = objNextPt;




        shape.ParentID = this.ParentID;
        shape.FirstClick = FirstClick;
        shape.TempSimID.Add(startPtID);
        shape.TempSimID.Add(endPtID);
        shape.TempSimID.Add(lineID);
        return shape;
    }
    /// <summary>
    /// Hook that builds the next concrete Lines and fills it through GenShape; the base returns
    /// null.
    /// </summary>
    protected virtual Lines GenShapeByClass(THREE.Object3D objNextPt, uint startPtID, uint endPtID, uint lineID)
    {
        return null;
    }
    /// <summary>
    /// Closes the chain onto EndNodeID: refLine links the current start point to that existing
    /// point and all previews are removed.
    /// </summary>
    protected void ProcessCompleteDrawing(Jalvatia.Animation.User.RefLine refLine)
    {
        // The end preview marker is not needed because the end is an existing point.
        _editor.DESIGNER._scene.Remove(EndPointMesh);

        var refStart = _editor.NodeReferenceByID[StartPointMesh.SimID] as RefPoint;
        var refEnd = _editor.NodeReferenceByID[EndNodeID] as RefPoint;

        refStart.ToLine.Add(refLine);
        refEnd.FromLine.Add(refLine);

        // The length is taken from the node positions and is not rounded. Model (0,0,0) and
        // (300,400,0) give 5 in scene units and a Distance of 500.
        float a = new Vector3().SubVectors(new Vector3((float)refStart.Position.X / 100, (float)refStart.Position.Y / 100, (float)refStart.Position.Z / 100), new Vector3((float)refEnd.Position.X / 100, (float)refEnd.Position.Y / 100, (float)refEnd.Position.Z / 100)).Length();
        refLine.Distance = a * 100f;
        refLine.FromPointID = refStart.ID;
        refLine.ToPointID = refEnd.ID;

        _editor.DESIGNER.CreatNode(ClassName);

        TempLineSegments.ForEach(mesh => _editor.DESIGNER._scene.Remove(mesh));

        TempLineSegments.Clear();

        TempMeshs.ForEach(mesh => _editor.DESIGNER._scene.Remove(mesh));

        TempMeshs.Clear();
    }
    /// <summary>
    /// Hook for the closing step; the base class does nothing.
    /// </summary>
    protected virtual void ProcessCompleteDrawingByClass() 
    {
        
    }
    /// <summary>
    /// Projects mousePos onto the segment between the line's end points and clamps it to them. For
    /// a line from (0,0,0) to (10,0,0), the mouse at (12,3,0) gives (10,0,0) and (-2,1,0) gives
    /// (0,0,0).
    /// </summary>
    private THREE.Vector3 ProjectMouseToLine(Jalvatia.Animation.User.RefLine line, THREE.Vector3 mousePos)
    {
        var y1 = _editor.NodeReferenceByID[line.FromPointID].Position / 100f;
        var y2 = _editor.NodeReferenceByID[line.ToPointID].Position / 100f;

        var direction = y2.Clone().Sub(y1).Normalize();
        var lineToMouse = mousePos.Clone().Sub(y1);

        // The projection length is clamped to 0 through the segment length, so the result never
        // passes either end point.
        var dotProduct = Math.Max(0, Math.Min(y2.Clone().Sub(y1).Length(), Vector3.Dot(lineToMouse, direction)));
        var projection = y1.Clone().Add(direction.MultiplyScalar(dotProduct));

        // Adding the offset back to y1 gives the projected point itself.
        return y1.Clone().Add(projection.Clone().Sub(y1));


    }

    /// <summary>
    /// Applies a parameter change to each given node ID and then selects those IDs in the viewport.
    /// Only "IsTwoWay" is acted on.
    /// </summary>
    public override void ChangeParameter(ModelDesigner editor, string parameter, object value, List<uint> simIDs)
    {
        Dictionary<Object3D, NodeReference> newObjs = new Dictionary<Object3D, NodeReference>();

        List<NodeReference> beforeObjs = new List<NodeReference>();

        foreach (var simID in simIDs)
        {
            if (parameter == "IsTwoWay")
            {
                bool isTrue;
                // The value's text must parse as a boolean, such as "True" or "false". A null
                // value or other text leaves that node unchanged.
                if(bool.TryParse(value?.ToString(), out isTrue))
                {
                    SM.SetLineTwoway(editor, simID, isTrue, TwoConColor);
                }
            }
        }

        // Runs even when nothing was changed.
        editor.DESIGNER.AddViewportSelect(simIDs);
    }
}

/*
 * Draws conveyor networks interactively in the 3D designer and rebuilds them from stored data; a
 * group node holds conveyor points, segments joining two points, and optional stations. While
 * drawing, MouseMove keeps a preview plane and arrow (TempMeshs) between StartPoint and EndPoint.
 * The first left release fixes the start, either at a free position or at the open end of an
 * existing segment found by ray cast. The second release turns the preview into instanced meshes
 * plus RefConveyorPoint and RefConveyor nodes, then starts a new ConveyorLines that continues from
 * the new end point. Node positions and sizes are kept at 100 times scene units, so every transfer
 * between nodes and meshes multiplies or divides by 100.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using THREE;
using Color = THREE.Color;
using Vector3 = THREE.Vector3;
using Jalvatia;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Material = THREE.Material;
using Jalvatia.Designer;

#endregion

namespace Jalvatia.Designer;

/// <summary>
/// Width is the segment length along its direction (plane scale Y, stored as RefConveyor.Distance)
/// and Depth is its cross size (plane scale X, stored as RefConveyor.Width). StartPoint, EndPoint
/// and UnitVector are in scene units and are shared by the mouse handlers, Create and the ray-cast
/// helper.
/// </summary>
public class ConveyorLines : Shape
{
    /// <summary>
    /// True until a left release has fixed the start point; while true, MouseMove drags the whole
    /// preview with the cursor.
    /// </summary>
    public bool FirstClick { get; set; }
    public Vector3 StartPoint { get; set; }
    public Vector3 EndPoint { get; set; }
    /// <summary>
    /// Segment direction as a unit vector; (0,1,0) is the default whenever no direction is known.
    /// </summary>
    public Vector3 UnitVector { get; set; }
    public Color Color { get; set; }
    public Color ConColor { get; set; }
    public Color PointColor { get; set; }
    public float Depth { get; set; }
    public float Width { get; set; }
    /// <summary>
    /// Point mesh the next segment starts from: its Position gives StartPoint in Create, and its
    /// SimID identifies the start node in MouseUp.
    /// </summary>
    public Object3D StartPointMesh { get; set; }
    public bool Twoway { get; set; }
    /// <summary>
    /// True when completing a segment must also create a new group and start point; false when this
    /// instance continues from StartPointMesh.
    /// </summary>
    public bool StartCreate { get; set; }

    /// <summary>
    /// ID of an existing open end point the cursor snapped to before the first click; 0 means none.
    /// </summary>
    public uint StartPointID { get; set; }

    /// <summary>
    /// Registers itself as the shape manager's active object and takes the default length and cross
    /// size from the shape manager; ParentID -1 means no group is assigned yet.
    /// </summary>
    public ConveyorLines(ShapeManager shapeManager) : base(shapeManager)
    {
        FirstClick = true;
        StartPoint = new Vector3();
        EndPoint = new Vector3();
        Color = SM.ConvertHexToColor("0x979797");
        ConColor = SM.ConvertHexToColor("0x0000ff");
        PointColor = SM.ConvertHexToColor("0x5C5CFF");
        UnitVector = new Vector3(0, 1, 0);
        Width = SM.GetConvDistance;
        Depth = SM.GetConvWidth;
        StartCreate = true;

        SM.Object = this;
        ParentID = -1;
        StartPointID = 0;
    }

    /// <summary>
    /// Builds the preview plane and arrow and parks them at (999,999,999), away from the view,
    /// until a mouse move places them. When continuing from StartPointMesh the preview is placed at
    /// once: with a length of 3 along UnitVector (1,0,0) from (2,0,0), EndPoint is (5,0,0) and both
    /// meshes sit at the center (3.5,0,0), the arrow raised 0.1 on Z so it draws above the plane.
    /// </summary>
    public override void Create(ModelDesigner editor)
    {
        var meshs = GetConveyorUnit(Width, Depth);
        if (meshs != null)
        {
            foreach (var mesh in meshs)
            {
                mesh.Position.Set(999, 999, 999);
                editor.DESIGNER._scene.Add(mesh);
                TempMeshs.Add(mesh);
            }

            if (!StartCreate)
            {
                StartPoint = StartPointMesh.Position;
                Vector3 offset = UnitVector.Clone().MultiplyScalar(Width);
                EndPoint = new Vector3().AddVectors(StartPoint, offset);
                Vector3 linesVector = (EndPoint - StartPoint);
                var center = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                foreach (var mesh in TempMeshs)
                {
                    mesh.Position = center.Clone();
                    if (mesh.Name == "ConveyorArrow")
                    {
                        mesh.Position.Z += 0.1f;
                    }

                    // Orientation comes from the start-to-end vector here; in continuation mode
                    // MouseMove later only stretches the length and keeps this rotation.
                    SM.ApplyConveyorQuaternionToMesh(mesh, linesVector);
                }
            }
        }
    }

    /// <summary>
    /// Recreates instanced meshes for each stored conveyor group whose "_id" resolves to a node; a
    /// non-numeric or unknown ID is skipped, and an absent "_id" is read as 1. A single point mesh
    /// and a single station mesh are repositioned for each node before SetInstanceMesh. Any
    /// exception ends the rest of the load silently through the empty catch.
    /// </summary>
    public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
    {
        try
        {
            var pointMesh = GetPointUnit(PointColor);
            var stationMesh = GetStationUnit();
            stationMesh.Rotation.X = (float)Math.PI / 2f;
            pointMesh.Scale = new Vector3(2, 0.5f, 2);
            foreach (var line in data)
            {
                if (uint.TryParse(line.GetValueOrDefault("_id", "1"), out uint lineID))
                {
                    if (editor.NodeReferenceByID.ContainsKey(lineID))
                    {
                        var lineRef = editor.NodeReferenceByID[lineID] as RefConveyorLines;
                        // The group's child IDs are collected under its own ID, and its name label
                        // is placed at its position scaled down by 100.
                        editor.DESIGNER._GroupByChildID.Add(lineRef.ID, new List<uint>());
                        ParentID = (int)lineRef.ID;
                        editor.DESIGNER.DicNameLabel[lineID] = (lineRef.Name, lineRef.Position.Clone() / 100f);
                        // mesh0 and meshColor carry the mesh and default color chosen by the
                        // matching type branch into the SetInstanceMesh call after the branches.
                        Mesh mesh0 = null;
                        var meshColor = new Color();
                        foreach (var nodeRef in lineRef.CoupledModels)
                        {
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(nodeRef.ID);
                            //點
                            if (nodeRef is RefConveyorPoint pointRef)
                            {
                                pointMesh.Position = pointRef.Position / 100;
                                mesh0 = pointMesh;
                                meshColor = PointColor;

                            }
                            //線
                            else if (nodeRef is RefConveyor convRef)
                            {
                                List<Mesh> conveyors;
                                // Two-way segments get the double-arrow geometry; stored sizes are
                                // divided by 100, so a Distance of 250 gives a length of 2.5.
                                if (convRef.IsTwoWay)
                                {
                                    conveyors = GetConveyorTwoUnit((float)convRef.Distance / 100, (float)convRef.Width / 100);
                                }
                                else
                                {
                                    conveyors = GetConveyorUnit((float)convRef.Distance / 100, (float)convRef.Width / 100);
                                }

                                //確保有兩個點的ID存在
                                if (editor.NodeReferenceByID.ContainsKey(convRef.ToPoint_ID))
                                {
                                    if (editor.NodeReferenceByID[convRef.ToPoint_ID] is RefConveyorPoint toPointRef)
                                    {
                                        if (editor.NodeReferenceByID.ContainsKey(convRef.FromPoint_ID))
                                        {
                                            if (editor.NodeReferenceByID[convRef.FromPoint_ID] is RefConveyorPoint fromPointRef)
                                            {
                                                StartPoint = fromPointRef.Position / 100;
                                                EndPoint = toPointRef.Position / 100;
                                                var center = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                                                // The basis below maps local X onto the segment
                                                // direction: right is Z cross direction and up
                                                // completes the right-handed frame. For direction
                                                // (1,0,0), right is (0,1,0) and up is (0,0,1),
                                                // giving the identity matrix.
                                                Vector3 linesVector = (EndPoint.Clone() - StartPoint).Normalize();
                                                var initialUp = new Vector3(0, 0, 1);
                                                var direction = linesVector.Clone().Normalize();
                                                var right = initialUp.Clone().Cross(direction).Normalize();
                                                var up = direction.Clone().Cross(right).Normalize();
                                                var rotationMatrix = new Matrix4();
                                                rotationMatrix.Set(
                                                    direction.X, right.X, up.X, 0,
                                                    direction.Y, right.Y, up.Y, 0,
                                                    direction.Z, right.Z, up.Z, 0,
                                                    0, 0, 0, 1
                                                );
                                                // q turns the plane's length axis, local Y, onto
                                                // local X by a quarter turn about -Z. Because
                                                // q2.Multiply(q) applies q first, the plane's Y ends
                                                // up along the segment direction.
                                                var q = new Quaternion();
                                                q.SetFromAxisAngle(new Vector3(0, 0, -1), (float)Math.PI / 2);//等同於單位線
                                                var q2 = new Quaternion();
                                                q2.SetFromRotationMatrix(rotationMatrix);
                                                q2.Multiply(q);
                                                foreach (var conv in conveyors)
                                                {
                                                    conv.Position = center.Clone();
                                                    conv.ApplyQuaternion(q2);
                                                    // The plane takes the group's color below; the arrow
                                                    // gets its own instance at once, raised 0.1 on Z
                                                    // above the plane with the arrow color.
                                                    if (conv.Name == "Conveyor")
                                                    {
                                                        mesh0 = conv;
                                                        meshColor = Color;
                                                    }
                                                    else
                                                    {
                                                        conv.Position.Z += 0.1f;
                                                        SM.SetInstanceMesh(conv, nodeRef.ID, ConColor, editor.DESIGNER);
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                            //位置
                            else if (nodeRef is RefConveyorStation stationRef)
                            {
                                stationMesh.Position = stationRef.Position / 100;
                                mesh0 = stationMesh;
                                stationMesh.Scale = new Vector3(2, 0.5f, 2);
                                meshColor = new Color(255f, 255f, 0f);
                            }

                            // A custom object color replaces the type default unless it is white
                            // or transparent, which count as no override.
                            if (nodeRef.ObjectColor.Name != "ffffff" && nodeRef.ObjectColor.Name != "Transparent")
                            {
                                meshColor = SM.ConvertDrawingColorToTHREEColor(nodeRef.ObjectColor);
                            }

                            SM.SetInstanceMesh(mesh0, nodeRef.ID, meshColor, editor.DESIGNER);
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Escape removes the preview meshes and highlight outlines from the scene. It returns an empty
    /// string before the first click and ClassName afterwards; every other key returns an empty
    /// string.
    /// </summary>
    public override string KeyDown(ModelDesigner editor, PreviewKeyDownEventArgs eventArgs, ShapeManager shapeManager)
    {
        if (eventArgs.KeyCode == Keys.Escape)
        {
            TempMeshs.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            TempLineSegments.ForEach(lines => { editor.DESIGNER._scene.Remove(lines); });

            if (FirstClick)
            {
                return string.Empty;
            }

            return ClassName;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A left press has no effect; the drawing steps run on release in MouseUp.
    /// </summary>
    public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos,
        ShapeManager shapeManager)
    {
        if (eventArgs.Button == MouseButtons.Left)
        {
        }
    }

    /// <summary>
    /// The first left release fixes the start and the second completes a segment, after which a
    /// fresh ConveyorLines instance carries on from the new end point.
    /// </summary>
    public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos,
        ShapeManager shapeManager)
    {
        if (eventArgs.Button == MouseButtons.Left)
        {
            // The start is fixed only when GetCheckNodeByRayCast allows it. If MouseMove snapped
            // to an open end (StartPointID nonzero), the segment joins that point's group and
            // reuses the point; otherwise the click position becomes the start.
            if (FirstClick && GetCheckNodeByRayCast(editor))
            {
                FirstClick = false;
                if (StartPointID != 0)
                {
                    StartCreate = false;
                    ParentID = editor.NodeReferenceByID[StartPointID].ParentID;
                    TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
                }
                else
                {
                    StartPoint = mousePos.Clone();
                }
            }
            else if (!FirstClick)
            {
                var transMeshItems = new Dictionary<Object3D, NodeReference>();
                // Only a segment that starts a new network creates the group node and its start
                // point. The start point is committed through its own CreatesComplete call, and
                // transMeshItems is then cleared so the segment's batch below holds only the end
                // point and the plane.
                if (StartCreate)
                {
                    var lines = new RefConveyorLines();

                    var pointMesh = GetPointUnit(PointColor);
                    pointMesh.Position = StartPoint.Clone();
                    pointMesh.Scale = new Vector3(1.5f, 0.5f, 1.5f);
                    CreateGroup(editor, lines, pointMesh.Position);
                    ParentID = (int)lines.ID;
                    editor.DESIGNER._scene.Add(pointMesh);

                    var startRef = new RefConveyorPoint();
                    SM.SetInstanceMesh(pointMesh, startRef.ID, PointColor, editor.DESIGNER);
                    editor.DESIGNER._GroupByChildID.Add((uint)ParentID, new List<uint>());
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(startRef.ID);
                    transMeshItems.Add(pointMesh, startRef);
                    StartPointMesh = pointMesh;
                    CreatesComplete(editor, transMeshItems);
                    transMeshItems.Clear();
                }

                var endPointMesh = GetPointUnit(PointColor);
                endPointMesh.Position = EndPoint.Clone();
                endPointMesh.Scale = new Vector3(1.5f, 0.5f, 1.5f);
                editor.DESIGNER._scene.Add(endPointMesh);

                var endRef = new RefConveyorPoint();

                // Distance is the segment length and Width its cross size, both stored at 100
                // times scene units: a length of 2.5 is stored as 250.
                var toLine = new RefConveyor()
                {
                    Distance = Width * 100,
                    Width = Depth * 100,
                };

                SM.SetInstanceMesh(endPointMesh, endRef.ID, PointColor, editor.DESIGNER);
                editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(endRef.ID);
                transMeshItems.Add(endPointMesh, endRef);

                // The start node is the snapped point when StartPointID is set, otherwise the node
                // found by StartPointMesh's SimID, which must already be a key of
                // NodeReferenceByID.
                NodeReference startPoint;
                if (StartPointID != 0)
                {
                    startPoint = editor.NodeReferenceByID[(uint)StartPointID];
                }
                else
                {
                    startPoint = editor.NodeReferenceByID[StartPointMesh.SimID];
                }

                (startPoint as RefConveyorPoint).ToLine.Add(toLine);
                // Links run both ways: the start point lists the segment in ToLine, the end point
                // in FromLine, and the segment stores both IDs. An end point with an empty ToLine
                // is what the ray-cast helper treats as an open end.
                endRef.FromLine.Add(toLine);

                toLine.FromPoint_ID = startPoint.ID;
                toLine.ToPoint_ID = endRef.ID;
                // StartPos is the node position, already in stored units, while EndPos scales
                // EndPoint by 100. The segment node is moved to their midpoint, so StartPos
                // (0,0,0) and EndPos (300,0,0) give (150,0,0).
                toLine.StartPos = startPoint.Position;
                toLine.EndPos = new Vector3(EndPoint.X * 100, EndPoint.Y * 100, EndPoint.Z * 100);
                var center = toLine.StartPos + (toLine.EndPos - toLine.StartPos) / 2;
                toLine.Translate(center.X, center.Y, center.Z);

                editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(toLine.ID);
                // The arrow gets an instance with the arrow color but is not added to
                // transMeshItems, so only the plane is committed as the segment's mesh.
                foreach (var mesh in TempMeshs)
                {
                    if (mesh.Name == "ConveyorArrow")
                    {
                        SM.SetInstanceMesh(mesh, toLine.ID, ConColor, editor.DESIGNER);
                    }
                    else
                    {
                        SM.SetInstanceMesh(mesh, toLine.ID, Color, editor.DESIGNER);
                        transMeshItems.Add(mesh, toLine);
                    }
                }

                // TempMeshs is replaced with a new list, so later Escape or MouseMove calls on
                // this instance no longer touch the committed meshes.
                TempMeshs = new List<Mesh>();
                CreatesComplete(editor, transMeshItems);

                //Continuous drawing
                var line = new ConveyorLines(shapeManager)
                {
                    ClassName = ClassName,
                    StartPointMesh = endPointMesh,
                    StartCreate = false,
                    ParentID = ParentID,
                    Width = this.Width,
                    Depth = this.Depth,
                    UnitVector = this.UnitVector,
                    FirstClick = this.FirstClick
                };
                // The new instance's constructor makes it the shape manager's active object.
                // Create then places its preview from the new end point along the same UnitVector
                // and Width, and since FirstClick is already false, the next release completes the
                // next segment.
                line.Create(editor);
            }
        }
    }

    /// <summary>
    /// The update depends on the mode: continuing from an existing point, hovering before the first
    /// click, or dragging the end of a new segment.
    /// </summary>
    public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos,
        ShapeManager shapeManager)
    {
        if (!StartCreate)
        {
            // In continuation mode the direction stays fixed. Holding Ctrl sets the length to the
            // cursor's distance from StartPoint, so start (0,0,0) and cursor (3,4,0) give 5, and
            // only the plane is stretched along its length axis.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                Vector3 linesVector = new Vector3().SubVectors(StartPoint, mousePos);
                Width = linesVector.Length();
                Vector3 offset = UnitVector.Clone().MultiplyScalar(Width);
                EndPoint = new Vector3().AddVectors(StartPoint, offset);
                var center = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                foreach (var mesh in TempMeshs)
                {
                    mesh.Position = center.Clone();
                    if (mesh.Name == "ConveyorArrow")
                    {
                        mesh.Position.Z += 0.1f;
                    }
                    else
                    {
                        mesh.Scale.Y = (Width);
                    }
                }
            }
        }
        else
        {
            if (FirstClick && TempMeshs.Count > 0)
            {
                // StartPoint follows the cursor first. The ray-cast helper then overwrites it and
                // UnitVector when the cursor is over a segment with an open end, so the preview
                // starts at that end and points along the segment.
                StartPoint = mousePos;

                var xId = GetIntersectsByRayCastSimIDConveyorPoint(editor);

                if (xId != 0)
                {
                    StartPointID = xId;
                }
                else
                {
                    // Over anything else the snap is dropped and the default direction restored,
                    // so an earlier snap does not carry into the first click.
                    StartPointID = 0;
                    UnitVector = new Vector3(0, 1, 0);
                }

                Vector3 offset = UnitVector.Clone().MultiplyScalar(Width);

                EndPoint = new Vector3().AddVectors(StartPoint, offset);
                var center = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                Vector3 linesVector = EndPoint - StartPoint;
                foreach (var mesh in TempMeshs)
                {
                    mesh.Position = center.Clone();
                    if (mesh.Name == "ConveyorArrow")
                    {
                        mesh.Position.Z += 0.1f;
                    }

                    SM.ApplyConveyorQuaternionToMesh(mesh, linesVector);
                }
            }
            else if (!FirstClick && TempMeshs.Count > 0)
            {
                // The snap result is multiplied by Width and used as the offset from StartPoint;
                // without Ctrl, Width keeps its last value.
                var snapEndPoint = shapeManager.GetSnapPosition(StartPoint, mousePos);

                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    Vector3 linesVector = new Vector3().SubVectors(StartPoint, mousePos);
                    Width = linesVector.Length();
                }

                //Set the end position of the geometry
                Vector3 offset = snapEndPoint.Clone().MultiplyScalar(Width);
                EndPoint = new Vector3().AddVectors(StartPoint, offset);
                // 計算線段的方向向量
                UnitVector = new Vector3().SubVectors(EndPoint, StartPoint);

                // 如果向量太小，給一個預設方向
                if (UnitVector.Length() < 0.001)
                {
                    UnitVector = new Vector3(0, 1, 0);
                }
                else
                {
                    UnitVector = UnitVector.Normalize();
                }

                var direction = UnitVector.Clone().Normalize();
                var upVector = new Vector3(0, 1, 0);

                // 計算垂直於兩個向量的向量
                var rotationAxis = new Vector3().CrossVectors(upVector, direction).Normalize();

                // 計算方向向量和Y軸方向之間的夾角
                Quaternion meshRotation;
                // The rotation turns the plane's length axis, +Y, onto the direction: for
                // direction (1,0,0) the axis is (0,0,-1) and the angle is acos(0) = π/2. The dot
                // product is clamped to [-1, 1] because rounding can push it just outside that
                // range, where Acos returns NaN.
                if (rotationAxis.Length() > 0)
                {
                    // 計算夾角，確保有被夾角包含正負
                    var angle = (float)Math.Acos((float)Math.Max(-1, Math.Min(1, upVector.Dot(direction))));
                    meshRotation = new Quaternion().SetFromAxisAngle(rotationAxis, angle);
                }
                else
                {
                    // When the direction is parallel to Y the cross product is zero: pointing up
                    // needs no rotation, and pointing down needs a half turn about Z.
                    if (direction.Y >= 0.99)
                    {
                        meshRotation = Quaternion.Identity();
                    }
                    else
                    {
                        var angle = (float)Math.PI;
                        meshRotation = new Quaternion().SetFromAxisAngle(new Vector3(0, 0, 1), angle);
                    }
                }

                var center = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);

                foreach (var mesh in TempMeshs)
                {
                    mesh.Position = center.Clone();
                    if (mesh.Name == "ConveyorArrow")
                    {
                        mesh.Position.Z += 0.1f;
                    }
                    else
                    {
                        mesh.Scale.Y = (Width);
                    }

                    // The rotation is set absolutely with Copy rather than accumulated, and
                    // UpdateMatrix rebuilds each mesh's local matrix from the new position, scale
                    // and quaternion.
                    mesh.Quaternion.Copy(meshRotation);
                    mesh.UpdateMatrix();
                }
            }
        }
    }

    /// <summary>
    /// Copying is handed entirely to the shape manager's CopyEqp with the mesh and target position.
    /// </summary>
    public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
    {
        return SM.CopyEqp(editor, mesh, pos);
    }

    /// <summary>
    /// Returns the plane first and the arrow second; other methods tell them apart by Name, not by
    /// order. The 1×1 plane is scaled to depth across (X) and width along (Y), so width is the
    /// segment length, while the arrow uses the shared SM geometry without scaling.
    /// </summary>
    public List<THREE.Mesh> GetConveyorUnit(float width, float depth)
    {
        List<THREE.Mesh> total = new List<THREE.Mesh>();


        THREE.PlaneGeometry cubeGeometry = new THREE.PlaneGeometry(1, 1, 1, 1);
        var arrowMesh = new THREE.Mesh(SM.TempConveyorArrowGeometry, new MeshPhongMaterial()
        {
            Color = ConColor,
            Transparent = true,
            Opacity = 0.9f,
        });
        arrowMesh.Name = "ConveyorArrow";

        var coungMesh = new THREE.Mesh(cubeGeometry, new MeshPhongMaterial()
        {
            Color = Color,
            Transparent = true,
            Opacity = 0.4f,
            Side = Constants.DoubleSide
        });
        coungMesh.Name = "Conveyor";

        coungMesh.Scale.Set(depth, width, 1);

        total.Add(coungMesh);
        total.Add(arrowMesh);

        return total;
    }

    /// <summary>
    /// Same layout as GetConveyorUnit, but with the two-way arrow geometry and the name
    /// "ConveyorTwoArrow". Load handles it like any other mesh that is not the plane.
    /// </summary>
    public List<THREE.Mesh> GetConveyorTwoUnit(float width, float depth)
    {
        List<THREE.Mesh> total = new List<THREE.Mesh>();


        THREE.PlaneGeometry cubeGeometry = new THREE.PlaneGeometry(1, 1, 1, 1);
        var arrowMesh = new THREE.Mesh(SM.TempConveyorTwoArrowGeometry, new MeshPhongMaterial()
        {
            Color = ConColor,
            Transparent = true,
            Opacity = 0.9f,
        });
        arrowMesh.Name = "ConveyorTwoArrow";

        var coungMesh = new THREE.Mesh(cubeGeometry, new MeshPhongMaterial()
        {
            Color = Color,
            Transparent = true,
            Opacity = 0.4f,
            Side = Constants.DoubleSide
        });
        coungMesh.Name = "Conveyor";

        coungMesh.Scale.Set(depth, width, 1);

        total.Add(coungMesh);
        total.Add(arrowMesh);

        return total;
    }

    /// <summary>
    /// Applies a parameter change to each selected node that is a conveyor segment and ignores
    /// other node types. Station deletions are collected and passed to MultipleRemove in one call
    /// after every selected segment has been processed.
    /// </summary>
    public override void ChangeParameter(ModelDesigner editor, string parameter, object value, List<uint> simIDs)
    {
        Dictionary<Object3D, NodeReference> transMeshItems = new Dictionary<Object3D, NodeReference>();
        List<NodeReference> deleteList = new List<NodeReference>();
        foreach (var simID in simIDs)
        {
            var nodeRef = editor.NodeReferenceByID[simID];
            if (nodeRef is RefConveyor convRef)
            {
                if (parameter == "ConveyorType")
                {
                    if (value.ToString() != "NONE")
                    {
                        // Any value other than "NONE" adds a station, but only if the parent group
                        // holds none linked to this segment, so repeated calls add at most one.
                        if (!editor.NodeReferenceByID[(uint)convRef.ParentID].CoupledModels.OfType<RefConveyorStation>().Any(station => station.ConveyorID == convRef.ID))
                        {
                            var stationMesh = GetStationUnit();
                            stationMesh.Scale = new Vector3(2, 0.5f, 2);
                            //移動到線中間
                            stationMesh.Rotation.X = (float)Math.PI / 2f;
                            // The station is placed at the segment's stored position divided by
                            // 100, raised 0.1 on Z.
                            stationMesh.Position = new Vector3((float)convRef.Position.X / 100, (float)convRef.Position.Y / 100, (float)convRef.Position.Z / 100);
                            stationMesh.Position.Z += 0.1f;

                            var stationRef = new RefConveyorStation()
                            {
                                ConveyorID = convRef.ID,
                                ParentID = convRef.ParentID
                            };
                            convRef.StationList.Add(stationRef);

                            editor.DESIGNER._GroupByChildID[(uint)convRef.ParentID].Add(stationRef.ID);

                            transMeshItems.Add(stationMesh, stationRef);
                            // The station is committed on its own before its instance color is
                            // set, and the batch is cleared for the next segment.
                            CreatesComplete(editor, transMeshItems);
                            transMeshItems.Clear();

                            SM.SetInstanceMesh(stationMesh, stationRef.ID, new Color(255f, 255f, 0f), editor.DESIGNER);
                        }
                    }
                    else
                    {
                        // StationList is emptied in every case, but the station node is deleted
                        // only when it has no FromLinked or ToLinked entries; a linked station
                        // stays in the group.
                        convRef.StationList.Clear();
                        NodeReference parentRef = editor.NodeReferenceByID[(uint)convRef.ParentID];
                        if (parentRef.CoupledModels.OfType<RefConveyorStation>().Any(station => station.ConveyorID == convRef.ID))
                        {
                            var stationRef = parentRef.CoupledModels.OfType<RefConveyorStation>().First(station => station.ConveyorID == convRef.ID);
                            if (stationRef.FromLinked.Count == 0 && stationRef.ToLinked.Count == 0)
                            {
                                if (editor.DESIGNER._GroupByChildID[parentRef.ID].Contains(stationRef.ID))
                                {
                                    editor.DESIGNER._GroupByChildID[parentRef.ID].Remove(stationRef.ID);
                                }

                                deleteList.Add(stationRef);
                            }
                        }
                    }
                }
                else if (parameter == "IsTwoWay")
                {
                    // Any value whose ToString parses as a bool, such as true or "False", is
                    // accepted; anything else is ignored.
                    if (value != null && bool.TryParse(value.ToString(), out bool twoWayValue))
                    {
                        SM.SetConveyorTwoway(editor, simID, twoWayValue, ConColor);
                    }
                }
            }
        }

        if (deleteList.Count > 0)
        {
            MultipleRemove(editor, deleteList);
        }
    }
    
   
    /// <summary>
    /// Highlights and returns the end point of the segment under the cursor when that end has no
    /// outgoing segment, so a new segment can continue from it; otherwise returns 0. Outlines from
    /// the previous call are removed first, so they do not pile up across mouse moves. Only the
    /// nearest hit counts, and only when it is an instance of an InstancedMesh mapped to a sim ID.
    /// </summary>
    public uint GetIntersectsByRayCastSimIDConveyorPoint(ModelDesigner editor)
    {
        var intersects = editor.DESIGNER.GetIntersectsByRayCast();
        TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
        TempLineSegments.Clear();
        if (intersects.Count > 0)
        {
            var obj = intersects[0];
            var intersectsID = obj.instanceId;
            var intersectsObject = obj.object3D;
            if (intersectsObject is THREE.InstancedMesh instancedMesh)
            {
                var key = (instancedMesh.typeNum, intersectsID);
                if (editor.DESIGNER._InstanceToSimID.ContainsKey(key))
                {
                    var simID = editor.DESIGNER._InstanceToSimID[key];
                    if (editor.NodeReferenceByID[simID] is RefConveyor refConveyor)
                    {
                        if (editor.NodeReferenceByID[refConveyor.ToPoint_ID] is RefConveyorPoint refConveyorPoint)
                        {
                            if (refConveyorPoint.ToLine.Count == 0)
                            {
                                if (editor.NodeReferenceByID[refConveyor.FromPoint_ID] is RefConveyorPoint fromConveyorPoint)
                                {
                                    var position = new THREE.Vector3();
                                    var q = new THREE.Quaternion();
                                    var scale = new THREE.Vector3();
                                
                                    var intersect = new Matrix4();
                                    instancedMesh.getMatrixAt(intersectsID, intersect);
                                    // The rotation is read from the hit instance's own matrix and
                                    // given to the outline so that it lines up with the segment.
                                    intersect.Decompose(position, q, scale);
                                
                                    position.ApplyMatrix4(instancedMesh.MatrixWorld);

                                    var selectObjs = new SelectObject(instancedMesh, intersectsID);
                                
                                    var lines = GetEdges(selectObjs);
                                    TempLineSegments.Add(lines);
                                    lines.Quaternion = q;
                                    editor.DESIGNER._scene.Add(lines);
                                    
                                    // On success StartPoint becomes the open end in scene units
                                    // and UnitVector the segment direction; stored points (0,0,0)
                                    // to (0,300,0) give (0,1,0).
                                    StartPoint = refConveyorPoint.Position / 100;
                                    Vector3 temp = fromConveyorPoint.Position / 100;

                                    UnitVector = new Vector3().SubVectors(StartPoint, temp);
                                    UnitVector = UnitVector.Normalize();
                                    
                                    return refConveyorPoint.ID;
                                }
                            }
                        }
                    }
                }
            }
        }

        return 0;
    }
}

/*
 * Places a box-shaped unit onto a conveyor in the 3D designer and rebuilds such units when a
 * layout is loaded. While placing, MouseMove makes the preview box follow the cursor and snap to a
 * conveyor that has no incoming links, and it records that conveyor in ConveyorID. A right-click
 * then builds a station on the conveyor, links it both ways to the new unit, and starts a fresh
 * preview for the next placement. Load draws saved units only when the conveyor they reference
 * still exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using THREE;
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using Jalvatia.Animation;

namespace Jalvatia.Designer
{
    /// <summary>
    /// Stored node positions are 100 times scene units, so positions are divided by 100 before
    /// drawing and multiplied back when saved.
    /// </summary>
    public class IROCV : Shape
    {
        public Color Color { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// Zero means the cursor is not over a usable conveyor, and right-click then does nothing.
        /// </summary>
        public uint ConveyorID { get; set; }
        public IROCV(ShapeManager shapeManager) : base(shapeManager)
        {
            Color = shapeManager.ConvertHexToColor("0x558BCF");
            shapeManager.Object = this;
            ParentID = -1;
            Height = 5;
            ConveyorID = 0;
        }
        public override void Create(ModelDesigner editor)
        {
            // Builds the preview box, 15 by 15 by Height, which MouseMove moves and MouseUp turns
            // into the placed unit.
            Mesh mesh = GetBoxUnit(Color);

            mesh.Scale.Set(15, 15, Height);
            TempMeshs.Add(mesh);

            // Parks the preview far off view until the first MouseMove positions it.
            mesh.Position.Set(999, 999, 999);
            editor.DESIGNER._scene.Add(mesh);
        }
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                // One template mesh is repositioned and recoloured for each record before
                // SetInstanceMesh is called.
                Mesh mesh = GetBoxUnit(Color);
                mesh.Scale.Set(15, 15, Height);
                foreach (Dictionary<string, string> instance in data)
                {
                    // A missing "_id" falls back to 1, so such a record is looked up as node 1.
                    if (uint.TryParse(instance.GetValueOrDefault("_id", "1"), out uint ID))
                    {
                        if (editor.NodeReferenceByID.ContainsKey(ID))
                        {
                            var ROCV = editor.NodeReferenceByID[ID] as RefIROCV;
                            // A position of (1500, 0, 0) gives a label at (15, 0, 0) in scene
                            // units.
                            editor.DESIGNER.DicNameLabel[ID] = (ROCV.Name, (ROCV.Position.Clone()) / 100);

                            // Units without a linked conveyor, or whose conveyor no longer exists,
                            // still get a label but no mesh.
                            if (ROCV.BufferConvID != 0)
                            {
                                if (editor.NodeReferenceByID.ContainsKey(ROCV.BufferConvID))
                                {
                                    mesh.Position = (ROCV.Position) / 100;
                                    var conv = editor.NodeReferenceByID[ROCV.BufferConvID];
                                    // A saved colour named ffffff or Transparent falls through to
                                    // the shape's default Color below.
                                    if (ROCV.ObjectColor.Name != "ffffff")
                                    {
                                        if (ROCV.ObjectColor.Name != "Transparent")
                                        {
                                            var color = SM.ConvertDrawingColorToTHREEColor(ROCV.ObjectColor);
                                            SM.SetInstanceMesh(mesh, ID, color, editor.DESIGNER);
                                            continue;
                                        }
                                    }
                                    SM.SetInstanceMesh(mesh, ID, Color, editor.DESIGNER);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception e) { }
        }
        #region Event
        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            var button = eventArgs.Button;
        }
        /// <summary>
        /// ConveyorID must have been set by MouseMove first; it is nonzero only while the cursor
        /// was last over an unlinked conveyor.
        /// </summary>
        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Right)
            {
                if (ConveyorID == 0)
                    return;
                var conveyor = editor.NodeReferenceByID[ConveyorID] as RefConveyor;
                if (conveyor != null)
                {
                    RefIROCV ROCV = new RefIROCV();
                    // The preview mesh becomes the placed unit's mesh, and a new preview is
                    // created at the end of this method.
                    Mesh mesh = (Mesh)TempMeshs[0];
                    RefConveyorStation Station = new RefConveyorStation();
                    Mesh stationUnit = GetStationUnit();
                    stationUnit.Scale = new Vector3(2, 0.5f, 2);
                    Dictionary<Object3D, NodeReference> refs = new Dictionary<Object3D, NodeReference>();
                    refs.Add(stationUnit, Station);
                    refs.Add(mesh, ROCV);
                    Station.ConveyorID = conveyor.ID;
                    conveyor.StationList.Add(Station);
                    // The station is drawn at the conveyor's position in scene units, raised by
                    // 0.1.
                    stationUnit.Position = conveyor.Position / 100;
                    stationUnit.Position += 0.1f;
                    conveyor.SetType("EQPPORT");
                    // A station on a grouped conveyor joins the same group so that it is selected
                    // and moved with it.
                    if (editor.NodeReferenceByID[(uint)conveyor.ParentID] != null)
                    {
                        Station.ParentID = conveyor.ParentID;
                        editor.DESIGNER._GroupByChildID[(uint)conveyor.ParentID].Add(Station.ID);
                    }
                    stationUnit.Rotation.X = (float)(Math.PI / 2);
                    // Registers the new station and unit nodes with their meshes, which is why
                    // their IDs are then used for instancing and links.
                    CreatesComplete(editor, refs);
                    // Clears the conveyor highlight outline left by the last raycast.
                    TempLineSegments.ForEach(mesh => editor.DESIGNER._scene.Remove(mesh));
                    SM.SetInstanceMesh(mesh, ROCV.ID, Color, editor.DESIGNER);
                    SM.SetInstanceMesh(stationUnit, Station.ID, new Color(255, 255, 0), editor.DESIGNER);

                    // Links are made in both directions between station and unit, and neither call
                    // goes through the command path.
                    new Link(SM) { ClassName = "Link" }.NotCommandMakeLink(editor, Station.ID, ROCV.ID, stationUnit.Position, mesh.Position);
                    new Link(SM) { ClassName = "Link" }.NotCommandMakeLink(editor, ROCV.ID, Station.ID, mesh.Position, stationUnit.Position);
                    // Load draws a unit only when BufferConvID is nonzero, so this records the
                    // conveyor the unit sits on.
                    ROCV.BufferConvID = ConveyorID;

                    new IROCV(shapeManager) { ClassName = this.ClassName }.Create(editor);
                }
            }
        }
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (TempMeshs.Count > 0)
            {
                // Raises the box by half its Height, for example 2.5 when Height is 5, before any
                // snapping.
                TempMeshs[0].Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z + Height / 2);
                var itemTuple = GetIntersectsByRayCastSimIDConveyor(editor);
                var simID = itemTuple.Item1;
                var quaternion = itemTuple.Item2;
                if (simID != 0)
                {
                    // On a hit, the preview jumps to the conveyor's position and rotation.
                    // Otherwise it stays at the cursor with a default rotation.
                    if (editor.NodeReferenceByID[simID] is RefConveyor conveyor)
                    {

                        var convPos = conveyor.Position;
                        TempMeshs[0].Position = new Vector3((float)convPos.X / 100, (float)convPos.Y / 100, (float)convPos.Z / 100);
                        TempMeshs[0].Quaternion = quaternion;
                        ConveyorID = simID;
                    }
                    else
                    {
                        ConveyorID = 0;
                        TempMeshs[0].Quaternion = quaternion;
                    }
                }
                else
                {
                    ConveyorID = 0;
                    TempMeshs[0].Quaternion = quaternion;
                }

            }
        }
        #endregion
        #region Copy
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
        /// <summary>
        /// Returns the sim ID and rotation of the conveyor instance under the cursor. A conveyor
        /// that already has incoming links (FromLinked) is rejected, so each conveyor takes one
        /// unit. When it finds a match, it also adds a highlight outline to the scene.
        /// </summary>
        public (uint, Quaternion) GetIntersectsByRayCastSimIDConveyor(ModelDesigner editor)
        {
            Quaternion quaternion = new Quaternion();
            List<Intersection> intersects = editor.DESIGNER.GetIntersectsByRayCast();
            // Clears the previous outline on every call so that only one highlight is shown at a
            // time.
            TempLineSegments.ForEach(mesh => editor.DESIGNER._scene.Remove(mesh));
            TempLineSegments.Clear();

            if (intersects.Count > 0)
            {
                // Only the first intersection is checked, so an object in front of a conveyor
                // hides it.
                Intersection intersect = intersects[0];
                int instanceId = intersect.instanceId;
                InstancedMesh instanceMesh = intersect.object3D as InstancedMesh;
                if (instanceMesh != null)
                {
                    // Instanced meshes are mapped to nodes by the pair of mesh type number and
                    // instance index.
                    var tuItem = (instanceMesh.typeNum, instanceId);
                    if (editor.DESIGNER._InstanceToSimID.ContainsKey(tuItem))
                    {
                        uint simoID = editor.DESIGNER._InstanceToSimID[tuItem];
                        var nodeRef = editor.NodeReferenceByID[simoID];
                        if (nodeRef is RefConveyor && nodeRef.FromLinked.Count == 0)
                        {
                            Vector3 pos = new Vector3();
                            Vector3 scale = new Vector3();
                            Matrix4 matrix = new Matrix4();
                            instanceMesh.getMatrixAt(instanceId, matrix);
                            // The rotation comes from the instance's own matrix. The position is
                            // computed but the caller uses the conveyor's stored Position instead.
                            matrix.Decompose(pos, quaternion, scale);
                            pos.ApplyMatrix4(instanceMesh.MatrixWorld);
                            SelectObject selectObject = new SelectObject(instanceMesh, instanceId);
                            var mesh = GetEdges(selectObject);

                            TempLineSegments.Add(mesh);
                            mesh.Quaternion = quaternion;
                            editor.DESIGNER._scene.Add(mesh);

                            return (simoID, quaternion);
                        }
                    }
                }
            }
            // No match returns ID 0 and a default-constructed quaternion.
            return (0, quaternion);
        }
        #endregion
    }
}

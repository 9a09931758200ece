/*
 * Draws and reloads generic equipment boxes in the same two-step way as EQP, but always backed by
 * a RefEquipment and with its own default colour. Create puts a cross pointer and then a box into
 * TempMeshs. MouseDown fixes the start corner and drops the pointer, and MouseMove stretches the
 * box between that corner and the cursor. MouseUp clamps the footprint, stores the dimensions
 * times 100 on a new RefEquipment, draws an instance and starts a fresh Equipment. Load turns each
 * saved reference back into a box instance.
 */
using System;
using System.Collections.Generic;
using THREE;
using Jalvatia.Animation;
using System.Windows.Forms;
using Jalvatia.Animation.User;

namespace Jalvatia.Designer
{
    public class Equipment : Shape
    {
        public bool IsDrawing { get; set; }
        public bool FirstClick { get; set; }
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        public bool EndClick { get; set; }
        public Color Color { get; set; }
        public float Depth { get; set; }
        protected Object3D StartPointMesh { get; set; } = null;
        /// <summary>
        /// The constructor registers itself as the shapeManager's Object, so each successor built
        /// in MouseUp takes over from the shape just finished.
        /// </summary>
        public Equipment(ShapeManager shapeManager) : base(shapeManager)
        {
            IsDrawing = false;
            FirstClick = true;
            StartPoint = new Vector3();
            EndPoint = new Vector3();
            EndClick = false;
            Depth = shapeManager.GetEQPDepth;
            Color = shapeManager.ConvertHexToColor("0x98FB98");
            shapeManager.Object = this;
            ParentID = -1;
        }
        public override void Create(ModelDesigner editor)
        {
            Mesh meshPointer = GetCrossPointer();
            Mesh mesh = GetBoxUnit(this.Color);
            StartPointMesh = meshPointer;
            // The pointer must be added first: MouseDown removes TempMeshs[0], expecting it to be
            // the pointer.
            TempMeshs.Add(meshPointer);
            TempMeshs.Add(mesh);
            mesh.Position.Set(999f, 999f, 999f);
            meshPointer.Position.Set(999f, 999f, 999f);
            editor.DESIGNER._scene.Add(meshPointer);
            editor.DESIGNER._scene.Add(mesh);
        }
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                // One template mesh is repositioned for each record and handed to
                // SM.SetInstanceMesh together with that record's ID.
                Mesh mesh1 = GetBoxUnit(this.Color);
                foreach (Dictionary<string, string> eq in data)
                {
                    uint ID;
                    // A record whose _id doesn't parse or isn't in NodeReferenceByID is skipped; a
                    // missing _id defaults to 1.
                    if (uint.TryParse(eq.GetValueOrDefault("_id", "1"), out ID) && editor.NodeReferenceByID.ContainsKey(ID))
                    {
                        var OR = editor.NodeReferenceByID[ID];
                        mesh1.Position = OR.Position / 100f;
                        editor.DESIGNER.DicNameLabel[ID] = (OR.Name, OR.Position.Clone() / 100f);
                        // Only RefEquipment records set scale and rotation. Sizes are divided by
                        // 100 (2000 gives 20), and angles are multiplied by π/180 to get radians.
                        if (OR is RefEquipment refEQP)
                        {
                            mesh1.Scale = new Vector3((float)refEQP.Width / 100, (float)refEQP.Height / 100, (float)refEQP.Depth / 100);
                            mesh1.Rotation.X = (float)(refEQP.CurrentRotateX * 0.017453292519943295);
                            mesh1.Rotation.Y = (float)(refEQP.CurrentRotateY * 0.017453292519943295);
                            mesh1.Rotation.Z = (float)(refEQP.CurrentRotateZ * 0.017453292519943295);
                        }
                        // The label is moved above the centre by the Z scale, replacing the entry
                        // written just before it when OR.ID equals ID.
                        var pos = mesh1.Position.Clone();
                        pos.Z += mesh1.Scale.Z;
                        editor.DESIGNER.DicNameLabel[OR.ID] = (OR.Name, pos);
                        // A colour named ffffff or Transparent is treated as unset, and the
                        // default Color is used.
                        if (OR.ObjectColor.Name != "ffffff" && OR.ObjectColor.Name != "Transparent")
                        {
                            Color col = SM.ConvertDrawingColorToTHREEColor(OR.ObjectColor);
                            SM.SetInstanceMesh(mesh1, ID, col, editor.DESIGNER);
                            continue;
                        }
                        SM.SetInstanceMesh(mesh1, ID, Color, editor.DESIGNER);
                    }
                }
            }
            catch { }
        }
        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            // The base handler runs on every button press, before the middle-button check.
            base.MouseDown(editor, eventArgs, mousePos, shapeManager);
            if (eventArgs.Button == MouseButtons.Middle)
            {
                // Without a raycast hit, nothing changes and the following MouseUp is ignored
                // because IsDrawing stays false.
                if (GetCheckNodeByRayCast(editor))
                {
                    editor.DESIGNER._scene.Remove(StartPointMesh);
                    // Drops the pointer, so the box becomes TempMeshs[0] for MouseMove and
                    // MouseUp.
                    TempMeshs.Remove(TempMeshs[0]);
                    IsDrawing = true;
                    StartPoint = new THREE.Vector3(mousePos.X, mousePos.Y, mousePos.Z);
                    if (TempMeshs.Count > 0)
                    {
                        TempMeshs[0].Position = new THREE.Vector3(mousePos.X, mousePos.Y, mousePos.Z);
                    }
                }
            }
        }
        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Middle)
            {
                if (IsDrawing)
                {
                    if (FirstClick)
                    {
                        FirstClick = false;
                    }
                    RefEquipment obj = new RefEquipment();
                    Mesh mesh = TempMeshs[0];
                    // The footprint is at least 10 × 10 scene units; a 3 × 40 drag becomes 10 ×
                    // 40. Depth is not clamped.
                    if (mesh.Scale.X < 10)
                    {
                        mesh.Scale.X = 10;
                    }
                    if (mesh.Scale.Y < 10)
                    {
                        mesh.Scale.Y = 10;
                    }
                    // Scene scale times 100 gives the stored size, and Load divides by 100 to
                    // recover it; 10 becomes 1000.
                    obj.Width = mesh.Scale.X * 100;
                    obj.Height = mesh.Scale.Y * 100;
                    obj.Depth = mesh.Scale.Z * 100;
                    var tempORs = new Dictionary<THREE.Object3D, Jalvatia.Animation.NodeReference>();
                    tempORs.Add(mesh, obj);
                    CreatesComplete(editor, tempORs);
                    Vector3 pos = mesh.Position.Clone();
                    pos.Z += mesh.Scale.Z;
                    SM.SetInstanceMesh(mesh, obj.ID, Color, editor.DESIGNER);
                    // A fresh Equipment with the same ClassName supplies the pointer and box for
                    // the next drawing.
                    Equipment equipment = new Equipment(shapeManager);
                    equipment.ClassName = ClassName;
                    equipment.Create(editor);
                    IsDrawing = false;
                }
            }
        }
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            // Before the first MouseUp, the cross pointer tracks the cursor.
            if (FirstClick)
            {
                if (TempMeshs.Count > 0)
                {
                    StartPointMesh.Position = mousePos;
                }
            }
            if (IsDrawing)
            {
                if (TempMeshs.Count > 0)
                {
                    EndPoint = mousePos;

                    // The width and height are the absolute corner differences, and the box is
                    // centred on the midpoint. A start of (5, 5) and a cursor at (1, 11) give
                    // scale (4, 6, Depth) at (3, 8).
                    var width = Math.Abs(EndPoint.X - StartPoint.X);
                    var height = Math.Abs(EndPoint.Y - StartPoint.Y);
                    TempMeshs[0].Scale = new THREE.Vector3(width, height, Depth);
                    TempMeshs[0].Position = new THREE.Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                }
            }
        }
        /// <summary>
        /// Delegates to SM.CopyEqp without using copyMeshByOriId.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
    }
}

/*
 * Lets the user draw rectangular equipment boxes with a middle-button press and release, and
 * rebuilds saved ones. Create adds a cross pointer and a box, in that order, to TempMeshs, and
 * MouseMove drags the pointer. MouseDown fixes the start corner and drops the pointer, which
 * leaves the box as TempMeshs[0]. While IsDrawing, MouseMove stretches the box between the start
 * corner and the cursor. MouseUp enforces a minimum size, creates a reference chosen by ClassName
 * holding the dimensions times 100, draws an instance and starts a fresh EQP. Load maps each saved
 * reference back to a box, sized according to the reference's type.
 */
using System;
using System.Collections.Generic;
using THREE;
using System.Windows.Forms;
using Jalvatia.Animation;
using Jalvatia.Animation.User;

namespace Jalvatia.Designer
{
    public class EQP : Shape
    {
        /// <summary>
        /// True only between a MouseDown that passes the raycast check and the following MouseUp.
        /// </summary>
        public bool IsDrawing { get; set; }
        /// <summary>
        /// While true, MouseMove keeps the cross pointer on the cursor; MouseUp clears it.
        /// </summary>
        public bool FirstClick { get; set; }
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        public bool EndClick { get; set; }
        public Color Color { get; set; }
        public float Depth { get; set; }
        /// <summary>
        /// Holds the cross pointer shown before the start corner is chosen; MouseDown removes it
        /// from the scene.
        /// </summary>
        protected Object3D StartPointMesh { get; set; } = null;
        public EQP(ShapeManager shapeManager) : base(shapeManager)
        {
            IsDrawing = false;
            FirstClick = true;
            StartPoint = new Vector3();
            EndPoint = new Vector3();
            EndClick = false;
            Depth = shapeManager.GetEQPDepth;
            Color = shapeManager.ConvertHexToColor("0xA9A9A9");
            shapeManager.Object = this;
            ParentID = -1;
        }
        public override void Create(ModelDesigner editor)
        {
            Mesh meshPointer = GetCrossPointer();
            Mesh mesh = GetBoxUnit(this.Color);
            StartPointMesh = meshPointer;
            // Order matters: the pointer must be TempMeshs[0], so that MouseDown's removal of
            // index 0 leaves the box at index 0.
            TempMeshs.Add(meshPointer);
            TempMeshs.Add(mesh);
            // Both meshes are parked at (999, 999, 999) until MouseMove first positions them.
            mesh.Position.Set(999f, 999f, 999f);
            meshPointer.Position.Set(999f, 999f, 999f);
            editor.DESIGNER._scene.Add(meshPointer);
            editor.DESIGNER._scene.Add(mesh);
        }
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                // One template mesh serves every record. Its position, rotation and scale are
                // overwritten for each record before SM.SetInstanceMesh is called.
                Mesh mesh1 = GetBoxUnit(this.Color);
                foreach (Dictionary<string, string> eq in data)
                {
                    uint ID;
                    // A record whose _id fails to parse or has no entry in NodeReferenceByID is
                    // skipped; a missing _id is read as 1.
                    if (uint.TryParse(eq.GetValueOrDefault("_id", "1"), out ID) && editor.NodeReferenceByID.ContainsKey(ID))
                    {
                        var OR = editor.NodeReferenceByID[ID];
                        mesh1.Position = OR.Position / 100f;
                        // Rotation is reset on each pass because only the RefEQP branch sets it.
                        // Without the reset, a rotated record would pass its angles on to the next
                        // one.
                        mesh1.Rotation.X = 0;
                        mesh1.Rotation.Y = 0;
                        mesh1.Rotation.Z = 0;
                        editor.DESIGNER.DicNameLabel[ID] = (OR.Name, OR.Position.Clone() / 100f);
                        // Branch order decides the sizing. RefAssyEQP uses its own Width, Height
                        // and Depth. The Size-based types get a cube of Size / 100 per side (1500
                        // gives 15). RefEQP is tested last.
                        if (OR is RefAssyEQP assyEQP)
                        {
                            mesh1.Scale = new Vector3((float)assyEQP.Width / 100, (float)assyEQP.Height / 100, (float)assyEQP.Depth / 100);
                        }
                        else if (OR is RefAssembler assembler){
                            mesh1.Scale = new Vector3((float)assembler.Size / 100, (float)assembler.Size / 100, (float)assembler.Size / 100);
                        }
                        else if (OR is RefDisAssembler disassembler)
                        {
                            mesh1.Scale = new Vector3((float)disassembler.Size / 100, (float)disassembler.Size / 100, (float)disassembler.Size / 100);
                        }
                        else if (OR is RefStacker stacker)
                        {
                            mesh1.Scale = new Vector3((float)stacker.Size / 100, (float)stacker.Size / 100, (float)stacker.Size / 100);
                        }
                        else if (OR is RefUnStacker unstacker)
                        {
                            mesh1.Scale = new Vector3((float)unstacker.Size / 100, (float)unstacker.Size / 100, (float)unstacker.Size / 100);
                        }
                        else if (OR is RefInserter inserter)
                        {
                            mesh1.Scale = new Vector3((float)inserter.Size / 100, (float)inserter.Size / 100, (float)inserter.Size / 100);
                        }
                        else if (OR is RefExtractor extractor)
                        {
                            mesh1.Scale = new Vector3((float)extractor.Size / 100, (float)extractor.Size / 100, (float)extractor.Size / 100);
                        }
                        else if (OR is RefEQP refEQP)
                        {
                            mesh1.Scale = new Vector3((float)refEQP.Width / 100, (float)refEQP.Height / 100, (float)refEQP.Depth / 100);
                            // 0.017453292519943295 is π/180, so the stored angles are converted
                            // from degrees to radians; 90 gives about 1.5708.
                            mesh1.Rotation.X = (float)(refEQP.CurrentRotateX * 0.017453292519943295);
                            mesh1.Rotation.Y = (float)(refEQP.CurrentRotateY * 0.017453292519943295);
                            mesh1.Rotation.Z = (float)(refEQP.CurrentRotateZ * 0.017453292519943295);
                        }
                        // This label is raised above the centre by the Z scale. It is keyed by
                        // OR.ID, so it replaces the earlier entry when OR.ID equals ID.
                        var pos = mesh1.Position.Clone();
                        pos.Z += mesh1.Scale.Z;
                        editor.DESIGNER.DicNameLabel[OR.ID] = (OR.Name, pos);
                        // A stored colour named ffffff or Transparent counts as unset, and the
                        // default Color is used instead.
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
            if (eventArgs.Button == MouseButtons.Middle)
            {
                // If the raycast check fails, IsDrawing stays false and the following MouseUp does
                // nothing.
                if (GetCheckNodeByRayCast(editor))
                {
                    editor.DESIGNER._scene.Remove(StartPointMesh);
                    // This removes the cross pointer from the list; the box moves to index 0 and
                    // is snapped to the start corner below.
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
                        // Clearing FirstClick stops MouseMove from moving the already-removed
                        // pointer.
                        FirstClick = false;
                    }
                    Jalvatia.Animation.NodeReference obj;
                    // An unlisted ClassName falls back to RefEQP.
                    if (this.ClassName == "HVCEQP") obj = new RefHVCEQP();
                    else if (ClassName == "AssemblyEQP") obj = new RefAssemblyEQP();
                    else if (ClassName == "AssyEQP") obj = new RefAssyEQP();
                    else obj = new RefEQP();
                    Mesh mesh = TempMeshs[0];
                    // The footprint has a minimum of 10 × 10 scene units, while Depth is left as
                    // is. A drag of 4 × 25 becomes 10 × 25 and is stored as 1000 × 2500.
                    if (mesh.Scale.X < 10)
                    {
                        mesh.Scale.X = 10;
                    }
                    if (mesh.Scale.Y < 10)
                    {
                        mesh.Scale.Y = 10;
                    }
                    var refEQP = obj as RefEQP;
                    if (refEQP != null)
                    {
                        refEQP.Width = mesh.Scale.X * 100;
                        refEQP.Height = mesh.Scale.Y * 100;
                        refEQP.Depth = mesh.Scale.Z * 100;
                    }
                    else
                    {
                        // When obj is not a RefEQP, this branch stores the same ×100 dimensions on
                        // a RefAssyEQP.
                        if (obj is RefAssyEQP refAssys)
                        {
                            refAssys.Width = mesh.Scale.X * 100;
                            refAssys.Height = mesh.Scale.Y * 100;
                            refAssys.Depth = mesh.Scale.Z * 100;
                        }
                    }
                    var tempORs = new Dictionary<THREE.Object3D, Jalvatia.Animation.NodeReference>();
                    tempORs.Add(mesh, obj);
                    CreatesComplete(editor, tempORs);
                    var pos = mesh.Position.Clone();
                    pos.Z += mesh.Scale.Z;
                    // The instance is drawn after CreatesComplete has received the
                    // mesh-to-reference pairing, and it uses obj.ID.
                    SM.SetInstanceMesh(mesh, obj.ID, Color, editor.DESIGNER);
                    // The successor's constructor makes it the shapeManager's Object. Its Create
                    // adds a new pointer and box for the next drawing.
                    EQP eQP = new EQP(shapeManager);
                    eQP.ClassName = ClassName;
                    eQP.Create(editor);
                    IsDrawing = false;
                }
            }
        }
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (FirstClick)
            {
                if (TempMeshs.Count > 0)
                {
                    // StartPointMesh is assigned mousePos itself, not a copy.
                    StartPointMesh.Position = mousePos;
                }
            }
            if (IsDrawing)
            {
                if (TempMeshs.Count > 0)
                {
                    EndPoint = mousePos;

                    // The box spans both corners. For example, a start of (0, 0) and a cursor at
                    // (20, −10) give scale (20, 10, Depth), centred at (10, −5); Z is the average
                    // of the two Z values.
                    var width = Math.Abs(EndPoint.X - StartPoint.X);
                    var height = Math.Abs(EndPoint.Y - StartPoint.Y);
                    TempMeshs[0].Scale = new THREE.Vector3(width, height, Depth);
                    TempMeshs[0].Position = new THREE.Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                }
            }
        }
        /// <summary>
        /// Delegates to SM.CopyEqp; copyMeshByOriId is not passed on.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
    }

}

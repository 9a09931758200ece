/*
 * Places fixed-size boxes, one per middle-button release, whose dimensions come from the Width,
 * Height and Depth set by the caller. Create adds a preview box sized by those properties and
 * MouseMove keeps it at the cursor. MouseUp turns the preview into a node reference chosen by
 * ClassName, registers it, draws an instance and then builds a fresh CustomEQP with the same
 * settings, ready for the next box. Sizes move between scene units and reference units by a factor
 * of 100.
 */
using System;
using System.Collections.Generic;
using THREE;
using System.Windows.Forms;
using Jalvatia.Animation.User;

namespace Jalvatia.Designer
{
    public class CustomEQP : Shape
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public float Depth { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// Every successor built in MouseUp runs this constructor, so the newest preview becomes
        /// the shapeManager's Object in place of the one just placed.
        /// </summary>
        public CustomEQP(ShapeManager shapeManager) : base(shapeManager)
        {
            this.Color = shapeManager.ConvertHexToColor("0xA9A9A9");
            this.Depth = shapeManager.GetEQPDepth;
            shapeManager.Object = this;
            ParentID = -1;
        }
        public override void Create(ModelDesigner editor)
        {
            // The preview is parked at (999, 999, 999) until the first MouseMove moves it to the
            // cursor. It is the only entry in TempMeshs, which MouseUp reads as TempMeshs[0].
            Mesh mesh = GetBoxUnit(this.Color);
            mesh.Scale = new THREE.Vector3(this.Width, this.Height, this.Depth);
            TempMeshs.Add(mesh);
            mesh.Position.Set(999f, 999f, 999f);
            editor.DESIGNER._scene.Add(mesh);
        }
        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
        }
        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Middle)
            {
                if (GetCheckNodeByRayCast(editor))
                {
                    Jalvatia.Animation.NodeReference obj;

                    // An unlisted ClassName falls back to RefEQP. The six Size-based classes get
                    // Size 15 * 100 = 1500, which EQP.Load divides by 100 to rebuild a 15 × 15 ×
                    // 15 box.
                    if (ClassName == "CoaterEQP") obj = new RefCoaterEQP();
                    else if (ClassName == "PressEQP") obj = new RefPressEQP();
                    else if (ClassName == "StackEQP") obj = new RefStackEQP();
                    else if (ClassName == "SlitterEQP") obj = new RefSlitterEQP();
                    else if (ClassName == "Assembler") { obj = new RefAssembler(); (obj as RefAssembler).Size = 15 * 100; }
                    else if (ClassName == "DisAssembler") { obj = new RefDisAssembler(); (obj as RefDisAssembler).Size = 15 * 100; }
                    else if (ClassName == "UnStacker") { obj = new RefUnStacker(); (obj as RefUnStacker).Size = 15 * 100; }
                    else if (ClassName == "Stacker") { obj = new RefStacker(); (obj as RefStacker).Size = 15 * 100; }
                    else if (ClassName == "Inserter") { obj = new RefInserter(); (obj as RefInserter).Size = 15 * 100; }
                    else if (ClassName == "Extractor") { obj = new RefExtractor(); (obj as RefExtractor).Size = 15 * 100; }
                    else obj = new RefEQP();

                    Mesh mesh = TempMeshs[0];
                    var refEQP = obj as RefEQP;
                    // Dimensions are written only when obj is a RefEQP. Scale is multiplied by
                    // 100, so a box scaled (12, 8, 3) is stored as 1200 × 800 × 300.
                    if (refEQP != null)
                    {
                        refEQP.Width = mesh.Scale.X * 100;
                        refEQP.Height = mesh.Scale.Y * 100;
                        refEQP.Depth = mesh.Scale.Z * 100;
                    }
                    var tempORs = new Dictionary<THREE.Object3D, Jalvatia.Animation.NodeReference>();
                    tempORs.Add(mesh, obj);
                    CreatesComplete(editor, tempORs);
                    // The name label is raised above the box centre by the Z scale.
                    Vector3 pos = mesh.Position.Clone();
                    pos.Z += mesh.Scale.Z;
                    editor.DESIGNER.DicNameLabel[obj.ID] = (obj.Name, pos);
                    SM.SetInstanceMesh(mesh, obj.ID, Color, editor.DESIGNER);
                    // The successor copies every setting, including ClassName, so each further
                    // middle-button release produces the same kind of box.
                    var eqp = new CustomEQP(shapeManager){Width = Width, Height = Height, Depth = Depth, Color = Color, ClassName = ClassName};
                    eqp.Create(editor);
                }
            }
        }
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (TempMeshs.Count > 0)
            {
                TempMeshs[0].Position = new THREE.Vector3(mousePos.X, mousePos.Y, mousePos.Z);
            }
        }
        /// <summary>
        /// Copying is delegated to SM.CopyEqp, and copyMeshByOriId is not passed on.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
    }
}

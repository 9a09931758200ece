/*
 * Places diverters as fixed 15 × 15 boxes of Height 2 in scene units, and rebuilds saved ones. A
 * preview box from Create follows the cursor in MouseMove. A middle-button MouseUp that passes
 * GetCheckNodeByRayCast binds the preview to a new RefDiverter, draws an instance and creates the
 * next preview. Load instead reuses one template box for every saved record and takes only
 * position and colour from each node reference.
 */
using System;
using System.Collections.Generic;
using THREE;
using System.Windows.Forms;
using Jalvatia.Animation.User;
using Jalvatia.Animation;

namespace Jalvatia.Designer
{
    public class Diverter : Shape
    {
        public Color Color { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// Create and Load both read Height when they build the box, so a value set after
        /// construction still changes the size.
        /// </summary>
        public Diverter(ShapeManager shapeManager) : base(shapeManager)
        {
            this.Color = shapeManager.ConvertHexToColor("0x22D6B2");
            shapeManager.Object = this;
            ParentID = -1;
            Height = 2;
        }
        public override void Create(ModelDesigner editor)
        {
            Mesh mesh = GetBoxUnit(this.Color);
            // The footprint is fixed at 15 × 15; only Height varies.
            mesh.Scale.Set(15, 15, Height);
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
                    // No dimensions are written to the RefDiverter here. Its size on screen comes
                    // only from the fixed scale.
                    RefDiverter obj = new RefDiverter();
                    Mesh mesh = TempMeshs[0];
                    var tempORs = new Dictionary<THREE.Object3D, Jalvatia.Animation.NodeReference>();
                    tempORs.Add(mesh, obj);
                    CreatesComplete(editor, tempORs);
                    SM.SetInstanceMesh(mesh, obj.ID, Color, editor.DESIGNER);
                    // The constructor makes the new diverter the shapeManager's Object, and
                    // copying ClassName keeps later placements of the same kind.
                    Diverter diverter = new Diverter(shapeManager);
                    diverter.ClassName = ClassName;
                    diverter.Create(editor);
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
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                Mesh mesh1 = GetBoxUnit(this.Color);
                // Scale is set once, outside the loop, because every diverter has the same size;
                // only Position changes per record.
                mesh1.Scale.Set(15, 15, Height);
                foreach (Dictionary<string, string> eq in data)
                {
                    uint ID;
                    // A record whose _id doesn't parse, or isn't in NodeReferenceByID, is skipped.
                    // A missing _id is read as 1.
                    if (uint.TryParse(eq.GetValueOrDefault("_id", "1"), out ID) && editor.NodeReferenceByID.ContainsKey(ID))
                    {
                        var OR = editor.NodeReferenceByID[ID];
                        // Stored positions are divided by 100 to get scene units, so 1500 becomes
                        // 15.
                        editor.DESIGNER.DicNameLabel[ID] = (OR.Name, OR.Position.Clone() / 100f);
                        mesh1.Position = OR.Position / 100f;
                        // A saved colour named ffffff or Transparent counts as unset, and the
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
        /// <summary>
        /// Delegates to SM.CopyEqp; copyMeshByOriId is ignored.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
    }
}

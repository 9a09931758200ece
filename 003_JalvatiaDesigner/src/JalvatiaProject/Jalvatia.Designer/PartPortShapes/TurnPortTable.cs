/*
 * Places flat circular turn-port tables in the 3D designer and rebuilds them from saved data.
 * Create adds a circle mesh scaled 15 by Height by 15 as a preview at the origin, and MouseMove
 * drags it under the cursor. A right-button MouseUp commits it only when GetCheckNodeByRayCast
 * succeeds, registering a RefTurnPortTable, turning the mesh into an instance mesh and starting a
 * new preview. Load reuses one template mesh for each data row with a known id, setting position
 * and colour but no rotation.
 */
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using THREE;
using tMouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Designer
{
    public class TurnPortTable : Shape
    {

        public THREE.Color Color { get; set; }
        public float Height { get; set; }

        public TurnPortTable(ShapeManager shapeManager) : base(shapeManager)
        {
            Color = shapeManager.ConvertHexToColor("0xFFA500");
            shapeManager.Object = this;
            ParentID = -1;

            // Height is the Y scale of the circle mesh; X and Z are fixed at 15 in both Create and
            // Load.
            Height = 2;
        }
        public override void Create(ModelDesigner editor)
        {
            Mesh mesh = this.GetCircleUnit(this.Color);

            mesh.Scale.Set(15, this.Height, 15);
            TempMeshs.Add(mesh);
            // The preview starts at the origin until the first MouseMove moves it.
            mesh.Position.Set(0f, 0f, 0f);

            editor.DESIGNER._scene.Add(mesh);
        }
        public override void MouseDown(ModelDesigner editor, tMouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            var mouseCase = eventArgs.Button;
        }
        public override void MouseUp(ModelDesigner editor, tMouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            // If the raycast check fails, a right click leaves the preview where it is and creates
            // nothing.
            if (eventArgs.Button == MouseButtons.Right && this.GetCheckNodeByRayCast(editor))
            {

                RefTurnPortTable refTurnPortTable = new RefTurnPortTable();
                Mesh from = TempMeshs[0];
                // Unlike the box port, the reference gets no dimensions copied from the mesh
                // scale.
                var mm = new Dictionary<THREE.Object3D, Jalvatia.Animation.NodeReference>() { { from,refTurnPortTable } };
                this.CreatesComplete(editor, mm);


                this.SM.SetInstanceMesh(from, refTurnPortTable.ID ,this.Color, editor.DESIGNER);

                // Only the class name is carried over; the new preview's Height returns to the
                // constructor default of 2.
                TurnPortTable newEqp = new TurnPortTable(shapeManager)
                {
                    ClassName = this.ClassName
                };
                newEqp.Create(editor);
            }
        }
        public override void MouseMove(ModelDesigner editor, tMouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (TempMeshs.Count > 0)
                TempMeshs[0].Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z);
        }

        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {

            try
            {
                Mesh mesh = this.GetCircleUnit(this.Color);
                mesh.Scale.Set(15, this.Height, 15);

                foreach (var line in data)
                {
                    // A row without _id falls back to "1"; ids that do not parse as uint, or that
                    // have no node reference, are skipped.
                    string id = line.GetValueOrDefault("_id", "1");
                    if (uint.TryParse(id, out uint _id))
                    {

                        if (editor.NodeReferenceByID.ContainsKey(_id))
                        {
                            // The reference is read as a plain node reference, so any reference
                            // type at this id is accepted.
                            var nodeRef = editor.NodeReferenceByID[_id];
                            // Dictor에 임시 저장해둔다.
                            // Designer 생성 완료 후 라벨 생성하기 위함
                            editor.DESIGNER.DicNameLabel[_id] = new(nodeRef.Name, nodeRef.Position.Clone() / 100);
                            // Stored positions are 100 times scene units, so 300 becomes 3.
                            mesh.Position = nodeRef.Position / 100;
                            // A stored colour named "ffffff" or "Transparent" falls back to the
                            // shape's orange default; any other colour is converted to a THREE
                            // colour.
                            if (nodeRef.ObjectColor.Name != "ffffff" && nodeRef.ObjectColor.Name != "Transparent")
                            {
                                var threeColor = this.SM.ConvertDrawingColorToTHREEColor(nodeRef.ObjectColor);
                                this.SM.SetInstanceMesh(mesh, _id, threeColor, editor.DESIGNER);
                            }
                            else
                            {
                                this.SM.SetInstanceMesh(mesh, _id,this.Color, editor.DESIGNER);
                            }

                        }
                    }

                }
            }
            catch (Exception)
            {


            }

        }
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, THREE.Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return this.SM.CopyEqp(editor, mesh, pos);
        }
    }
}

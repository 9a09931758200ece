/*
 * Places box-shaped stocker in/out ports in the 3D designer and rebuilds them from saved data.
 * Create adds a coloured box scaled to Width, Height and Depth as a temporary preview mesh.
 * MouseMove keeps the first preview mesh under the cursor. A right-button MouseUp commits it by
 * registering a RefStockerInOutPort, turning the mesh into an instance mesh and starting a fresh
 * preview for the next placement. Load builds one template mesh and, for each data row whose id
 * resolves to a node reference, positions, rotates and colours it before handing it to the shape
 * manager.
 */
using Jalvatia.Animation.User;
using System.Collections.Generic;
using System.Windows.Forms;
using THREE;
using tMouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Designer
{
    public class StockerInOutPort : Shape
    {
        public float Width { get; set; }
        public float Height { get; set; }
        public float Depth { get; set; }
        public THREE.Color Color { get; set; }

        public StockerInOutPort(ShapeManager shapeManager) : base(shapeManager)
        {
            Color = shapeManager.ConvertHexToColor("0x9797FF");
            // Each new instance makes itself the shape manager's current object, so the newest
            // preview replaces the one before it.
            shapeManager.Object = this;
            ParentID = -1;
            Width = 25;
            Height = 35;
            Depth = 15;
        }
        public override void Create(ModelDesigner editor)
        {
            Mesh mesh = this.GetBoxUnit(this.Color);
            mesh.Scale = new Vector3(this.Width, this.Height, this.Depth);
            TempMeshs.Add(mesh);
            // The preview is parked at 999,999,999 until the first MouseMove brings it under the
            // cursor.
            mesh.Position.Set(999f, 999f, 999f);
            editor.DESIGNER._scene.Add(mesh);
        }
        public override void MouseDown(ModelDesigner editor, tMouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            var mouseCase = eventArgs.Button;
        }
        public override void MouseUp(ModelDesigner editor, tMouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Right)
            {
                RefStockerInOutPort refStockerInOutPort = new RefStockerInOutPort();
                Mesh from = TempMeshs[0];
                // The reference stores the mesh scale times 100; the default 25×35×15 scale gives
                // 2500×3500×1500, the same factor Load divides stored positions by.
                refStockerInOutPort.Width = (double)(from.Scale.X * 100);
                refStockerInOutPort.Height = (double)(from.Scale.Y * 100);
                refStockerInOutPort.Depth = (double)(from.Scale.Z * 100);
                var mm = new Dictionary<THREE.Object3D, Jalvatia.Animation.NodeReference>() { { from,refStockerInOutPort } };
                this.CreatesComplete(editor, mm);
                // This needs the ID of the reference created just above, so it must come after the
                // reference exists.
                this.SM.SetInstanceMesh(from, refStockerInOutPort.ID ,this.Color, editor.DESIGNER);

                // The next preview copies this one's size and class name so the user can keep
                // placing ports; the committed mesh stays in this instance's TempMeshs.
                StockerInOutPort newEqp = new StockerInOutPort(shapeManager)

                {
                    Width = this.Width,
                    Height = this.Height,
                    Depth = this.Depth,
                    ClassName = this.ClassName
                };
                newEqp.Create(editor);

            }
        }
        public override void MouseMove(ModelDesigner editor, tMouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            // Before Create has run there is no preview to move.
            if (TempMeshs.Count > 0)
                TempMeshs[0].Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z);
        }

        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {

            try
            {
                // One mesh object is reused for every row; each SetInstanceMesh call receives it
                // with that row's position, rotation and colour.
                Mesh mesh = this.GetBoxUnit(this.Color);
                mesh.Scale.Set(this.Width, this.Height, this.Depth);

                foreach (var line in data)
                {
                    // A row without _id falls back to "1"; ids that do not parse as uint, or that
                    // have no node reference, are skipped.
                    string id = line.GetValueOrDefault("_id", "1");
                    if (uint.TryParse(id, out uint _id))
                    {
                        if (editor.NodeReferenceByID.ContainsKey(_id))
                        {
                            // If the stored reference is not a RefStockerInOutPort, the cast gives
                            // null and reading Position throws, and the catch below then ends the
                            // loop for all remaining rows.
                            var nodeRef = editor.NodeReferenceByID[_id] as RefStockerInOutPort;
                            // Stored positions are 100 times scene units, so 1500 becomes 15.
                            mesh.Position = nodeRef.Position / 100;

                            // Dictor에 임시 저장해둔다.
                            // Designer 생성 완료 후 라벨 생성하기 위함
                            editor.DESIGNER.DicNameLabel[_id] = new(nodeRef.Name, nodeRef.Position.Clone() / 100);
                            // Stored rotations are in degrees, so 90 becomes about 1.5708 radians.
                            mesh.Rotation.X = (float)(nodeRef.CurrentRotateX * (System.Math.PI / 180.0));
                            mesh.Rotation.Y = (float)(nodeRef.CurrentRotateY * (System.Math.PI / 180.0));
                            mesh.Rotation.Z = (float)(nodeRef.CurrentRotateZ * (System.Math.PI / 180.0));

                            // A stored colour named "ffffff" or "Transparent" falls back to the
                            // shape's default colour; any other colour is converted to a THREE
                            // colour.
                            if (nodeRef.ObjectColor.Name != "ffffff" && nodeRef.ObjectColor.Name != "Transparent")
                            {
                                var threeColor = this.SM.ConvertDrawingColorToTHREEColor(nodeRef.ObjectColor);
                                this.SM.SetInstanceMesh(mesh, _id, threeColor, editor.DESIGNER);
                            }
                            else
                            {
                                this.SM.SetInstanceMesh(mesh, _id ,this.Color, editor.DESIGNER);
                            }
                        }

                    }

                }
            }
            catch (System.Exception)
            {


            }

        }
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, THREE.Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return this.SM.CopyEqp(editor, mesh, pos);
        }
    }
}

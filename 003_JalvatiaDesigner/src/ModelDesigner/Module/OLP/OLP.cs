/*
 * Places fixed-size box markers in the designer scene and rebuilds them from saved data. Create
 * makes a preview box, and MouseMove keeps it on the cursor. A right-button release turns that box
 * into a registered node with a new RefEQP, then starts a fresh OLP with its own preview, so
 * placement repeats with each right click. Load reuses one template box for every saved entry,
 * positions it from the node reference and instances it under that entry's ID.
 */
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using System;
using System.Collections.Generic;

namespace Jalvatia.Designer
{
    using Jalvatia.Animation;
    public class OLP : Shape
    {
        public THREE.Color Color { get; set; }
        public float Height { get; set; }

        /// <summary>
        /// Constructing also makes this instance shapeManager.Object, so the follow-up instance
        /// built in MouseUp takes that place.
        /// </summary>
        public OLP(ShapeManager shapeManager) : base(shapeManager)
        {
            this.Color = shapeManager.ConvertHexToColor("0x1E90FF");

            shapeManager.Object = this;

            this.ParentID = -1;

            this.Height = 2;
        }

        public override void Create(ModelDesigner editor)
        {
            THREE.Mesh mesh = GetBoxUnit(this.Color);
            mesh.Scale.Set(15, 15, this.Height);

            TempMeshs.Add(mesh);
            // The preview is parked at (999, 999, 999) until the first MouseMove brings it to the
            // cursor.
            mesh.Position.Set(999, 999, 999);
            editor.DESIGNER._scene.Add(mesh);
        }

        public override void MouseDown(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
        {
            var mouseButton = eventArgs.Button;
        }

        public override void MouseUp(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == System.Windows.Forms.MouseButtons.Right)
            {
                RefEQP reference = new RefEQP();

                THREE.Mesh mesh = this.TempMeshs[0];

                Dictionary<THREE.Object3D, NodeReference> dic = new Dictionary<THREE.Object3D, NodeReference>();
                dic.Add(mesh, reference);
                // TempMeshs[0] is the preview from Create. Once CreatesComplete has paired it with
                // the new reference, it is instanced under reference.ID with the class color.
                this.CreatesComplete(editor, dic);

                SM.SetInstanceMesh(mesh, reference.ID, this.Color, editor.DESIGNER);
                // The follow-up OLP keeps the ClassName and shows its own preview, so the user can
                // keep placing markers.
                var entity = new OLP(shapeManager);
                entity.ClassName = this.ClassName;
                entity.Create(editor);
            }
        }

        /// <summary>
        /// Moves the preview to the cursor; the count check covers moves that arrive before Create.
        /// </summary>
        public override void MouseMove(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
        {
            if (this.TempMeshs.Count > 0)
            {
                this.TempMeshs[0].Position = new THREE.Vector3(mousePos.X, mousePos.Y, mousePos.Z);
            }
        }

        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            // An exception ends the loop without being reported; entries instanced before it stay
            // in the scene.
            try
            {
                // One box, sized like the preview (15 x 15 x Height), is the template for every
                // entry; its position is overwritten before each SetInstanceMesh call.
                var mesh = GetBoxUnit(this.Color);
                mesh.Scale.Set(15, 15, this.Height);

                foreach (var d in data)
                {
                    uint id;
                    // A missing _id falls back to "1". Entries whose _id does not parse, or has no
                    // node reference, are skipped.
                    var isUintCastable = uint.TryParse(d.GetValueOrDefault("_id", "1"), out id);

                    if (isUintCastable == true && editor.NodeReferenceByID.ContainsKey(id) == true)
                    {
                        var nodeRef = editor.NodeReferenceByID[id];
                        // Stored positions are 100 times scene units, so a stored (1500, 300, 0)
                        // puts both the label and the box at (15, 3, 0).
                        editor.DESIGNER.DicNameLabel[id] = (nodeRef.Name, new THREE.Vector3(nodeRef.Position.Clone().X / 100f,
                            nodeRef.Position.Clone().Y / 100f, nodeRef.Position.Clone().Z / 100f));

                        mesh.Position = nodeRef.Position / 100f;

                        // A node color named "ffffff" or "Transparent" falls back to the class
                        // default; any other color is converted and used for this instance.
                        if (nodeRef.ObjectColor.Name != "ffffff" && nodeRef.ObjectColor.Name != "Transparent")
                        {
                            //일단 meshColor만 변경 -> database에 저장되는 부분은 미포함
                            var color = SM.ConvertDrawingColorToTHREEColor(nodeRef.ObjectColor);
                            SM.SetInstanceMesh(mesh, id, color, editor.DESIGNER);
                        }
                        else
                        {
                            SM.SetInstanceMesh(mesh, id, this.Color, editor.DESIGNER);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public override Dictionary<uint, THREE.Mesh> Copy(ModelDesigner editor, THREE.Mesh mesh, THREE.Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
    }
}

/*
 * Places and loads source, sink, marker and teleport-station nodes as coloured unit meshes. Type
 * picks the kind: 1 is a source, 2 a sink, 3 a marker and 4 a teleport station. In Create, Type
 * also picks the mesh colour. Create parks a temporary mesh in the scene, MouseMove keeps it at
 * the cursor, and a right-button MouseUp that passes the ray-cast check creates the node, draws it
 * as an instance and starts a new sample of the same Type. Load redraws saved nodes from records
 * that hold their IDs.
 */
namespace Jalvatia.Designer
{
    using Jalvatia.Animation;
    using Jalvatia.Animation.User;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using THREE;

    /// <summary>
    /// Source&Pin 클래스
    /// </summary>
    public class SourcePinSample : Shape
    {
        public SourcePinSample(ShapeManager shapeManager) : base(shapeManager)
        {
            // 뭔지 모르겠지만 넣어줘야한다...
            shapeManager.Object = this;
            // -1 marks the sample as having no parent group.
            this.ParentID = -1;
        }

        public THREE.Color Color { get; set; }
        /// <summary>
        /// Kind selector for MouseUp. Types 1 to 3 each get their own colour, and any other value,
        /// including 4, takes the else colour.
        /// </summary>
        public int Type { get; set; }

        public override void Create(ModelDesigner editor)
        {
            if (this.Type == 1)
            {
                this.Color = this.SM.ConvertHexToColor("0x87CEEB");
            }
            else if (this.Type == 2)
            {
                this.Color = this.SM.ConvertHexToColor("0xFFA500");
            }
            else if (this.Type == 3)
            {
                this.Color = this.SM.ConvertHexToColor("0xFF6961");
            }
            else
            {
                this.Color = this.SM.ConvertHexToColor("0x873286");
            }

            // The unit mesh is built in the colour chosen above.
            Mesh mesh = this.GetSourcePinUnit(this.Color);

            this.TempMeshs.Add(mesh);

            // Keeps the mesh at a fixed spot until the first MouseMove moves it to the cursor.
            mesh.Position.Set(999, 999, 999);

            editor.DESIGNER._scene.Add(mesh);
        }

        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            // Any exception ends loading of the remaining records without being reported, and
            // nodes already drawn stay drawn.
            try
            {

                // This Type colour only styles the shared unit mesh; each node's instance colour
                // is chosen again below from its class.
                if (this.Type == 1)
                {
                    this.Color = this.SM.ConvertHexToColor("0x87CEEB");
                }
                else if (this.Type == 2)
                {
                    this.Color = this.SM.ConvertHexToColor("0xFFA500");
                }
                else if (this.Type == 3)
                {
                    this.Color = this.SM.ConvertHexToColor("0xFF6961");
                }
                else
                {
                    this.Color = this.SM.ConvertHexToColor("0x873286");
                }

                // One mesh serves every record, and it is moved to each node's position before
                // SetInstanceMesh is called with it.
                Mesh mesh = this.GetSourcePinUnit(this.Color);

                foreach (Dictionary<string, string> nodeData in data)
                {
                    uint id;
                    // A record without an _id entry is read as ID 1. Records whose ID fails to
                    // parse, or is not in the editor's registry, are skipped.
                    if (uint.TryParse(nodeData.GetValueOrDefault("_id", "1"), out id))
                    {
                        if (editor.NodeReferenceByID.ContainsKey(id))
                        {
                            NodeReference refNode = editor.NodeReferenceByID[id];
                            // Stores the node name with a cloned copy of its position scaled to
                            // scene units, so the label entry does not share the node's vector.
                            editor.DESIGNER.DicNameLabel[id] = (refNode.Name, refNode.Position.Clone() / 100f);

                            mesh.Position = refNode.Position / 100f;

                            this.Color = this.SM.ConvertHexToColor("0x87CEEB");

                            // The instance colour follows the node's class rather than Type; a
                            // node of none of these four classes keeps the colour set just above.
                            if (refNode is RefSource)
                            {
                                this.Color = this.SM.ConvertHexToColor("0x87CEEB");
                            }
                            else if (refNode is RefSink)
                            {
                                this.Color = this.SM.ConvertHexToColor("0xFFA500");
                            }
                            else if (refNode is RefMarker)
                            {
                                this.Color = this.SM.ConvertHexToColor("0xFF6961");
                            }
                            else if (refNode is RefTeleportStation)
                            {
                                this.Color = this.SM.ConvertHexToColor("0x873286");
                            }

                            // A node colour whose Name is neither of these two values overrides
                            // the class colour.
                            if (refNode.ObjectColor.Name != "ffffff" && refNode.ObjectColor.Name != "Transparent")
                            {
                                var color = SM.ConvertDrawingColorToTHREEColor(refNode.ObjectColor);
                                this.SM.SetInstanceMesh(mesh, id, color, editor.DESIGNER);
                            }
                            else
                            {
                                this.SM.SetInstanceMesh(mesh, id, this.Color, editor.DESIGNER);
                            }
                        }                        
                    }
                }
            }
            catch
            {
                // Nothing to do
            }
        }

        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
        }

        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Right)
            {
                // Nothing is created unless the ray-cast check on the current position passes.
                if (this.GetCheckNodeByRayCast(editor))
                {
                    NodeReference refNode;
                    if (this.Type == 1)
                    {
                        refNode = new RefSource();
                    }
                    else if (this.Type == 2)
                    {
                        refNode = new RefSink();
                    }
                    else if (this.Type == 3)
                    {
                        refNode = new RefMarker();
                    }
                    else if (this.Type == 4)
                    {
                        refNode = new RefTeleportStation();
                    }
                    else
                    {
                        refNode = null;
                    }


                    // The temporary mesh becomes the node's mesh. CreatesComplete records the
                    // pair, and SetInstanceMesh draws it under the new node's ID in the sample's
                    // colour.
                    var tempMesh = this.TempMeshs[0];
                    Dictionary<Object3D, NodeReference> createdNodeDic = new Dictionary<Object3D, NodeReference>();
                    createdNodeDic.Add(tempMesh, refNode);
                    this.CreatesComplete(editor, createdNodeDic);

                    this.SM.SetInstanceMesh(tempMesh, refNode.ID, this.Color, editor.DESIGNER);

                    // A fresh sample with the same ClassName and Type replaces the consumed one,
                    // so the same kind can be placed again.
                    SourcePinSample sample = new SourcePinSample(shapeManager);
                    sample.ClassName = this.ClassName;
                    sample.Type = this.Type;

                    sample.Create(editor);
                }
            }
        }

        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (this.TempMeshs.Count > 0)
            {
                // A new vector is built so the mesh position does not share the mouse position
                // object.
                this.TempMeshs[0].Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z);
            }
        }
        /// <summary>
        /// Copying is handed to the shape manager's equipment copy at the given position.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return this.SM.CopyEqp(editor, mesh, pos);
        }
    }

}

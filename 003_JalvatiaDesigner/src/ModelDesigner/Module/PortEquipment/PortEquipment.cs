/*
 * Draws port equipment as rectangles and reloads equipment together with its coupled ports.
 * Placement takes two steps that share state on one instance. Create shows a cross pointer, which
 * follows the cursor while FirstClick is set. A right-button press over a node hit by
 * GetCheckNodeByRayCast removes the pointer and fixes StartPoint. MouseMove then stretches the box
 * between StartPoint and the cursor, and the right-button release registers it as a
 * RefPortEquipment and starts a new instance. Load places each saved equipment box, groups its
 * coupled models under its ID in _GroupByChildID, and works out a side for any port that has none.
 */
using Jalvatia.Animation.User;
using Jalvatia.Designer;
using System;
using System.Collections.Generic;

namespace Jalvatia.Designer
{
    using Jalvatia.Animation;
    public class PortEquipment : Shape
    {
        /// <summary>
        /// True between the right-button press and release that outline one box.
        /// </summary>
        public bool IsDrawing { get; set; }
        /// <summary>
        /// Stays true until the first release; while it does, MouseMove keeps the cross pointer on
        /// the cursor.
        /// </summary>
        public bool FirstClick { get; set; }
        public THREE.Vector3 StartPoint { get; set; }
        public THREE.Vector3 EndPoint { get; set; }
        public bool EndClick { get; set; }
        public THREE.Color Color { get; set; }
        /// <summary>
        /// Box thickness along Z while drawing, taken from ShapeManager.GetEQPDepth.
        /// </summary>
        public float Depth { get; set; }

        /// <summary>
        /// The cross pointer from Create, kept so MouseDown can take it out of the scene.
        /// </summary>
        protected THREE.Object3D StartPointMesh { get; set; }

        public PortEquipment(ShapeManager shapeManager) : base(shapeManager)
        {
            this.IsDrawing = false;
            this.FirstClick = true;
            this.StartPoint = new THREE.Vector3();
            this.EndPoint = new THREE.Vector3();
            this.EndClick = false;
            Depth = shapeManager.GetEQPDepth;
            this.Color = shapeManager.ConvertHexToColor("0x98FB98");

            shapeManager.Object = this;
            this.ParentID = -1;
        }

        /// <summary>
        /// TempMeshs gets the cross pointer first and the box second. MouseDown relies on this
        /// order: removing index 0 leaves the box at TempMeshs[0].
        /// </summary>
        public override void Create(ModelDesigner editor)
        {
            var crossPoint = GetCrossPointer();
            var mesh = GetBoxUnit(this.Color);

            this.StartPointMesh = crossPoint;

            TempMeshs.Add(crossPoint);
            TempMeshs.Add(mesh);

            // Both meshes are parked at (999, 999, 999) until mouse events move them.
            mesh.Position.Set(999, 999, 999);
            crossPoint.Position.Set(999, 999, 999);

            editor.DESIGNER._scene.Add(crossPoint);
            editor.DESIGNER._scene.Add(mesh);
        }

        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                // One box is reused for all equipment and their ports, repositioned and rescaled
                // before each SetInstanceMesh call.
                var mesh = GetBoxUnit(this.Color);

                foreach (var d in data)
                {
                    uint id;
                    // A missing _id becomes "1". IDs that fail to parse, or have no node
                    // reference, are skipped.
                    var isUintCastable = uint.TryParse(d.GetValueOrDefault("_id", "1"), out id);

                    if (isUintCastable == true && editor.NodeReferenceByID.ContainsKey(id) == true)
                    {
                        // If the node is not a RefPortEquipment, eqp is null and the next line
                        // throws; the empty catch absorbs it and loading stops.
                        var eqp = editor.NodeReferenceByID[id] as RefPortEquipment;
                        // Dictionary.Add throws if the ID already has a group, which also ends the
                        // load.
                        editor.DESIGNER._GroupByChildID.Add(eqp.ID, new List<uint>());

                        // ParentID holds the current equipment's ID so the coupled-model loop
                        // below can append to its group.
                        this.ParentID = (int)eqp.ID;

                        mesh.Position = eqp.Position / 100f;

                        // Saved sizes are 100 times scene scale, the inverse of MouseUp: a Width
                        // of 1500 becomes a scale of 15.
                        mesh.Scale = new THREE.Vector3(((float)eqp.Width / 100f),
                                                       ((float)eqp.Height / 100f),
                                                       ((float)eqp.Depth / 100f));

                        editor.DESIGNER.DicNameLabel[id] = (eqp.Name, new THREE.Vector3(eqp.Position.Clone().X / 100f,
                            eqp.Position.Clone().Y / 100f, eqp.Position.Clone().Z / 100f));
                        // The label is stored again under eqp.ID, lifted by the box depth:
                        // position (20, 10, 0) with Depth 300 puts it at (20, 10, 3).
                        var copyMeshPos = mesh.Position.Clone();
                        copyMeshPos.Z += mesh.Scale.Z;
                        editor.DESIGNER.DicNameLabel[eqp.ID] = (eqp.Name, copyMeshPos);
                        if (eqp.ObjectColor.Name != "ffffff" && eqp.ObjectColor.Name != "Transparent")
                        {
                            //일단 meshColor만 변경 -> database에 저장되는 부분은 미포함
                            var color = SM.ConvertDrawingColorToTHREEColor(eqp.ObjectColor);
                            SM.SetInstanceMesh(mesh, id, color, editor.DESIGNER);
                        }
                        else
                        {
                            SM.SetInstanceMesh(mesh, id, this.Color, editor.DESIGNER);
                        }

                        // Each coupled model joins the equipment's group and is drawn as a 10 x 10
                        // x 10 box at its own position.
                        foreach (var c in eqp.CoupledModels)
                        {
                            editor.DESIGNER._GroupByChildID[(uint)this.ParentID].Add(c.ID);
                            mesh.Position = c.Position / 100f;
                            mesh.Scale = new THREE.Vector3(10f, 10f, 10f);

                            var port = c as RefPort;
                            // A port with an empty Side gets one from its offset to the equipment,
                            // along whichever axis is larger; ties go to the X axis.
                            if (port != null && port.Side == String.Empty)
                            {
                                THREE.Vector3 eqpPos = eqp.Position / 100f;
                                THREE.Vector3 portPos = c.Position / 100f;

                                // 상대적 위치 차이 계산
                                float diffX = portPos.X - eqpPos.X;
                                float diffY = portPos.Y - eqpPos.Y;

                                // For example, equipment at (20, 10) and a port at (23, 11) give
                                // diffX 3 and diffY 1, so Side is "Right". A port exactly on the
                                // equipment center gets "Left".
                                if (MathF.Abs(diffX) >= MathF.Abs(diffY))
                                {
                                    port.Side = diffX > 0 ? "Right" : "Left";
                                }
                                else
                                {
                                    port.Side = diffY > 0 ? "Top" : "Bottom";
                                }
                            }
                            if (c.ObjectColor.Name != "ffffff" && c.ObjectColor.Name != "Transparent")
                            {
                                //일단 meshColor만 변경 -> database에 저장되는 부분은 미포함
                                var color = SM.ConvertDrawingColorToTHREEColor(c.ObjectColor);
                                SM.SetInstanceMesh(mesh, c.ID, color, editor.DESIGNER);
                            }
                            else
                            {
                                // Ports without a stored color use this fixed color instead of the
                                // class default.
                                SM.SetInstanceMesh(mesh, c.ID, new THREE.Color(0xFFDDEE), editor.DESIGNER);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public override void MouseDown(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
        {
            // Only a right-button press over a node accepted by GetCheckNodeByRayCast starts a
            // box. It drops the cross pointer at index 0, so the box becomes TempMeshs[0], and
            // fixes StartPoint at the cursor.
            if (eventArgs.Button == System.Windows.Forms.MouseButtons.Right && GetCheckNodeByRayCast(editor))
            {
                editor.DESIGNER._scene.Remove(this.StartPointMesh);
                this.TempMeshs.Remove(this.TempMeshs[0]);

                IsDrawing = true;
                StartPoint = new THREE.Vector3(mousePos.X, mousePos.Y, mousePos.Z);
                if (this.TempMeshs.Count > 0)
                {
                    this.TempMeshs[0].Position = new THREE.Vector3(mousePos.X, mousePos.Y, mousePos.Z);
                }
            }
        }

        public override void MouseUp(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
        {
            //객체 확정짓는 부분
            if (eventArgs.Button == System.Windows.Forms.MouseButtons.Right && IsDrawing == true)
            {
                if (FirstClick)
                {
                    FirstClick = false;
                }

                RefPortEquipment reference = new RefPortEquipment();

                // X and Y are each raised to at least 10, so a click without dragging still gives
                // a 10 x 10 box; Z keeps the drawn depth.
                THREE.Mesh mesh = this.TempMeshs[0];
                if (mesh.Scale.X < 10f)
                {
                    mesh.Scale.X = 10f;
                }
                if (mesh.Scale.Y < 10f)
                {
                    mesh.Scale.Y = 10f;
                }

                // Sizes are stored at 100 times scene scale; for example, a scale of 10 saves a
                // Width of 1000.
                reference.Width = (double)(mesh.Scale.X * 100f);
                reference.Height = (double)(mesh.Scale.Y * 100f);
                reference.Depth = (double)(mesh.Scale.Z * 100f);

                Dictionary<THREE.Object3D, NodeReference> dic = new Dictionary<THREE.Object3D, NodeReference>();
                dic.Add(mesh, reference);
                this.CreatesComplete(editor, dic);

                SM.SetInstanceMesh(mesh, reference.ID, this.Color, editor.DESIGNER);
                // The new instance starts with FirstClick true and its own cross pointer, so the
                // next box begins again at the pointer stage.
                var entity = new PortEquipment(shapeManager);
                entity.ClassName = this.ClassName;
                entity.Create(editor);
                // With IsDrawing cleared, this instance's MouseMove no longer resizes the box it
                // registered.
                this.IsDrawing = false;
            }
        }

        public override void MouseMove(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
        {
            if (FirstClick && this.TempMeshs.Count > 0)
            {
                // The cross pointer follows the cursor until the first release, even after
                // MouseDown has removed it from the scene.
                this.StartPointMesh.Position = mousePos;
            }

            if (IsDrawing && this.TempMeshs.Count > 0)
            {
                EndPoint = mousePos;                
                // The box spans StartPoint and the cursor, centered at their midpoint: start (0,
                // 0) and cursor (30, -20) give width 30, height 20 and center (15, -10).
                float width = Math.Abs(this.EndPoint.X - this.StartPoint.X);
                float height = Math.Abs(this.EndPoint.Y - this.StartPoint.Y);
               
                TempMeshs[0].Scale = new THREE.Vector3(width, height, this.Depth);
                TempMeshs[0].Position = new THREE.Vector3().AddVectors(this.StartPoint, this.EndPoint).MultiplyScalar(0.5f);
            }

        }

        public override Dictionary<uint, THREE.Mesh> Copy(ModelDesigner editor, THREE.Mesh mesh, THREE.Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }

    }
}

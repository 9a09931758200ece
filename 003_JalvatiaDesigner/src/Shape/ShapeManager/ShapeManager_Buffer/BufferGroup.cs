/*
 * Places a row of buffer boxes between two clicked points, turns them into a buffer-group record,
 * and rebuilds or edits saved groups. Create parks one translucent preview box, and MouseMove
 * makes it follow the cursor. The first left MouseUp over a node fixes StartPoint. Later MouseMove
 * calls rebuild a row of previews from StartPoint toward the cursor. The next left MouseUp turns
 * each preview into a RefBuffer under a new RefBufferGroup, adds a connecting line box, commits
 * through CreatesComplete and starts a fresh tool. Saved positions and sizes are in hundredths of
 * scene units, so Load divides by 100 and MouseUp multiplies by 100.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using THREE;
using static Jalvatia.Animation.NodeReference;
using static Jalvatia.Designer.ModelDesigner;

namespace Jalvatia.Designer
{
    /// <summary>
    /// Buffer Group Generator Tool
    /// </summary>
    public class BufferGroup : Shape
    {
        #region Variables
        /// <summary>
        /// True until the first valid left click; it switches MouseMove from dragging the single
        /// preview to building the row.
        /// </summary>
        public bool FirstClick { get; set; }
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        public Color Color { get; set; }
        public Color BoxColor { get; set; }
        public float Depth { get; set; }
        public float Width { get; set; }
        public float Hight { get; set; }
        public float Spacing { get; set; }
        /// <summary>
        /// The first preview box; it stays in TempMeshs at index 0 and its position becomes the
        /// group's start position on commit.
        /// </summary>
        public Mesh StartBuffer { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Registers this instance as the shape manager's current tool; ParentID of -1 means no
        /// group has been created yet.
        /// </summary>
        public BufferGroup(ShapeManager shapeManager) : base(shapeManager)
        {
            FirstClick = true;
            StartPoint = new Vector3();
            EndPoint = new Vector3();
            Spacing = 0.5f;
            Hight = 10f;
            // Width and Depth start from the shape manager's current buffer size; Load overwrites
            // them with each saved group's values.
            Width = shapeManager.GetBufWidth;
            Depth = shapeManager.GetBufDepth;
            BoxColor = shapeManager.ConvertHexToColor("0xA9A9A9");
            Color = shapeManager.ConvertHexToColor("0x6063ff");
            shapeManager.Object = this;
            ParentID = -1;
        }
        #endregion

        #region Features
        /// <summary>
        /// Makes the cursor preview box, scaled Width by Depth by Hight, and keeps it as both
        /// StartBuffer and TempMeshs[0].
        /// </summary>
        public override void Create(ModelDesigner editor)
        {
            Mesh mesh = GetOpacityBoxUnit(BoxColor);
            StartBuffer = mesh;
            mesh.Scale.Copy(new Vector3(Width, Depth, Hight));
            TempMeshs.Add(mesh);
            // The box sits at a fixed position until the first MouseMove places it under the
            // cursor.
            mesh.Position.Set(999f, 999f, 999f);
            editor.DESIGNER._scene.Add(mesh);
        }

        /// <summary>
        /// Rebuilds instanced meshes for each row whose "_id" parses and names a known node. A
        /// missing "_id" falls back to "1". Any exception is written to the console and ends the
        /// loop, so later rows are not loaded.
        /// </summary>
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                // One template mesh for buffers and one for the line are reused for every row;
                // they are repositioned and rescaled before each SetInstanceMesh call.
                Mesh StartMesh = GetBoxUnit(BoxColor);
                Mesh LineMesh = GetBoxUnit(Color);
                foreach (Dictionary<string, string> row in data)
                {
                    if (uint.TryParse(row.GetValueOrDefault("_id", "1"), out uint _id) && editor.NodeReferenceByID.ContainsKey(_id))
                    {
                        var groupRef = editor.NodeReferenceByID[_id] as RefBufferGroup;
                        editor.DESIGNER._GroupByChildID.Add(groupRef.ID, new List<uint>());
                        // ParentID and the child-ID list are kept per group so later child
                        // registration uses the group being loaded.
                        ParentID = (int)groupRef.ID;
                        editor.DESIGNER.DicNameLabel[_id] = (groupRef.Name, groupRef.Position.Clone() / 100);
                        // Stored widths are in hundredths; a stored width of 150 gives a scene
                        // width of 1.5.
                        Width = (float)groupRef.GetBufWidth() / 100f;
                        Depth = (float)groupRef.GetBufDepth() / 100f;
                        StartMesh.Scale.Copy(new Vector3(Width, Depth, Hight));

                        foreach (var model in groupRef.CoupledModels)
                        {
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(model.ID);
                            // StartPoint and EndPoint are taken from the buffers whose IDs match
                            // the group's StartBufferID and EndBufferID; the line built below
                            // depends on both.
                            StartMesh.Position = model.Position / 100f;
                            if (model.ID == groupRef.StartBufferID)
                            {
                                StartPoint = StartMesh.Position.Clone();
                            }
                            if (model.ID == groupRef.EndBufferID)
                            {
                                EndPoint = StartMesh.Position.Clone();
                            }
                            // A colour named "ffffff" or "Transparent" counts as unset, and the
                            // buffer falls back to BoxColor.
                            if (model.ObjectColor.Name != "ffffff" && model.ObjectColor.Name != "Transparent")
                            {
                                Color col = SM.ConvertDrawingColorToTHREEColor(model.ObjectColor);
                                SM.SetInstanceMesh(StartMesh, model.ID, col, editor.DESIGNER);
                            }
                            else
                            {
                                SM.SetInstanceMesh(StartMesh, model.ID, BoxColor, editor.DESIGNER);
                            }
                        }
                        //連線
                        Vector3 pos = new Vector3().AddVectors(EndPoint, StartPoint).MultiplyScalar(0.5f);
                        // The line box is centred halfway between the end buffers, and its length
                        // is their distance apart.
                        float Length = new Vector3().SubVectors(EndPoint, StartPoint).Length();
                        LineMesh.Position = pos;
                        Vector3 d = GetDirection(StartPoint, EndPoint);
                        // A direction of exactly ±1 in Y means the row runs along Y, so the long
                        // side goes on the Y axis; any other direction puts it on X. Width is
                        // added at both ends, so with Length 8 and Width 1.5 the line is 11 long
                        // and twice Depth wide.
                        if (d.Y == 1 || d.Y == -1)
                        {
                            LineMesh.Scale.Copy(new Vector3(Depth + Depth, Length + Width + Width, 0.3f));
                        }
                        else
                        {
                            LineMesh.Scale.Copy(new Vector3(Length + Width + Width, Depth + Depth, 0.3f));
                        }
                        // Uses the same unset-colour rule as the buffers, falling back to the line
                        // Color.
                        if (groupRef.ObjectColor.Name != "ffffff" && groupRef.ObjectColor.Name != "Transparent")
                        {
                            Color col = SM.ConvertDrawingColorToTHREEColor(groupRef.ObjectColor);
                            SM.SetInstanceMesh(LineMesh, groupRef.ID, col, editor.DESIGNER);
                        }
                        else
                        {
                            SM.SetInstanceMesh(LineMesh, groupRef.ID, Color, editor.DESIGNER);
                        }
                    }
                }
            }
            catch(Exception err)
            {
                Console.WriteLine(err);
            }
        }

        /// <summary>
        /// Left and right presses do nothing here; all placement happens on MouseUp.
        /// </summary>
        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            switch (eventArgs.Button)
            {
                case MouseButtons.Left:
                    break;
                case MouseButtons.Right:
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// A left release does one of two things. On the first click it records StartPoint, but
        /// only when the ray cast hits a node. On a later click it commits the row of previews.
        /// </summary>
        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, THREE.Vector3 mousePos, ShapeManager shapeManager)
        {
            switch (eventArgs.Button)
            {
                case MouseButtons.Left:
                    if (FirstClick && GetCheckNodeByRayCast(editor))
                    {
                        FirstClick = false;
                        StartPoint = mousePos.Clone();
                        return;
                    }
                    // Still true after a first click that missed every node, so nothing is
                    // committed then.
                    if (!FirstClick)
                    {
                        Dictionary<Object3D, NodeReference> objects = new Dictionary<Object3D, NodeReference>();
                        // With no previews, no group is created, but a new tool is still started
                        // below.
                        if (TempMeshs.Count > 0)
                        {
                            RefBufferGroup refBufferGroup = new RefBufferGroup();

                            // The group is positioned at the start box first; its final position
                            // is reset to the line midpoint further down.
                            CreateGroup(editor, refBufferGroup, StartBuffer.Position);
                            ParentID = (int)refBufferGroup.ID;
                            editor.DESIGNER._GroupByChildID.Add((uint)ParentID, new List<uint>());
                            Mesh EndMesh = StartBuffer;
                            foreach (var item in TempMeshs)
                            {
                                var ProcessParameter = new RefBuffer();
                                // The first buffer created becomes StartBufferID. EndBufferID is
                                // overwritten on every pass, so it ends up as the last preview's
                                // buffer.
                                if (refBufferGroup.StartBufferID == 0) refBufferGroup.StartBufferID = ProcessParameter.ID;
                                refBufferGroup.BufferList.Add(ProcessParameter);
                                item.Name = "Box";
                                editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(ProcessParameter.ID);
                                objects.Add(item, ProcessParameter);
                                EndMesh = item;

                                refBufferGroup.EndBufferID = ProcessParameter.ID;
                                SM.SetInstanceMesh(item, ProcessParameter.ID, BoxColor, editor.DESIGNER);
                            }

                            // EndMesh is the last preview, or StartBuffer when it is the only one;
                            // that gives a line of zero length stretched by Width at each end.
                            Vector3 pos = new Vector3().AddVectors(EndMesh.Position.Clone(), StartBuffer.Position.Clone()).MultiplyScalar(0.5f);
                            float Length = new Vector3().SubVectors(EndMesh.Position, StartBuffer.Position).Length();
                            Mesh LineMesh = GetBoxUnit(Color);
                            LineMesh.Position = pos;

                            // The midpoint is stored ×100 to match the hundredths scale that Load
                            // divides by.
                            refBufferGroup.Position = new Vector3(pos.X*100, pos.Y * 100, pos.Z * 100);
                            // Uses EndPoint as last set by MouseMove, so the line orientation
                            // follows the direction of the final drag.
                            Vector3 d = GetDirection(StartPoint, EndPoint);
                            if (d.Y == 1 || d.Y == -1)
                            {
                                LineMesh.Scale.Copy(new Vector3(Depth + Depth, Length + Width + Width, 0.3f));
                            }
                            else
                            {
                                LineMesh.Scale.Copy(new Vector3(Length + Width + Width, Depth + Depth, 0.3f));
                            }
                            // Sizes are stored ×100; Load divides them back by 100.
                            refBufferGroup.SetBufWidth(Width * 100);
                            refBufferGroup.SetBufDepth(Depth * 100);
                            SM.SetInstanceMesh(LineMesh, refBufferGroup.ID, Color, editor.DESIGNER);

                            // CreatesComplete receives each preview box paired with its new
                            // RefBuffer.
                            CreatesComplete(editor, objects);
                        }
                        // A new BufferGroup is created with the same ClassName, so the user can
                        // place another group straight away.
                        BufferGroup buffer = new BufferGroup(shapeManager);
                        buffer.ClassName = ClassName;
                        buffer.Create(editor);
                    }
                    break;
                case MouseButtons.Right:
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Before the first click, moves the single preview to the cursor. After it, rebuilds the
        /// whole row on every move.
        /// </summary>
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (FirstClick)
            {
                if (TempMeshs.Count > 0)
                {
                    TempMeshs[0].Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z);
                }
                return;
            }
            else
            {
                if (TempMeshs.Count > 0)
                {
                    EndPoint = mousePos;
                    Vector3 d = GetDirection(StartPoint, mousePos);
                    // Every preview except StartBuffer is removed from the scene, and the list is
                    // reset to StartBuffer alone, before the row is regenerated.
                    if (TempMeshs.Count > 1)
                    {
                        for (int i = 1; i < TempMeshs.Count; i++)
                        {
                            editor.DESIGNER._scene.Remove(TempMeshs[i]);
                        }
                        TempMeshs.Clear();
                        TempMeshs.Add(StartBuffer);
                    }

                    // The box count is the distance divided by the pitch Spacing+Width, rounded
                    // down. With Spacing 0.5, Width 1.5 and a distance of 9 that gives 4 boxes, at
                    // 2, 4, 6 and 8 along the direction.
                    var num = Math.Floor(StartPoint.DistanceTo(mousePos) / (Spacing + Width));
                    for (int i = 0; i < num; i++)
                    {
                        // Box i+1 sits one pitch beyond box i, so the start box itself is not
                        // duplicated.
                        var spos = StartPoint.Clone().Add(d.Clone().MultiplyScalar((Spacing + Width) * (i + 1)));

                        Mesh mesh2 = GetOpacityBoxUnit(BoxColor);
                        mesh2.Position = spos;
                        mesh2.Scale.Copy(new Vector3(Width, Depth, Hight));
                        editor.DESIGNER._scene.Add(mesh2);
                        TempMeshs.Add(mesh2);
                    }
                }
            }
        }

        public override Dictionary<UInt32, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }

        /// <summary>
        /// Adds or removes a second floor of buffers for each selected buffer group. A bool true
        /// adds; any other value, including non-bool input, counts as false and removes floor 2.
        /// </summary>
        public override void ChangeParameter(ModelDesigner editor, string parameter, object value, List<uint> simIDs)
        {
            bool val = false;
            if (value is bool)
            {
                bool _value = (bool)value;
                val = _value;
            }

            if (val == true)
            {
                Dictionary<Object3D, NodeReference> objects = new Dictionary<Object3D, NodeReference>();
                foreach (var id in simIDs)
                {
                    var _group = editor.NodeReferenceByID[id] as RefBufferGroup;
                    if (_group != null)
                    {

                        // The floor-1 matches are copied with ToList first, so the loop is not
                        // enumerating a live query while BufferList is changed inside it.
                        foreach (RefBuffer model in _group.CoupledModels.Where(model => ((RefBuffer)model).BufferFloor == 1).ToList())
                        {
                            //創建Floor2
                            RefBuffer ProcessParameter = new RefBuffer();
                            ProcessParameter.BufferFloor = 2;
                            _group.BufferList.Add(ProcessParameter);
                            editor.DESIGNER._GroupByChildID[_group.ID].Add(ProcessParameter.ID);

                            //取得原本位置 複製到Floor2
                            var meshs = editor.DESIGNER._Object3DByID[model.ID];
                            // Each instance registered for the floor-1 buffer is read back by
                            // instance key and index, and copied one level up.
                            ProcessParameter.ParentID = (int)_group.ID;
                            foreach (var item in meshs)
                            {
                                int v1 = item.Item1;
                                int v2 = item.Item2;
                                InstancedMesh ins = editor.DESIGNER._InstanceByTypeNum[v1];

                                (Matrix4 _, Vector3 _position, Vector3 _scale, Quaternion _qua, Color color) = editor.DESIGNER.GetDatafromInstaced(ins, v2);
                                Object3D mesh = new Object3D();
                                mesh.Name = "Box";
                                mesh.Position = _position;
                                // The copy is raised by Hight+Spacing. A box at Z 0 with Hight 10
                                // and Spacing 0.5 gets a copy at Z 10.5.
                                mesh.Position.Z = mesh.Position.Z + Hight + Spacing;
                                mesh.Scale = _scale;
                                mesh.Quaternion = _qua;
                                objects.Add(mesh, ProcessParameter);

                                SM.SetInstanceMesh(mesh, ProcessParameter.ID, BoxColor, editor.DESIGNER);
                            }
                        }
                    }
                }
                // All new floor-2 objects are committed together in one call.
                CreatesComplete(editor, objects);
            }
            else if (val == false)
            {
                List<NodeReference> removeNodeRef = new List<NodeReference>();
                foreach (var id in simIDs)
                {
                    var _group = editor.NodeReferenceByID[id] as RefBufferGroup;
                    if (_group != null)
                    {

                        // Floor-2 buffers are taken off the group's buffer list and its child-ID
                        // list, then deleted together by MultipleRemove.
                        foreach (RefBuffer model in _group.CoupledModels.Where(model => ((RefBuffer)model).BufferFloor == 2).ToList())
                        {
                            _group.BufferList.Remove(model as RefBuffer);
                            if (editor.DESIGNER._GroupByChildID[_group.ID].Contains(model.ID))
                                editor.DESIGNER._GroupByChildID[_group.ID].Remove(model.ID);
                            removeNodeRef.Add(model);
                        }
                    }
                }

                MultipleRemove(editor, removeNodeRef);

            }
            // The affected groups are selected again in the viewport after either change.
            editor.DESIGNER.AddViewportSelect(simIDs, true);



        }
        #endregion
    }
}

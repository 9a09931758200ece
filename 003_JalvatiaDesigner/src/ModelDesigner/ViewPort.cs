/*
 * The layout editor's 3D view. Each node is drawn as one or more instances of a per-kind
 * InstancedMesh, and the view keeps two-way maps between (kind number, instance index) pairs and
 * node ids. Positions and lengths come from nodes in cm and are divided by 100 before going into
 * instance matrices. Mouse events keep the raycaster and a floor-plane point current, zoom and pan
 * the orthographic camera, and feed picking. Node changes arrive through SendReturnData and are
 * written into instance matrices via SetInstance. Removed or absent nodes keep their slots but go
 * into _hidden, which picking and box selection skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using OpenTK.WinForms;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using THREE;

namespace Jalvatia.Designer
{
    /// <summary>
    /// 편집기 3D 뷰 (ModelDesigner.DESIGNER). 노드들은 종류(typeNum)별 InstancedMesh 의 인스턴스로 그려진다.
    /// 위치 단위: 화면 m, 노드 cm.
    /// </summary>
    public class ViewPort
    {
        public GLControl glControl;
        public ModelDesigner _editor;
        public Scene _scene = new Scene();
        public Camera _camera;
        public Raycaster raycaster = new Raycaster();
        public Vector3 _vector = new Vector3();
        public Vector2 _vector2d = new Vector2();
        public EditorType editorType = EditorType.Select;
        public bool IsShift;
        private bool _canMove = true;

        public ShapeManager sm;
        public SelectionHelper selectionHelper;
        public List<uint> _selectGroup = new List<uint>();

        public Dictionary<uint, List<uint>> _GroupByChildID = new Dictionary<uint, List<uint>>();
        /// <summary>
        /// Maps (kind number, instance index) to node id; an instance with no entry here has been
        /// removed.
        /// </summary>
        public Dictionary<(int, int), uint> _InstanceToSimID = new Dictionary<(int, int), uint>();
        /// <summary>
        /// Maps kind number to its InstancedMesh. Numbers are given in creation order 0, 1, 2 and
        /// so on, and are never removed.
        /// </summary>
        public Dictionary<int, InstancedMesh> _InstanceByTypeNum = new Dictionary<int, InstancedMesh>();
        /// <summary>
        /// Maps node id to all its instances, the reverse of _InstanceToSimID.
        /// </summary>
        public Dictionary<uint, List<(int Type, int Index)>> _Object3DByID = new Dictionary<uint, List<(int Type, int Index)>>();
        /// <summary>
        /// Instances left out of ray picking and box selection.
        /// </summary>
        public HashSet<(int, int)> _hidden = new HashSet<(int, int)>();

        /// <summary>
        /// Label text and position in m, keyed by node id.
        /// </summary>
        public Dictionary<uint, (string, Vector3)> DicNameLabel = new Dictionary<uint, (string, Vector3)>();
        public Dictionary<uint, (string, Vector3)> DicPointNameLabel = new Dictionary<uint, (string, Vector3)>();
        public Dictionary<uint, LabelInfo> DicColorLabel = new Dictionary<uint, LabelInfo>();
        public Dictionary<uint, (string, Vector3)> DicBayLabel = new Dictionary<uint, (string, Vector3)>();
        public Dictionary<uint, (string, Vector3)> DicZCULabel = new Dictionary<uint, (string, Vector3)>();
        public bool _isVisiblePointName = true;
        public bool IsVisualZCU = true;
        public List<Dictionary<string, object>> floors = new List<Dictionary<string, object>>();

        public ViewPort(ModelDesigner editor)
        {
            _editor = editor;
            // Orthographic view 100 m wide and high around the origin, with the camera at z 500.
            _camera = new OrthographicCamera(-50, 50, 50, -50, 0.1f, 2000);
            _camera.Position.Set(0, 0, 500);
            _camera.UpdateProjectionMatrix();
            sm = new ShapeManager();
            glControl = new GLControl { Dock = DockStyle.Fill };
            // There are two MouseMove handlers: the raycaster is updated first, then panning moves
            // the camera.
            glControl.MouseMove += (s, e) => UpdateRacaster(e);
            glControl.MouseDown += (s, e) => UpdateRacaster(e);
            // Wheel up scales the frustum by 0.8 (zoom in) and wheel down by 1.25, so one step
            // each way cancels out exactly.
            glControl.MouseWheel += (s, e) => Zoom(e.Delta > 0 ? 0.8f : 1.25f);
            glControl.MouseMove += (s, e) => Pan(e);
            glControl.KeyDown += (s, e) => IsShift = e.Shift;
            glControl.KeyUp += (s, e) => IsShift = e.Shift;
            selectionHelper = new SelectionHelper(new ImGuiManager(), glControl, this, new SelectionBox(this));
        }

        private System.Drawing.Point _panFrom;

        /// <summary>
        /// 평면도 확대/축소
        /// </summary>
        public void Zoom(float factor)
        {
            var camera = (OrthographicCamera)_camera;
            // Scales all four frustum edges around the camera; with factor 0.8, Left -50 becomes
            // -40.
            camera.Left *= factor; camera.Right *= factor; camera.Top *= factor; camera.Bottom *= factor;
            camera.UpdateProjectionMatrix();
        }

        /// <summary>
        /// 가운데 버튼으로 끌어 평면도를 옮긴다. 그리기 도구가 있을 때는 옮기지 않는다 (EQP 등은 가운데 버튼으로 그린다).
        /// </summary>
        private void Pan(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle && sm.Object == null)
            {
                var camera = (OrthographicCamera)_camera;
                // Gives world units per pixel. For example, 100 m across 1000 px is 0.1 m per
                // pixel, so dragging 20 px right moves the camera 2 m left and the plan follows
                // the mouse. Screen Y grows downwards, hence the opposite sign for Y.
                float scale = (camera.Right - camera.Left) / Math.Max(1, glControl.Width);
                camera.Position.X -= (e.X - _panFrom.X) * scale;
                camera.Position.Y += (e.Y - _panFrom.Y) * scale;
                camera.UpdateMatrixWorld();
            }
            // Updated on every move, whether or not a button is pressed, so the next delta starts
            // from the last seen point.
            _panFrom = e.Location;
        }

        public void SetCanMove(bool canMove) { _canMove = canMove; }
        public bool GetCanMove() { return _canMove; }

        /// <summary>
        /// 마우스 위치로 광선을 갱신하고 _vector 에 현재 층 평면 위의 점(m)을 넣는다.
        /// </summary>
        public void UpdateRacaster(MouseEventArgs e)
        {
            // Converts pixels to normalized device coordinates: x 0 maps to -1, full width to 1,
            // and the top edge to 1. Math.Max avoids dividing by zero while the control has no
            // size.
            _vector2d.Set(e.X / (float)Math.Max(1, glControl.Width) * 2 - 1, -(e.Y / (float)Math.Max(1, glControl.Height)) * 2 + 1);
            raycaster.SetFromCamera(_vector2d, _camera);
            float z = GetLayerHeight(_editor.SelectedFloor);
            var ray = raycaster.ray;
            // Distance along the ray to the plane z = floor height. For a ray with origin z 500,
            // direction z -1 and floor height 300 cm (3 m), t is 497. A ray almost parallel to the
            // plane uses t 0, the ray origin.
            float t = Math.Abs(ray.direction.Z) < 1e-6f ? 0 : (z - ray.origin.Z) / ray.direction.Z;
            _vector = ray.origin.Clone().AddScaledVector(ray.direction, t);
        }

        public List<Intersection> GetIntersectsByRayCast()
        {
            // Tests the raycaster from its last update against every kind's mesh, then drops hits
            // on hidden or unmapped instances.
            var lst = raycaster.IntersectObjects(_InstanceByTypeNum.Values.Cast<Object3D>().ToList());
            lst.RemoveAll(x => x.object3D is InstancedMesh m && (_hidden.Contains((m.typeNum, x.instanceId)) || !_InstanceToSimID.ContainsKey((m.typeNum, x.instanceId))));
            return lst;
        }

        public InstanceData GetDatafromInstaced(InstancedMesh mesh, int index)
        {
            var d = new InstanceData();
            // Splits the stored matrix into position, rotation and scale.
            mesh.getMatrixAt(index, d.mat);
            d.mat.Decompose(d.posVector, d.destRot, d.scaleVector);
            int i = index * 3;
            // Colour is read only when the colour buffer covers this index: index 4 needs floats
            // 12 to 14, so a length of 15. Otherwise the colour stays white.
            if (mesh.InstanceColor != null && mesh.InstanceColor.Array.Length >= i + 3)
                d.color = new Color(mesh.InstanceColor.Array[i], mesh.InstanceColor.Array[i + 1], mesh.InstanceColor.Array[i + 2]);
            return d;
        }

        /// <summary>
        /// mesh 를 같은 이름(종류)의 InstancedMesh 에 인스턴스로 넣는다.
        /// </summary>
        public int AddInstance(Object3D mesh, uint simID, Color color)
        {
            // Reuses a kind with the same name and geometry type; otherwise it creates one whose
            // kind number is the current count.
            InstancedMesh inst = _InstanceByTypeNum.Values.FirstOrDefault(x => x.Name == mesh.Name && x.Geometry?.GetType() == mesh.Geometry?.GetType());
            if (inst == null)
            {
                inst = new InstancedMesh(mesh.Geometry, mesh.Material, 0);
                inst.Name = mesh.Name;
                inst.typeNum = _InstanceByTypeNum.Count;
                inst.IsSimNode = true;
                _InstanceByTypeNum.Add(inst.typeNum, inst);
                _scene.Add(inst);
            }
            int index = inst.Count;
            // Buffers are rebuilt one slot larger and the old data copied across. For the third
            // instance, index 2, that is 48 matrix floats with the first 32 copied.
            var matrices = new float[(index + 1) * 16];
            Array.Copy(inst.InstanceMatrix.Array, matrices, index * 16);
            inst.InstanceMatrix = new BufferAttribute<float>(matrices, 16);
            var colors = new float[(index + 1) * 3];
            if (inst.InstanceColor != null)
                Array.Copy(inst.InstanceColor.Array, colors, Math.Min(index * 3, inst.InstanceColor.Array.Length));
            inst.InstanceColor = new BufferAttribute<float>(colors, 3);
            inst.Count = index + 1;
            // Bakes the mesh's position, rotation and scale into Matrix before it is copied into
            // the slot.
            mesh.UpdateMatrix();
            inst.setMatrixAt(index, mesh.Matrix);
            inst.setColorAt(index, color);
            // Registers both directions; one node may own several instances.
            _InstanceToSimID[(inst.typeNum, index)] = simID;
            if (!_Object3DByID.ContainsKey(simID))
                _Object3DByID.Add(simID, new List<(int Type, int Index)>());
            _Object3DByID[simID].Add((inst.typeNum, index));
            return index;
        }

        private void SetInstance(uint id, Func<InstanceData, Matrix4> change)
        {
            // Unknown ids do nothing. For each instance, the change function gets its current data
            // and returns its new matrix.
            if (!_Object3DByID.TryGetValue(id, out var lst))
                return;
            foreach (var item in lst)
            {
                var inst = _InstanceByTypeNum[item.Type];
                inst.setMatrixAt(item.Index, change(GetDatafromInstaced(inst, item.Index)));
            }
        }

        public void TranslateInstPos(int typeID, int instID, Vector3 pos)
        {
            var inst = _InstanceByTypeNum[typeID];
            var d = GetDatafromInstaced(inst, instID);
            // Keeps rotation and scale and replaces only the position.
            inst.setMatrixAt(instID, new Matrix4().Compose(pos, d.destRot, d.scaleVector));
        }

        public void ChangePos(uint id, Vector3 pos)
        {
            SetInstance(id, d => new Matrix4().Compose(pos, d.destRot, d.scaleVector));
        }

        public void TempVisibleID(uint id, bool visible)
        {
            if (!_Object3DByID.TryGetValue(id, out var lst))
                return;
            foreach (var item in lst)
            {
                // Only the _hidden set changes; matrices and the id maps stay as they are.
                if (visible) _hidden.Remove((item.Type, item.Index));
                else _hidden.Add((item.Type, item.Index));
            }
        }

        /// <summary>
        /// Ids hidden by SyncVisible itself, so it only unhides what it hid and leaves hiding done
        /// by other calls alone.
        /// </summary>
        private HashSet<uint> _syncHidden = new HashSet<uint>();

        /// <summary>
        /// 편집기에 없는 노드(지워졌거나 되돌린 노드)의 인스턴스를 숨긴다.
        /// 도형은 인스턴스를 먼저 만들고 노드를 나중에 넣으므로, 여기서 숨긴 노드가 편집기에 들어오면 다시 보인다.
        /// </summary>
        public void SyncVisible()
        {
            foreach (var id in _Object3DByID.Keys.ToList())
            {
                bool present = _editor.NodeReferenceByID.ContainsKey(id);
                // Add and Remove return true only on a change, so each node is hidden or shown
                // once per transition. A removed id 7 is hidden on the first call and left alone
                // after that, then shown again once it is back in NodeReferenceByID.
                if (!present && _syncHidden.Add(id))
                    TempVisibleID(id, false);
                else if (present && _syncHidden.Remove(id))
                    TempVisibleID(id, true);
            }
        }

        public void VisibleNodes(List<uint> ids, bool visible)
        {
            ids.ForEach(id => TempVisibleID(id, visible));
        }

        public void RemoveInstance(int parentID, uint id)
        {
            // The slot is not freed: its matrix stays in the buffer, but the instance is hidden
            // and unmapped, so picking and selection ignore it. A parentID of -1 means no group.
            TempVisibleID(id, false);
            if (_Object3DByID.TryGetValue(id, out var lst))
                lst.ForEach(item => _InstanceToSimID.Remove((item.Type, item.Index)));
            _Object3DByID.Remove(id);
            if (parentID != -1 && _GroupByChildID.TryGetValue((uint)parentID, out var children))
                children.Remove(id);
            DicNameLabel.Remove(id);
            DicPointNameLabel.Remove(id);
        }

        /// <summary>
        /// 노드 위치(cm)를 인스턴스(m)에 반영
        /// </summary>
        public void SetPositionReturn(Dictionary<uint, Vector3> positions)
        {
            // Converts cm to m: (1500, 300, 0) becomes (15, 3, 0).
            foreach (var item in positions)
                ChangePos(item.Key, item.Value / 100f);
        }

        public void UpdatePositionReturn(Dictionary<uint, Vector3> positions, IEnumerable<uint> keys)
        {
            // Positions whose ids are in keys are left unchanged.
            SetPositionReturn(positions.Where(x => !keys.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value));
        }

        /// <summary>
        /// 노드 변경 결과(Scale, Quaternion, position, MoveLink ...)를 인스턴스에 반영
        /// </summary>
        public void SendReturnData(Dictionary<uint, List<(string, object)>> returnData)
        {
            foreach (var item in returnData)
            {
                foreach (var (name, value) in item.Value)
                {
                    // Changes are applied per node in list order; unrecognised names are ignored.
                    switch (name)
                    {
                        case "Scale":
                            // 길이(cm)가 든 축만 바꾼다
                            var len = value is Vector3 v ? v : new Vector3(0, Convert.ToSingle(value), 0);
                            SetInstance(item.Key, d => new Matrix4().Compose(d.posVector, d.destRot,
                                new Vector3(len.X != 0 ? len.X / 100f : d.scaleVector.X, len.Y != 0 ? len.Y / 100f : d.scaleVector.Y, len.Z != 0 ? len.Z / 100f : d.scaleVector.Z)));
                            break;
                        case "Quaternion":
                            SetInstance(item.Key, d => new Matrix4().Compose(d.posVector, (Quaternion)value, d.scaleVector));
                            break;
                        case "position":
                            ChangePos(item.Key, (Vector3)value / 100f);
                            break;
                        case "MoveLink":
                            // The value is the (from, to) node id pair.
                            var (from, to) = ((uint, uint))value;
                            MoveLink(item.Key, from, to);
                            break;
                        case "BaySetting":
                            // Rebuilds every bay label, not only this node's.
                            BayLabelSetting();
                            break;
                    }
                }
            }
        }

        private void MoveLink(uint linkID, uint fromID, uint toID)
        {
            var nodes = _editor.NodeReferenceByID;
            // Both end nodes must exist; otherwise the link keeps its matrix.
            if (!nodes.ContainsKey(fromID) || !nodes.ContainsKey(toID))
                return;
            var s = nodes[fromID].Position / 100f;
            var e = nodes[toID].Position / 100f;
            var dir = e - s;
            float len = dir.Length();
            var pos = new Vector3().AddVectors(s, e).MultiplyScalar(0.5f);
            var q = sm.ApplyQuaternionToMesh(dir.Clone().Normalize());
            // Uses the midpoint, a rotation along the direction, and a Y scale equal to the length
            // in m. From (0, 0, 0) to (300, 400, 0) cm gives length 5 and position (1.5, 2, 0), so
            // a mesh one unit long on Y spans the two nodes.
            SetInstance(linkID, d => new Matrix4().Compose(pos, q, new Vector3(d.scaleVector.X, len, d.scaleVector.Z)));
        }

        public void ChangeLenScale(uint id, Vector3 axis, float length)
        {
            // Axes with a non-zero component take length/100; axis (1, 0, 0) with 120 sets the X
            // scale to 1.2.
            SetInstance(id, d => new Matrix4().Compose(d.posVector, d.destRot,
                new Vector3(axis.X != 0 ? length / 100f : d.scaleVector.X, axis.Y != 0 ? length / 100f : d.scaleVector.Y, axis.Z != 0 ? length / 100f : d.scaleVector.Z)));
        }

        public float GetLayerHeight(uint floorNum)
        {
            var floor = _editor.dicFloorTreeItem.Values.FirstOrDefault(x => x.FloorNum == floorNum);
            // Converts floor height from cm to m; an unknown floor number gives 0.
            return floor == null ? 0 : (float)floor.FloorHeight / 100f;
        }

        public void ColorLabelAdd(uint id, string text, Vector3 pos, Color? color = null)
        {
            // The default colour is yellow, and an existing label for the id is replaced.
            DicColorLabel[id] = new LabelInfo(text, color ?? new Color(1, 1, 0), pos);
        }

        public void ColorLabelRemove(uint id)
        {
            DicColorLabel.Remove(id);
        }

        public void ColorLabelClear()
        {
            DicColorLabel.Clear();
        }

        public void ZCULabelSetting()
        {
            // Cleared first, so turning IsVisualZCU off leaves no labels.
            DicZCULabel.Clear();
            if (!IsVisualZCU)
                return;
            foreach (var node in _editor.NodeReferenceByID.Values.OfType<RefZCU>())
                DicZCULabel[node.ID] = (node.Name, node.Position / 100f);
        }

        /// <summary>
        /// 베이가 정해진 노드(BayList 를 가진 점, 선, 스테이션)마다 베이 이름 라벨
        /// </summary>
        public void BayLabelSetting()
        {
            DicBayLabel.Clear();
            foreach (var node in _editor.NodeReferenceByID.Values)
            {
                // Found by reflection on any node type with a BayList property whose value is
                // enumerable. Bays B1 and B2 give "B1,B2", and an empty list adds no label.
                if (node.GetType().GetProperty("BayList")?.GetValue(node) is System.Collections.IEnumerable bays)
                {
                    string text = string.Join(",", bays.Cast<object>());
                    if (text.Length > 0)
                        DicBayLabel[node.ID] = (text, node.Position / 100f);
                }
            }
        }

        /// <summary>
        /// 선택한 노드를 선택 상자에 넣고 선택 표시를 갱신한다.
        /// </summary>
        public void AddViewportSelect(List<uint> simIDs, bool clear = false)
        {
            // Uses the same list that box selection fills; an instance already in it is not added
            // twice.
            var sel = selectionHelper.selectionBox.collection;
            if (clear)
                sel.Clear();
            foreach (var id in simIDs)
                if (_Object3DByID.TryGetValue(id, out var lst))
                    foreach (var item in lst)
                        if (!sel.Any(x => x.object3D == _InstanceByTypeNum[item.Type] && x.Index == item.Index))
                            sel.Add(new SelectObject(_InstanceByTypeNum[item.Type], item.Index));
            selectionHelper.GenSelectEffect();
        }

        public void UpdateObjectspropertyGridControl(List<(int, int)> lst)
        {
            // Turns instance pairs into distinct node ids, keeping only mapped instances whose
            // node still exists, before passing them to the designer's UpdateSelect.
            var nodes = lst.Where(x => _InstanceToSimID.ContainsKey(x)).Select(x => _InstanceToSimID[x]).Distinct()
                .Where(x => _editor.NodeReferenceByID.ContainsKey(x)).Select(x => _editor.NodeReferenceByID[x]).ToList();
            _editor.UpdateSelect(nodes.Select(x => x.ID).ToList());
        }

        /// <summary>
        /// ZCU 정지/리셋 점들을 감싸는 상자
        /// </summary>
        public Mesh PO_SettingBoxMesh(List<Vector3> positions)
        {
            var box = new Box3();
            // Positions are in cm and converted to m. The box is 1 m larger on X and Y (a 0.5 m
            // margin per side) and 0.1 m thick, so points (0, 0) and (400, 200) cm give a 5 by 3 m
            // box.
            positions.ForEach(p => box.ExpandByPoint(p / 100f));
            var size = box.GetSize();
            var mesh = new Mesh(new BoxGeometry(size.X + 1, size.Y + 1, 0.1f), new MeshBasicMaterial() { Color = new Color(0x33CCFF), Transparent = true, Opacity = 0.3f });
            mesh.Position = box.GetCenter(new Vector3());
            return mesh;
        }

        /// <summary>
        /// 선 그리기가 끝나면 다음 선을 그릴 도형을 다시 준비한다.
        /// </summary>
        public void CreatNode(string className)
        {
            _editor.CreateShape(className);
        }

        /// <summary>
        /// OLP 는 상자 하나로 그려져 움직일 관절 메쉬가 없다.
        /// </summary>
        public void OlpObjectMove()
        {
        }
    }

    /// <summary>
    /// 인스턴스 한 개의 변환과 색
    /// </summary>
    public class InstanceData
    {
        /// <summary>
        /// Filled by GetDatafromInstaced through Decompose; color stays white when the instance has
        /// no colour data.
        /// </summary>
        public Matrix4 mat = new Matrix4();
        public Vector3 posVector = new Vector3();
        public Vector3 scaleVector = new Vector3();
        public Quaternion destRot = new Quaternion();
        public Color color = new Color(1, 1, 1);
        public Vector3 Position => posVector;
        public Vector3 Scale => scaleVector;
        public Quaternion Quaternion => destRot;

        /// <summary>
        /// Allows tuple-style deconstruction in the order matrix, position, scale, rotation,
        /// colour.
        /// </summary>
        public void Deconstruct(out Matrix4 m, out Vector3 p, out Vector3 s, out Quaternion q, out Color c)
        {
            m = mat; p = posVector; s = scaleVector; q = destRot; c = color;
        }
    }
}

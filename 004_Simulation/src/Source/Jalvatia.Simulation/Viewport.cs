/*
 * Hosts the simulation's 3D view: a THREE scene plus an ImGui overlay on a GLControl, driven by a
 * UI timer. GenModel clears the scene and builds meshes per node kind from ModelManager, with
 * instance indexes mapped back to node IDs. Engine callbacks only enqueue work or flip flags in
 * _dicEntity. Each tick drains that queue on the UI thread and meshes pending OHTs. While the
 * engine runs, it also drops lost parts, updates positions and follows tracked objects, then
 * invalidates the control so Paint renders. Clicks raycast selectable objects and report the hit
 * node to MainFrame.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ImGuiNET;
using Jalvatia.Model.Base;
using OpenTK.WinForms;
using Simulation.Engine;
using THREE;
using Color = THREE.Color;
using Vector2 = THREE.Vector2;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Simulation.UI
{
    public enum TEXTURE_TYPE
    {
        CONVEYOR,
        CONVEYORNOMAL,
        CRANE,
        CRANENOMAL,
    }

    public enum ShapeType
    {
    }

    /// <summary>
    /// 시뮬레이션 3D 뷰 (main piece)
    /// GLControl 위의 THREE 장면: 모델을 불러오면 Gen* 으로 메시를 만들고, 실행 중에는 PosUpdate 로 위치를 갱신
    /// </summary>
    public partial class Viewport
    {
        private MainFrame _mainFrame;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so its handler may touch the scene and GL
        /// control directly.
        /// </summary>
        private System.Windows.Forms.Timer _renderTimer;

        /// <summary> 엔진 스레드의 콜백(차량/파트 생성)을 UI 스레드에서 처리 </summary>
        private ConcurrentQueue<Action> _queUIAction = new ConcurrentQueue<Action>();

        private static MeshStandardMaterial s_eqpBaseMaterial;
        /// <summary>
        /// Textures keyed by TEXTURE_TYPE, loaded once in the constructor.
        /// </summary>
        private Dictionary<TEXTURE_TYPE, Texture> _dicTexture = new Dictionary<TEXTURE_TYPE, Texture>();

        /// <summary>  INSTANCED MESH : Mesh.Id -> (instance index -> SimNode ID)  </summary>
        private Dictionary<int, Dictionary<int, uint>> _dicIdByInstanced = new Dictionary<int, Dictionary<int, uint>>();
        /// <summary>
        /// Maps Mesh.Id to the instanced mesh itself; it is cleared with the model.
        /// </summary>
        private Dictionary<int, InstancedMesh> _dicInstancedMeshById = new Dictionary<int, InstancedMesh>();
        private Dictionary<uint, int> _dicInstancedMeshIdByInstancedMesh = new Dictionary<uint, int>();
        private Dictionary<int, Dictionary<uint, Matrix4>> _dicinstancedMatrixById = new Dictionary<int, Dictionary<uint, Matrix4>>();
        private Dictionary<uint, int> _dicAniColorNode = new Dictionary<uint, int>();

        /// <summary>
        /// These are reset to null by ClearModel and stay null when the model has no conveyors of
        /// that direction.
        /// </summary>
        private InstancedMesh _ConveyorMesh, _ConveyorTwoWayMesh;
        private InstancedMesh _agvLineInstMesh, _agvConeInstMesh, _agvTwoWayConeInstMesh, _ohtLineInstMesh, _personLineInstMesh;

        /// <summary>  VEHICLE  </summary>
        private InstancedMesh _AgvMesh;
        /// <summary>
        /// Holds one instanced mesh per batch of OHTs collected in _lstGenOht. Each new batch adds
        /// a mesh rather than replacing one.
        /// </summary>
        private List<InstancedMesh> _lstOhtMesh = new List<InstancedMesh>();
        /// <summary>
        /// Receives one instanced mesh per CompleteGenPerson callback.
        /// </summary>
        private List<InstancedMesh> _personMesh = new List<InstancedMesh>();
        /// <summary>
        /// Shuttle ID to its own plain (non-instanced) mesh, set in GenShuttle.
        /// </summary>
        private Dictionary<uint, Object3D> _dicAniShuttle = new Dictionary<uint, Object3D>();
        private ConcurrentDictionary<uint, Object3D> _dicAniNode = new ConcurrentDictionary<uint, Object3D>();
        private List<uint> _lstAddNode = new List<uint>();
        /// <summary>
        /// OHTs reported through AddAniObj wait here until the next tick turns them into one
        /// instanced mesh and empties the list.
        /// </summary>
        private List<Oht> _lstGenOht = new List<Oht>();
        private Dictionary<(uint, string, string), (Vector3, Matrix4)> _nodeByMatrix = new Dictionary<(uint, string, string), (Vector3, Matrix4)>();

        /// <summary>
        /// STOP and DOWN share the same red.
        /// </summary>
        private Dictionary<VEHICLE_STATE, Color> stateColors = new Dictionary<VEHICLE_STATE, Color>
        {
            { VEHICLE_STATE.IDLE, Color.Hex(0x9e9e9e) },
            { VEHICLE_STATE.MOVE_TO_LOAD, Color.Hex(0x2196f3) },
            { VEHICLE_STATE.LOADING, Color.Hex(0xffc107) },
            { VEHICLE_STATE.MOVE_TO_UNLOAD, Color.Hex(0x4caf50) },
            { VEHICLE_STATE.UNLOADING, Color.Hex(0xff9800) },
            { VEHICLE_STATE.STOP, Color.Hex(0xf44336) },
            { VEHICLE_STATE.DOWN, Color.Hex(0xf44336) },
        };

        /// <summary>  ENTITY : Part ID -> 모델에 남아 있는지  </summary>
        private ConcurrentDictionary<uint, bool> _dicEntity = new ConcurrentDictionary<uint, bool>();

        /// <summary>  SELECT  </summary>
        private Object3D INTERSECTED;
        /// <summary>
        /// Holds the last raycast hit, or null after a click on empty space.
        /// </summary>
        private Intersection _selIntersection;
        private Mesh _outlineMesh;

        /// <summary>
        /// Wires the GL control events and creates the renderer, scene, camera at Z = 500 and
        /// trackball controls. It then sets up ImGui, loads textures, registers ModelManager
        /// callbacks and starts the redraw timer.
        /// </summary>
        public Viewport(MainFrame mainFrame)
        {
            _mainFrame = mainFrame;

            _glControl = new GLControl();
            _glControl.Dock = DockStyle.Fill;
            _glControl.Paint += (s, e) => Render();
            _glControl.Resize += (s, e) =>
            {
                // ImGui keeps a global current context, so that context is selected before its
                // display size is set to the new control size.
                Resize(_glControl.ClientSize);
                ImGui.SetCurrentContext(imguiManager._context);
                ImGui.GetIO().DisplaySize = new System.Numerics.Vector2(_glControl.Width, _glControl.Height);
            };
            _glControl.MouseClick += glControl_MouseClick;
            _glControl.KeyDown += (s, e) => KeyDown(e.KeyCode);

            _renderer = new GLRenderer();
            _scene = new Scene();
            _camera = new Camera(45, 1, 0.1f, 100000);
            _camera.Position.Set(0, 0, 500);
            _controls = new TrackballControls(_camera);
            imguiManager = new ImGuiManager();
            var io = ImGui.GetIO();
            io.Fonts.AddFontDefault();
            // The font atlas is built, tagged with a fixed texture ID, and its CPU-side pixel data
            // is released.
            io.Fonts.GetTexDataAsRGBA32(out IntPtr pixels, out int width, out int height);
            io.Fonts.SetTexID((IntPtr)1);
            io.Fonts.ClearTexData();

            // Texture paths are relative to the executable's folder.
            string path = Application.StartupPath + "/asset/textures/";
            _dicTexture.Add(TEXTURE_TYPE.CONVEYOR, TextureLoader.Load(path + "Conveyor.jpg"));
            _dicTexture.Add(TEXTURE_TYPE.CONVEYORNOMAL, TextureLoader.Load(path + "ConveyorNormal.jpg"));
            _dicTexture.Add(TEXTURE_TYPE.CRANE, TextureLoader.Load(path + "Crane.jpg"));
            _dicTexture.Add(TEXTURE_TYPE.CRANENOMAL, TextureLoader.Load(path + "CraneNormal.jpg"));

            // Each AGV callback rebuilds the single AGV mesh, while each person callback adds
            // another mesh to _personMesh.
            ModelManager.Instance.CompleteGenAgv = lst => _queUIAction.Enqueue(() => GenAgvMesh(lst.OfType<Agv>().ToList()));
            ModelManager.Instance.CompleteGenPerson = lst => _queUIAction.Enqueue(() => _personMesh.Add(GenVehicleMesh(lst, "Person", 0x8bc34a)));
            ModelManager.Instance.CompleteGenShuttle = shuttle => _queUIAction.Enqueue(() => GenShuttle(shuttle));
            ModelManager.Instance.AddAniObj = obj => _queUIAction.Enqueue(() => AddAniObj(obj));
            // Part lifecycle callbacks only set a flag in the concurrent _dicEntity and leave the
            // scene untouched: true means present, false means gone.
            ModelManager.Instance.GeneratePart = part => _dicEntity[part.ID] = true;
            ModelManager.Instance.RemoveEntity = part => _dicEntity[part.ID] = false;
            ModelManager.Instance.DeletePart = part => _dicEntity[part.ID] = false;
            // A refresh swaps identities: the old ID is marked gone and the new one present.
            ModelManager.Instance.RefreshEntity = (oldPart, newPart) =>
            {
                _dicEntity[oldPart.ID] = false;
                _dicEntity[newPart.ID] = true;
            };

            _renderTimer = new System.Windows.Forms.Timer();
            // 33 ms gives roughly 30 ticks per second.
            _renderTimer.Interval = 33;
            _renderTimer.Tick += renderTimer_Tick;
            _renderTimer.Start();
        }

        #region MODEL

        /// <summary>
        /// 불러온 모델(ModelManager.SimNodes)로 장면을 새로 만듬
        /// </summary>
        public void GenModel()
        {
            // Clearing first means a second load does not stack meshes on top of the old ones or
            // keep stale ID maps.
            ClearModel();

            var nodes = ModelManager.Instance.SimNodes.Values.ToList();
            var lstConv = nodes.OfType<Conveyor>().ToList();

            // Each node kind goes through GenMesh, so one kind failing is logged and the remaining
            // kinds still build.
            GenMesh(nodes.OfType<AgvRailLine>().ToList(), GenAgvRailLine);
            GenMesh(nodes.OfType<ShuttleRailLine>().ToList(), GenShuttleRailLine);
            GenMesh(nodes.OfType<OhtRailPoint>().ToList(), GenOhtRailPoint);
            GenMesh(nodes.OfType<OhtRailLineStation>().ToList(), GenOhtRailStation);
            GenMesh(nodes.OfType<OhtRailLine>().ToList(), GenOhtRailLine);
            GenMesh(nodes.OfType<PersonLine>().ToList(), GenPersonRailLine);
            // Conveyors are built in two separate calls, one-way first and then two-way.
            GenMesh(lstConv.FindAll(x => !x.IsTwoWay), lst => GenConveyor1(lst, false));
            GenMesh(lstConv.FindAll(x => x.IsTwoWay), lst => GenConveyor1(lst, true));
            // PortEquipment nodes are filtered out here and built by GenPortEqp instead.
            GenMesh(nodes.OfType<Equipment>().Where(x => !(x is PortEquipment)).ToList(), GenEquipment);
            GenMesh(nodes.OfType<PortEquipment>().ToList(), GenPortEqp);
            GenMesh(nodes.OfType<StockerCrane>().ToList(), GenStockerCrane);
            GenMesh(nodes.OfType<StockerRail>().ToList(), lst => lst.ForEach(GenStockerRailLine));
            GenMesh(nodes.OfType<Stocker>().ToList(), lst => GenStockerRack(lst.ToDictionary(x => x.ID, x => x.LstRack)));
            // These two ignore the list contents; the list only gates the call on being non-empty.
            GenMesh(ModelManager.Instance.LstPartData, lst => GenTrays(new Jalvatia.Geometry.PVector3(0, 0, 0)));
            GenMesh(ModelManager.Instance.BayToInformation, lst => InitializeBay());

            foreach (var node in nodes)
            {
                // Label anchors store load-time node positions, scaled by 1/100 like the meshes.
                // GetLabelPosition prefers live node data and falls back to these.
                _dicLabel[node.ID] = new Vector3((float)node.PosVec3.X / 100, (float)node.PosVec3.Y / 100, (float)node.PosVec3.Z / 100);
            }

            // Framing runs last because it reads the objects added above.
            FitCamera();
        }

        /// <summary>
        /// 모델에 있는 종류만 만듬 : 만들지 못하면 (예: asset 파일 없음) 로그에 남기고 다음으로
        /// </summary>
        private void GenMesh<T>(List<T> lst, Action<List<T>> gen)
        {
            // Empty lists skip gen entirely, so no empty meshes are created.
            if (lst.Count == 0)
                return;
            try
            {
                gen(lst);
            }
            catch (Exception ex)
            {
                // Errors go to the console prefixed by the element type name, e.g. "Conveyor :
                // ...", and are not rethrown.
                Console.WriteLine(typeof(T).Name + " : " + ex.Message);
            }
        }

        public void ClearModel()
        {
            // Children are copied with ToList so that removing them does not change the collection
            // being enumerated.
            foreach (var obj in _scene.Children.ToList())
            {
                _scene.Remove(obj);
            }
            _lstObjects.Clear();
            _lstSelectableObjs.Clear();
            _dicIdByInstanced.Clear();
            _dicInstancedMeshById.Clear();
            _dicInstancedMeshIdByInstancedMesh.Clear();
            _dicinstancedMatrixById.Clear();
            _dicAniColorNode.Clear();
            _dicAniNode.Clear();
            _dicAniShuttle.Clear();
            _dicAniAgv.Clear();
            // Part flags are cleared as well, so after a reload parts show only once re-announced
            // through GeneratePart, AddAniObj or EntityUpdate.
            _dicEntity.Clear();
            _dicLabel.Clear();
            _dicPropertyLabel.Clear();
            _dicIdByInstancedTray.Clear();
            _lstTrayMesh.Clear();
            _lstOhtMesh.Clear();
            _personMesh.Clear();
            _lstAddNode.Clear();
            // Nulling these keeps GenAgvMesh from removing a mesh that is no longer in the scene.
            _ConveyorMesh = _ConveyorTwoWayMesh = _AgvMesh = null;
            INTERSECTED = null;
            // Tracking is turned off so the camera does not follow a node from the old model.
            _isTracking = false;
        }

        /// <summary>
        /// 장면 전체가 보이도록 카메라 위치
        /// </summary>
        private void FitCamera()
        {
            var box = new Box3();
            foreach (var obj in _lstObjects)
            {
                // Only object origins are bounded, not their geometry extents.
                box.ExpandByPoint(obj.Position);
            }
            // With no objects, the camera is left where it was.
            if (_lstObjects.Count == 0)
            {
                return;
            }
            var size = box.GetSize();
            var center = box.GetCenter(new Vector3());
            // This is the distance that fits the larger of width and height in the vertical field
            // of view, plus 10. With Fov 45 and size 100 it is 100 / (2·tan 22.5°) ≈ 120.7, plus
            // 10, giving 130.7.
            float dist = (float)(Math.Max(size.X, size.Y) / (2 * Math.Tan(_camera.Fov * Math.PI / 360))) + 10;
            _camera.Position.Set(center.X, center.Y, center.Z + dist);
            _controls.target.Copy(center);
            _controls.Update();
        }

        private void AddScene(Object3D obj)
        {
            // Objects added here are the ones FitCamera frames and RemoveScene takes out.
            // InstancedLineMesh adds straight to _scene, so its outlines are not in _lstObjects.
            _scene.Add(obj);
            _lstObjects.Add(obj);
        }

        private void RemoveScene(Object3D obj)
        {
            _scene.Remove(obj);
            _lstObjects.Remove(obj);
            _lstSelectableObjs.Remove(obj);
        }

        #endregion MODEL

        #region VEHICLE & ENTITY

        private void AddAniObj(SimObj obj)
        {
            // Parts only get a presence flag. OHTs are batched for the next tick rather than
            // meshed one by one, and other object types are ignored.
            if (obj is Part)
            {
                _dicEntity[obj.ID] = true;
            }
            else if (obj is Oht)
            {
                _lstGenOht.Add(obj as Oht);
            }
        }

        private void GenAgvMesh(List<Agv> lstAgv)
        {
            // Each call replaces the previous AGV mesh, so only the latest vehicle list is drawn.
            if (_AgvMesh != null)
            {
                RemoveScene(_AgvMesh);
            }
            _AgvMesh = GenVehicleMesh(lstAgv.Cast<SimNode>().ToList(), "Agv", 0x2196f3);
        }

        /// <summary>
        /// 차량 하나당 instance 하나인 상자 메시 (크기는 차량 Size)
        /// </summary>
        private InstancedMesh GenVehicleMesh(List<SimNode> lstVehicle, string name, int color)
        {
            // The instance count is fixed at the list size when the mesh is created.
            var mesh = new InstancedMesh(new BoxGeometry(1, 1, 1, 1, 1, 1), new MeshStandardMaterial() { Color = Color.Hex(color) }, lstVehicle.Count);
            _dicIdByInstanced[mesh.Id] = new Dictionary<int, uint>();
            for (int i = 0; i < lstVehicle.Count; i++)
            {
                var vehicle = lstVehicle[i];
                // Instance index i maps back to the vehicle ID so that picking can find the node.
                _dicIdByInstanced[mesh.Id].Add(i, vehicle.ID);

                var obj = new Object3D();
                obj.Position.Set((float)vehicle.PosVec3.X / 100, (float)vehicle.PosVec3.Y / 100, (float)vehicle.PosVec3.Z / 100);
                // Size is scaled by 1/100 with a floor of 1 per axis, so a vehicle 50 wide still
                // draws 1 wide and one 250 wide draws 2.5.
                obj.Scale.Set(Math.Max(1, (float)vehicle.Size.X / 100), Math.Max(1, (float)vehicle.Size.Y / 100), Math.Max(1, (float)vehicle.Size.Z / 100));
                obj.UpdateMatrix();
                mesh.setMatrixAt(i, obj.Matrix);
                mesh.setColorAt(i, Color.Hex(color));
            }
            mesh.Name = name;
            // Culling is off so instances far from the mesh origin are not dropped by a bounds
            // test on the shared unit-box geometry.
            mesh.FrustumCulled = false;
            AddScene(mesh);
            _lstSelectableObjs.Add(mesh);
            return mesh;
        }

        private void GenShuttle(Shuttle shuttle)
        {
            var mesh = new Mesh(new BoxGeometry(1, 1, 1, 1, 1, 1), new MeshStandardMaterial() { Color = Color.Hex(0x673ab7) });
            mesh.Name = "Shuttle";
            // SimID lets picking resolve the shuttle directly, since this plain mesh has no
            // instance map. Its position is left at the origin here.
            mesh.SimID = shuttle.ID;
            mesh.Scale.Set(Math.Max(1, (float)shuttle.Size.X / 100), Math.Max(1, (float)shuttle.Size.Y / 100), Math.Max(1, (float)shuttle.Size.Z / 100));
            _dicAniShuttle[shuttle.ID] = mesh;
            AddScene(mesh);
            _lstSelectableObjs.Add(mesh);
        }

        /// <summary>
        /// 애니메이션을 다시 켰을 때 : 모델의 파트 목록으로 _dicEntity 를 맞춤
        /// </summary>
        public void EntityUpdate()
        {
            // Lost parts are returned first, then every ID now in SimEntities is flagged present.
            RemoveLostEntities();
            foreach (var id in ModelManager.Instance.SimEntities.Keys.ToList())
            {
                _dicEntity[id] = true;
            }
        }

        /// <summary>
        /// 모델에서 사라진 파트 : instance 를 돌려주고 목록에서 뺌 (PosUpdate 는 모델에 있는 파트만 찾음)
        /// </summary>
        private void RemoveLostEntities()
        {
            // InitTrayPos sends the part's instance back to the spare position and frees its slot
            // before the flag entry is removed.
            foreach (var id in _dicEntity.Keys.Where(x => !ModelManager.Instance.SimEntities.ContainsKey(x)).ToList())
            {
                InitTrayPos((int)id);
                _dicEntity.TryRemove(id, out _);
            }
        }

        private bool IsGenTarget(Part part)
        {
            return !part.IsInstanceMatched;
        }

        /// <summary>
        /// 파트가 그려질 위치의 객체 : 상위 파트에 실려 있으면 상위 파트, 아니면 자신
        /// </summary>
        private bool IsUpdateTarget(Part part, out SimObj updatePos)
        {
            updatePos = part;
            // A ParentID of 0 means no parent. A parent missing from SimEntities also falls back
            // to the part itself.
            if (part.ParentID != 0 && ModelManager.Instance.SimEntities.TryGetValue(part.ParentID, out Part parent))
            {
                updatePos = parent;
            }
            // The result does not depend on the parent lookup. It is true only when the part sits
            // on a node and already has a tray instance slot.
            return part.CurNode != null && _dicInstancedIdxByTrayID.ContainsKey((int)part.ID);
        }

        private void UpdateTrayPos(Part part, SimObj updatePos)
        {
            // The index is a pair of (mesh list index, instance index). The slot must exist, which
            // IsUpdateTarget checks.
            var idx = _dicInstancedIdxByTrayID[(int)part.ID];
            var obj = new Object3D();
            obj.Position.Set((float)updatePos.PosVec3.X / 100, (float)updatePos.PosVec3.Y / 100, (float)updatePos.PosVec3.Z / 100);
            // Without an attach rotation, the instance keeps identity rotation.
            if (part.AttatchQuaternion != null)
            {
                obj.Quaternion = new Quaternion(part.AttatchQuaternion.X, part.AttatchQuaternion.Y, part.AttatchQuaternion.Z, part.AttatchQuaternion.W);
            }
            obj.UpdateMatrix();
            _lstTrayMesh[idx.Item1].setMatrixAt(idx.Item2, obj.Matrix);
            // NeedsUpdate flags the instance matrix buffer for upload on the next render.
            _lstTrayMesh[idx.Item1].InstanceMatrix.NeedsUpdate = true;
        }

        /// <summary>
        /// 파트의 instance 를 초기 위치로 돌림 (슬롯 반환)
        /// </summary>
        private Tuple<int, int> InitTrayPos(int id)
        {
            // Returns null when the ID has no slot, so a second call for the same ID does nothing.
            if (!_dicInstancedIdxByTrayID.TryGetValue(id, out var idx))
            {
                return null;
            }
            var obj = new Object3D();
            obj.Position.Copy(_instanceInitPos);
            obj.UpdateMatrix();
            _lstTrayMesh[idx.Item1].setMatrixAt(idx.Item2, obj.Matrix);
            _lstTrayMesh[idx.Item1].InstanceMatrix.NeedsUpdate = true;
            // Removing the mapping frees the slot, and the freed pair is returned to the caller.
            _dicInstancedIdxByTrayID.Remove(id);
            return idx;
        }

        private void ColorChangeEntity(Part entity, Color? color = null)
        {
            if (!_dicInstancedIdxByTrayID.TryGetValue((int)entity.ID, out var idx))
            {
                return;
            }
            var partData = ModelManager.Instance.LstPartData.Find(x => x.PartName == entity.Name);
            // Colour priority is the explicit argument first, then the part data whose PartName
            // equals the entity name, then white.
            Color c = color ?? (partData != null ? ConvertColor(partData.PartColor) : Color.Hex(0xffffff));
            _lstTrayMesh[idx.Item1].setColorAt(idx.Item2, c);
            _lstTrayMesh[idx.Item1].InstanceColor.NeedsUpdate = true;
            // Clearing ColorUpdate marks this part's colour as applied.
            entity.ColorUpdate = false;
        }

        #endregion VEHICLE & ENTITY

        #region MESH UTIL

        private (float r, float g, float b) NormalizeRGB(int r, int g, int b)
        {
            return (r / 255f, g / 255f, b / 255f);
        }

        private Color ConvertColor(System.Drawing.Color color)
        {
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f);
        }

        /// <summary>
        /// instanced mesh 의 외곽선 (같은 instance 행렬의 EdgesGeometry)
        /// </summary>
        private void InstancedLineMesh(InstancedMesh mesh)
        {
            // The outline instances copy the source matrices once, so later moves of the source
            // instances are not mirrored.
            var lineMesh = new InstancedMesh(new EdgesGeometry(mesh.Geometry), new LineBasicMaterial() { Color = Color.Hex(0x000000) }, mesh.Count);
            for (int i = 0; i < mesh.Count; i++)
            {
                var m = new Matrix4();
                mesh.getMatrixAt(i, m);
                lineMesh.setMatrixAt(i, m);
            }
            lineMesh.Name = mesh.Name + "Line";
            lineMesh.FrustumCulled = false;
            _scene.Add(lineMesh);
        }

        private void ApplyEdgesOnlyToGroup(Group group)
        {
            // Only direct Mesh children of the group get edges, each added as a child
            // LineSegments.
            foreach (var mesh in group.Children.OfType<Mesh>().ToList())
            {
                mesh.Add(new LineSegments(new EdgesGeometry(mesh.Geometry), new LineBasicMaterial() { Color = Color.Hex(0x000000) }));
            }
        }

        private void ColorChangeEqp(Mesh mesh, IROCV ocv)
        {
            if (mesh?.Material != null)
            {
                mesh.Material.Color = ocv.EqpColor;
            }
            // The update flag is cleared even when the mesh or its material is missing, so the
            // colour is not retried.
            ocv.NeedColorUpdate = false;
        }

        private void SetConveyorColor(bool twoWay, Color color, int index)
        {
            var mesh = twoWay ? _ConveyorTwoWayMesh : _ConveyorMesh;
            // Does nothing when that direction's conveyor mesh was never built.
            mesh?.setColorAt(index, color);
        }

        /// <summary>
        /// 컨베이어 점유 표시 : 파트가 있으면 점유색, 없으면 컨베이어 색
        /// </summary>
        private void UpdateConveyorAnimation(bool twoWay)
        {
            // With twoWay true both conveyor meshes are refreshed; otherwise only the one-way mesh
            // is.
            foreach (var mesh in twoWay ? new[] { _ConveyorMesh, _ConveyorTwoWayMesh } : new[] { _ConveyorMesh })
            {
                foreach (var item in _dicIdByInstanced[mesh.Id])
                {
                    // Conveyors with UseMTBF set are left alone. Others turn amber while any
                    // entity is on them and white when empty.
                    if (ModelManager.Instance.SimNodes.TryGetValue(item.Value, out var node) && node is Conveyor conv && !conv.UseMTBF)
                    {
                        mesh.setColorAt(item.Key, conv.EnteredEntities.Count > 0 ? Color.Hex(0xffc107) : Color.Hex(0xffffff));
                    }
                }
            }
        }

        private Matrix4 GetWorldMatrixFromLeaf(Object3D leaf, TXNode ani = null)
        {
            // Passing true refreshes parent world matrices before the leaf's matrix is read. The
            // clone keeps the result from changing with later updates.
            leaf.UpdateMatrixWorld(true);
            return leaf.MatrixWorld.Clone();
        }

        private Vector3 GetLabelPosition(uint id)
        {
            if (ModelManager.Instance.SimNodes.TryGetValue(id, out var node))
            {
                return new Vector3((float)node.PosVec3.X / 100, (float)node.PosVec3.Y / 100, (float)node.PosVec3.Z / 100);
            }
            // Falls back to the anchor stored at load time; an ID found in neither map throws
            // KeyNotFoundException.
            return _dicLabel[id];
        }

        #endregion MESH UTIL

        #region RENDER

        private void renderTimer_Tick(object sender, EventArgs e)
        {
            // Queued actions run in order. An exception is logged and the rest of the queue still
            // runs.
            while (_queUIAction.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            // All OHTs reported since the last tick become one instanced mesh.
            if (_lstGenOht.Count > 0)
            {
                _lstOhtMesh.Add(GenVehicleMesh(_lstGenOht.Cast<SimNode>().ToList(), "Oht", 0x00bcd4));
                _lstGenOht.Clear();
            }

            // Position work is skipped while the engine is stopped, but the control is still
            // invalidated every tick so camera moves and the overlay redraw.
            if (SimEngine.Instance.EngineState != ENGINE_STATE.ENGINE_STOP)
            {
                RemoveLostEntities();
                PosUpdate();
                UpdateTracking();
            }
            _glControl.Invalidate();
        }

        private void UpdateTracking()
        {
            if (!_isTracking)
            {
                return;
            }
            // A tracked node takes priority over a tracked part.
            SimObj target = _trackingMesh != null ? (SimObj)_trackingMesh : _trackingPart;
            if (target == null)
            {
                return;
            }
            var pos = new Vector3((float)target.PosVec3.X / 100, (float)target.PosVec3.Y / 100, (float)target.PosVec3.Z / 100);
            // The camera keeps its offset from the target, so it follows without changing angle or
            // distance. With the camera at (0,0,50) looking at the origin, a target moving to
            // (10,0,0) puts the camera at (10,0,50).
            var offset = _camera.Position.Clone().Sub(_controls.target);
            _controls.target.Copy(pos);
            _camera.Position.Copy(pos.Clone().Add(offset));
            _controls.Update();
        }

        public void SetTracking4Agv(uint id)
        {
            _isTracking = true;
            _trackingPart = null;
            // The indexer throws KeyNotFoundException for an unknown ID, after tracking has
            // already been switched on.
            _trackingMesh = ModelManager.Instance.SimNodes[id];
        }

        private void Render()
        {
            // The GL context is made current before drawing. The ImGui overlay is drawn after the
            // scene so it lies on top, then SwapBuffers presents the frame.
            _glControl.MakeCurrent();
            _renderer.Render(_scene, _camera);
            ShowGUIControls();
            _glControl.SwapBuffers();
        }

        /// <summary>
        /// 클릭한 객체를 선택 : MainFrame 에 SimNode 를 알림 (속성, 실시간 KPI)
        /// </summary>
        private void glControl_MouseClick(object sender, MouseEventArgs e)
        {
            var raycaster = new Raycaster();
            // Pixel coordinates become normalised device coordinates in −1..1 with Y flipped. On
            // an 800×600 control, a click at (600,150) gives (0.5, 0.5).
            raycaster.SetFromCamera(new Vector2(e.X * 2f / _glControl.Width - 1, 1 - e.Y * 2f / _glControl.Height), _camera);
            // Only the first hit among the selectable objects and their descendants is used.
            var hit = raycaster.IntersectObjects(_lstSelectableObjs, true).FirstOrDefault();

            INTERSECTED = hit?.object3D;
            _selIntersection = hit;
            // A miss clears the selection fields but does not notify MainFrame.
            if (hit == null)
            {
                return;
            }

            uint id = hit.object3D.SimID;
            // For an instanced hit, the instance index maps to a node ID; otherwise the object's
            // own SimID is used.
            if (hit.instanceId >= 0 && _dicIdByInstanced.TryGetValue(hit.object3D.Id, out var dicId) && dicId.ContainsKey(hit.instanceId))
            {
                id = dicId[hit.instanceId];
            }
            // IDs that are not in SimNodes are ignored.
            if (ModelManager.Instance.SimNodes.TryGetValue(id, out var node))
            {
                _mainFrame.SelectSimNode(node);
            }
        }

        #endregion RENDER
    }
}

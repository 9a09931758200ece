/*
 * Draws a simulation model in a THREE scene hosted by an OpenTK GL control, and overlays ImGui
 * text labels on it. Parts are drawn through one InstancedMesh per part type with a fixed number
 * of slots. GenTrays parks every slot at an initial position and marks it free with -1, and
 * GenEntity later claims the first free slot whose mesh Tag matches the part name, so GenTrays
 * must run first. Labels are stored by ID; each ShowGUIControls call projects their world
 * positions through the camera to control pixels and opens one ImGui window per label. Camera
 * helpers frame a station set, choose a part to track, and build hidden translucent bay boxes
 * whose positions also anchor bay labels. Model coordinates are divided by 100 throughout to get
 * scene units.
 */
namespace Jalvatia.Simulation.UI
{
    using ImGuiNET;
    using Jalvatia.Geometry;
    using Jalvatia.Model.Base;
    using Jalvatia.UI.Base;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using THREE;
    using Color = THREE.Color;
    using Size = System.Drawing.Size;
    using Vector2 = System.Numerics.Vector2;
    using Vector4 = System.Numerics.Vector4;

    public partial class Viewport
    {
        /// <summary>
        /// Supplies the ImGui context and the OpenGL draw-data renderer used by ShowGUIControls.
        /// </summary>
        public ImGuiManager imguiManager;
        /// <summary>
        /// Resized in Resize. After ImGui draws, ShowGUIControls resets this renderer's cached
        /// program and binding state.
        /// </summary>
        protected THREE.GLRenderer _renderer;
        /// <summary>
        /// Its Width and Height turn projected label positions into pixels, its AspectRatio feeds
        /// the camera in Resize, and it is made current before ImGui draws.
        /// </summary>
        public OpenTK.WinForms.GLControl _glControl;

        private THREE.Scene _scene;
        /// <summary>
        /// Its Fov sizes the framing distance in SetTracking4Ocu, and every label is projected
        /// through it.
        /// </summary>
        private THREE.Camera _camera;

        /// <summary>
        /// SetTracking4Ocu uses this without a null check, so the controls must exist before that
        /// call.
        /// </summary>
        private THREE.TrackballControls? _controls;
        /// <summary>
        /// InitializeBay appends each bay box here as well as to the scene.
        /// </summary>
        private List<THREE.Object3D> _lstObjects = new List<THREE.Object3D>();
        /// <summary>
        /// Receives every tray InstancedMesh from GenTrays and every AGV group from GenAgv.
        /// </summary>
        private List<THREE.Object3D> _lstSelectableObjs = new List<THREE.Object3D>();

        /// <summary>  TRACKING  </summary>
        private bool _isTracking = false;
        /// <summary>
        /// Set to null whenever SetTracking4Part picks a part, so part tracking and mesh tracking
        /// are not both set.
        /// </summary>
        private global::Simulation.Engine.SimNode _trackingMesh;
        /// <summary>
        /// Always taken from _dicPartByID, so the part must be registered there before it can be
        /// tracked.
        /// </summary>
        private Part _trackingPart;
        /// <summary>
        /// Station cylinders from the last SetTracking4Ocu call; each call removes them from the
        /// scene first, so only one OCU's stations show at a time.
        /// </summary>
        private List<THREE.Mesh> _lstOCUMesh = new List<THREE.Mesh>();

        /// <summary>  BAY  </summary>
        private List<Tuple<int, string, THREE.Mesh>> _bayBoxes = new List<Tuple<int, string, Mesh>>();

        /// <summary>  TRAY  </summary>
        private Dictionary<int, Tuple<int, int>> _dicInstancedIdxByTrayID = new Dictionary<int, Tuple<int, int>>();
        /// <summary>
        /// Maps (index into _lstTrayMesh, slot number) to the entity ID holding that slot, with -1
        /// for a free slot; _dicInstancedIdxByTrayID above is the reverse map, and GenEntity keeps
        /// both in step.
        /// </summary>
        private Dictionary<Tuple<int, int>, int> _dicTrayIDByInstancedIdx = new Dictionary<Tuple<int, int>, int>();

        /// <summary>  LABEL  </summary>
        private bool _bLabelVisible = false, _bufferLabelVisible = false;
        /// <summary>
        /// Keys are object IDs whose names are drawn; the stored vector is not read, as positions
        /// come from GetLabelPosition.
        /// </summary>
        private Dictionary<uint, THREE.Vector3> _dicLabel = new Dictionary<uint, THREE.Vector3>();
        /// <summary>
        /// Object IDs whose property text is drawn at the stored world position.
        /// </summary>
        private Dictionary<uint, THREE.Vector3> _dicPropertyLabel = new Dictionary<uint, THREE.Vector3>();
        /// <summary>
        /// Drawn only when _bufferLabelVisible is set, independent of _bLabelVisible.
        /// </summary>
        private Dictionary<uint, THREE.Vector3> _dicBufferLabel = new Dictionary<uint, THREE.Vector3>();
        /// <summary>
        /// Entity IDs whose property text is drawn at the stored world position.
        /// </summary>
        private Dictionary<uint, THREE.Vector3> _dicEntityLabel = new Dictionary<uint, THREE.Vector3>();

        /// <summary>
        /// Keyed by "VehicleType,BayName", the same string stored as Item2 in _bayBoxes, which lets
        /// the label loop find the bay's box.
        /// </summary>
        private Dictionary<string, THREE.Vector3> _dicbayLabel = new Dictionary<string, THREE.Vector3>();

        /// <summary>
        /// AGV groups keyed by simulation ID; Add throws on a repeated ID, so GenAgv can run only
        /// once per AGV.
        /// </summary>
        private Dictionary<uint, THREE.Object3D> _dicAniAgv = new Dictionary<uint, THREE.Object3D>();

        /// Instanceでのみ適応 Tray.Idは、
        /// Key1=この値(Three.ObjにInstancedMeshの親を入り、InstancedMesh.Idを取得）
        /// Key2=SimObj的Tray id（Three.Objに登録）
        /// に2重辞書で表せる強引な方法です
        private Dictionary<int, Dictionary<int, uint>> _dicIdByInstancedTray = new Dictionary<int, Dictionary<int, uint>>();

        /// <summary>  PART  </summary>
        private ConcurrentDictionary<uint, Part> _dicPartByID = new ConcurrentDictionary<uint, Part>();

        /// <summary>  INSTANCED OBJ  </summary>
        private int _trayCount = 30000;

        /// <summary>
        /// Every slot starts at this position and stays there until an entity claims it.
        /// </summary>
        private THREE.Vector3 _instanceInitPos = new THREE.Vector3();
        /// <summary>
        /// One InstancedMesh per LstPartData entry; the list index is the first half of every slot
        /// key.
        /// </summary>
        private List<InstancedMesh> _lstTrayMesh = new List<InstancedMesh>();

        #region TRACKING & CAMERA MAIN

        /// <summary>
        /// Shows the stations of an OCU as cylinders and frames the camera on them. The ID must
        /// name an OCU in SimNodes, because the cast result is used without a null check.
        /// </summary>
        public void SetTracking4Ocu(uint id)
        {
            OCU ocu = ModelManager.Instance.SimNodes[id] as OCU;
            var box = new THREE.Box3();

            foreach (var mesh in this._lstOCUMesh)
            {
                this._scene.Remove(mesh);
            }

            this._lstOCUMesh.Clear();

            // One material is shared by every station cylinder.
            var targetMaterial = new MeshLambertMaterial();
            targetMaterial.Color = Color.Hex(0xffffff);
            targetMaterial.Opacity = 0.50f;
            targetMaterial.Transparent = false;

            for (int i = 0; i < ocu.LstStation.Count; i++)
            {
                // A unit cylinder scaled by 2.1 below, which gives radius 2.1 and height 2.1.
                var stationGeometry = new THREE.CylinderGeometry(1, 1, 1);

                var mesh = new THREE.Mesh(stationGeometry, targetMaterial);

                // Model units divided by 100; a station at X 12500 sits at scene X 125.
                var position = new THREE.Vector3((float)ocu.LstStation[i].PosVec3.X / 100, (float)ocu.LstStation[i].PosVec3.Y / 100, (float)ocu.LstStation[i].PosVec3.Z / 100);
                // The box grows from station centres only, not from the cylinder extents.
                box.ExpandByPoint(position);

                stationGeometry.Scale(2.1f, 2.1f, 2.1f);
                mesh.Position = position;
                // A THREE cylinder's axis runs along Y; a 90 degree turn about X lays it along Z,
                // the axis the camera looks down.
                mesh.RotateX((float)(90.0f * (Math.PI / 180.0f)));

                this._scene.Add(mesh);
                this._lstOCUMesh.Add(mesh);
            }

            THREE.Vector3 size = box.GetSize();
            THREE.Vector3 boxCenter = box.GetCenter(new THREE.Vector3());

            THREE.Vector3 cp;
            var fov = this._camera.Fov * (Math.PI / 180.0);
            // Distance at which the larger of width and height fills the vertical field of view:
            // extent / (2 tan(fov/2)). For an extent of 100 and a fov of 45 degrees, tan(22.5
            // degrees) is about 0.414, so cz is about 120.7.
            float cz = (float)((size.X > size.Y ? size.X : size.Y) / (2 * Math.Tan(fov / 2)));

            cp = boxCenter.Clone();
            cp.Z = cp.Z + cz;

            // The camera sits straight above the box centre at the fitted distance plus a margin
            // of 5 units.
            this._camera.Position.Set(boxCenter.X, boxCenter.Y, cp.Z + 5);
            this._camera.LookAt(boxCenter);

            // Y-up is restored before the controls target moves, so the view is not left rolled
            // from earlier navigation.
            this._camera.Up.Set(0, 1, 0);
            this._controls.target.Set(0, 0, 0);

            // Retargeting and updating the controls makes trackball rotation orbit the stations
            // rather than the old target.
            this._controls.target.Copy(boxCenter);
            this._controls.Update();
        }

        /// <summary>
        /// Selects the part to follow. Unknown IDs leave the tracking state unchanged. A part with
        /// child parts is tracked through its first child. The _dicPartByID indexer throws if the
        /// chosen part is not registered there, and _isTracking is already true when that happens.
        /// </summary>
        public void SetTracking4Part(uint id)
        {
            if (ModelManager.Instance.SimEntities.ContainsKey(id))
            {
                _isTracking = true;
                var part = ModelManager.Instance.SimEntities[id] as Part;
                if (part.LstPart.Count > 0)
                {
                    uint key = part.LstPart.First().ID;
                    _trackingMesh = null;
                    _trackingPart = _dicPartByID[key];
                    return;
                }
                _trackingMesh = null;
                _trackingPart = this._dicPartByID[part.ID];
            }
        }

        /// <summary>
        /// Draws the ImGui overlay. The GL context must be current and the ImGui context set before
        /// NewFrame; labels are built between NewFrame and Render, then the draw data is rendered
        /// into the same context.
        /// </summary>
        public virtual void ShowGUIControls()
        {
            _glControl.MakeCurrent();

            ImGui.SetCurrentContext(imguiManager._context);
            ImGui.NewFrame();
            UpdateLabelPosition();
            UpdateBufferLabelPosition();
            ImGui.Render();
            imguiManager.ImGui_ImplOpenGL3_RenderDrawData(ImGui.GetDrawData());

            // ImGui changes the bound program and vertex state behind the renderer. Clearing the
            // cached program ID and binding state makes the next THREE render bind its own again
            // instead of trusting stale values.
            _renderer.state.currentProgram = -1;
            _renderer.bindingStates.currentState = _renderer.bindingStates.defaultState;
        }

        /// <summary>
        /// Builds every label window for the frame. All four groups (names, properties, entities,
        /// bays) are skipped while _bLabelVisible is false.
        /// </summary>
        private void UpdateLabelPosition()
        {
            if (!_bLabelVisible)
            {
                return;
            }
            if (_dicLabel.Count > 0)
            {
                foreach (var item in _dicLabel)
                {
                    // Project yields normalized device coordinates, with X and Y between -1 and 1
                    // for visible points.
                    var nodePosition = GetLabelPosition(item.Key).Project(_camera);

                    // Maps NDC to pixels with Y flipped, because NDC Y points up and screen Y
                    // points down. On an 800x600 control, NDC (0,0) becomes (400,300) and NDC
                    // (1,1) becomes (800,0).
                    ImGui.SetNextWindowPos(new Vector2((nodePosition.X + 1) * 0.5f * _glControl.Width, (-nodePosition.Y + 1) * 0.5f * _glControl.Height));
                    // ImGui identifies windows by name, so the key keeps each label separate; the
                    // same key in two label dictionaries lands in one window.
                    ImGui.Begin("Main" + item.Key, ImGuiWindowFlags.NoDecoration |
                                       ImGuiWindowFlags.AlwaysAutoResize |
                                       ImGuiWindowFlags.NoFocusOnAppearing |
                                       ImGuiWindowFlags.NoNav);
                    ImGui.Text(GetObjectNameById(item.Key));
                    ImGui.End();
                }
            }

            foreach (var item in _dicPropertyLabel)
            {
                var strValue = GetObjectPropertyById((uint)item.Key);
                // An empty string means the object has nothing to show, so no window is opened.
                if (strValue == "") continue;
                var nodePosition = new THREE.Vector3(item.Value.X, item.Value.Y, item.Value.Z).Project(_camera);

                ImGui.SetNextWindowPos(new Vector2((nodePosition.X + 1) * 0.5f * _glControl.Width, (-nodePosition.Y + 1) * 0.5f * _glControl.Height));
                ImGui.Begin("Main" + item.Key, ImGuiWindowFlags.NoDecoration |
                                   ImGuiWindowFlags.AlwaysAutoResize |
                                   ImGuiWindowFlags.NoFocusOnAppearing |
                                   ImGuiWindowFlags.NoNav);
                ImGui.Text(strValue);
                ImGui.End();
            }

            // Entity labels take their text from GetEntityPropertyById, which is empty for most
            // parts.
            foreach (var item in _dicEntityLabel)
            {
                var strValue = GetEntityPropertyById((uint)item.Key);
                if (strValue == "") continue;
                var nodePosition = new THREE.Vector3(item.Value.X, item.Value.Y, item.Value.Z).Project(_camera);

                ImGui.SetNextWindowPos(new Vector2((nodePosition.X + 1) * 0.5f * _glControl.Width, (-nodePosition.Y + 1) * 0.5f * _glControl.Height));
                ImGui.Begin("Main" + item.Key, ImGuiWindowFlags.NoDecoration |
                                   ImGuiWindowFlags.AlwaysAutoResize |
                                   ImGuiWindowFlags.NoFocusOnAppearing |
                                   ImGuiWindowFlags.NoNav);
                ImGui.Text(strValue);
                ImGui.End();
            }
            foreach (KeyValuePair<string, THREE.Vector3> labels in _dicbayLabel)
            {
                // Bay labels follow their box's visibility. Find needs a box with this key, which
                // holds because InitializeBay adds the box and the label from the same string.
                if (_bayBoxes.Find(x => x.Item2 == labels.Key).Item3.Visible == true)
                {
                    var nodePosition = new THREE.Vector3(labels.Value.X, labels.Value.Y, labels.Value.Z).Project(_camera);

                    ImGui.SetNextWindowPos(new Vector2((nodePosition.X + 1) * 0.5f * _glControl.Width, (-nodePosition.Y + 1) * 0.5f * _glControl.Height));
                    ImGui.Begin("Main" + labels.Key, ImGuiWindowFlags.NoDecoration |
                                       ImGuiWindowFlags.AlwaysAutoResize |
                                       ImGuiWindowFlags.NoFocusOnAppearing |
                                       ImGuiWindowFlags.NoNav);
                    // The text takes its colour from the bay box material, so each label matches
                    // its box.
                    ImGui.TextColored(GetBayColor(labels.Key), GetBayName(labels.Key));
                    ImGui.End();
                }
            }
        }

        /// <summary>
        /// Draws buffer labels, gated by their own flag. These windows take no mouse input and have
        /// no background, so they cannot be moved or clicked.
        /// </summary>
        private void UpdateBufferLabelPosition()
        {
            if (!_bufferLabelVisible)
            {
                return;
            }
            if (_dicBufferLabel.Count > 0)
            {
                foreach (var item in _dicBufferLabel)
                {
                    var strValue = GetObjectBufferById((uint)item.Key);
                    if (strValue == "") continue;
                    var nodePosition = new THREE.Vector3(item.Value.X, item.Value.Y, item.Value.Z).Project(_camera);
                    var Pos = new Vector2((nodePosition.X + 1) * 0.5f * _glControl.Width, (-nodePosition.Y + 1) * 0.5f * _glControl.Height);
                    ImGui.SetNextWindowPos(Pos);

                    // The "Buffer" prefix keeps these window names apart from the "Main" label
                    // windows even for equal keys.
                    ImGui.Begin("Buffer" + item.Key, ImGuiWindowFlags.NoDecoration |
                                   ImGuiWindowFlags.NoMove |
                                   ImGuiWindowFlags.AlwaysAutoResize |
                                   ImGuiWindowFlags.NoBackground |
                                   ImGuiWindowFlags.NoMouseInputs |
                                   ImGuiWindowFlags.NoFocusOnAppearing |
                                                     ImGuiWindowFlags.NoNav);

                    ImDrawListPtr draw_list = ImGui.GetWindowDrawList();
                    // The rectangle spans from 10 px above and left of the anchor to 220 px right
                    // and 90 px below it; colour components run from 0 to 1, with alpha 0.3.
                    draw_list.AddRectFilled(
                         Pos - new Vector2(10, 10),
                         Pos + new Vector2(220, 90), ImGui.ColorConvertFloat4ToU32(new Vector4(0.4f, 0.2f, 0.4f, 0.3f)), 0.0f); // Area behind the text, on top of the canvas.
                    ImGui.Text(strValue);
                    ImGui.End();
                }
            }
        }

        /// <summary>
        /// Builds one hidden translucent box per bay around that bay's stations, and a label
        /// anchored at the box centre. OHT bays use OHT rail points; other bays use AGV rail
        /// points. Bays with no matching stations get neither a box nor a label.
        /// </summary>
        public void InitializeBay()
        {
            _bayBoxes.Clear();
            _dicbayLabel.Clear();

            List<Station> StationList = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is AgvRailPoint).ConvertAll(x => x as Station);
            List<Station> StationListOHT = ModelManager.Instance.SimNodes.Values.ToList().FindAll(x => x is OhtRailPoint).ConvertAll(x => x as Station);
            float minX = 0, maxX = 0, minY = 0, maxY = 0, nZ = 0;
            int Layer = 0;
            List<THREE.Color> colors = new List<THREE.Color>();

            foreach (BayInformation bay in ModelManager.Instance.BayToInformation)
            {
                var SelectedStationList = StationList.FindAll(x => x.IsEqualBay(bay.BayName));


                if (bay.VehicleType == VEHICLETYPE.OHT)
                {
                    SelectedStationList = StationListOHT.FindAll(x => x.IsEqualBay(bay.BayName));
                }

                if (SelectedStationList.Count == 0)
                {
                    continue;
                }
                foreach (var item in SelectedStationList)
                {
                    // The bounds start at zero and are set back to zero after each bay. While any
                    // bound is zero, the current station seeds all four bounds, the Z and the
                    // Layer.
                    if (minX == 0 || maxX == 0 || minY == 0 || maxY == 0)
                    {
                        minX = (float)item.PosVec3.X;
                        maxX = (float)item.PosVec3.X;
                        maxY = (float)item.PosVec3.Y;
                        minY = (float)item.PosVec3.Y;
                        nZ = (float)item.PosVec3.Z;
                        Layer = item.Layer;
                        continue;
                    }
                    // Once seeded, min never exceeds max, so one coordinate can raise max or lower
                    // min but not both.
                    if (item.PosVec3.X > maxX)
                    {
                        maxX = (float)item.PosVec3.X;
                    }
                    else if (item.PosVec3.X < minX)
                    {
                        minX = (float)item.PosVec3.X;
                    }
                    if (item.PosVec3.Y > maxY)
                    {
                        maxY = (float)item.PosVec3.Y;
                    }
                    else if (item.PosVec3.Y < minY)
                    {
                        minY = (float)item.PosVec3.Y;
                    }
                }

                // Size in scene units with a depth of 1. Stations with X from 1000 to 5000 and Y
                // from 2000 to 3000 give a box 40 by 10.
                var BoundingBox = new THREE.BoxGeometry((maxX - minX) / 100, (maxY - minY) / 100, 1, 1, 1, 1);
                Random rand = new Random();
                Color c;
                // New colours are drawn until one differs from every colour already given to a
                // bay; Contains compares with the Color type's equality.
                do
                {
                    double dRed = rand.NextDouble();
                    double dGreen = rand.NextDouble();
                    double dBlue = rand.NextDouble();
                    c = new Color((float)dRed, (float)dGreen, (float)dBlue);
                }
                while (colors.Contains(c));
                var targetMaterial = new MeshBasicMaterial()
                {
                    Color = c,
                    Opacity = 0.4f,
                    Transparent = true
                };

                colors.Add(c);

                var BoundingBoxObject = new THREE.Mesh(BoundingBox, targetMaterial);
                // Centre is min plus half the span. With the numbers above that is (10 + 20, 20 +
                // 5) = (30, 25), at the first station's Z divided by 100.
                BoundingBoxObject.Position.Set((minX / 100) + ((maxX - minX) / 200), (minY / 100) + ((maxY - minY) / 200), nZ / 100);
                BoundingBoxObject.Visible = false;
                // The key is the vehicle type name, a comma and the bay name. UpdateLabelPosition
                // and GetBayColor look boxes up by it.
                _bayBoxes.Add(new Tuple<int, string, THREE.Mesh>(Layer, bay.VehicleType.ToString() + "," + bay.BayName, BoundingBoxObject));
                _lstObjects.Add(BoundingBoxObject);
                _scene.Add(BoundingBoxObject);

                // Setting the bounds back to zero makes the next bay seed afresh; Layer is
                // reseeded the same way.
                minX = 0;
                maxX = 0;
                maxY = 0;
                minY = 0;
                nZ = 0;
                // Add throws if two bays share the same vehicle type and name.
                _dicbayLabel.Add(bay.VehicleType.ToString() + "," + bay.BayName, BoundingBoxObject.Position);
            }
        }

        #endregion TRACKING & CAMERA MAIN

        #region INIT FUNCTIONS

        private THREE.Texture CreateLabelTexture(string labelText, int width, int height)
        {
            var texture = new THREE.Texture();
            return texture;
        }

        #endregion INIT FUNCTIONS

        #region GET SIMOBJ INFO

        /// <summary>
        /// For AGV rail points and line stations, returns the IDs in LstSubGoalAgv, each followed
        /// by " / ", for example "3 / 7 / ", or an empty string if there are none. Other nodes and
        /// entities return their Name, and unknown IDs return "Unknown". SimNodes is checked first,
        /// so an ID found in both resolves as a node.
        /// </summary>
        private string GetObjectNameById(uint objectId)
        {
            if (ModelManager.Instance.SimNodes.ContainsKey(objectId))
            {
                if (ModelManager.Instance.SimNodes[objectId] is AgvRailPoint)
                {
                    AgvRailPoint stationCell = ModelManager.Instance.SimNodes[objectId] as AgvRailPoint;
                    string reservedBy = "";
                    if (stationCell.LstSubGoalAgv != null)
                    {
                        foreach (var item in stationCell.LstSubGoalAgv)
                        {
                            reservedBy = reservedBy + item.ID.ToString() + " / ";
                        }
                    }
                    return reservedBy;
                }
                else if (ModelManager.Instance.SimNodes[objectId] is AgvRailLineStation)
                {
                    AgvRailLineStation stationCell = ModelManager.Instance.SimNodes[objectId] as AgvRailLineStation;
                    string reservedBy = "";
                    if (stationCell.LstSubGoalAgv != null)
                    {
                        foreach (var item in stationCell.LstSubGoalAgv)
                        {
                            reservedBy = reservedBy + item.ID.ToString() + " / ";
                        }
                    }
                    return reservedBy;
                }
                return ModelManager.Instance.SimNodes[objectId].Name;
            }
            if (ModelManager.Instance.SimEntities.ContainsKey(objectId))
            {
                return ModelManager.Instance.SimEntities[objectId].Name;
            }
            return "Unknown";
        }

        /// <summary>
        /// Only SourcePinSample nodes produce text, such as "PartNum :12" for twelve entered
        /// entities. Anything else returns an empty string, which the label loop skips.
        /// </summary>
        private string GetObjectPropertyById(uint objectId)
        {
            if (ModelManager.Instance.SimNodes.ContainsKey(objectId))
            {
                if (ModelManager.Instance.SimNodes[objectId] is SourcePinSample)
                {
                    return "PartNum :" + (ModelManager.Instance.SimNodes[objectId] as SourcePinSample).EnteredEntities.Count.ToString();
                }
            }
            return "";
        }

        private string GetObjectBufferById(uint objectId)
        {
            if (ModelManager.Instance.SimNodes[objectId] is Equipment)
            {
                var EQ = ModelManager.Instance.SimNodes[objectId] as Equipment;
            }
            return "";
        }

        /// <summary>
        /// Produces a time for parts at a few fixed locations and an empty string elsewhere. The
        /// entity is cast to Part and its CurNode decides the branch. The specific crane and
        /// conveyor IDs are compared literally.
        /// </summary>
        private string GetEntityPropertyById(uint objectId)
        {
            if (ModelManager.Instance.SimEntities.ContainsKey(objectId))
            {
                var EntityList = ModelManager.Instance.SimEntities[objectId] as Part;
                if (EntityList.CurNode is RackBuffer)
                {
                    if ((EntityList.CurNode as RackBuffer).ConnectedRack.ConnectedStocker.Crane.ID == 47)
                    {
                        var Command = (((EntityList.CurNode as RackBuffer).ConnectedRack.ConnectedStocker.CS) as SCS).GetAllCommandByPartID(objectId);
                        if (Command != null)
                        {
                            // Elapsed time since the command became active, rounded to one
                            // decimal: with TimeNow 125.37 and ActivatedTime 100 the text is
                            // "25.4".
                            return Math.Round((global::Simulation.Engine.SimEngine.Instance.TimeNow - Command.ActivatedTime), 1).ToString();
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
                else if (EntityList.CurNode is Conveyor)
                {
                    if ((EntityList.CurNode as Conveyor).ID == 2348 || (EntityList.CurNode as Conveyor).ID == 2336 || (EntityList.CurNode as Conveyor).ID == 2360 || (EntityList.CurNode as Conveyor).ID == 2372)
                    {
                        Conveyor conveyor = EntityList.CurNode as Conveyor;
                        // Needs the conveyor's first out-link to be an AGV line station, whose ACS
                        // is asked for the part's command; that query writes the time into TimeD.
                        if (conveyor.OutLinkNodes.Count > 0 && conveyor.OutLinkNodes.First() is AgvRailLineStation)
                        {
                            AgvRailLineStation lineStation = conveyor.OutLinkNodes.First() as AgvRailLineStation;
                            int TimeD = 0;
                            if (((lineStation.CS as ACS).GetAllCommandByPartID(objectId, ref TimeD)) != null)
                            {
                                return TimeD.ToString();
                            }
                            else
                            {
                                return "";
                            }
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Appends " Bay " to the key, so "OHT," plus a bay name becomes that string followed by "
        /// Bay ".
        /// </summary>
        private string GetBayName(string objectId)
        {
            return objectId + " Bay ";
        }

        /// <summary>
        /// Reads the bay box material colour; the key must exist in _bayBoxes, because Find's
        /// result is dereferenced.
        /// </summary>
        private Vector4 GetBayColor(string objectId)
        {
            var Color = _bayBoxes.Find(x => x.Item2 == objectId).Item3.Material.Color;

            return new Vector4(Color.Value.R, Color.Value.G, Color.Value.B, 255);
        }

        #endregion GET SIMOBJ INFO

        #region THREE FUNCTIONS

        /// <summary>
        /// A null renderer is skipped, but the camera is always updated. Its aspect comes from the
        /// GL control, not from clientSize.
        /// </summary>
        public void Resize(Size clientSize)
        {
            if (_renderer != null)
            {
                _renderer.Resize(clientSize.Width, clientSize.Height);
            }
            _camera.Aspect = _glControl.AspectRatio;
            _camera.UpdateProjectionMatrix();
        }

        public void KeyDown(Keys keyCode)
        {
        }
#endregion THREE FUNCTIONS

#region METHODS

        /// <summary>
        /// Only Agv nodes create scene objects here; other node types are ignored.
        /// </summary>
        private void GenNode(global::Simulation.Engine.SimNode node)
        {
            if (node is Agv)
            {
                this.GenAgv(node as Agv);
            }
        }

        /// <summary>
        /// Gives an entity the first free slot (-1) whose mesh Tag equals the entity's name, and
        /// records it in both slot maps. If no slot is free, nothing changes. GenTrays must have
        /// run first.
        /// </summary>
        private void GenEntity(Part entity)
        {
            int userDataID = (int)entity.ID;
            string partName = entity.Name;
            foreach (var keyData in _dicTrayIDByInstancedIdx)
            {
                if (keyData.Value == -1 && _lstTrayMesh[keyData.Key.Item1].Tag.ToString() == partName)
                {
                    // The value is overwritten while the dictionary is being enumerated; the break
                    // right after ends the loop, so enumeration never resumes past the change.
                    _dicTrayIDByInstancedIdx[keyData.Key] = userDataID;
                    Tuple<int, int> data;
                    // An entity generated again takes the new slot; its reverse entry is
                    // overwritten rather than added, which would throw.
                    if (_dicInstancedIdxByTrayID.TryGetValue(userDataID, out data))
                    {
                        _dicInstancedIdxByTrayID[userDataID] = keyData.Key;
                    }
                    else
                    {
                        _dicInstancedIdxByTrayID.Add(userDataID, keyData.Key);
                    }
                    entity.IsInstanceMatched = true;
                    this.ColorChangeEntity(entity, null);
                    break;
                }
            }
        }

        /// <summary>
        /// Creates one InstancedMesh with _trayCount slots per part type and resets both slot maps.
        /// A part with no OBJ path gets a box sized by NodeSize, with width on X, depth on Y and
        /// height on Z, all divided by 100.
        /// </summary>
        private void GenTrays(PVector3 size)
        {
            this._dicInstancedIdxByTrayID = new Dictionary<int, Tuple<int, int>>();
            this._dicTrayIDByInstancedIdx = new Dictionary<Tuple<int, int>, int>();

            for (int partIdx = 0; partIdx < ModelManager.Instance.LstPartData.Count; partIdx++)
            {
                var partData = ModelManager.Instance.LstPartData[partIdx];

                if (string.IsNullOrEmpty(partData.PartOBJPath))
                {
                    var partGeometry = new THREE.BoxGeometry((float)partData.NodeSize.Width / 100, (float)partData.NodeSize.Depth / 100, (float)partData.NodeSize.Height / 100, 1, 1, 1);
                    var partMaterial = new MeshStandardMaterial()
                    {
                        Metalness = 0.8f,
                        Roughness = 0.2f,
                        Transparent = true
                    };

                    if (partData.PartName == "Plate")
                    {
                        this._lstTrayMesh.Add(new InstancedMesh(partGeometry, partMaterial, this._trayCount));
                    }
                    else
                    {
                        this._lstTrayMesh.Add(new InstancedMesh(partGeometry, partMaterial, this._trayCount));
                    }
                }
                else
                {
                    THREE.OBJLoader loader = new THREE.OBJLoader();
                    THREE.MTLLoader mtLloader = new THREE.MTLLoader();

                    // The material file is looked for beside the OBJ with the same name; without
                    // it, the OBJ is parsed without materials.
                    string mtlPath = partData.PartOBJPath.Replace(".obj", ".mtl");
                    if (File.Exists(mtlPath))
                    {
                        var materials = mtLloader.Parse(mtlPath);
                        loader.SetMaterials(materials);
                    }

                    THREE.Group group = loader.Parse(partData.PartOBJPath);

                    // The model must have exactly one child mesh. Otherwise a message box appears
                    // and the method returns, so later part types get no mesh.
                    if (group != null && group.Children.Count == 1)
                    {
                        this._lstTrayMesh.Add(new InstancedMesh(group.Children.First().Geometry, group.Children.First().Materials, this._trayCount));
                    }
                    else
                    {
                        MessageBox.Show("Multiple OBJ files detected. Please merge them before proceeding");
                        return;
                    }

                    this.InstancedLineMesh(this._lstTrayMesh.Last());
                }

                // Indexing by partIdx matches the first half of each slot key, tying keys
                // (partIdx, slot) to entries in _lstTrayMesh.
                InstancedMesh part3D = this._lstTrayMesh[partIdx];

                this._dicIdByInstancedTray.Add(part3D.Id, new Dictionary<int, uint>());
                part3D.Name = "Part";
                part3D.IsSimNode = false;
                // Instances move far from the base geometry, so culling by the mesh's own bounds
                // could hide visible instances.
                part3D.FrustumCulled = false;
                // GenEntity matches part names against this Tag to pick a mesh.
                part3D.Tag = partData.PartName;

                // With 30000 slots, each part type gets 30000 matrix and colour entries, all at
                // the initial position, in the part colour and marked free.
                for (int slotCount = 0; slotCount < this._trayCount; slotCount++)
                {
                    // TryAdd keeps any existing entry for the same key instead of throwing.
                    this._dicTrayIDByInstancedIdx.TryAdd(new Tuple<int, int>(partIdx, slotCount), -1);

                    Object3D tmp = new Object3D();

                    this._dicIdByInstancedTray[part3D.Id].Add(slotCount, 0);
                    tmp.Position.Set(_instanceInitPos.X, _instanceInitPos.Y, _instanceInitPos.Z);

                    Color color = ConvertColor(partData.PartColor);
                    tmp.UpdateMatrix();
                    part3D.setMatrixAt(slotCount, tmp.Matrix);
                    part3D.setColorAt(slotCount, color);
                }

                // Marking the instance buffers changed makes the renderer upload the new matrices
                // and colours.
                part3D.InstanceColor.NeedsUpdate = true;
                part3D.InstanceMatrix.NeedsUpdate = true;

                AddScene(part3D);
                _lstSelectableObjs.Add(part3D);
            }
        }

        /// <summary>
        /// Loads the AGV model from the asset folder, wraps it in an outer group carrying the
        /// simulation ID and layer, and registers it for animation and selection.
        /// </summary>
        private void GenAgv(Agv agv)
        {
            // agv body
            THREE.OBJLoader loader = new THREE.OBJLoader();
            THREE.MTLLoader mtLloader = new THREE.MTLLoader();
            var materials = mtLloader.Parse($"{Application.StartupPath}/asset/GARDETRA_Agv.mtl");

            loader.SetMaterials(materials);

            THREE.Group group = loader.Parse($"{Application.StartupPath}/asset/GARDETRA_Agv.obj");

            loader.SetMaterials(materials);
            // The model is scaled by 1/100 and turned 90 degrees about X, like the station
            // cylinders. These stay on the inner group, so moving the outer group does not change
            // them.
            group.Scale /= 100;

            group.RotateX((float)(90.0f * (Math.PI / 180.0f)));

            THREE.Group agvObj = new THREE.Group();
            agvObj.Add(group);
            agvObj.SimID = agv.ID;

            // Starts at the AGV's current line position, divided by 100 like all other model
            // coordinates.
            agvObj.Position.Set((float)agv.Line.PosVec3.X / 100,
                                (float)agv.Line.PosVec3.Y / 100,
                                (float)agv.Line.PosVec3.Z / 100);
            agvObj.Layer = agv.Layer;

            agvObj.Name = "Agv";
            // Add throws if the same AGV is generated twice.
            _dicAniAgv.Add(agv.ID, agvObj);

            this.AddScene(agvObj);
            this._lstSelectableObjs.Add(agvObj);
        }

#endregion METHODS
    }
}

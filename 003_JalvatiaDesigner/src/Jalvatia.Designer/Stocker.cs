/*
 * Lets the user draw a storage stocker in the designer scene and rebuilds one from saved data. A
 * stocker is a rail line with start and end markers, a crane, stations along the rail, and two
 * rack rows on either side. The constructor sets defaults and registers the instance with the
 * shape manager. Create adds a start marker. MouseMove first drags that marker, then, after the
 * first left MouseUp, stretches the rail and redraws translucent preview racks. The second left
 * MouseUp turns the preview into model references and instanced meshes, then starts a fresh
 * Stocker. Load and ChangeParameter rebuild instanced meshes from RefStocker data, whose positions
 * and sizes are stored at 100 times scene units. FirstClick, StartPoint, EndPoint, UnitVector,
 * Width, RackMeshes, TempMeshs and ParentID are shared across these calls, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Model.Base;
using THREE;

namespace Jalvatia.Designer
{
    public class Stocker : Shape
    {
        /// <summary>
        /// Starts true and is cleared by the first left MouseUp. While true, MouseMove moves the
        /// start marker; once false, MouseMove stretches the rail and MouseUp commits.
        /// </summary>
        public bool FirstClick { get; set; }
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        /// <summary>
        /// Rail direction from GetDirection. Every orientation choice compares its components
        /// exactly against 1 or -1, so any value that is not exactly up, right or down falls into
        /// the last (left) branch.
        /// </summary>
        public Vector3 UnitVector { get; set; }
        public Color LineColor { get; set; }
        public Color RackColor { get; set; }
        public Color CraneColor { get; set; }
        public Color PointColor { get; set; }
        public Color StationColor { get; set; }
        /// <summary>
        /// Number of rack slots along the rail. MouseMove recomputes it from the rail length and
        /// may set it to 0. MouseUp then uses it as the station count and the rack width count.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public float RackDepth { get; set; }
        public float RackWidth { get; set; }
        public float RackHeight { get; set; }
        /// <summary>
        /// Half of this is added to the sideways rack offset in MouseMove. It is 0 from the
        /// constructor, so preview rows sit (RackWidth + 15) / 2 from the rail.
        /// </summary>
        public float AisleWidth { get; set; }
        public Object3D StartRailPoint { get; set; }
        public Object3D EndRailPoint { get; set; }
        public Object3D Line { get; set; }
        /// <summary>
        /// Preview rack boxes from the most recent MouseMove. They are removed from the scene and
        /// from TempMeshs before each rebuild, so only one preview set exists at a time.
        /// </summary>
        public List<Mesh> RackMeshes { get; set; }
        public List<Vector3> StationPoints { get; set; }
        /// <summary>
        /// Distance along the rail, in scene units, from the start point to the first station, the
        /// crane and the first preview rack. All three use it, so they stay aligned.
        /// </summary>
        public float Spacing { get; set; }
        /// <summary>
        /// Sets drawing defaults and makes this instance the shape manager's current object.
        /// ParentID stays -1 until a stocker group is created in MouseUp or read in Load.
        /// </summary>
        public Stocker(ShapeManager shapeManager) : base(shapeManager)
        {
            FirstClick = true;
            // Placeholder start position. The first MouseMove after Create replaces it with the
            // mouse position.
            StartPoint = new Vector3(999f, 999f, 999f);
            EndPoint = new Vector3();
            StationPoints = new List<Vector3>();
            RackMeshes = new List<Mesh>();

            LineColor = SM.ConvertHexToColor("#000000");
            RackColor = SM.ConvertHexToColor("0x696969");
            CraneColor = SM.ConvertHexToColor("0xffffff");
            PointColor = SM.ConvertHexToColor("0xff0000");
            StationColor = SM.ConvertHexToColor("0xffff00");

            // Default direction is +Y ("up"), which picks the first branch in every orientation
            // switch until the rail is stretched.
            UnitVector = new Vector3(0f, 1f, 0f);

            Width = 1;
            Height = 1;
            // Rack box dimensions for preview and commit come from the shape manager. MouseUp
            // converts them to hundredths when storing them on the references.
            RackWidth = SM.GetRackWidth;
            RackHeight = SM.GetRackHeight;
            RackDepth = SM.GetRackDepth;

            SM.Object = this;
            ParentID = -1;
            AisleWidth = 0f;
            Spacing = 3.0f;
        }
        /// <summary>
        /// Adds the start marker, scaled 2x1x2, to the scene. It is kept both as StartRailPoint and
        /// in TempMeshs. MouseMove only reacts while TempMeshs is non-empty, so mouse moves do
        /// nothing until Create has run.
        /// </summary>
        public override void Create(ModelDesigner editor)
        {
            var mesh = GetPointUnit(PointColor);
            mesh.Position = StartPoint.Clone();
            mesh.Scale = new Vector3(2, 1, 2);
            editor.DESIGNER._scene.Add(mesh);
            StartRailPoint = mesh;
            TempMeshs.Add(mesh);
        }
        /// <summary>
        /// For each saved record whose "_id" parses and is a known node reference, draws the
        /// stocker's rail line, racks, stations, rail points and crane as instanced meshes. It also
        /// registers all their IDs under the stocker's group. Any exception is logged and ends
        /// processing of the remaining records.
        /// </summary>
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                // These three units are created once and reused for every record and child. Their
                // position and scale are set just before each SetInstanceMesh call.
                var lineUnit = GetLineUnit(LineColor);
                var stationUnit = GetStationUnit();
                var pointUnit = GetPointUnit(PointColor);
                foreach (var item in data)
                {
                    // A record without "_id" falls back to "1", so it is drawn only if node 1
                    // exists.
                    if (uint.TryParse(item.GetValueOrDefault("_id", "1"), out var id) &&
                           editor.NodeReferenceByID.ContainsKey(id))
                    {
                        var placementParameter = editor.NodeReferenceByID[id] as RefStocker;
                        // Label text is the stocker's name, placed at its stored position divided
                        // by 100 to get scene units.
                        editor.DESIGNER.DicNameLabel[id] = (placementParameter.Name, placementParameter.Position.Clone() / 100f);
                        var layerIndex = placementParameter.Node_Layer;
                        var height = editor.DESIGNER.GetLayerHeight(layerIndex);
                        editor.DESIGNER._GroupByChildID.Add(placementParameter.ID, new List<uint>());
                        // ParentID is set here because the child loop below groups coupled models
                        // under (uint)ParentID.
                        ParentID = (int)placementParameter.ID;

                        // Reset for each record so a stocker without both rail points does not
                        // inherit the previous record's end point or direction.
                        EndPoint = new Vector3(0, 0, 0);
                        UnitVector = new Vector3(0f, 1f, 0f);

                        var railParam = placementParameter.CoupledModels
                            .Find(x => x is RefStockerRail);
                        // Line length used when no end point exists. It is only passed to
                        // ApplyQuaternionToMesh when both points exist.
                        var unitVer = 1f;
                        RefStockerRailPoint start = (railParam as RefStockerRail).StartPoint;
                        if (start != null)
                        {
                            RefStockerRailPoint end = (railParam as RefStockerRail).EndPoint;
                            if (end != null)
                            {
                                // Stored positions are in hundredths, e.g. a stored (1200, 0, 0)
                                // becomes (12, 0, 0) in the scene.
                                var startPos = start.Position / 100f;
                                EndPoint = end.Position / 100f;
                                // UnitVector is set from the saved rail here, so the crane built
                                // later in this loop is oriented along that rail.
                                UnitVector = GetDirection(startPos, EndPoint);
                                var scaleVec = EndPoint - startPos;
                                unitVer = EndPoint.DistanceTo(startPos);
                                // The line sits at the rail midpoint and is turned and stretched
                                // to the rail length. For example, start (0,0,0) and end (0,30,0)
                                // give midpoint (0,15,0) and length 30.
                                lineUnit.Position = new Vector3().AddVectors(startPos, EndPoint).MultiplyScalar(0.5f);
                                SM.ApplyQuaternionToMesh(lineUnit, scaleVec, unitVer, 1f);
                                // A color named "ffffff" or "Transparent" counts as unset, and the
                                // default LineColor is used instead. The same rule applies to
                                // stations, points and the crane below.
                                if (railParam.ObjectColor.Name != "ffffff" &&
                                    railParam.ObjectColor.Name != "Transparent")
                                {
                                    var color = SM.ConvertDrawingColorToTHREEColor(railParam.ObjectColor);
                                    SM.SetInstanceMesh(lineUnit, railParam.ID, color, editor.DESIGNER);
                                }
                                else
                                {
                                    SM.SetInstanceMesh(lineUnit, railParam.ID, LineColor, editor.DESIGNER);
                                }
                                editor.DESIGNER._GroupByChildID[placementParameter.ID].Add(railParam.ID);

                                // The rack IDs stored on the stocker are looked up directly. Racks
                                // are drawn only when both references exist and are
                                // RefStockerRack.
                                var leftRack = editor.NodeReferenceByID[placementParameter.LeftRackId] as RefStockerRack;
                                if (leftRack != null)
                                {
                                    var rightRack = editor.NodeReferenceByID[placementParameter.RightRackId] as RefStockerRack;
                                    if (rightRack != null)
                                    {
                                        // The rack grid is anchored at the midpoint between the
                                        // two rack references. GetStockerRackUnit then offsets
                                        // each row sideways from it.
                                        var centerPos = new Vector3().AddVectors(leftRack.Position / 100f, rightRack.Position / 100f).MultiplyScalar(0.5f);
                                        var dirPos = GetDirection(startPos, EndPoint);
                                        editor.DESIGNER._GroupByChildID[placementParameter.ID].Add(leftRack.ID);
                                        editor.DESIGNER._GroupByChildID[placementParameter.ID].Add(rightRack.ID);
                                        // RackHeight and RackWidth are level and slot counts. The
                                        // RackSize* values are box dimensions in hundredths,
                                        // converted to scene units below.
                                        var heightCount = placementParameter.RackHeight;
                                        var widthCount = placementParameter.RackWidth;
                                        leftRack.Direction = dirPos;
                                        rightRack.Direction = dirPos;
                                        var rackWidth = (float)placementParameter.RackSizeWidth / 100f;
                                        var rackDepth = (float)placementParameter.RackSizeDepth / 100f;
                                        var rackHeight = (float)placementParameter.RackSizeHeight / 100f;
                                        var rackAisleWidth = (float)placementParameter.RackAisleWidth / 100f;
                                        var unitVec = UnitVector;
                                        var rackSizeSetting = placementParameter.RackSize;
                                        // Draws the default rack grid and any custom size blocks,
                                        // and hides one side according to RackUsing.
                                        GetStockerRackUnit(editor, leftRack.ID, rightRack.ID, placementParameter.RackUsing.ToString(), centerPos,
                                                heightCount, widthCount, rackWidth, rackDepth, rackHeight, rackAisleWidth, unitVec, rackSizeSetting);
                                    }
                                }

                            }
                        }
                        // Tracks per child whether a custom color was found. It is reset on every
                        // iteration so one child's color never carries over to the next.
                        bool convertedColor = false;
                        Color newColor = new Color();

                        // Every coupled model joins the group, including rail and rack references
                        // already drawn above. Only stations, rail points and the crane get meshes
                        // in this loop.
                        foreach (var child in placementParameter.CoupledModels)
                        {
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(child.ID);
                            convertedColor = false;

                            if (child.ObjectColor.Name != "ffffff" &&
                                child.ObjectColor.Name != "Transparent")
                            {
                                newColor = SM.ConvertDrawingColorToTHREEColor(child.ObjectColor);
                                convertedColor = true;
                            }

                            if (child is RefStockerRailStation)
                            {
                                // Uses the same scale and X rotation as station creation in
                                // MouseUp and ChangeParameter, so loaded stations match drawn
                                // ones.
                                stationUnit.Scale = new Vector3(2, .5f, 2);
                                stationUnit.Position = child.Position / 100f;
                                stationUnit.Rotation.X = (float)MathExtension.PI / 2;
                                if (convertedColor)
                                {
                                    SM.SetInstanceMesh(stationUnit, child.ID, newColor, editor.DESIGNER);
                                }
                                else
                                {
                                    SM.SetInstanceMesh(stationUnit, child.ID, StationColor, editor.DESIGNER);
                                }
                            }
                            else if (child is RefStockerRailPoint)
                            {
                                pointUnit.Position = child.Position / 100f;
                                pointUnit.Scale = new Vector3(2, 1, 2);
                                if (convertedColor)
                                {
                                    SM.SetInstanceMesh(pointUnit, child.ID, newColor, editor.DESIGNER);
                                }
                                else
                                {
                                    SM.SetInstanceMesh(pointUnit, child.ID, PointColor, editor.DESIGNER);
                                }
                            }
                            else if(child is RefStockerCrane)
                            {
                                // Crane mast height is level count times level height in scene
                                // units. For example, 5 levels with RackSizeHeight 250 give 12.5,
                                // and GetStockerCraneUnit adds 5 to make 17.5.
                                var wholeMeshs = GetStockerCraneUnit(placementParameter.RackHeight * ((float)placementParameter.RackSizeHeight / 100f));
                                var craneParameter = child;
                                var pos = craneParameter.Position / 100f;
                                foreach (var mesh in wholeMeshs)
                                {
                                    // Crane parts are built around the origin, so each part is
                                    // shifted by the crane's stored position converted to scene
                                    // units.
                                    mesh.Position += pos;
                                    if (convertedColor)
                                    {
                                        SM.SetInstanceMesh(mesh, child.ID, newColor, editor.DESIGNER);
                                    }
                                    else
                                    {
                                        SM.SetInstanceMesh(mesh, child.ID, CraneColor, editor.DESIGNER);
                                    }
                                }
                            }
                            
                        }

                    }
                }

            }
            catch (System.Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }
        /// <summary>
        /// Only the left button acts. The first click fixes the start point and adds the end marker
        /// and rail line. The second click commits the stocker if preview racks exist, then begins
        /// drawing a new one.
        /// </summary>
        public override void MouseUp(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
                    if (eventArgs.Button == System.Windows.Forms.MouseButtons.Left)
                    {
                        if (FirstClick)
                        {
                            FirstClick = false;
                            // The marker is moved to a clone of the mouse position, so later edits
                            // to StartPoint do not move it.
                            StartPoint = mousePos.Clone();
                            StartRailPoint.Position = mousePos.Clone();
                            var end = GetPointUnit(PointColor);
                            // The end marker starts at EndPoint, which the last MouseMove set to
                            // StartPoint plus UnitVector times Width.
                            end.Position = EndPoint.Clone();
                            end.Scale = new Vector3(2, 1, 2);
                            var line = GetLineUnit(LineColor);
                            EndRailPoint = end;
                            Line = line;
                            editor.DESIGNER._scene.Add(end);
                            editor.DESIGNER._scene.Add(line);

                            // The end marker and line are tracked in TempMeshs together with the
                            // start marker. They are replaced by a new list once the stocker is
                            // committed.
                            TempMeshs.Add(end);
                            TempMeshs.Add(line);
                        }
                        else
                        {
                            // MouseMove leaves no preview racks when the rail is too short
                            // (rackCount of 0 or less). In that case the click is ignored and
                            // drawing continues.
                            var leftMeshs = TempMeshs.Where(x => x.Name == "LeftRack").ToList();
                            var rightMeshs = TempMeshs.Where(x => x.Name == "RightRack").ToList();
                            if (leftMeshs.Count == 0
                                || rightMeshs.Count == 0
                                )
                            {
                                return;
                            }
                            var shapes = new Dictionary<Object3D, NodeReference>();
                            var stockerPM = new RefStocker();
                            // Creates the stocker group at the rail midpoint. Its ID becomes
                            // ParentID, and every child ID below is added to that group's list.
                            CreateGroup(editor, stockerPM, Line.Position);
                            ParentID = (int)stockerPM.ID;
                            editor.DESIGNER._GroupByChildID.Add((uint)ParentID, new List<uint>());
                            var craneParameter = new RefStockerCrane();
                            var startPlacementParameter = new RefStockerRailPoint();
                            var endPlacementParameter = new RefStockerRailPoint();
                            var leftRack = new RefStockerRack();
                            var rightRack = new RefStockerRack();
                            var railParameter = new RefStockerRail();

                            // Each rack gets its own copy of UnitVector, so later changes to
                            // UnitVector do not alter the stored directions.
                            leftRack.Direction = new Vector3(UnitVector.X, UnitVector.Y, UnitVector.Z);
                            rightRack.Direction = new Vector3(UnitVector.X, UnitVector.Y, UnitVector.Z);

                            // Stations start Spacing along the rail and step RackDepth apart, one
                            // per rack slot. For example, start (0,0,0), up direction, Spacing 3,
                            // RackDepth 10 and Width 3 place stations at y = 3, 13 and 23.
                            var stationStartPos = StartRailPoint.Position.Clone();
                            stationStartPos.Add(UnitVector.Clone().MultiplyScalar(Spacing));
                            for (int i = 0; i < Width; i++)
                            {
                                var stationPlacementParameter = new RefStockerRailStation();
                                var stationMesh = GetStationUnit();
                                stationMesh.Scale = new Vector3(2, .5f, 2);
                                stationMesh.Position = stationStartPos.Clone();
                                stationStartPos.Add(UnitVector.Clone().MultiplyScalar(RackDepth));
                                stationMesh.Rotation.X = (float)MathExtension.PI / 2;
                                stationPlacementParameter.Line = railParameter;
                                stationPlacementParameter.Lineid = railParameter.ID;
                                // Each station stores both rack IDs joined by a comma.
                                // ChangeParameter treats an empty RackIDText as a station without
                                // racks.
                                stationPlacementParameter.RackIDText = rightRack.ID+","+leftRack.ID;
                                railParameter.StationList.Add(stationPlacementParameter);
                                editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(stationPlacementParameter.ID);
                                shapes.Add(stationMesh, stationPlacementParameter);

                                SM.SetInstanceMesh(stationMesh, stationPlacementParameter.ID, StationColor, editor.DESIGNER);
                            }

                            // A drawn stocker has one rack level (racks get Height 1 below), so
                            // the mast uses a single RackHeight.
                            var craneMesh = GetStockerCraneUnit(RackHeight);
                            Mesh craneMain = null;
                            foreach (var mesh in craneMesh)
                            {
                                // Every crane part is shifted by the start point plus Spacing
                                // along the rail, like the first station. Only the "StockerCrane"
                                // body is registered in shapes as the crane's object; the two bars
                                // are only instanced.
                                if (mesh.Name == "StockerCrane")
                                {
                                    craneMain = mesh;
                                    mesh.Position += StartPoint;
                                    mesh.Position.Add(UnitVector.Clone().MultiplyScalar(Spacing));
                                    SM.SetInstanceMesh(craneMain, craneParameter.ID, CraneColor, editor.DESIGNER);
                                }
                                else
                                {
                                    mesh.Position += StartPoint;
                                    mesh.Position.Add(UnitVector.Clone().MultiplyScalar(Spacing));
                                    SM.SetInstanceMesh(mesh, craneParameter.ID, CraneColor, editor.DESIGNER);
                                }
                            }

                            // Sizes are stored on the references in hundredths of scene units,
                            // e.g. a RackDepth of 10 is stored as 1000.
                            var width = (decimal)RackWidth;
                            var height = (decimal)RackHeight;
                            var depth = (decimal)RackDepth;

                            stockerPM.LeftRackId = leftRack.ID;
                            stockerPM.RightRackId = rightRack.ID;
                            stockerPM.RackSizeDepth = (double)depth * 100f;
                            stockerPM.RackSizeHeight = (double)height * 100f;
                            stockerPM.RackSizeWidth = (double)width * 100f;
                            // The slot count along the rail is stored. RackHeight (the level
                            // count) is not set on the stocker reference here.
                            stockerPM.RackWidth = Width;

                            railParameter.StartPoint = startPlacementParameter;
                            railParameter.EndPoint = endPlacementParameter;

                            // Rail points, crane and racks all refer to the rail by its ID.
                            startPlacementParameter.Line_ID = railParameter.ID;
                            endPlacementParameter.Line_ID = railParameter.ID;
                            craneParameter.Line_ID = railParameter.ID;

                            leftRack.Width = Width;
                            leftRack.Height = 1;
                            leftRack.SizeWidth = ((double)width * 100f);
                            leftRack.SizeHeight = ((double)height * 100f);
                            leftRack.SizeDepth = ((double)depth * 100f);
                            leftRack.Line_ID = railParameter.ID;

                            rightRack.Width = Width;
                            rightRack.Height = 1;
                            rightRack.SizeWidth = ((double)width * 100f);
                            rightRack.SizeHeight = ((double)height * 100f);
                            rightRack.SizeDepth = ((double)depth * 100f);
                            rightRack.Line_ID = railParameter.ID;

                            // The first left and right preview boxes become the representative
                            // objects for the two rack references in shapes.
                            var lMesh = TempMeshs.Find(x => x.Name == "LeftRack");
                            var rMesh = TempMeshs.Find(x => x.Name == "RightRack");

                            // All preview boxes are renamed from "LeftRack"/"RightRack" to
                            // "OpacityBox" and instanced under their rack's ID.
                            foreach (var mesh in leftMeshs)
                            {
                                mesh.Name = "OpacityBox";
                                SM.SetInstanceMesh(mesh, leftRack.ID, RackColor, editor.DESIGNER);
                            }
                            foreach (var mesh in rightMeshs)
                            {
                                mesh.Name = "OpacityBox";
                                SM.SetInstanceMesh(mesh, rightRack.ID, RackColor, editor.DESIGNER);
                            }
                            shapes.Add(lMesh, leftRack);
                            shapes.Add(rMesh, rightRack);
                            // The start and end markers and the line become instances of their
                            // references in the designer.
                            SM.SetInstanceMesh(StartRailPoint, startPlacementParameter.ID, PointColor, editor.DESIGNER);
                            SM.SetInstanceMesh(EndRailPoint, endPlacementParameter.ID, PointColor, editor.DESIGNER);
                            SM.SetInstanceMesh(Line, railParameter.ID, LineColor, editor.DESIGNER);

                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(craneParameter.ID);
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(startPlacementParameter.ID);
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(endPlacementParameter.ID);
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(leftRack.ID);
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(rightRack.ID);
                            editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(railParameter.ID);

                            shapes.Add(craneMain, craneParameter);
                            shapes.Add(StartRailPoint, startPlacementParameter);
                            shapes.Add(EndRailPoint, endPlacementParameter);
                            shapes.Add(Line, railParameter);
                            // A new list is assigned, so the committed meshes are no longer
                            // tracked as temporary by this tool.
                            TempMeshs = new List<Mesh>();
                            // Registers every mesh-to-reference pair collected above with the
                            // designer.
                            CreatesComplete(editor, shapes);

                            // A fresh Stocker with the same ClassName is created and Create adds
                            // its start marker. Its constructor makes it the shape manager's
                            // current object, so the user can draw the next stocker right away.
                            new Stocker(shapeManager)
                            {
                                ClassName = this.ClassName
                            }.Create(editor);
                        }
                    }
        }

        /// <summary>
        /// Before the first click, the start marker follows the mouse. After it, the rail snaps to
        /// the direction from GetDirection and is stretched to the mouse distance, preview racks
        /// are rebuilt, and a count label is shown. Errors are logged, not thrown.
        /// </summary>
        public override void MouseMove(ModelDesigner editor, System.Windows.Forms.MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            try
            {
                if (FirstClick && TempMeshs.Count > 0)
                {
                    StartPoint = mousePos;
                    // EndPoint lies Width units along the current direction while the start point
                    // is being placed.
                    var v = UnitVector.Clone().MultiplyScalar(Width);
                    EndPoint = new Vector3().AddVectors(StartPoint, v);
                    if (StartRailPoint != null)
                    {
                        StartRailPoint.Position = StartPoint.Clone();
                    }
                }
                else
                {
                    if (!FirstClick && TempMeshs.Count > 0)
                    {
                        EndPoint = mousePos;
                        if (EndRailPoint != null && Line != null)
                        {
                            // Sideways offset of each rack row from the rail centre: half the
                            // aisle plus half of (RackWidth + 15). For example, AisleWidth 0 and
                            // RackWidth 25 give 20.
                            var AISLE_DISTANCE = AisleWidth / 2f;

                            var POINT_END_POSITION = AISLE_DISTANCE + (RackWidth + 15) / 2f;
                            
                            
                            var rot = new Euler();

                            // The direction picks one of four layouts. Up and down offset the rows
                            // along X; right and left offset them along Y. rotZ turns the boxes by
                            // 0, π/2, π or 1.5π to match.
                            UnitVector = GetDirection(StartPoint, EndPoint);
                            double rotZ;
                            Vector3 dis3;
                            if (UnitVector.Y == 1)
                            {
                                //위
                                rotZ = 0;
                                // For an up rail, the row shifted by +dis3 sits at negative X and
                                // the row shifted by -dis3 at positive X. The down case mirrors
                                // this.
                                dis3 = new Vector3(-POINT_END_POSITION, 0, 0);
                                rot = new Euler(0, 0, (float)MathExtension.PI / 2, RotationOrder.XYZ);
                            }
                            else if (UnitVector.X == 1)
                            {
                                //오른쪽
                                rotZ = MathExtension.PI / 2;
                                dis3 = new Vector3(0, POINT_END_POSITION, 0);
                            }
                            else if (UnitVector.Y == -1)
                            {
                                //아래
                                rotZ = MathExtension.PI;
                                dis3 = new Vector3(POINT_END_POSITION, 0f, 0f);
                                rot = new Euler(0, 0, (float)MathExtension.PI / 2, RotationOrder.XYZ);
                            }
                            else
                            {
                                //왼쪽
                                rotZ = MathExtension.PI * 1.5;
                                dis3 = new Vector3(0, -POINT_END_POSITION, 0);
                            }

                            // The mouse distance is laid along UnitVector, so the end point
                            // follows the chosen direction rather than the raw mouse position. For
                            // example, if GetDirection gives (0,1,0) for a start at (0,0,0) and
                            // the mouse at (3,40,0), the end becomes (0,≈40.11,0).
                            var length = new Vector3().SubVectors( EndPoint, StartPoint).Length();
                            var shotVector = UnitVector.Clone().MultiplyScalar(length);

                            EndPoint = new Vector3().AddVectors(StartPoint, shotVector);
                            EndRailPoint.Position = EndPoint.Clone();
                            // The line is centred between start and end, then turned and stretched
                            // to the rail length.
                            Line.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            SM.ApplyQuaternionToMesh(Line, shotVector, length, 1f);
                            // Old preview racks are removed from both the scene and TempMeshs
                            // before rebuilding, so boxes do not pile up on each move.
                            for (int i = 0; i < RackMeshes.Count; i++)
                            {
                                editor.DESIGNER._scene.Remove(RackMeshes[i]);
                                TempMeshs.Remove(RackMeshes[i]);
                            }
                            RackMeshes.Clear();
                            // Two rack depths of rail are left without racks. For example, length
                            // 100 and RackDepth 10 give round(8) = 8 slots. Length 25 gives
                            // round(0.5), which .NET rounds to even, i.e. 0.
                            var rackCount = Math.Round((length - (RackDepth * 2)) / RackDepth);
                            // Width drops to 0 when no rack fits. MouseUp then finds no
                            // "LeftRack"/"RightRack" meshes and refuses to commit.
                            Width = 0;
                            if (rackCount > 0)
                            {
                                Width = (int)rackCount;
                                var boxUnit = SM.TempBoxGeometry;
                                // The two rows get different opacities (0.5 and 0.9) so they can
                                // be told apart in the preview.
                                var rackMaterial = new MeshPhongMaterial { Color = RackColor, Opacity = .5f, Transparent = true };
                                var alphaRackMaterial = new MeshPhongMaterial { Color = RackColor, Opacity = .9f, Transparent = true };

                                for (int i = 0; i < Width; i++)
                                {
                                    var rackLeftMesh = new Mesh(boxUnit, rackMaterial);
                                    var rackRightMesh = new Mesh(boxUnit, alphaRackMaterial);
                                    // Each box is shrunk by 0.1 on every axis, leaving a visible
                                    // gap between neighbouring slots.
                                    var offsetWidth = 0.1f;
                                    
                                    rackLeftMesh.Scale = new Vector3(RackWidth - offsetWidth, RackDepth - offsetWidth, RackHeight - offsetWidth);
                                    rackRightMesh.Scale = new Vector3(RackWidth - offsetWidth, RackDepth - offsetWidth, RackHeight - offsetWidth);
                                    rackLeftMesh.Name = "LeftRack";
                                    rackRightMesh.Name = "RightRack";
                                    // Slot i begins i rack depths from the start. Spacing is added
                                    // below to match the station offset.
                                    var startPos = StartPoint.Clone().Add(UnitVector.Clone().MultiplyScalar(i * RackDepth));

                                    // The two rows mirror each other across the rail: one at
                                    // +dis3, the other at -dis3.
                                    var left = startPos.Clone().Add(dis3);
                                    var right = startPos.Clone().Sub(dis3);

                                    rackLeftMesh.Rotation.Z = (float)rotZ;
                                    rackRightMesh.Rotation.Z = (float)rotZ;

                                    rackLeftMesh.Position = left;
                                    rackRightMesh.Position = right;

                                    rackLeftMesh.Position.Add(UnitVector.Clone().MultiplyScalar(Spacing));
                                    rackRightMesh.Position.Add(UnitVector.Clone().MultiplyScalar(Spacing));


                                    RackMeshes.Add(rackLeftMesh);
                                    RackMeshes.Add(rackRightMesh);

                                    TempMeshs.Add(rackLeftMesh);
                                    TempMeshs.Add(rackRightMesh);

                                    editor.DESIGNER._scene.Add(rackLeftMesh);
                                    editor.DESIGNER._scene.Add(rackRightMesh);

                                }

                                // ParentID is still -1 during the preview, so the label is keyed
                                // by (uint)-1, i.e. uint.MaxValue. It shows the slot count next to
                                // the mouse.
                                editor.DESIGNER.ColorLabelAdd((uint)ParentID, "Rack : " + rackCount, new Vector3(mousePos.X + 5, mousePos.Y - 5, mousePos.Z));
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex) 
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            
        }
    
        /// <summary>
        /// Copies are made by the shape manager's equipment copy, using the mesh and target
        /// position.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }

        /// <summary>
        /// Builds three crane boxes around the origin: a flat 5-unit-high body and two bars, each
        /// 2x2 in cross-section and length + 5 tall along Z. The bars sit 18 units either side of
        /// the centre along the rail. Orientation comes from UnitVector, so callers must set it
        /// first. Callers shift the parts to the crane position.
        /// </summary>
        public List<Mesh> GetStockerCraneUnit(float length)
        {
            var wholeMeshs = new List<Mesh>();
            // Extra height is added to the mast, e.g. a length of 12.5 becomes 17.5.
            length += 5f;
            var craneMesh = GetBoxUnit(CraneColor);
            var craneRLMesh = GetBoxUnit(CraneColor);
            var craneFBMesh = GetBoxUnit(CraneColor);

            craneRLMesh.Scale = new Vector3(2, 2, length);
            craneFBMesh.Scale = new Vector3(2, 2, length);

            craneMesh.Name = "StockerCrane";
            craneRLMesh.Name = "Box";
            craneFBMesh.Name = "Box";


            // Up and down rails give the body 15x50 with bars offset on Y; right and left give
            // 50x15 with bars offset on X. So the body's long side and the bars follow the rail
            // direction.
            if (UnitVector.Y == 1)
            {
                craneMesh.Scale = new Vector3(15, 50, 5);

                craneRLMesh.Position.Y += 18;
                craneFBMesh.Position.Y -= 18;
            }
            else if (UnitVector.X == 1)
            {
                craneMesh.Scale = new Vector3(50, 15, 5);

                craneRLMesh.Position.X += 18;
                craneFBMesh.Position.X -= 18;
            }
            else if (UnitVector.Y == -1)
            {
                craneMesh.Scale = new Vector3(15, 50, 5);

                craneRLMesh.Position.Y += 18;
                craneFBMesh.Position.Y -= 18;
            }
            else
            {
                craneMesh.Scale = new Vector3(50, 15, 5);
                craneRLMesh.Position.X += 18;
                craneFBMesh.Position.X -= 18;
            }
            wholeMeshs.Add(craneMesh);
            wholeMeshs.Add(craneRLMesh);
            wholeMeshs.Add(craneFBMesh);
            return wholeMeshs;
        }

        /// <summary>
        /// Draws a stocker's racks as instances. Custom size blocks from rackSizeSetting come
        /// first, each drawn by GetStockerRackSizeUnit in its own color, with the cells they cover
        /// recorded per side. The width-by-hight default grid is then drawn on each side, skipping
        /// covered cells. Finally one side may be hidden according to rackUsing.
        /// </summary>
        public void GetStockerRackUnit( ModelDesigner editor, uint leftRackID, uint rightRackID, string rackUsing, Vector3 startPos, int hight, int width,
            float rackWidth, float rackDepth, float rackHeight, float rackAisle, Vector3 unitVector,
            List<RackSizeClass> rackSizeSetting)
        {
            var aisleWidth = new Vector3();
            // These locals hide the class properties of the same names, so inside this method
            // RackDepth and RackHeight are the parameters, not the drawing defaults.
            var RackDepth = (float)rackDepth;
            var RackHeight = (float)rackHeight;
            var AISLE_DISTANCE = rackAisle / 2;

            // Same sideways offset formula as the MouseMove preview, using the stored aisle and
            // rack width.
            var POINT_END_POSITION = AISLE_DISTANCE + (rackWidth + 15) / 2f;
            

            // Rotation for each box: 0 for up, π/2 for right, π for down, 1.5π for anything else.
            // This matches the MouseMove layouts.
            var fixedAngle = 0d;
            if (unitVector.Y == 1)
            {
                //위
                aisleWidth = new Vector3(-POINT_END_POSITION, 0, 0);
            }
            else if (unitVector.X == 1)
            {
                fixedAngle = MathExtension.PI / 2;
                aisleWidth = new Vector3(0f, POINT_END_POSITION, 0f);
            }
            else if (unitVector.Y == -1)
            {
                fixedAngle = MathExtension.PI;
                aisleWidth = new Vector3(POINT_END_POSITION, 0, 0);
            }
            else
            {
                fixedAngle = MathExtension.PI * 1.5;
                aisleWidth = new Vector3(0f, -POINT_END_POSITION, 0f);


            }
            var boxUnit = SM.TempBoxGeometry;
            var rackMaterial = new MeshPhongMaterial { Color = RackColor, Opacity = .5f, Transparent = true };

            var offsetWidth = .1f;

            var convertList = new List<(int x, int y)>();
            var convertRightList = new List<(int x, int y)>();
            // Each block starts at slot StartX-1 along the rail and level StartY-1 up, both
            // counted from 1.
            foreach (var size in rackSizeSetting)
            {
                var color = SM.ConvertDrawingColorToTHREEColor(size.SetColor);
                
                var startBottomPos = startPos.Clone();
                startBottomPos.Add(unitVector.Clone().MultiplyScalar((size.StartX - 1) * RackDepth));
                startBottomPos.Add(new Vector3(0, 0, (size.StartY - 1) * RackHeight));
                var orgSizeWidth = size.RackWidth;
                var orgSizeDepth = size.RackDepth;
                var orgSizeHeight = size.RackHeight;

                // Moves the block's first box so its near face lines up with the default slot's
                // near face. For example, RackDepth 10 and a block depth of 2000 (20) shift it by
                // +10 - 5 = +5.
                startBottomPos.Add(unitVector.Clone().MultiplyScalar(orgSizeDepth / 100f / 2f));
                startBottomPos.Sub(unitVector.Clone().MultiplyScalar(RackDepth / 2));
                GetStockerRackSizeUnit(editor, leftRackID, rightRackID, rackUsing, color, size.Side, startBottomPos,
                    size.Height, size.Width,
                    (float)orgSizeWidth/100, (float)orgSizeDepth/100, (float)orgSizeHeight/100, rackAisle, unitVector, aisleWidth, fixedAngle);

                // Marks cells from StartX-1 to EndX-1 and from StartY-1 to EndY-1, zero-based, as
                // covered. For example, StartX 2 and EndX 4 cover x = 1, 2, 3. Side "Left" covers
                // only the left list, "Right" only the right list, and any other value covers
                // both.
                for (int x = 0; x < size.EndX; x++)
                {
                    for (int y = 0; y < size.EndY; y++)
                    {
                        if (x + 1 >= size.StartX && y + 1 >= size.StartY)
                        {
                            if (size.Side == "Left")
                            {
                                convertList.Add((x, y));
                            }
                            else if (size.Side == "Right")
                            {
                                convertRightList.Add((x, y));
                            }
                            else
                            {
                                convertList.Add((x, y));
                                convertRightList.Add((x, y));
                            }
                        }
                    }
                }
            }

            // The default grid has width slots along the rail and hight levels upward. Cells use
            // the same zero-based (x, y) keys as the covered lists.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < hight; y++)
                {
                    var key = (x, y);
                    var startBottomPos = startPos.Clone().Add(unitVector.Clone().MultiplyScalar(x * RackDepth));
                    startBottomPos.Add(new Vector3(0, 0, y * RackHeight));
                    
                    // A cell placed at +aisleWidth belongs to leftRackID and is skipped when a
                    // "Left" block covers it. The -aisleWidth cell belongs to rightRackID,
                    // matching GetStockerRackSizeUnit's sides.
                    if (!convertList.Contains(key))
                    {
                        var rMesh = new Mesh(boxUnit, rackMaterial);
                        rMesh.Scale = new Vector3(rackWidth - offsetWidth, rackDepth - offsetWidth, rackHeight - offsetWidth);
                        rMesh.Name = "StockerRack";
                        var right = startBottomPos.Clone().Add(aisleWidth);
                        rMesh.Rotation.Z = (float)fixedAngle;
                        rMesh.Position.Set(right.X, right.Y, right.Z);
                        SM.SetInstanceMesh(rMesh, leftRackID, RackColor, editor.DESIGNER);
                    }
                    if (!convertRightList.Contains(key))
                    {
                        var lMesh = new Mesh(boxUnit, rackMaterial);
                        lMesh.Scale = new Vector3(rackWidth - offsetWidth, rackDepth - offsetWidth, rackHeight - offsetWidth);
                        lMesh.Name = "StockerRack";
                        var left = startBottomPos.Clone().Sub(aisleWidth);
                        lMesh.Rotation.Z = (float)fixedAngle;
                        lMesh.Position.Set(left.X, left.Y, left.Z);
                        SM.SetInstanceMesh(lMesh, rightRackID, RackColor, editor.DESIGNER);
                    }
                }
            }
            // "LEFT" hides the rightRackID nodes and "RIGHT" hides the leftRackID nodes. Any other
            // value leaves both sides visible.
            var unvisiableNodeIDs = new List<uint>();
            if (rackUsing == "LEFT")
            {
                unvisiableNodeIDs.Add(rightRackID);
                editor.DESIGNER.VisibleNodes(unvisiableNodeIDs, false);
            }
            else if (rackUsing == "RIGHT")
            {
                unvisiableNodeIDs.Add(leftRackID);
                editor.DESIGNER.VisibleNodes(unvisiableNodeIDs, false);
            }
        }
        /// <summary>
        /// Draws one custom block as a grid of width by hight boxes in the block's color. Side
        /// "Both" or "Left" adds a box at +aisleWidth under leftRackID; "Both" or "Right" adds one
        /// at -aisleWidth under rightRackID.
        /// </summary>
        public void GetStockerRackSizeUnit(ModelDesigner editor, uint leftRackID, uint rightRackID, string rackUsing, Color color, string side, Vector3 startPos, int hight, int width,
            float rackWidth, float rackDepth, float rackHeight, float rackAisle, Vector3 unitVector, Vector3 aisleWidth, double fixedAngle)
        {
            var boxUnit = SM.TempBoxGeometry;
            var rackMaterial = new MeshPhongMaterial { Color = RackColor, Opacity = .5f, Transparent = true };

            var offsetWidth = .1f;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < hight; y++)
                {
                    // Boxes step by the block's own depth along the rail and its own height
                    // upward, not by the default rack size.
                    var startBottomPos = startPos.Clone().Add(unitVector.Clone().MultiplyScalar(x * rackDepth));
                    startBottomPos.Add(new Vector3(0, 0, y * rackHeight));

                    if (side == "Both" || side == "Left")
                    {
                        var leftMesh = new Mesh(boxUnit, rackMaterial);
                        leftMesh.Scale = new Vector3(rackWidth - offsetWidth, rackDepth - offsetWidth, rackHeight - offsetWidth);
                        leftMesh.Name = "StockerRack";
                        var left = startBottomPos.Clone().Add(aisleWidth);
                        leftMesh.Rotation.Z = (float)fixedAngle;
                        leftMesh.Position.Set(left.X, left.Y, left.Z);
                        SM.SetInstanceMesh(leftMesh, leftRackID, color, editor.DESIGNER);
                    }
                    if (side == "Both" || side == "Right")
                    {
                        var rightMesh = new Mesh(boxUnit, rackMaterial);
                        rightMesh.Scale = new Vector3(rackWidth - offsetWidth, rackDepth - offsetWidth, rackHeight - offsetWidth);
                        rightMesh.Name = "StockerRack";
                        var right = startBottomPos.Clone().Sub(aisleWidth);
                        rightMesh.Rotation.Z = (float)fixedAngle;
                        rightMesh.Position.Set(right.X, right.Y, right.Z);
                        SM.SetInstanceMesh(rightMesh, rightRackID, color, editor.DESIGNER);
                    }
                }
            }
        }

        /// <summary>
        /// For each selected RefStocker, removes the old rack instances and redraws racks anchored
        /// at the station nearest the rail start. Height edits then rebuild the crane. Any other
        /// edit moves, removes or adds stations to match the slot count and may lengthen the rail.
        /// The selection display is refreshed at the end.
        /// </summary>
        public override void ChangeParameter(ModelDesigner editor, string parameter, object value, List<uint> simIDs)
        {
            foreach (var simID in simIDs)
            {
                var stocker = editor.NodeReferenceByID[simID] as RefStocker;
                if (stocker != null)
                {
                    var heightCount = stocker.RackHeight;
                    var widthCount = stocker.RackWidth;
                    var rackWidth = (float)stocker.RackSizeWidth / 100f;
                    var rackDepth = (float)stocker.RackSizeDepth / 100f;
                    var rackHeight = (float)stocker.RackSizeHeight / 100f;
                    var rackAisleWidth = (float)stocker.RackAisleWidth / 100f;
                    var rackSizeSetting = stocker.RackSize;

                    // Nothing is rebuilt unless both rack references exist and are RefStockerRack.
                    var leftRack = editor.NodeReferenceByID[stocker.LeftRackId] as RefStockerRack;
                    if (leftRack != null)
                    {
                        var rightRack = editor.NodeReferenceByID[stocker.RightRackId] as RefStockerRack;
                        if (rightRack != null)
                        {

                            // Old rack instances are removed before regenerating; otherwise the
                            // new boxes would be added on top. The rack IDs are added back to the
                            // group below.
                            editor.DESIGNER.RemoveInstance((int)stocker.ID, leftRack.ID);
                            editor.DESIGNER.RemoveInstance((int)stocker.ID, rightRack.ID);

                            // 바꾸면 , rail에 대한 위치 바꿔줌.

                            // crane도 동일하게

                            var railParam = stocker.CoupledModels
                                .Find(x => x is RefStockerRail);
                            if (railParam != null)
                            {
                                var rail = railParam as RefStockerRail;
                                if (rail != null)
                                {
                                    // Rail endpoints are converted from stored hundredths to scene
                                    // units.
                                    var startPos = new Vector3((float)rail.StartPoint.Position.X / 100f, (float)rail.StartPoint.Position.Y / 100f, (float)rail.StartPoint.Position.Z / 100f);
                                    var EndPos = new Vector3((float)rail.EndPoint.Position.X / 100f, (float)rail.EndPoint.Position.Y / 100f, (float)rail.EndPoint.Position.Z / 100f);

                                    // Finds the station with rack IDs closest to the rail start.
                                    // That station becomes the anchor for racks and station
                                    // spacing. First() requires at least one station; closePos
                                    // stays at (0,0,0) if no station has a RackIDText.
                                    var destance = double.MaxValue;
                                    var closePos = new Vector3();
                                    var startStationObj = rail.StationList.First();
                                    foreach (var station in rail.StationList)
                                    {
                                        if (station.RackIDText != string.Empty)
                                        {
                                            var stationPos = new Vector3((float)station.Position.X / 100f, (float)station.Position.Y / 100f, (float)station.Position.Z / 100f);
                                            var dis = Math.Sqrt(Math.Pow(stationPos.X - startPos.X, 2) + Math.Pow(stationPos.Y - startPos.Y, 2) + Math.Pow(stationPos.Z - startPos.Z, 2));
                                            if (dis < destance)
                                            {
                                                destance = dis;
                                                closePos = stationPos;
                                                startStationObj = station;
                                            }
                                        }
                                    }
                                    var unitVec = GetDirection(startPos, EndPos);
                                    editor.DESIGNER._GroupByChildID[stocker.ID].Add(leftRack.ID);
                                    editor.DESIGNER._GroupByChildID[stocker.ID].Add(rightRack.ID);

                                    // Racks are anchored at the nearest station's position here,
                                    // while Load anchors them at the midpoint of the two rack
                                    // references.
                                    GetStockerRackUnit(editor, leftRack.ID, rightRack.ID, stocker.RackUsing.ToString(),
                                        closePos, heightCount, widthCount, rackWidth, rackDepth, rackHeight,
                                        rackAisleWidth, unitVec, rackSizeSetting);

                                    // Any parameter name containing "RackHeight" or
                                    // "RackSizeHeight" takes the crane branch. Every other
                                    // parameter updates stations and the rail end.
                                    if (!parameter.Contains("RackHeight") &&
                                        !parameter.Contains("RackSizeHeight"))
                                    {
                                        var movedFrom = new Dictionary<uint, List<(string type, object value)>>();
                                        var movedTo = new Dictionary<uint, Vector3>();
                                        // exPos starts at the anchor station and moves one rack
                                        // depth for each station kept.
                                        var exPos = startStationObj.Position / 100f;
                                        var currentW = 0;

                                        var willRemove = new List<NodeReference>();
                                        // A snapshot of the list is iterated, so removing stations
                                        // from rail.StationList inside the loop does not disturb
                                        // the enumeration.
                                        foreach (var station in rail.StationList.Where(x => x != null).ToList())
                                        {
                                            // currentW counts stations with racks, the anchor
                                            // included. Stations with an empty RackIDText are
                                            // neither counted nor moved. For example, with
                                            // widthCount 3 and stations anchor, A, B, C in that
                                            // order, A and B move one and two depths past the
                                            // anchor and C is removed.
                                            currentW++;
                                            if (startStationObj.ID != station.ID)
                                            {
                                                if (station.RackIDText == string.Empty)
                                                {
                                                    currentW--;
                                                    continue;
                                                }
                                                if (widthCount >= currentW)
                                                {
                                                    exPos.Add(unitVec.Clone().MultiplyScalar(rackDepth));
                                                    // The scene mesh and the stored position are both
                                                    // updated; the stored value is exPos times 100.
                                                    editor.DESIGNER.ChangePos(station.ID, exPos);
                                                    station.Position = new Vector3(exPos.X * 100f, exPos.Y * 100f, exPos.Z * 100f);
                                                    // Every link touching a moved station gets a
                                                    // MoveLink command keyed by link ID, so the designer
                                                    // can redraw those links. Incoming and outgoing
                                                    // links both go into movedFrom.
                                                    foreach (var fromLink in station.FromLinked)
                                                    {
                                                        var key = (fromLink.FromNode.ID, fromLink.ToNode.ID);
                                                        var command = ("MoveLink", (object)key);
                                                        if (!movedFrom.ContainsKey(fromLink.ID))
                                                        {
                                                            movedFrom[fromLink.ID] = new List<(string, object)>();
                                                        }
                                                        movedFrom[fromLink.ID].Add(command);
                                                    }

                                                    foreach (var toLink in station.ToLinked)
                                                    {
                                                        var key = (toLink.FromNode.ID, toLink.ToNode.ID);
                                                        var command = ("MoveLink", (object)key);
                                                        if (!movedFrom.ContainsKey(toLink.ID))
                                                        {
                                                            movedFrom[toLink.ID] = new List<(string, object)>();
                                                        }
                                                        movedFrom[toLink.ID].Add(command);
                                                    }
                                                    continue;
                                                }
                                                else
                                                {
                                                    rail.StationList.Remove(station);
                                                    willRemove.Add(station);
                                                }

                                            }
                                        }

                                        // Stations beyond the slot count were already taken out of
                                        // StationList above; this removes their nodes from the
                                        // designer.
                                        if (willRemove.Count > 0)
                                        {
                                            MultipleRemove(editor, willRemove);
                                        }
                                        // Missing stations are appended after the last kept one,
                                        // one rack depth apart. The count compares against
                                        // StationList.Count, which includes stations without rack
                                        // IDs.
                                        if (widthCount > rail.StationList.Count)
                                        {

                                            var addStationCount = (widthCount - rail.StationList.Count);
                                            var shapes = new Dictionary<Object3D, NodeReference>();


                                            // ParentID is set so new stations join this stocker's
                                            // group.
                                            ParentID = (int)stocker.ID;
                                            for (int i = 0; i < addStationCount; i++)
                                            {
                                                var stationPlacementParameter = new RefStockerRailStation();
                                                var stationMesh = GetStationUnit();
                                                stationMesh.Scale = new Vector3(2, .5f, 2);
                                                exPos.Add(unitVec.Clone().MultiplyScalar(rackDepth));
                                                stationMesh.Position = exPos.Clone();
                                                stationMesh.Rotation.X = (float)MathExtension.PI / 2;
                                                stationPlacementParameter.Line = rail;
                                                stationPlacementParameter.Lineid = rail.ID;
                                                stationPlacementParameter.RackIDText = leftRack.ID + "," + rightRack.ID;
                                                rail.StationList.Add(stationPlacementParameter);
                                                editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(stationPlacementParameter.ID);
                                                shapes.Add(stationMesh, stationPlacementParameter);

                                                SM.SetInstanceMesh(stationMesh, stationPlacementParameter.ID, StationColor, editor.DESIGNER);
                                            }
                                            CreatesComplete(editor, shapes);
                                        }
                                        // The rail end must reach two rack depths past the last
                                        // station. For example, with the anchor at y = 3,
                                        // rackDepth 10 and widthCount 3, the last station is at 23
                                        // and exPos becomes 43.
                                        exPos.Add(unitVec.Clone().MultiplyScalar(rackDepth * 2));

                                        var nodePosition = new Vector3(exPos.X * 100f, exPos.Y * 100f, exPos.Z * 100f);
                                        var lpos = rail.StartPoint.Position;
                                        var epos = rail.EndPoint.Position;

                                        // Both distances use stored hundredths. The end point only
                                        // moves outward, so the rail is never shortened here.
                                        var linkDistance = Math.Sqrt(Math.Pow(nodePosition.X - lpos.X, 2) + Math.Pow(nodePosition.Y - lpos.Y, 2) + Math.Pow(nodePosition.Z - lpos.Z, 2));
                                        var maxLinkDis = Math.Sqrt(Math.Pow(epos.X - lpos.X, 2) + Math.Pow(epos.Y - lpos.Y, 2) + Math.Pow(epos.Z - lpos.Z, 2));
                                        if (linkDistance > maxLinkDis)
                                        {
                                            rail.EndPoint.Position = nodePosition;
                                            var zeroVec = new Vector3(0, 0, 0);
                                            // Moving the end point by a zero vector lets the move
                                            // logic update its linked nodes and collect their new
                                            // positions and link commands.
                                            rail.EndPoint.Move(editor.NodeReferenceByID, zeroVec, movedTo, movedFrom, false);
                                            if (movedTo.Count > 0)
                                            {
                                                editor.DESIGNER.SetPositionReturn(movedTo);
                                            }
                                        }
                                        if (movedFrom.Count > 0)
                                        {
                                            editor.DESIGNER.SendReturnData(movedFrom);
                                        }
                                    }
                                    else
                                    {
                                        // UnitVector must be set before building the crane,
                                        // because GetStockerCraneUnit reads it to orient the
                                        // parts.
                                        UnitVector = unitVec;
                                        var craneMeshes = GetStockerCraneUnit(rackHeight * heightCount);
                                        var craneRail = stocker.CoupledModels
                                            .Find(x => x is RefStockerCrane);
                                        if (craneRail != null)
                                        {
                                            var cranePos = new Vector3((float)craneRail.Position.X / 100f, (float)craneRail.Position.Y / 100f, (float)craneRail.Position.Z / 100f);
                                            // The old crane instance is removed and the crane ID
                                            // re-added to the group before the new parts are
                                            // instanced.
                                            editor.DESIGNER.RemoveInstance((int)stocker.ID, craneRail.ID);

                                            var cMesh = default(Mesh);
                                            editor.DESIGNER._GroupByChildID[stocker.ID].Add(craneRail.ID);

                                            // Each new part is shifted by the crane's stored
                                            // position in scene units. Its Spacing offset is
                                            // already included in that position.
                                            foreach (var mesh in craneMeshes)
                                            {
                                                if (mesh.Name == "StockerCrane")
                                                {
                                                    cMesh = mesh;
                                                    mesh.Position += cranePos;

                                                    SM.SetInstanceMesh(cMesh, craneRail.ID, CraneColor, editor.DESIGNER);
                                                }
                                                else
                                                {
                                                    mesh.Position += cranePos;
                                                    SM.SetInstanceMesh(mesh, craneRail.ID, CraneColor, editor.DESIGNER);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Selection lines are regenerated and the edited stockers reselected so the view
            // reflects the rebuilt meshes.
            editor.DESIGNER.selectionHelper.GenSelLineBySelBox();
            editor.DESIGNER.AddViewportSelect(simIDs, true);
        }
    }
}

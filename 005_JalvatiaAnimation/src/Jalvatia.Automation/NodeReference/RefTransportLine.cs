using Simulation.Engine;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Jalvatia.Model.User;
using System.ComponentModel;
using Logger;

namespace Jalvatia.Animation
{
    /// <summary>
    /// Node reference whose Core is a TransportLine (which also acts as an ICurvedLine);
    /// StartStation and EndStation are the RefTransportPoint ends, and the line registers itself in
    /// the start's OutLines and the end's InLines.
    /// </summary>
    [Serializable]
    public class RefTransportLine : NodeReference
    {
        /// <summary>
        /// Polled for Keys.S during insertion; the high bit (0x8000) of the result is set while the
        /// key is held down, which forces a straight line.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetAsyncKeyState(Keys vKey);

        public static bool IsInserted = false;
        /// <summary>
        /// Vehicle references drawn on this line; ModifyConveyor re-places each one from its core's
        /// position and moves it into the rebuilt reference.
        /// </summary>
        private List<RefVehicle> _refVehicles;
        /// <summary>
        /// Lazy cache for UsableSimNodeTypes, filled on first read and shared by all instances.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        private static List<string> _usableSimNodeTypes;
        /// <summary>
        /// Hides the base member with a list computed once from UsableBaseSimNodeType and
        /// InterfaceConstraints.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        new public static List<string> UsableSimNodeTypes
        {
            get
            {
                if (_usableSimNodeTypes == null)
                {
                    // Runs on first read, after static initialisers have run, so
                    // UsableBaseSimNodeType (declared further down) is already set here.
                    _usableSimNodeTypes = BaseUtill.GetUsableSimNodeTypes(UsableBaseSimNodeType, InterfaceConstraints);
                }
                return _usableSimNodeTypes;
            }
        }
        /// <summary>
        /// Kept in step by the StartStation setter and used to look the station up in
        /// NodeReferenceByID when computing the incoming angle; AddRoutePoint creates a new station
        /// when the ID is not found there.
        /// </summary>
        [Storable]
        public uint StartStationID { get; set; }
        [Storable]
        public uint EndStationID { get; set; }
        private RefTransportPoint _startPoint;
        private RefTransportPoint _endPoint;
        /// <summary>
        /// Simulated time of the last recolour in MoveTo; recolouring waits until at least 1.5
        /// simulated seconds have passed since this value.
        /// </summary>
        private Time lastExecutionTime;
        private static string _blockName = typeof(RefTransportLine).Name;

        public override int SaveLevel => 0;
        /// <summary>
        /// Falls back to Point3D.Origin while no start station is attached, so the property grid
        /// can read it on a half-built line.
        /// </summary>
        [Category("노드 정보")]
        [Description("Rail Start 지점")]
        public Point3D RailStartPoint
        {
            get 
            {
                if (this.StartStation != null)
                    return this.StartStation.CurrentPoint;
                return Point3D.Origin;
            }
        }
        [Category("노드 정보")]
        [Description("Rail End 지점")]
        public Point3D RailEndPoint
        {
            get
            {
                if (this.EndStation != null)
                    return this.EndStation.CurrentPoint;
                return Point3D.Origin;
            }
        }
        /// <summary>
        /// Exposes the same list object as _refVehicles, so adding to the returned list changes
        /// this line's vehicles.
        /// </summary>
        public List<RefVehicle> Vehicles
        {
            get { return this._refVehicles; }
            set { this._refVehicles = value; }
        }

        /// <summary>
        /// Holds the line length rounded to an int: CreateObject stores the arc or straight length
        /// here and ModifyConveyor stores the recomputed length.
        /// </summary>
        private int width;
        [Category("노드 정보")]
        [Description("Rail의 길이")]
        public int Width
        {
            get { return width; }
            set
            {
                width = value; 
                
            }
        }
        /// <summary>
        /// The value must not be null, because the setter copies its ID into StartStationID;
        /// EndStation follows the same rule.
        /// </summary>
        public RefTransportPoint StartStation
        {
            get { return _startPoint; }
            set { _startPoint = value; StartStationID = _startPoint.ID;}
        }

        public RefTransportPoint EndStation
        {
            get { return _endPoint; }
            set { _endPoint = value; EndStationID = _endPoint.ID;}
        }
        public List<RefLineComponent> LineComponents
        {
            get { return this._refLineComponents; }
            set { _refLineComponents = value;}
        }
        public RefTransportLine(string blockName)
            : base(blockName)
        {
            this._refLineComponents = new List<RefLineComponent>();
            this._refVehicles = new List<RefVehicle>();
        }
        /// <summary>
        /// Wraps an existing simulation object; if simObj is not a SimNode the as-cast leaves Core
        /// null.
        /// </summary>
        public RefTransportLine(string blockName, SimObj simObj)
            : base(blockName)
        {
            this.Core = simObj as SimNode;
            this._refLineComponents = new List<RefLineComponent>();
            this._refVehicles = new List<RefVehicle>();
        }

        private List<RefLineComponent> _refLineComponents;
        /// <summary>
        /// Last incoming-line angle, in degrees, written by UpdateCurvedLine.
        /// </summary>
        [Storable(false)]
        public double _angle;
        /// <summary>
        /// Start of the line being drawn: the click point on the first click, replaced by a
        /// station's position when one is attached.
        /// </summary>
        public Point3D _start;

        /// <summary>
        /// Two-click insertion state: true until Insert_MouseUp handles the first click, then false
        /// while the end is chosen.
        /// </summary>
        [Storable(false)]
        public bool _isFirstClick = true;
        /// <summary>
        /// Preview block and its reference for the line under construction; each preview rebuild
        /// removes the old block, and the second click removes both.
        /// </summary>
        protected Block CreatedLineBlock;
        protected BlockReference CreatedLineReference;
        /// <summary>
        /// While true, Move_MouseUp only updates the animation position and does not re-decide
        /// straight or curved or rebuild the mesh.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        public bool IsFirstMove = true;
        [Browsable(false)]
        [Storable(false)]
        public static string[] UsableBaseSimNodeType = new string[] { typeof(TransportLine).Name };
        
        /// <summary>
        /// Name of the per-segment part registered by CreateBlock; ConstructInnerBlockReference
        /// builds its name from the runtime type, so a subclass needs its own block registered as
        /// "&lt;TypeName&gt;_INNER".
        /// </summary>
        protected static string InnerBlockName = typeof(RefTransportLine).Name + "_INNER";
        [Browsable(false)]
        [Storable(false)]
        protected static string ArrowBlockName = "RefLineArrow";
        /// <summary>
        /// Offset in model units from the line's midpoint to each arrow: the forward arrow sits
        /// this far ahead and the backward arrow this far behind.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        protected static double ArrowInterval = 250;
        /// <summary>
        /// Scratch curve parameters used before a curved core exists; null means the line is drawn
        /// straight, and when set it is read in preference to the core's curve values.
        /// </summary>
        protected CurvedLineSpec CurvedLineSpec;

        /// <summary>
        /// Registers the blocks every line reference uses: the leg and inner parts loaded from OBJ
        /// files in the 3D folder, and the arrow triangle; it must run before any reference to
        /// these block names is drawn.
        /// </summary>
        public static void CreateBlock(JalvatiaBaseModel model, params object[] objects)
        {
            string sourceFile = Path.Combine(UtillFunction.Get3DFolderPath(), "StraightConveyor_Leg.obj");
            string sourceFileInner = Path.Combine(UtillFunction.Get3DFolderPath(), "StraightConveyor_Inner.obj");
            AnimationModelManager.CreatePart(
                _blockName, 
                sourceFile, 
                model, 30, new Point3D(0, 0, 0), 255, Color.DodgerBlue);
            AnimationModelManager.CreatePart(
                InnerBlockName, 
                sourceFileInner, 
                model, 30, new Point3D(0, 0, 0), 255, Color.DodgerBlue);

            // Triangle 300 wide and 400 long pointing along +Y from the block origin, so rotating
            // it by a heading angle points it along the line; byParent colouring lets the owning
            // reference set its colour.
            Entities.Triangle arrow = new Entities.Triangle(
                new Point3D(-150, -200, 0), new Point3D(150, -200, 0), new Point3D(0, 200, 0));
            arrow.Color = Color.Red;
            arrow.ColorMethod = colorMethodType.byParent;
            Block arrowBlock = new Block(ArrowBlockName);
            arrowBlock.Entities.Add(arrow);
            model.Blocks.Add(arrowBlock);
        }

        /// <summary>
        /// A curved line is pinned to its stations, so during a drag both stations are added to the
        /// selection and move with it, keeping the arc's ends attached.
        /// </summary>
        public override void Move_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            var tl = this._core as TransportLine;
            if (tl.IsCurve)
            {
                if (!model.SelectedNodeReferences.Contains(this.StartStation))
                {
                    model.SelectedNodeReferences.Add(this.StartStation);
                    this.StartStation.Selected = true;
                }
                if (!model.SelectedNodeReferences.Contains(this.EndStation))
                {
                    model.SelectedNodeReferences.Add(this.EndStation);
                    this.EndStation.Selected = true;
                }
            }

            // Called after the stations are selected, so the base move sees them in the selection.
            base.Move_MouseMove(model, moveTo, moveFrom);
        }


        /// <summary>
        /// Finishes a drag: updates the core's animation position, then, unless IsFirstMove is set,
        /// re-decides straight or curved for the new station positions and rebuilds the mesh
        /// through ModifyConveyor.
        /// </summary>
        public override void Move_MouseUp(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            base.Move_MouseUp(model, moveTo, moveFrom);

            // Uses the position left by the base handler, before any reshape below.
            this.Core.UpdateAnimationPos();

            if (!this.IsFirstMove)
            {
                // Recomputes the core's own arc from the current station positions before the
                // angle test below.
                UpdateCurvedLine(model
                    , this.Core as TransportLine
                    , this.StartStation.CurrentPoint
                    , this.EndStation.CurrentPoint
                    , StartStationID);
                // Brings the incoming angle into [0, 360): for example -400 becomes -40 and then
                // 320, and 720 becomes 360 and then 0.
                double startAngle = this.GetInLineAngle(model, this.StartStationID);
                while (startAngle < -360)
                {
                    startAngle += 360;
                }
                while (startAngle > 360)
                {
                    startAngle -= 360;
                }

                if (startAngle < 0)
                {
                    startAngle = 360 + startAngle;
                }

                if (startAngle == 360)
                {
                    startAngle = 0;
                }

                // Heading of the chord from start to end measured from +Y, in the same convention
                // as GetInLineAngle's straight case.
                var absoluteAngle2 = PVector2.AbsoluteAngleDegree(
                    PVector2.UnitY, new PVector2(this.EndStation.CurrentPoint.X - this.StartStation.CurrentPoint.X, this.EndStation.CurrentPoint.Y - this.StartStation.CurrentPoint.Y));

                // 기본 각도와 15도 미만으로 틀어지면 직선으로 전환한다.
                if (Math.Abs(startAngle - absoluteAngle2) % 360 < 15
                    || this.StartStation == null || this.StartStation.InLines.Count == 0) 
                {
                    (this._core as TransportLine).IsCurve = false;
                    // Dropping the spec makes GetDynamicLineMesh fall back to the straight branch.
                    this.CurvedLineSpec = null;
                }
                else
                {
                    (this._core as TransportLine).IsCurve = true;
                    this.CurvedLineSpec = new CurvedLineSpec();
                    UpdateCurvedLine(
                        model
                        , this.CurvedLineSpec
                        , this.StartStation.CurrentPoint
                        , this.EndStation.CurrentPoint
                        , StartStationID);
                }

                // Rebuilds the reference with the new shape; it removes this object from the model
                // and adds a replacement.
                ModifyConveyor(model);
            }

            // Lets each attached component update its links to the moved line.
            foreach (var item in this.LineComponents)
            {
                item.MoveLink(model);
            }
        }



        /// <summary>
        /// Live preview while placing: before the first click the base handler moves the placement
        /// cursor; after it, the preview from _start to the cursor is rebuilt on each move, and any
        /// exception is logged instead of raised.
        /// </summary>
        public override void Insert_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                // No start point has been fixed yet.
                if (_isFirstClick == true)
                {
                    base.Insert_MouseMove(model, moveTo, moveFrom);
                }
                else
                {
                    // A snapped start station overrides the clicked point so the preview starts
                    // exactly at the station.
                    if (StartStation != null) _start = StartStation.CurrentPoint;

                    if (_start.Equals(moveTo)) return;

                    var vectorToMakeLine = new Vector3D(
                        moveTo.X - _start.X
                        , moveTo.Y - _start.Y
                        , moveTo.Z - _start.Z);
                    // A cursor sitting on the start gives a zero-length direction, which cannot be
                    // normalised, so no preview is drawn.
                    if (vectorToMakeLine.Length < 1e-06) return;
                    vectorToMakeLine.Normalize();

                    if (!_isFirstClick && this.StartStation != null && StartStation.InLines.Count > 0)
                    {
                        var inLine = this.StartStation.InLines.First();
                        var vectorToInLine = new Vector3D(
                            inLine.EndStation.CurrentPoint.X - inLine.StartStation.CurrentPoint.X
                            , inLine.EndStation.CurrentPoint.Y - inLine.StartStation.CurrentPoint.Y
                            , inLine.EndStation.CurrentPoint.Z - inLine.StartStation.CurrentPoint.Z);
                        if (vectorToInLine.Length < 1e-06) return;
                        vectorToInLine.Normalize();

                        var dot = Vector3D.Dot(vectorToInLine, vectorToMakeLine);
                    }
                    // Same normalisation into [0, 360) as in Move_MouseUp, so the 15-degree
                    // comparison uses matching ranges.
                    var startAngle = this.GetInLineAngle(model, this.StartStationID);
                    while (startAngle < -360)
                    {
                        startAngle += 360;
                    }
                    while (startAngle > 360)
                    {
                        startAngle -= 360;
                    }
                    if (startAngle < 0)
                    {
                        startAngle = 360 + startAngle;
                    }
                    if (startAngle == 360)
                    {
                        startAngle = 0;
                    }

                    var absoluteAngle2 = PVector2.AbsoluteAngleDegree(
                        PVector2.UnitY, new PVector2(moveTo.X - _start.X, moveTo.Y - _start.Y));

                    // The preview block is named "InnerConv" each time, so the previous one is
                    // removed before the new one is added.
                    if (CreatedLineBlock != null)
                    {
                        if (model.Blocks.Contains(this.CreatedLineBlock))
                        {
                            model.Blocks.Remove(this.CreatedLineBlock);
                        }
                    }

                    // Holding S while moving forces a straight preview even where a curve would
                    // fit.
                    var controlKeyPressed = (GetAsyncKeyState(Keys.S) & 0x8000) != 0;
                    var innerBlockID = "InnerConv";
                    // Straight when the chord deviates less than 15 degrees from the incoming
                    // heading (e.g. incoming 90 and chord 100 gives 10), when there is no start
                    // station or incoming line, when S is held, or when no arc tangent to the
                    // incoming heading reaches the cursor; isPossibleCurved leaves a fresh
                    // CurvedLineSpec behind, which the straight branch then clears.
                    if (Math.Abs(startAngle - absoluteAngle2) % 360 < 15 
                        || this.StartStation == null || this.StartStation.InLines.Count == 0 || controlKeyPressed == true
                        || isPossibleCurved(model, _start, moveTo) == false)
                    {                        
                        innerBlockID = "InnerConv";
                        this.CurvedLineSpec = null;
                        // straight line;
                        this.CreatedLineBlock = this.GetDynamicLineMesh(innerBlockID, _start, moveTo, true);
                        // GetDynamicLineMesh returns null after logging an exception; the preview
                        // is then skipped for this move.
                        if (this.CreatedLineBlock == null) return;
                        model.Blocks.Add(CreatedLineBlock);
                        // The block's entities are shifted by minus the midpoint, so the reference
                        // is placed at the midpoint to put them back in world position.
                        var createPoint = (_start + moveTo) / 2.0;
                        this.CreatedLineReference = new BlockReference(
                            createPoint.X, createPoint.Y, createPoint.Z, innerBlockID, 0);
                        // Alpha 100 on the line block's first entity colour makes the preview
                        // translucent, and the inner references inherit it through byParent
                        // colouring.
                        model.Entities.Add(this.CreatedLineReference
                            , Color.FromArgb(100, model.Blocks[BlockName].Entities[0].Color));
                    }
                    else
                    {
                        innerBlockID = "InnerConv";
                        // Curved preview: the spec is refreshed for the current cursor, and
                        // GetDynamicLineMesh picks it up because it is non-null.
                        this.CurvedLineSpec = new CurvedLineSpec();
                        UpdateCurvedLine(
                            model
                            , this.CurvedLineSpec
                            , _start
                            , moveTo
                            , StartStationID
                            );

                        // curve line;
                        var origin = new PVector3(
                            _start.X + this.CurvedLineSpec.Origin.X
                            , _start.Y + this.CurvedLineSpec.Origin.Y
                            , _start.Z);

                        var centerPoint = new Point3D(origin.X, origin.Y, origin.Z);
                        var relativePos1 = new Vector3D(centerPoint, _start);
                        var relativePos2 = new Vector3D(centerPoint, moveTo);
                        var normalVector = Vector3D.Cross(relativePos1, relativePos2);

                        // Same call as the straight branch; the curve comes from CurvedLineSpec,
                        // not from a different argument.
                        this.CreatedLineBlock = this.GetDynamicLineMesh(innerBlockID, _start, moveTo, true);

                        if (this.CreatedLineBlock == null) return;
                        model.Blocks.Add(CreatedLineBlock);
                        var createPoint = (_start + moveTo) / 2.0;
                        this.CreatedLineReference = new BlockReference(
                            createPoint.X, createPoint.Y, createPoint.Z, innerBlockID, 0);
                        model.Entities.Add(this.CreatedLineReference
                            , Color.FromArgb(100, model.Blocks[BlockName].Entities[0].Color));
                    }

                    // Regenerates entities and repaints so the replaced preview shows at once.
                    model.Entities.Regen();
                    model.Invalidate();
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }

        }

        /// <summary>
        /// Tests whether an arc tangent to the incoming heading at start ends at end: it refreshes
        /// CurvedLineSpec (left set afterwards, a side effect callers rely on), rebuilds the arc
        /// and compares its end point; callers pass _start as start.
        /// </summary>
        public bool isPossibleCurved(JalvatiaBaseModel model, Point3D start, Point3D end)
        {
            this.CurvedLineSpec = new CurvedLineSpec();
            UpdateCurvedLine(model
                , this.CurvedLineSpec
                , this._start
                , end
                , StartStationID);

            ICurvedLine ctl;
            if (this.CurvedLineSpec != null)
            {
                ctl = this.CurvedLineSpec;
            }
            else
            {
                ctl = (this.Core as ICurvedLine);
            }
            var origin = new PVector3(
                            start.X + ctl.Origin.X
                            , start.Y + ctl.Origin.Y
                            , start.Z);

            var centerPoint = new Point3D(origin.X, origin.Y, origin.Z);
            var startDegree = ctl.StartDegree;
            PVector3 rotatedV = new PVector3(0, 1, 0);
            rotatedV.RotateByDegree(startDegree, PVector3.Coordinate.Z);
            var startAngle = startDegree * Math.PI / 180;
            var startUpV = new Vector3D(rotatedV.X, rotatedV.Y, rotatedV.Z);
            startUpV.Normalize();
            
            // Eyeshot arc in the XY plane around the centre (start plus the spec's Origin offset),
            // sweeping from StartDegree to StartDegree + ArcDegree converted to radians; a
            // negative sweep is turned half a turn about the centre.
            Arc arc = new Arc(new Plane(start, new Vector3D(0, 0, 1)), centerPoint, ctl.Radius, startAngle, startAngle + ctl.ArcDegree * Math.PI / 180);
            if(ctl.ArcDegree < 0)
                arc.Rotate(Math.PI, Vector3D.AxisZ, centerPoint);

            // Each coordinate difference is rounded before the test, so gaps up to about 1.5 units
            // pass: 1.4 rounds to 1 and passes, 1.6 rounds to 2 and fails.
            if (Math.Round(Math.Abs(arc.EndPoint.X - end.X)) > 1
                || Math.Round(Math.Abs(arc.EndPoint.Y - end.Y)) > 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        

        /// <summary>
        /// Builds the inner-part reference from the runtime type name, so subclasses draw their own
        /// inner block.
        /// </summary>
        protected BlockReference ConstructInnerBlockReference(double x, double y, double z, double radian)
        {
            return new BlockReference(x, y, z, this.GetType().Name.ToString() + "_INNER", radian);
        }
        /// <summary>
        /// Handles both clicks of insertion and returns true when the click is accepted;
        /// returnValues collects every node reference created (new stations, split lines, this
        /// line's result), while the first click alone creates nothing unless it splits a line.
        /// </summary>
        public override bool Insert_MouseUp(JalvatiaBaseModel model, Point3D moveTo, out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();

            try
            {
                // Hit-tests the node reference under the mouse, used for snapping the start or
                // end.
                var checkInsideNodeRef = model.GetNodeRefrenceByPoint();

                var MatchingObjType = this.MatchingObjType;
                var nodeRefTypeName = checkInsideNodeRef?.Core.GetType().Name;

                // First click: fix _start and, when a placement preview exists, try to snap it.
                if (this._isFirstClick)
                {
                    this._start = moveTo;

                    // Cleared before the checks below, so it stays cleared even when one of them
                    // returns false.
                    this._isFirstClick = false;

                    // Snapping is only tried when the placement preview entities are present; they
                    // are cleared here in both this object and the model.
                    if (this.TempEntities != null && this.TempEntities.Count > 0)
                    {
                        this.TempEntities.Clear();
                        model.TempEntities.Clear();

                        // Starting on a station: the line starts at that station, which must be on
                        // the selected floor and whose rounded Z must equal the rounded floor
                        // height plus this line's Height.
                        if (checkInsideNodeRef != null 
                            && checkInsideNodeRef is RefTransportPoint)
                        {
                            this.StartStation = checkInsideNodeRef as RefTransportPoint;
                            this._start = new Point3D(this.StartStation.CurrentPoint.X, this.StartStation.CurrentPoint.Y, 0);
                            // The core of a snapped station is expected to be a TransportPoint
                            // with a Floor.
                            if ((this.StartStation.Core as TransportPoint).Floor.ID != model.SelectedFloorID)
                            {
                                MessageBox.Show("Cannot connect a line to a point on a different floor.");
                                return false;
                            }
                            else if (Math.Round(this.StartStation.CurrentPoint.Z) != Math.Round(model.SelectedFloorHeight + this.Height))
                            {
                                MessageBox.Show("Cannot connect a line to points with different heights.");
                                return false;
                            }
                        }
                        else if (checkInsideNodeRef != null
                             && checkInsideNodeRef is RefTransportLine
                             && !(checkInsideNodeRef is RefCurvedTransportLine))
                        {
                            // Starting on a straight line (curved subclasses are excluded): near
                            // its end it chains from that end station, otherwise a same-type line
                            // is split at the click.
                            var target = checkInsideNodeRef as RefTransportLine;
                            // Within 150 units in X and Y and 10 in Z of the target's end station
                            // counts as clicking that end.
                            if (Math.Abs(target.EndStation.CurrentPoint.X - moveTo.X) < 150
							    && Math.Abs(target.EndStation.CurrentPoint.Y - moveTo.Y) < 150
							    && Math.Abs(target.EndStation.CurrentPoint.Z - moveTo.Z) < 10)
                            {
                                this.StartStation = target.EndStation;
                                this._start = new Point3D(this.StartStation.CurrentPoint.X, this.StartStation.CurrentPoint.Y, 0);
                                if ((this.StartStation.Core as TransportPoint).Floor.ID != model.SelectedFloorID)
                                {
                                    MessageBox.Show("Cannot connect a line to a point on a different floor.");
                                    return false;
                                }
                                else if (Math.Round(this.StartStation.CurrentPoint.Z) != Math.Round(model.SelectedFloorHeight + this.Height))
                                {
                                    MessageBox.Show("Cannot connect a line to points with different heights.");
                                    return false;
                                }
                            }
                            else if(target.GetType() == this.GetType() && MatchingObjType == nodeRefTypeName)
                            {
                                // Splitting needs the same reference type and MatchingObjType
                                // equal to the hovered core's type name; otherwise a message is
                                // shown and the click still counts as the start.
                                var targetCore = target.Core as TransportLine;
                                var startStation = target._startPoint;
                                var endStation = target._endPoint;

                                // Projects the click onto the target's infinite line through its
                                // start along its Direction; see FindClosestPointOnLine.
                                var ptOnTarget = FindClosestPointOnLine(targetCore.Direction.X, targetCore.Direction.Y, target._startPoint.CurrentPoint.X, target._startPoint.CurrentPoint.Y, _start.X, _start.Y);
                                _start.X = ptOnTarget.Item1;
                                _start.Y = ptOnTarget.Item2;

                                var frontSegment = Point3D.Distance(startStation.CurrentPoint, this._start);
                                var backSegment = Point3D.Distance(this._start, endStation.CurrentPoint);
                                // frontSegment, the straight distance from the target's start to
                                // the split point, tells ReconnectToSeparatedLine which items go
                                // to which half; true makes the new centre point this line's
                                // start.
                                SeparateLine(model, target, this._start, ref returnValues, frontSegment, true);
                            }
                            else
                            {
                                MessageBox.Show("Lines with different Node/Ref Types cannot be connected.");
                            }

                        }                        
                    }
                    return true;
                }

                // Second click: the preview block and entity are removed before the real line is
                // built.
                List<NodeReference> lst = new List<NodeReference>();
                if (model.Blocks.Contains(this.CreatedLineBlock))
                {
                    model.Blocks.Remove(this.CreatedLineBlock);
                }

                if (model.Entities.Contains(this.CreatedLineReference))
                {
                    model.Entities.Remove(this.CreatedLineReference);
                }

                // The end is hit-tested again, but only when the mouse location is not (0, 0).
                checkInsideNodeRef = null;
                if(model.MouseLocation.X != 0 ||model.MouseLocation.Y != 0)
                    checkInsideNodeRef = model.GetNodeRefrenceByPoint();

                Point3D endPosition = moveTo;
                // Ending on a station: the line ends exactly at it, with the same height rule as
                // the start; no floor check is made here.
                if (checkInsideNodeRef != null && checkInsideNodeRef is RefTransportPoint)
                {
                    this.EndStation = checkInsideNodeRef as RefTransportPoint;
                    endPosition = new Point3D(this.EndStation.CurrentPoint.X, this.EndStation.CurrentPoint.Y, this.EndStation.CurrentPoint.Z);
                    if (Math.Round(this.EndStation.CurrentPoint.Z) != Math.Round(model.SelectedFloorHeight + this.Height))
                    {
                        MessageBox.Show("Cannot connect a line to points with different heights.");
                        return false;
                    }
                }                
                else if (checkInsideNodeRef != null
                         && checkInsideNodeRef is RefTransportLine
                         && !(checkInsideNodeRef is RefCurvedTransportLine))
                {
                    // Ending on a straight line: a same-type line is split at the projected end
                    // point and the new centre point becomes this line's end.
                    var target = checkInsideNodeRef as RefTransportLine;
                    var targetCore = target.Core as TransportLine;
                    var startStation = target._startPoint;
                    var endStation = target._endPoint;
                    if(targetCore.Floor.ID != model.SelectedFloorID)
                    {
                        MessageBox.Show("Cannot connect to a different floor.");
                        return false;
                    }
                    else if (target.GetType() == this.GetType() && MatchingObjType == nodeRefTypeName)
                    {
                        var ptOnTarget = FindClosestPointOnLine(targetCore.Direction.X, targetCore.Direction.Y, target._startPoint.CurrentPoint.X, target._startPoint.CurrentPoint.Y, endPosition.X, endPosition.Y);
                        endPosition.X = ptOnTarget.Item1;
                        endPosition.Y = ptOnTarget.Item2;

                        var frontSegment = Point3D.Distance(startStation.CurrentPoint, endPosition);
                        var backSegment = Point3D.Distance(endPosition, endStation.CurrentPoint);
                        SeparateLine(model, target, endPosition, ref returnValues, frontSegment, false);
                    }
                    else
                    {
                        MessageBox.Show("Lines with different Node/Ref Types cannot be connected.");
                    }
                }

                // A start station's current position wins over the stored click point.
                if (this.StartStation != null)
                {
                    this._start = this.StartStation.CurrentPoint;
                }

                // Equal start and end would give a zero-length line and a zero chord for the angle
                // and arc maths.
                if(this._start == endPosition)
                {
                    MessageBox.Show("A line cannot be created with the same start and end points.");
                    return false;
                }

                // Here only the loops and the 360 case are applied, so an incoming angle of -30
                // stays -30 for the comparison below.
                var startAngle = this.GetInLineAngle(model, this.StartStationID);
                while (startAngle < -360)
                {
                    startAngle += 360;
                }
                while (startAngle > 360)
                {
                    startAngle -= 360;
                }
                if (startAngle == 360)
                {
                    startAngle = 0;
                }

                var absoluteAngle2 = PVector2.AbsoluteAngleDegree(
                    PVector2.UnitY, new PVector2(endPosition.X - _start.X, endPosition.Y - _start.Y));

                // Same S-key override as in the preview.
                var controlKeyPressed = (GetAsyncKeyState(Keys.S) & 0x8000) != 0;
                // A core is made only if none exists; after a split SeparateLine leaves _core
                // null, so this line gets its own. The straight/curved choice uses the same
                // 15-degree rule as the preview, without the isPossibleCurved test.
                if (this._core == null)
                {
                    if (controlKeyPressed == true ||
                        (Math.Abs(startAngle - absoluteAngle2) % 360 < 15
                        || this.StartStation == null
                        || (this.StartStation != null && this.StartStation.InLines.Count == 0)))
                    {
                        this._core = this.CreateMatchSimObj(MatchingObjType) as SimNode;
                        (this._core as Jalvatia.Model.Base.TransportLine).IsCurve = false;
                    }
                    else if (this.StartStation != null && this.StartStation.InLines.Count > 0)
                    {
                        this._core = this.CreateMatchSimObj(MatchingObjType) as SimNode;
                        (this._core as Jalvatia.Model.Base.TransportLine).IsCurve = true;
                    }
                }
                
                // A spec left non-null by the last preview means a curve was shown, so the core is
                // made curved and the spec recomputed for the final end position.
                if(!controlKeyPressed && this.CurvedLineSpec != null)
                {
                    (this._core as Jalvatia.Model.Base.TransportLine).IsCurve = true;

                    this.CurvedLineSpec = new CurvedLineSpec();
                    UpdateCurvedLine(
                        model
                        , this.CurvedLineSpec
                        , _start
                        , endPosition
                        , StartStationID);
                }

                lst = new List<NodeReference>();
                // The station IDs decide reuse: AddRoutePoint reuses stations found by ID and
                // creates new ones for the rest.
                CreateObject(
                    model
                    , _core as SimNode
                    , this._start
                    , endPosition
                    , this.StartStationID
                    , this.EndStationID
                    , out lst);

                returnValues.AddRange(lst);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 특수문자
        /// </summary>
        public static string RemoveMultipleChars(string str, char[] charsToRemove)
        {
            // Keeps every character not in charsToRemove, in order: "a-b_c" with { '-', '_' }
            // gives "abc".
            return new string(str.Where(c => !charsToRemove.Contains(c)).ToArray());
        }

        /// <summary>
        /// Splits refLine at endPosition: adds a new centre point, removes refLine from the model,
        /// rebuilds the front half on the old core and the back half on a new core, moves attached
        /// items across, and makes the centre point this line's start or end.
        /// </summary>
        protected void SeparateLine(JalvatiaBaseModel model, RefTransportLine refLine, Point3D endPosition
            , ref List<NodeReference> returnValues, double frontLineLength, bool isStartMid)
        {//가까운 점을 구해서 해당 지점에 점 생성, 점을 통하는 두 개의 라인 생성
            var targetCore = refLine.Core as TransportLine;
            var startStation = refLine._startPoint;
            var endStation = refLine._endPoint;

            // The new point takes its type from the split line's core, and is added to the model
            // before the CreateObject calls, which look stations up by ID.
            RefTransportPoint newCenterPoint = new RefTransportPoint(RefTransportPoint.BlockName);
            refLine.SetMatchObjectType4Point(ref newCenterPoint);
            newCenterPoint.Core = newCenterPoint.CreateMatchSimObj() as SimNode;
            newCenterPoint.LayerName = this.LayerName;
            newCenterPoint.CurrentPoint = endPosition;
            returnValues.Add(newCenterPoint);

            model.AddNodeReference(newCenterPoint);

            // refLine is removed from the node table, the entity list and the block table; its
            // core survives as the front half.
            model.RemoveNodeReference(refLine);
            model.Entities.Remove(refLine);
            model.Blocks.Remove(refLine.Name);

            // The old core now ends at the new point, so its start side stays the same.
            targetCore.ChangeEndPoint(newCenterPoint.Core as TransportPoint);
            // CreateObject's arrow and mesh code read this.Core and this._core, not its core
            // argument, so this.Core is set to the core being drawn before each call.
            this.Core = refLine.Core;
            List<NodeReference> newLine1 = new List<NodeReference>();
            CreateObject(model, refLine.Core, startStation.CurrentPoint, newCenterPoint.CurrentPoint
                , startStation.ID, newCenterPoint.ID, out newLine1);
            var tempNewLine1 = newLine1.First() as RefTransportLine;
            returnValues.AddRange(newLine1);

            // The old reference is detached from the far station before the back half registers
            // itself there.
            endStation.InLines.Remove(refLine);
            this.Core = this.CreateMatchSimObj() as SimNode;
            List<NodeReference> newLine2 = new List<NodeReference>();
            CreateObject(model, this.Core, newCenterPoint.CurrentPoint, endStation.CurrentPoint
                , newCenterPoint.ID, endStation.ID, out newLine2);
            var tempNewLine2 = newLine2.First() as RefTransportLine;
            returnValues.AddRange(newLine2);

            // Cleared so Insert_MouseUp creates a fresh core for the line being drawn.
            this._core = null;

            // Must run after both halves exist, since items are reconnected to them.
            this.ReconnectToSeparatedLine(model, refLine, tempNewLine1, tempNewLine2, frontLineLength);

            // isStartMid is true when the split came from the first click.
            if (isStartMid)
            {
                this.StartStation = newCenterPoint;
            }
            else
            {
                this.EndStation = newCenterPoint;
            }
        }
        /// <summary>
        /// Moves each vehicle (for guided lines), line station and sensor from the old line onto
        /// one half by its position: beyond frontLineLength it goes to the back half at position
        /// minus that length, otherwise to the front half at the same position.
        /// </summary>
        public void ReconnectToSeparatedLine(JalvatiaBaseModel model
           , RefTransportLine asisRefLine, RefTransportLine tobeFrontRefLine, RefTransportLine tobeBackRefLine
           , double frontLineLength)
        {
            var asisCore = asisRefLine.Core as TransportLine;
            // Only guided lines have vehicles to move.
            if (asisCore is GuidedLine)
            {
                var vehicles = (asisCore as GuidedLine).Vehicles.ToList();

                foreach (var item in vehicles)
                {
                    // With a front length of 3000, a vehicle at 4200 goes to the back half at
                    // 1200, and one at exactly 3000 stays on the front half at 3000.
                    if (item.Distance > frontLineLength)
                    {
                        var backDistance = item.Distance - frontLineLength;
                        var refVehicle = model.NodeReferenceByID[item.ID] as RefVehicle;
                        refVehicle.UnconnectToLine(asisRefLine, refVehicle);
                        refVehicle.ConnectToLine(tobeBackRefLine, refVehicle, backDistance);
                    }
                    else
                    {
                        var frontDistance = item.Distance;
                        var refVehicle = model.NodeReferenceByID[item.ID] as RefVehicle;
                        refVehicle.UnconnectToLine(asisRefLine, refVehicle);
                        refVehicle.ConnectToLine(tobeFrontRefLine, refVehicle, frontDistance);
                    }
                }
            }

            // Copied with ToList, so the loop runs over a snapshot while items are disconnected
            // from the old line.
            var lines = asisCore.LineStations.ToList();
            foreach (var item in lines)
            {
                if (item.Length > frontLineLength)
                {
                    var backDistance = item.Length - frontLineLength;
                    var refVehicle = model.NodeReferenceByID[item.ID] as RefLineStation;
                    refVehicle.UnconnectToLine(asisRefLine, refVehicle);
                    refVehicle.ConnectToLine(tobeBackRefLine, refVehicle, backDistance);
                }
                else
                {
                    var frontDistance = item.Length;
                    var refVehicle = model.NodeReferenceByID[item.ID] as RefLineStation;
                    refVehicle.UnconnectToLine(asisRefLine, refVehicle);
                    refVehicle.ConnectToLine(tobeFrontRefLine, refVehicle, frontDistance);
                }
            }

            var sensors = asisCore.Sensors.ToList();
            foreach (var item in sensors)
            {
                if (item.Length > frontLineLength)
                {
                    var backDistance = item.Length - frontLineLength;
                    var refSensor = model.NodeReferenceByID[item.ID] as RefSensor;
                    refSensor.UnconnectToLine(asisRefLine, refSensor);
                    refSensor.ConnectToLine(tobeBackRefLine, refSensor, backDistance);
                }
                else
                {
                    var frontDistance = item.Length;
                    var refSensor = model.NodeReferenceByID[item.ID] as RefSensor;
                    refSensor.UnconnectToLine(asisRefLine, refSensor);
                    refSensor.ConnectToLine(tobeFrontRefLine, refSensor, frontDistance);
                }
            }
        }
        /// <summary>
        /// Inverse of the separate step: items on the front line keep their positions on the
        /// combined line, and items on the back line are offset by the front line's Length.
        /// </summary>
        public void ReconnectToCombinedLine(JalvatiaBaseModel model
            , RefTransportLine asisFrontRefLine, RefTransportLine asisBackRefLine, RefTransportLine tobeRefLine)
        {
            var frontLine = asisFrontRefLine.Core as TransportLine;
            var backLine = asisBackRefLine.Core as TransportLine;
            // Offset for everything from the back line: with a front length of 2500, a back
            // vehicle at 400 ends up at 2900.
            var combinedLength = frontLine.Length;

            if (frontLine is GuidedLine)
            {
                var frontVehicles = (frontLine as GuidedLine).Vehicles.ToList();
                var backVehicles = (backLine as GuidedLine).Vehicles.ToList();

                foreach (var item in frontVehicles)
                {
                    var frontDistance = item.Distance;

                    var refVehicle = model.NodeReferenceByID[item.ID] as RefVehicle;
                    refVehicle.UnconnectToLine(asisFrontRefLine, refVehicle);
                    refVehicle.ConnectToLine(tobeRefLine, refVehicle, frontDistance);
                }
                foreach (var item in backVehicles)
                {
                    // If frontLine is a GuidedLine, backLine is cast the same way, so both must be
                    // guided lines for the vehicle step.
                    var combinedDistance = item.Distance + combinedLength;

                    var refVehicle = model.NodeReferenceByID[item.ID] as RefVehicle;
                    refVehicle.UnconnectToLine(asisBackRefLine, refVehicle);
                    refVehicle.ConnectToLine(tobeRefLine, refVehicle, combinedDistance);
                }
            }

            var frontLineStations = frontLine.LineStations.ToList();
            foreach (var item in frontLineStations)
            {
                var frontDistance = item.Length;
                var refVehicle = model.NodeReferenceByID[item.ID] as RefLineStation;
                refVehicle.UnconnectToLine(asisFrontRefLine, refVehicle);
                refVehicle.ConnectToLine(tobeRefLine, refVehicle, frontDistance);
            }
            var backLineStations = backLine.LineStations.ToList();
            foreach (var item in backLineStations)
            {
                var combinedDistance = item.Length + combinedLength;
                var refVehicle = model.NodeReferenceByID[item.ID] as RefLineStation;
                refVehicle.UnconnectToLine(asisBackRefLine, refVehicle);
                refVehicle.ConnectToLine(tobeRefLine, refVehicle, combinedDistance);
            }


            var frontSensors = frontLine.Sensors.ToList();
            foreach (var item in frontSensors)
            {
                var frontDistance = item.Length;
                var refVehicle = model.NodeReferenceByID[item.ID] as RefSensor;
                refVehicle.UnconnectToLine(asisFrontRefLine, refVehicle);
                refVehicle.ConnectToLine(tobeRefLine, refVehicle, frontDistance);
            }
            var backSensors = backLine.Sensors.ToList();
            foreach (var item in backSensors)
            {
                var combinedDistance = item.Length + combinedLength;
                var refVehicle = model.NodeReferenceByID[item.ID] as RefSensor;
                refVehicle.UnconnectToLine(asisBackRefLine, refVehicle);
                refVehicle.ConnectToLine(tobeRefLine, refVehicle, combinedDistance);
            }
        }

        /// <summary>
        /// 주어진 mLine 좌표에서 가장 가까운 직선 위의 좌표 구함
        /// </summary>
        public static (double, double) FindClosestPointOnLine(double a, double b, double x0, double y0, double xp, double yp)
        {
            // The line passes through (x0, y0) with direction (a, b); temp is the cross product of
            // that direction with the point's offset, and subtracting temp/(a²+b²) times (b, -a)
            // gives the foot of the perpendicular: direction (1, 0) through (0, 0) with point (5,
            // 3) gives (5, 0); a zero direction gives NaN.
            double temp = (b * xp) + (-a * yp) + (a * y0 - b * x0);
            double pow = a * a + b * b;

            var x = xp - (b * temp) / pow;
            var y = yp - (-a * temp) / pow;

            return (x, y);

        }

        /// <summary>
        /// Heading in degrees at the start station, from its first incoming line: a curved line
        /// gives its end tangent StartDegree + ArcDegree (e.g. 90 + 45 = 135), and a straight line
        /// gives its Direction's angle from +Y; with no such line a curved own core gives its
        /// StartDegree, and otherwise 0.
        /// </summary>
        public double GetInLineAngle(JalvatiaBaseModel model, uint startPointID)
        {
            double ret = 0;
            RefTransportPoint startPoint = null;
            if (model.NodeReferenceByID.ContainsKey(startPointID))
                startPoint = model.NodeReferenceByID[startPointID] as RefTransportPoint;

            if (startPoint != null && startPoint.InLines.Count > 0)
            {
                // Only the first incoming line counts when several end at the station.
                var inLine = startPoint.InLines[0].Core as TransportLine;
                if (inLine != null && inLine.IsCurve)
                {
                    var ctl = inLine;
                    ret = ctl.StartDegree + ctl.ArcDegree;
                }
                else
                {
                    var direction = inLine.Direction;
                    ret = PVector2.AbsoluteAngleDegree(PVector2.UnitY, new PVector2(direction.X, direction.Y));
                }
            }
            else if (this._core != null && this._core is ICurvedLine)
            {
                // Reached when the station ID is not in the model or the station has no incoming
                // lines.
                ret = (this._core as ICurvedLine).StartDegree;
            }

            return ret;
        }

        /// <summary>
        /// Fills ctl so an arc leaves startPoint tangent to the incoming heading and reaches
        /// endPoint; Origin is stored as an offset from startPoint, which is why every reader adds
        /// it to the start position.
        /// </summary>
        public void UpdateCurvedLine(JalvatiaBaseModel model, ICurvedLine ctl, Point3D startPoint, Point3D endPoint, uint startPointID)
        {
            PVector2 s = new PVector2(startPoint.X, startPoint.Y);
            PVector2 e = new PVector2(endPoint.X, endPoint.Y);

            PVector2 se = new PVector2(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
            this._angle = GetInLineAngle(model, startPointID);
            double radius = 0d;
            ctl.StartDegree = this._angle;
            // Radius comes back through the out parameter and is stored only after ArcDegree is
            // computed.
            ctl.Origin = PVector2.GetOrigin(ctl.StartDegree, se, out radius);
            var clockWise = false;
            // The centre passed in is absolute (start plus offset); the sweep is signed, negative
            // for turns the other way, as GetDynamicLineMesh and the arc checks read it.
            ctl.ArcDegree = PVector2.GetArcDegreeV(new PVector2(s.X + ctl.Origin.X, s.Y + ctl.Origin.Y), s, e, this._angle, out clockWise);
            ctl.Radius = radius;
        }
        /// <summary>
        /// Builds a finished line: computes its length, builds the mesh and arrows, creates the
        /// reference at the chord midpoint, attaches or creates stations, then registers the block
        /// and binds the core to the station cores.
        /// </summary>
        public virtual void CreateObject(JalvatiaBaseModel model, SimNode core
            , Point3D startPoint, Point3D endPoint, uint startStationID, uint endStationID
            , out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();
            double length = 0d;
            // The core's own curve is recomputed, and the spec too when present, so
            // GetDynamicLineMesh (which prefers the spec) and AddArrows (which reads the core)
            // describe the same arc.
            if ((core as TransportLine).IsCurve)
            {
                var ctl = (core as TransportLine);
                UpdateCurvedLine(
                    model
                    , ctl
                    , startPoint
                    , endPoint
                    , startStationID);
                
                if(this.CurvedLineSpec != null)
                {
                    UpdateCurvedLine(model
                        , this.CurvedLineSpec
                        , startPoint
                        , endPoint
                        , startStationID);
                }

                // The length uses the arc, so Width for a curve is the arc length, not the chord.
                length = ctl.GetLengthByRadiusNArcDegree(ctl.Radius, ctl.ArcDegree);
            }
            else
            {
                length = Point3D.Distance(startPoint, endPoint);
            }
            var name = core.Name;
            // The block is named after the core, and CreateNodeReference below receives the same
            // name.
            var mesh = this.GetDynamicLineMesh(name, startPoint, endPoint);

            // A null mesh means GetDynamicLineMesh failed; the method returns with an empty
            // returnValues and nothing added to the model.
            if (mesh == null)
            {
                MessageBox.Show("Cannot create curve at this angle.");
                return;
            }
            this.AddArrows(mesh, startPoint, endPoint);

            // New reference for the line; the block entities are centred on the origin, so the
            // offset below moves it to the chord midpoint.
            var newMesh = this.CreateNodeReference(name) as RefTransportLine;
            newMesh.Color = Color.Gray;
            newMesh.Core = core;
            // Vector from the origin to the midpoint of start and end, added to the new
            // reference's position.
            var vec = new Vector3D(new Point3D(0, 0, 0), new Point3D((startPoint.X + endPoint.X) / 2.0, (startPoint.Y + endPoint.Y) / 2.0, (startPoint.Z + endPoint.Z) / 2.0));
            newMesh.CurrentPoint += vec;
            newMesh.Height = this.Height;
            newMesh.Width = Convert.ToInt32(length);
            newMesh.LayerName = model.SelectedFloorID.ToString();
            //고정층으로 배치

            returnValues.Add(newMesh);

            //创建起点和终点
            this.AddRoutePoint(model, startPoint, endPoint, startStationID, endStationID, newMesh, ref returnValues);

            // The block is added after AddRoutePoint so the stations are attached when the core is
            // initialised with them.
            model.Blocks.Add(mesh);
            (core as TransportLine).Initialize4StartEndPoint(newMesh.StartStation.Core as TransportPoint, newMesh.EndStation.Core as TransportPoint);
        }
        /// <summary>
        /// Adds a forward arrow ahead of the midpoint and a backward arrow behind it, both in block
        /// coordinates centred on the chord midpoint, reading the curve from this.Core.
        /// </summary>
        protected virtual void AddArrows(Block lineBlock, Point3D startPoint, Point3D endPoint)
        {
            if ((this.Core as TransportLine).IsCurve)
            {
                var length = Math.Abs((this.Core as ICurvedLine)
                    .GetLengthByRadiusNArcDegree((this.Core as ICurvedLine).Radius, (this.Core as ICurvedLine).ArcDegree));
                // The arc length is taken as absolute because a negative sweep gives a negative
                // length; the forward arrow sits ArrowInterval past halfway along the arc.
                var distance = length / 2 + ArrowInterval;
                var radian = (this.Core as ICurvedLine).GetObjectRadianAtDistance(distance);

                //상대 좌표
                PVector3 arrowPosition = (this.Core as ICurvedLine).GetPositionByDistance(new PVector3(startPoint.X, startPoint.Y, startPoint.Z), distance);
                

                var newLineArrow = new RefForwardLineArrow(ArrowBlockName, (this.Core as TransportLine));

                // Translating by minus half the chord and then by the arrow position minus the
                // start nets out to the arrow position minus the chord midpoint, matching how the
                // segments are centred.
                var halfVal = (endPoint - startPoint) / 2.0;
                newLineArrow.Rotate(radian, Vector3D.AxisZ);
                newLineArrow.Translate(-halfVal.X, -halfVal.Y, -halfVal.Z);
                newLineArrow.Translate(arrowPosition.X - startPoint.X, arrowPosition.Y - startPoint.Y, arrowPosition.Z - startPoint.Z);

                if (lineBlock == null) return;
                lineBlock.Entities.Add(newLineArrow);

                // backward arrow
                PVector3 arrowPosition2 = (this.Core as ICurvedLine).GetPositionByDistance(new PVector3(startPoint.X, startPoint.Y, startPoint.Z), length / 2 - ArrowInterval);
                var newLineArrow2 = new RefBackwardLineArrow(ArrowBlockName, (this.Core as TransportLine));
                var radian2 = (this.Core as ICurvedLine).GetObjectRadianAtDistance(length / 2 - ArrowInterval) + Math.PI;
                newLineArrow2.Rotate(radian2, Vector3D.AxisZ);
                newLineArrow2.Translate(-halfVal.X, -halfVal.Y, -halfVal.Z);
                newLineArrow2.Translate(arrowPosition2.X - startPoint.X, arrowPosition2.Y - startPoint.Y, arrowPosition2.Z - startPoint.Z);
                lineBlock.Entities.Add(newLineArrow2);
            }
            else
            {
                // Straight case: the heading angle is measured from +Y, so a line pointing along
                // +Y gets 0 and the arrow needs no turn.
                var vectorTlLine = new PVector3(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y, endPoint.Z - startPoint.Z);
                vectorTlLine.Normalize();
                double radian = PVector2.AbsoluteAngleRadian(new PVector2(0, 1), new PVector2(vectorTlLine.X, vectorTlLine.Y));

                var newLineArrow = new RefForwardLineArrow(ArrowBlockName, (this.Core as TransportLine));
                // Shifted along +Y before rotating about the block origin, so after rotation the
                // arrow lies ArrowInterval ahead of the midpoint along the line.
                newLineArrow.Translate(0.0, ArrowInterval, 0);
                newLineArrow.Rotate(radian, Vector3D.AxisZ);
                lineBlock.Entities.Add(newLineArrow);

                var newLineArrow2 = new RefBackwardLineArrow(ArrowBlockName, (this.Core as TransportLine));
                newLineArrow2.Translate(0.0, ArrowInterval, 0);
                // An extra half turn puts the backward arrow ArrowInterval behind the midpoint,
                // pointing back along the line.
                newLineArrow2.Rotate(radian + Math.PI, Vector3D.AxisZ);
                lineBlock.Entities.Add(newLineArrow2);
            }
        }

        /// <summary>
        /// Core's type or one of its base types must declare a public static string field
        /// TransportPointType; the loop climbs BaseType until one does, and that value becomes the
        /// point's matching type.
        /// </summary>
        protected virtual void SetMatchObjectType4Point(ref RefTransportPoint refPoint)
        {
            var type = this.Core.GetType();
            // Type.GetField with default flags does not return inherited static fields, so each
            // base type is checked in turn.
            while (type.GetField("TransportPointType") == null)
            {
                type = type.BaseType;
            }

            refPoint.MatchingObjType = (string)type.GetField("TransportPointType").GetValue(null);
        }
        /// <summary>
        /// Attaches modifiedConveyor to its stations: existing ones are found by ID, and missing
        /// ones are created at startP or EndP with the line's layer and added to returnValues for
        /// the caller to register.
        /// </summary>
        public void AddRoutePoint(JalvatiaBaseModel model
            , Point3D startP, Point3D EndP, uint startStationID, uint endStationID, RefTransportLine modifiedConveyor
            , ref List<NodeReference> returnValues)
        {
            //绑定起点
            RefTransportPoint start = null;
            // A station already in the model is reused, so chained lines share one point.
            if (model.NodeReferenceByID.ContainsKey(startStationID))
            {
                start = model.NodeReferenceByID[startStationID] as RefTransportPoint;
            }
            else
            {
                start = new RefTransportPoint(RefTransportPoint.BlockName);
                this.SetMatchObjectType4Point(ref start);
                start.Core = start.CreateMatchSimObj() as SimNode;
                start.LayerName = modifiedConveyor.LayerName;
                //고정층으로 배치
                start.CurrentPoint = startP;
                returnValues.Add(start);
            }
            // Setting StartStation also stores its ID; the Contains check keeps the line from
            // being listed twice in OutLines.
            modifiedConveyor.StartStation = start;
            if (!start.OutLines.Contains(modifiedConveyor))
            {
                start.OutLines.Add(modifiedConveyor);
            }

            RefTransportPoint end = null;
            if (model.NodeReferenceByID.ContainsKey(endStationID))
            {
                end = model.NodeReferenceByID[endStationID] as RefTransportPoint;
            }
            else
            {
                end = new RefTransportPoint(RefTransportPoint.BlockName);
                this.SetMatchObjectType4Point(ref end);
                end.Core = end.CreateMatchSimObj() as SimNode;
                end.LayerName = modifiedConveyor.LayerName;
                //고정층으로 배치
                end.CurrentPoint = EndP;
                returnValues.Add(end);
            }
            // When the start's core has a parent node, both the line core and the end core get the
            // same parent.
            if (start.Core.ParentNode != null)
            {
                modifiedConveyor.Core.ParentNode = start.Core.ParentNode;
                end.Core.ParentNode = start.Core.ParentNode;
            }
            modifiedConveyor.EndStation = end;
            if (!end.InLines.Contains(modifiedConveyor))
            {
                end.InLines.Add(modifiedConveyor);
            }
        }
        /// <summary>
        /// True only when a curve is in play (a spec with no core yet, or a core marked curved) and
        /// that arc ends within the rounding tolerance of end; a spec with a non-null straight core
        /// gives false.
        /// </summary>
        public bool IsAbleToMakeCurvedLine(Point3D start, Point3D end)
        {
            if (
                (this.CurvedLineSpec != null && this._core == null) 
                || (this._core != null && (this._core as TransportLine).IsCurve)
                )
            {
                ICurvedLine ctl;
                if(this.CurvedLineSpec != null)
                {
                    ctl = this.CurvedLineSpec;
                }
                else
                {
                    ctl = (this._core as ICurvedLine);
                }
                // A zero or NaN sweep cannot be drawn as an arc, so the caller draws straight.
                if (ctl.ArcDegree == 0 || double.IsNaN(ctl.ArcDegree)) return false;

                var origin = new PVector3(
                            start.X + ctl.Origin.X
                            , start.Y + ctl.Origin.Y
                            , start.Z);
                var centerPoint = new Point3D(origin.X, origin.Y, origin.Z);
                var startDegree = ctl.StartDegree;
                PVector3 rotatedV = new PVector3(0, 1, 0);
                rotatedV.RotateByDegree(startDegree, PVector3.Coordinate.Z);
                var startAngle = startDegree * Math.PI / 180;
                var startUpV = new Vector3D(rotatedV.X, rotatedV.Y, rotatedV.Z);

                // Same arc and end-point test as isPossibleCurved, with start as the tangent
                // point.
                Arc arc = new Arc(new Plane(start, new Vector3D(0, 0, 1)), centerPoint, ctl.Radius, startAngle, startAngle + ctl.ArcDegree * Math.PI / 180);
                if (ctl.ArcDegree < 0)
                    arc.Rotate(Math.PI, Vector3D.AxisZ, centerPoint);

                if (Math.Round(Math.Abs(arc.EndPoint.X - end.X)) > 1
                    || Math.Round(Math.Abs(arc.EndPoint.Y - end.Y)) > 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Straight cases end here.
            return false;
        }

        /// <summary>
        /// Builds a block of inner-part references along the line, centred so the block origin is
        /// the chord midpoint; isTemp picks parent colouring for the translucent preview, and
        /// exceptions are logged and yield null.
        /// </summary>
        public virtual Block GetDynamicLineMesh(string blockID, Point3D startPosition, Point3D endPosition, bool isTemp = false)
        {
            Block ret = new Block(blockID);
            try
            {
                if (IsAbleToMakeCurvedLine(startPosition, endPosition)) // end 지점이 curved
                {
                    if ((this.CurvedLineSpec != null && this._core == null) || (this._core != null && this._core is ICurvedLine))
                    {
                        ICurvedLine ctl;
                        if (this.CurvedLineSpec != null)
                        {
                            ctl = this.CurvedLineSpec;
                        }
                        else
                        {
                            ctl = this._core as ICurvedLine;
                        }

                        var origin = new PVector3(
                            startPosition.X + ctl.Origin.X
                            , startPosition.Y + ctl.Origin.Y
                            , startPosition.Z);
                        var centerPoint = new Point3D(origin.X, origin.Y, origin.Z);
                        // space is degrees per segment, 10000/radius, so each step covers about
                        // 174.5 units of arc whatever the radius; with radius 2000 and a 90 degree
                        // sweep, space is 5, count is 18, and the loop places 19 references 5
                        // degrees apart.
                        double space = 10000 / (Math.Abs(ctl.Radius));
                        var count = Math.Abs(ctl.ArcDegree) / space;

                        var rotateAmount = Math.Abs(ctl.ArcDegree) / count;
                        var startX = startPosition.X;
                        var startY = startPosition.Y;
                        var startZ = startPosition.Z;
                        var crossAngle = ctl.StartDegree;
                        var halfV = (endPosition + startPosition) / 2f;
                        // The loop runs with i <= count, so both ends of the arc get a segment.
                        for (int i = 0; i <= count; i++)
                        {
                            PVector3 newRelativePosition;
                            if(ctl.ArcDegree > 0)
                            {
                                // The point on the circle lies 90 degrees to one side of the
                                // current heading, the side depending on the sweep's sign.
                                newRelativePosition = (origin + PVector3.DegreeToDirection(crossAngle - 90) * ctl.Radius);
                            }
                            else
                            {
                                newRelativePosition = (origin + PVector3.DegreeToDirection(crossAngle + 90) * ctl.Radius);
                            }
                            Point3D newPosition = new Point3D(newRelativePosition.X, newRelativePosition.Y, newRelativePosition.Z);

                            // Created at the arc point and then rotated about that point to follow
                            // the tangent.
                            var innerRef = ConstructInnerBlockReference(newPosition.X, newPosition.Y, newPosition.Z, 0);

                            innerRef.ColorMethod = isTemp ? colorMethodType.byParent : colorMethodType.byLayer;
                            if(!isTemp)
                                innerRef.Color = Color.Gray;

                            // crossAngle is the heading at this segment in degrees; it grows or
                            // shrinks by rotateAmount per step in the sweep's direction.
                            innerRef.Rotate(crossAngle * Math.PI / 180, Vector3D.AxisZ, newPosition);

                            // Shift into block coordinates centred on the chord midpoint.
                            innerRef.Translate(-halfV.X, -halfV.Y, -halfV.Z);

                            ret.Entities.Add(innerRef);

                            if (ctl.ArcDegree > 0)  
                            {
                                crossAngle += rotateAmount;
                            }
                            else
                            {
                                crossAngle -= rotateAmount;
                            }
                        }
                    }
                }
                else
                {
                    // Falling into the straight branch also marks the core straight, so later
                    // reads match the mesh.
                    if (this._core is TransportLine) (this._core as TransportLine).IsCurve = false;

                    // Number of segment steps: a distance of 1000 with an interval of 300 gives
                    // 3.33, and the i < count loop places four references (i = 0 to 3).
                    var count = Point3D.Distance(startPosition, endPosition) / ReferenceDefine.StraightConveyorInterver;
                    var dis = new Vector3D(startPosition, endPosition);
                    var halfV = (endPosition + startPosition) / 2f;
                    var startX = startPosition.X;
                    var startY = startPosition.Y;
                    var startZ = startPosition.Z;
                    var angle = PVector2.AbsoluteAngleRadian(new PVector2(0, 1), new PVector2(dis.X, dis.Y));
                    // Segments are laid along +Y from the start and then rotated about the start
                    // by the heading, which puts them along the line.
                    for (int i = 0; i < count; i++)
                    {
                        var innerRef = ConstructInnerBlockReference(startX, startY, startZ, 0);

                        innerRef.ColorMethod = isTemp ? colorMethodType.byParent : colorMethodType.byLayer;
                        if (!isTemp)
                            innerRef.Color = Color.Gray;

                        innerRef.Rotate(angle, Vector3D.AxisZ, startPosition);

                        innerRef.Translate(-halfV.X, -halfV.Y, -halfV.Z);

                        ret.Entities.Add(innerRef);
                        startY += ReferenceDefine.StraightConveyorInterver;
                    }
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Callers treat null as failure: the preview skips the move and CreateObject shows
                // a message.
                Logger.ErrorLogger.SaveLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Rebuilds this line after its stations moved: unregisters it, re-decides straight or
        /// curved, builds a new block, creates a replacement reference with the same name, and
        /// moves links, stations, vehicles and line components over to it before registering it.
        /// </summary>
        public virtual void ModifyConveyor(JalvatiaBaseModel model)
        {
            var start = this.StartStation.CurrentPoint;
            var end = this.EndStation.CurrentPoint;
            // The block, node-table entry and station links of this reference are removed first;
            // the replacement adds its own at the end.
            model.Blocks.Remove(Name);
            model.NodeReferenceByID.Remove(this.ID);
            this.StartStation.OutLines.Remove(this);
            this.EndStation.InLines.Remove(this);
            double length = 0.0;
            // Same [0, 360) normalisation and 15-degree test as Move_MouseUp.
            var startAngle = this.GetInLineAngle(model, this.StartStationID);
            while (startAngle < -360)
            {
                startAngle += 360;
            }
            while (startAngle > 360)
            {
                startAngle -= 360;
            }
            if (startAngle < 0)
            {
                startAngle = 360 + startAngle;
            }
            if (startAngle == 360)
            {
                startAngle = 0;
            }

            var absoluteAngle2 = PVector2.AbsoluteAngleDegree(
                PVector2.UnitY, new PVector2(this.EndStation.CurrentPoint.X - this.StartStation.CurrentPoint.X, this.EndStation.CurrentPoint.Y - this.StartStation.CurrentPoint.Y));
            // No start station or no incoming line also means straight, with the length set to the
            // chord.
            if (Math.Abs(startAngle - absoluteAngle2) % 360 < 15
                    || this.StartStation == null || this.StartStation.InLines.Count == 0)
            {
                (this._core as TransportLine).IsCurve = false;
                this.CurvedLineSpec = null;
                length = Point3D.Distance(start, end);
            }
            else
            {
                (this._core as TransportLine).IsCurve = true;
                if(this.CurvedLineSpec == null)
                {
                    this.CurvedLineSpec = new CurvedLineSpec();
                }
                UpdateCurvedLine(model
                    , this.CurvedLineSpec
                    , start
                    , end
                    , this.StartStation.ID);

                length = this.CurvedLineSpec.GetLengthByRadiusNArcDegree(this.CurvedLineSpec.Radius, this.CurvedLineSpec.ArcDegree);

                // The computed spec is copied into the core so the simulation and the mesh share
                // one arc.
                var ctl = this._core as ICurvedLine;
                ctl.Radius = this.CurvedLineSpec.Radius;
                ctl.StartDegree = this.CurvedLineSpec.StartDegree;
                ctl.ArcDegree = this.CurvedLineSpec.ArcDegree;
                ctl.Origin = this.CurvedLineSpec.Origin;
            }
            
            var blockName = this.Name;
            
            // The block keeps the old name, so the replacement reference created below points at
            // it.
            Block block = this.GetDynamicLineMesh(blockName, start,end);
            this.AddArrows(block, start, end);
            model.Blocks.Add(block);
            model.Entities.Remove(this);
            
            // The replacement reference; every link that pointed at this object is redirected to
            // it.
            var newConveyor = this.CreateNodeReference(this.Name) as RefTransportLine;
            newConveyor.Color = Color.LightGray;
            // A link can hold this object at either end, so both ends are checked in both lists.
            foreach (RefLink item in this.ToLinked)
            {
                if (item.ToNode.Equals(this))
                {
                    item.ToNode = newConveyor;
                }
                if (item.FromNode.Equals(this))
                {
                    item.FromNode = newConveyor;
                }
            }
            foreach (RefLink item in this.FromLinked)
            {
                if (item.ToNode.Equals(this))
                {
                    item.ToNode = newConveyor;
                }
                if (item.FromNode.Equals(this))
                {
                    item.FromNode = newConveyor;
                }
            }
            // Midpoint offset for the replacement, as in CreateObject.
            var vec = new Vector3D(new Point3D(0, 0, 0), new Point3D((start.X + end.X) / 2.0, (start.Y + end.Y) / 2.0, (start.Z + end.Z) / 2.0));
            newConveyor.Selected = this.Selected;
            newConveyor.LayerName = this.LayerName;
            newConveyor.Width = Convert.ToInt32(length);
            newConveyor.FromLinked = this.FromLinked;
            newConveyor.ToLinked = this.ToLinked;
            // The core is shared, not copied, and re-initialised with its own start and end
            // points.
            newConveyor.Core = this.Core;
            (newConveyor.Core as TransportLine).Initialize4StartEndPoint((newConveyor.Core as TransportLine).StartPoint, (newConveyor.Core as TransportLine).EndPoint);
            newConveyor.Core.UpdateAnimationPos();
            newConveyor.CurrentPoint += vec;
            newConveyor.Height = Height;

            // Station lists were cleared of this object above; the replacement registers itself in
            // both.
            newConveyor.StartStation = this.StartStation;
            newConveyor.StartStation.OutLines.Add(newConveyor);
            newConveyor.EndStation = this.EndStation;
            newConveyor.EndStation.InLines.Add(newConveyor);
            
            // 차량 - 라인 정보 갱신
            foreach (var refVehicle in this.Vehicles)
            {
                // Each vehicle's transform is rebuilt from its core's position and rotation
                // matrix, since the line under it has changed shape.
                refVehicle.Core.UpdateAnimationPos();
                var pos = refVehicle.Core.PosVec3;
                var transOrigin = new Transformation(refVehicle.Core.RotateMatrix);
                var transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                refVehicle.Transformation = transNew;
                newConveyor.Vehicles.Add(refVehicle);
            }
            foreach (var refLineComponent in this.LineComponents)
            {
                refLineComponent.Core.UpdateAnimationPos();
                var pos = refLineComponent.Core.PosVec3;
                var transOrigin = new Transformation(refLineComponent.Core.RotateMatrix);
                var transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                refLineComponent.Transformation = transNew;
                newConveyor.LineComponents.Add(refLineComponent);
                // Line stations also carry left and right STBs, which are re-placed the same way
                // and have their links moved.
                if (refLineComponent is RefLineStation)
                {
                    var temp = refLineComponent as RefLineStation;
                    foreach (var STB in temp.LeftSTBs)
                    {
                        STB.Core.UpdateAnimationPos();
                        pos = STB.Core.PosVec3;
                        transOrigin = new Transformation(STB.Core.RotateMatrix);
                        transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                        STB.Transformation = transNew;
                        STB.MoveLink(model);
                    }
                    foreach (var STB in temp.RightSTBs)
                    {
                        STB.Core.UpdateAnimationPos();
                        pos = STB.Core.PosVec3;
                        transOrigin = new Transformation(STB.Core.RotateMatrix);
                        transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                        STB.Transformation = transNew;
                        STB.MoveLink(model);
                    }
                }
                refLineComponent.MoveLink(model);
            }
            model.Entities.Add(newConveyor);
            // If the replacement has the same ID as this object, the earlier Remove keeps this Add
            // from hitting a duplicate key.
            model.NodeReferenceByID.Add(newConveyor.ID, newConveyor);
            this.FinishAddNode(model);
        }


        /// <summary>
        /// Variant of ModifyConveyor for given end stations: it keeps the core's existing curve
        /// instead of re-deciding it, and binds the core to startPoint and endPoint.
        /// </summary>
        public virtual void ModifyConveyor(JalvatiaBaseModel model, RefTransportPoint startPoint, RefTransportPoint endPoint)
        {
            model.Blocks.Remove(Name);
            var start = startPoint.CurrentPoint;
            var end = endPoint.CurrentPoint;
            model.NodeReferenceByID.Remove(ID);
            double length = Point3D.Distance(start, end);
            // A zero distance between the stations returns before any new block or reference is
            // made.
            if (length == 0)
                return;
            var blockName = Name;

            // The spec mirrors the core's curve; GetDynamicLineMesh still draws straight when the
            // core is not marked curved.
            this.CurvedLineSpec = new CurvedLineSpec();
            if (this.Core is ICurvedLine)
            {
                var ctl = this.Core as ICurvedLine;
                this.CurvedLineSpec.ArcDegree = ctl.ArcDegree;
                this.CurvedLineSpec.Radius = ctl.Radius;
                this.CurvedLineSpec.StartDegree = ctl.StartDegree;
                this.CurvedLineSpec.Origin = ctl.Origin;
            }
            else
            {
                this.CurvedLineSpec = null;
            }

            Block block = GetDynamicLineMesh(blockName, start, end);
            this.AddArrows(block, start, end);
            model.Blocks.Add(block);
            model.Entities.Remove(this);

            var newConveyor = CreateNodeReference(Name) as RefTransportLine;
            newConveyor.Color = Color.LightGray;
            foreach (RefLink item in ToLinked)
            {
                if (item.ToNode.Equals(this))
                {
                    item.ToNode = newConveyor;
                }
                if (item.FromNode.Equals(this))
                {
                    item.FromNode = newConveyor;
                }
            }
            foreach (RefLink item in FromLinked)
            {
                if (item.ToNode.Equals(this))
                {
                    item.ToNode = newConveyor;
                }
                if (item.FromNode.Equals(this))
                {
                    item.FromNode = newConveyor;
                }
            }
            var vec = new Vector3D(new Point3D(0, 0, 0), new Point3D((start.X + end.X) / 2.0, (start.Y + end.Y) / 2.0, (start.Z + end.Z) / 2.0));
            newConveyor.Selected = this.Selected;
            newConveyor.LayerName = LayerName;
            // Width here is the straight distance between the stations, even for a curved core.
            newConveyor.Width = Convert.ToInt32(length);
            newConveyor.FromLinked = FromLinked;
            newConveyor.ToLinked = ToLinked;
            newConveyor.Core = Core;
            ((newConveyor.Core as TransportLine)).Initialize4StartEndPoint(startPoint.Core as TransportPoint, endPoint.Core as TransportPoint);
            (newConveyor.Core as TransportLine).UpdateAnimationPos();
            newConveyor.CurrentPoint += vec;
            newConveyor.Height = Height;

            newConveyor.StartStation = startPoint;
            newConveyor.StartStation.OutLines.Add(newConveyor);
            newConveyor.EndStation = endPoint;
            newConveyor.EndStation.InLines.Add(newConveyor);

            // 차량 - 라인 정보 갱신
            foreach (var refVehicle in Vehicles)
            {
                refVehicle.Core.UpdateAnimationPos();
                var pos = refVehicle.Core.PosVec3;
                var transOrigin = new Transformation(refVehicle.Core.RotateMatrix);
                var transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                refVehicle.Transformation = transNew;
                newConveyor.Vehicles.Add(refVehicle);
            }
            foreach (var refLineComponent in LineComponents)
            {
                refLineComponent.Core.UpdateAnimationPos();
                var pos = refLineComponent.Core.PosVec3;
                var transOrigin = new Transformation(refLineComponent.Core.RotateMatrix);
                var transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                refLineComponent.Transformation = transNew;
                newConveyor.LineComponents.Add(refLineComponent);
                if (refLineComponent is RefLineStation)
                {
                    var temp = refLineComponent as RefLineStation;
                    foreach (var STB in temp.LeftSTBs)
                    {
                        STB.Core.UpdateAnimationPos();
                        pos = STB.Core.PosVec3;
                        transOrigin = new Transformation(STB.Core.RotateMatrix);
                        transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                        STB.Transformation = transNew;
                    }
                    foreach (var STB in temp.RightSTBs)
                    {
                        STB.Core.UpdateAnimationPos();
                        pos = STB.Core.PosVec3;
                        transOrigin = new Transformation(STB.Core.RotateMatrix);
                        transNew = new Translation(pos.X, pos.Y, pos.Z) * transOrigin;
                        STB.Transformation = transNew;
                    }
                }
            }
            model.Entities.Add(newConveyor);
            model.NodeReferenceByID.Add(newConveyor.ID, newConveyor);

            this.FinishAddNode(model);
        }

        /// <summary>
        /// Pastes a copy of this line: a new core copies size, angle and curve settings, the ends
        /// are shifted by moveTo minus this line's position, and the stations are the pasted clones
        /// found through beforeAfterNodes.
        /// </summary>
        public override bool Paste(JalvatiaBaseModel model, Point3D moveTo
            , ref Dictionary<SimNode, SimNode> beforeAfterNodes, out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();
            var tempCoreClone = this.CreateMatchSimObj() as SimNode;
            var tempCore = tempCoreClone as TransportLine;
            tempCoreClone.Size = this.Core.Size;
            tempCore.AngleInRadians = this.Core.AngleInRadians;
            tempCore.StartDegree = (this.Core as TransportLine).StartDegree;
            tempCore.Radius = (this.Core as TransportLine).Radius;
            tempCore.ArcDegree = (this.Core as TransportLine).ArcDegree;
            tempCore.IsCurve = (this.Core as TransportLine).IsCurve;
            // With this line at (1000, 0, 0), its start at (0, 0, 0) and moveTo (5000, 2000, 0),
            // the pasted start is (4000, 2000, 0).
            Point3D startPoint = (this.StartStation.CurrentPoint + moveTo) - this.CurrentPoint;
            Point3D endPoint = (this.EndStation.CurrentPoint + moveTo) - this.CurrentPoint;
            // Both station cores must already be in beforeAfterNodes and their clones in the
            // model, so stations have to be pasted before their lines.
            var startStationClone = model.NodeReferenceByID[beforeAfterNodes[(this.Core as TransportLine).StartPoint].ID];
            var endStationClone = model.NodeReferenceByID[beforeAfterNodes[(this.Core as TransportLine).EndPoint].ID];
            
            CreateObject(model, tempCoreClone, startPoint, endPoint, startStationClone.ID, endStationClone.ID, out returnValues);
            // Records the mapping so later pastes can find this line's clone.
            beforeAfterNodes.Add(this.Core, tempCoreClone);

            return true;
        }

        /// <summary>
        /// The two station positions are the line's reference points.
        /// </summary>
        protected override List<Point3D> GetUpPoints()
        {
            return new List<Point3D>() { StartStation.CurrentPoint, EndStation.CurrentPoint };
        }
        /// <summary>
        /// Removes this line from its stations' lists only; the model entries are left as they are.
        /// </summary>
        public override void Clear(JalvatiaBaseModel model)
        {
            StartStation.OutLines.Remove(this);
            EndStation.InLines.Remove(this);
        }

		/// <summary>
		/// While the engine runs or an animation node is in use, and the traffic toggle is on,
		/// recolours the line at most once per 1.5 simulated seconds by its average speed as a
		/// percentage of MaxSpeed.
		/// </summary>
		public override void MoveTo(DrawParams data)
		{
			base.MoveTo(data);

            if (SimEngine.Instance.EngineState == ENGINE_STATE.RUNNING || (ModelManager.Instance.AnimationNode != null && ModelManager.Instance.AnimationNode.IsUse))
            {
                if (ModelManager.Instance.StateBasedTransportLineTogSwitch == true)
                {
                    var timeDifference = lastExecutionTime;
                    // Throttle: lastExecutionTime is only moved forward when a recolour happens.
                    if ((SimEngine.Instance.TimeNow - lastExecutionTime).TotalSeconds >= 1.5)
                    {
                        var core = this.Core as TransportLine;
                        if (core != null)
                        {
                            double averageSpeed = 0.0;

                            if (core.EnteredObjects != null && core.EnteredObjects.Count > 0)
                            {
                                averageSpeed = this.UpdateTrafficStatus();
                                lastExecutionTime = SimEngine.Instance.TimeNow;
                            }
                            else
                            {
                                // An empty line counts as free-flowing at 100 percent.
                                averageSpeed = 100;
                                lastExecutionTime = SimEngine.Instance.TimeNow;
                            }

                            var newColor = Color.FromArgb(100, 255, 100);
                            // Bands: 75 and up light green, 50 to 75 yellow, 25 to 50 orange,
                            // below 25 red; for example 60 percent gives yellow.
                            if (averageSpeed >= 75)
                            {
                                newColor = Color.FromArgb(100, 255, 100);
                            }
                            else if (averageSpeed >= 50)
                            {
                                newColor = Color.FromArgb(255, 255, 50);
                            }
                            else if (averageSpeed >= 25)
                            {
                                newColor = Color.Orange;
                            }
                            else
                            {
                                newColor = Color.FromArgb(255, 0, 0);
                            }

                            if (this.Color != newColor)
                            {
                                this.Color = newColor;
                            }
                        }
                    }
                }
            }
            
		}
        /// <summary>
        /// Average speed of the objects on the line as a percentage of the core's MaxSpeed, or 100
        /// with no objects; on an exception the value computed so far is returned.
        /// </summary>
        private double UpdateTrafficStatus()
		{
			double result = 0.0;
			try
			{
                var core = this.Core as TransportLine;
                var averageSpeed = 0.0;
				
				// Works on copies of the core's lists so changes during the scan do not affect it.
				var enteredObjects = new List<SimObj>(core.EnteredObjects);
                var lstObjectIndex = new SortedDictionary<uint, int>(core.LstObjectIndex);
                var lstPotData = new List<List<PosData>>(core.LstPosData);

				if (enteredObjects.Count > 0)
				{
					double totalSpeed = 0.0;
					int validCount = 0;

					foreach (var simObj in enteredObjects)
					{
                        // Vehicle speed is distance covered since its start position divided by
                        // the time between its start and reaching its current distance.
                        if (simObj is Vehicle)
						{
							var vehicle = simObj as Vehicle;
							double currentDistance = vehicle.Distance; // 현재 위치
							// Distance along the line since the vehicle's StartPos.
							double distanceTraveled = currentDistance - vehicle.StartPos; // 진행 거리

							Time timeElapsed = vehicle.GetTimeAtDistance(currentDistance) - vehicle.StartTime; // 소요 시간

							if (timeElapsed.TotalSeconds > 0)
							{
								double speed = distanceTraveled / timeElapsed.TotalSeconds; // Speed 조사
								totalSpeed += speed;
								validCount++;
							}
						}
						else if (simObj is Part)
						{
							// Parts are only measured when their ID has an index into LstPosData;
							// the others add nothing to the average.
							if (lstObjectIndex.ContainsKey(simObj.ID))
							{
								int currentIndex = lstObjectIndex[simObj.ID];

								double length = 0; // 거리
								double startLength = 0; // 시작거리
								double distanceTraveled = 0; // 진행 거리

								Time endTime = 0;
								Time startTime = 0;
								Time timeElapsed = 0; // 소요 시간

								List<PosData> data = lstPotData[currentIndex];
								if (data.Count > 0)
								{
									// Finds the movement record active now; its position comes
									// from the start position plus or minus the kinematic distance
									// for start speed, acceleration and time elapsed, depending on
									// travel direction.
									foreach (var item in data)
									{
										if (item._startTime <= SimEngine.Instance.TimeNow && item._endTime > SimEngine.Instance.TimeNow)
										{
											var currentData = item;

											if (currentData._endPos >= currentData._startPos)
											{
                                                length = currentData._startPos + Physics.GetLength_v0_a_t(currentData._startSpeed, currentData._celerate, (SimEngine.Instance.TimeNow - currentData._startTime).TotalSeconds);
                                            }
                                            if(currentData._endPos < currentData._startPos)
                                            {
                                                length = currentData._startPos - Physics.GetLength_v0_a_t(currentData._startSpeed, currentData._celerate, (SimEngine.Instance.TimeNow - currentData._startTime).TotalSeconds);
                                            }

											startLength = currentData._startPos;
											break;
										}
										else if (SimEngine.Instance.TimeNow >= item._startTime)
										{
											// A record already started but not active now sets
											// both values to its end position, so a finished
											// stretch contributes zero distance.
											length = item._endPos;
											startLength = length;
										}
									}
								}
								else
								{
									length = 0;
								}

								if (data.Count > 0)
                                {
									// Second pass finds the record whose span contains the current
									// length and takes its start time, with the end time being
									// that start plus the time to cover length at the record's
									// start speed.
									foreach (var item in data)
									{
                                        if(item._startPos <= length && item._endPos > length)
                                        {
											var currentData = item;
											startTime = currentData._startTime;
											endTime = currentData._startTime + (Time)Physics.GetTime_v_s(currentData._startSpeed, length);
											break;
										}
                                        else if(length >= item._startPos)
                                        {
											endTime = item._endTime;
                                            startTime = endTime;
										}
                                    }
								}

								// Elapsed time and distance for the speed below.
								timeElapsed = endTime - startTime;
								distanceTraveled = length - startLength;

								if (timeElapsed.TotalSeconds > 0)
								{
									double speed = distanceTraveled / timeElapsed.TotalSeconds; // Speed 조사
									totalSpeed += speed;
									validCount++;
								}
								else
								{
									// A part with no positive elapsed time still counts, which
									// lowers the average, e.g. one part at 600 and one stopped
									// give 300.
									validCount++;
								}
							}
						}
					}

					// With two vehicles at 800 and 400 and a MaxSpeed of 1000, the average is 600
					// and the result 60; with no positive total the result is 0, and a MaxSpeed of
					// 0 gives infinity or NaN instead of an exception.
					if (validCount > 0 && totalSpeed > 0)
					{
						averageSpeed = totalSpeed / validCount; // 평균 속도
						result = averageSpeed / core.MaxSpeed * 100;
					}
					else
					{
						result = averageSpeed / core.MaxSpeed * 100;
					}
				}
				else
				{
					averageSpeed = 0; // 차량이 없을 때
					result = 100;
				}

				return result;
			}
			catch (Exception ex)
			{
				// Exceptions are swallowed and the value reached so far is returned, which MoveTo
				// then maps to a colour.
				return result;
			}
		}
	}
}

/*
 * Represents a vehicle in the Eyeshot drawing as a block reference whose core is a simulation
 * Vehicle, which must sit on a RefTransportLine whose core is a GuidedLine, at a distance measured
 * from that line's start point. The insert, move and paste handlers each work out a target line,
 * whether it is under the cursor, looked up by ID or found in the copy map. They then compute a
 * distance, attach through ConnectToLine, let the vehicle update its animation position, and
 * rebuild Transformation from the core's position and rotation matrix. _lastEntityIndex is carried
 * from the mouse-move handlers to Move_MouseUp to remember the hovered line, and _rotationAngle
 * tracks how far the insertion preview mesh has been turned. During a run or animation, MoveTo
 * recolours the triangle by vehicle state.
 */
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Simulation.Engine;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Environment = devDept.Eyeshot.Environment;

namespace Jalvatia.Animation
{
    [Serializable]
    public class RefVehicle : NodeReference
    {
        public static bool IsInserted = false;

        /// <summary>
        /// Extra distance added past the middle of a curved line when sampling the heading for the
        /// insertion preview in Insert_MouseMove.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        protected static double ArrowInterval = 250;

        /// <summary>
        /// Radians the preview mesh is currently rotated about Z; it is undone before any new
        /// rotation so that turns never accumulate.
        /// </summary>
        private double _rotationAngle;

        /// <summary>
        /// Index into model.Entities of the guided line last highlighted under the cursor, or -1
        /// for none; lets repeated mouse moves over the same entity return early, and tells
        /// Move_MouseUp where the vehicle was dropped.
        /// </summary>
        public int _lastEntityIndex = -1;

        [Browsable(false)]
        [Storable(false)]
        private static System.Collections.Generic.List<string> _usableSimNodeTypes;

        /// <summary>
        /// Built lazily on the first read from UsableBaseSimNodeType and
        /// NodeReference.InterfaceConstraints, then returned from the static cache on every later
        /// read.
        /// </summary>
        public static System.Collections.Generic.List<string> UsableSimNodeTypes
        {
            get
            {
                if (RefVehicle._usableSimNodeTypes == null)
                    RefVehicle._usableSimNodeTypes = BaseUtill.GetUsableSimNodeTypes(RefVehicle.UsableBaseSimNodeType, NodeReference.InterfaceConstraints);
                return RefVehicle._usableSimNodeTypes;
            }
        }

        /// <summary>
        /// Names of the five simulation node types this reference can represent, used as the base
        /// set for UsableSimNodeTypes.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        public static string[] UsableBaseSimNodeType = new string[5]
        {
      typeof (Vehicle).Name,
      typeof (Jalvatia.Model.User.AGV).Name,
      typeof (Jalvatia.Model.User.CSC).Name,
      typeof (Jalvatia.Model.User.OHCV).Name,
      typeof (Jalvatia.Model.User.OHT).Name
        };

        [Browsable(false)]
        [Storable(false)]
        public int LastEntityIndex
        {
            get
            {
                return this._lastEntityIndex;
            }
            set
            {
                this._lastEntityIndex = value;
            }
        }

        /// <summary>
        /// ID of the RefTransportLine this vehicle is attached to; Insert_MouseUp treats 0 as no
        /// recorded line and falls back to the core vehicle's Line.
        /// </summary>
        [Storable(true)]
        public uint LineID { get; set; }

        /// <summary>
        /// Distance from the attached line's start point to the vehicle, rounded to a whole number
        /// when derived from a mouse position; not persisted.
        /// </summary>
        [Storable(false)]
        public double Distance { get; set; }

        public RefVehicle()
          : base("RefVehicle")
        {
        }

        public RefVehicle(string blockName)
          : base(blockName)
        {
            this.IsPossibleMoved = false;
        }

        /// <summary>
        /// simObj is taken through an 'as' cast, so a SimObj that is not a SimNode leaves Core
        /// null.
        /// </summary>
        public RefVehicle(string blockName, SimObj simObj)
          : base(blockName)
        {
            this.IsPossibleMoved = false;
            this.Core = simObj as SimNode;
        }

        /// <summary>
        /// Builds the shared "RefVehicle" block as a single filled triangle 845 units across,
        /// coloured by parent so each reference's own Color (set in MoveTo) shows through; the
        /// block is added only when the model's block collection does not already contain it.
        /// </summary>
        public static void CreateBlock(JalvatiaBaseModel model, params object[] objects)
        {
            Block block = new Block(typeof(RefVehicle).Name);
            Region region = (Region)null;
            region = Region.CreatePolygon(RefVehicle.GetTrianglePoints(845.0, true));
            region.ColorMethod = colorMethodType.byParent;
            block.Entities.Add((Entity)region);
            if (((Collection<Block>)((Environment)model).Blocks).Contains(block))
                return;
            ((EyeshotKeyedCollection<Block>)((Environment)model).Blocks).Add(block);
        }

        /// <summary>
        /// Returns a triangle centred on the origin with its apex toward +Y; for size 845 the
        /// corners are (0, 422.5), (422.5, -422.5) and (-422.5, -422.5).
        /// </summary>
        public static Point2D[] GetTrianglePoints(double size, bool reticle)
        {
            return new Point2D[3]
            {
                new Point2D(0.0, size / 2.0),
                new Point2D(size / 2.0, -size / 2.0),
                new Point2D(-size / 2.0, -size / 2.0)
            };
        }

        public override void Move_MouseDown(JalvatiaBaseModel model, Point3D moveTo)
        {
        }

        /// <summary>
        /// Drags the reference by the mouse delta, then highlights a guided line under the cursor
        /// as the candidate drop target for Move_MouseUp; moving off every entity resets
        /// _lastEntityIndex to -1.
        /// </summary>
        public override void Move_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                Vector3D moveVector = Vector3D.Subtract(moveTo, moveFrom);
                this.Translate(moveVector.X, moveVector.Y, moveVector.Z);
                int entityUnderMouseCursor = ((Environment)model).GetEntityUnderMouseCursor(model.MouseLocation, true);
                if (entityUnderMouseCursor < 0)
                {
                    this._lastEntityIndex = -1;
                }
                else
                {
                    // Still over the same entity as the last event, so there is nothing new to
                    // highlight.
                    if (this._lastEntityIndex == entityUnderMouseCursor)
                        return;
                    RefTransportLine refTransportLine = ((EyeshotCollection<Entity>)((Environment)model).Entities)[entityUnderMouseCursor] as RefTransportLine;
                    if (refTransportLine == null || !(refTransportLine is RefTransportLine) || !(refTransportLine.Core is GuidedLine))
                        return;
                    ((EyeshotCollection<Entity>)((Environment)model).Entities)[entityUnderMouseCursor].Selected = true;
                    this._lastEntityIndex = entityUnderMouseCursor;
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// When the vehicle's own line is selected too, the base move handles both together;
        /// otherwise the vehicle is detached and re-attached, either to the guided line it was
        /// dropped on or, failing that, back to its old line.
        /// </summary>
        public override void Move_MouseUp(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            if (model.SelectedNodeReferences.Contains(model.NodeReferenceByID[this.LineID]))
            {
                base.Move_MouseUp(model, moveTo, moveFrom);
            }
            else
            {
                NodeReference nodeReference = (NodeReference)null;
                if (this._lastEntityIndex >= 0)
                    nodeReference = ((EyeshotCollection<Entity>)((Environment)model).Entities)[this._lastEntityIndex] as NodeReference;
                RefTransportLine refTransportLine1 = model.NodeReferenceByID[this.LineID] as RefTransportLine;
                // The old distance is saved here so the fallback branch can re-attach the vehicle
                // at the same spot on its previous line.
                double distance = this.Distance;
                this.UnconnectToLine(refTransportLine1, this);
                RefTransportLine refTransportLine2;
                if (nodeReference is RefTransportLine && nodeReference.Core is GuidedLine)
                {
                    refTransportLine2 = nodeReference as RefTransportLine;
                    GuidedLine core = refTransportLine2.Core as GuidedLine;
                    // The drop point takes the line start's Z, so only the horizontal offset
                    // counts; e.g. start (0,0,100) and drop (300,400,*) give a distance of 500.
                    // This is a straight-line distance from the start point, not a length measured
                    // along the path.
                    Jalvatia.Geometry.PVector3 point = new Jalvatia.Geometry.PVector3(moveTo.X, moveTo.Y, ((TransportLine)core).StartPoint.PosVec3.Z);
                    this.Distance = Math.Round(Jalvatia.Geometry.PVector3.Distance(((TransportLine)core).StartPoint.PosVec3, point), 0);
                    this.Selected = true;
                }
                else
                {
                    refTransportLine2 = refTransportLine1;
                    this.Distance = distance;
                }
                this.ConnectToLine(refTransportLine2, this, this.Distance);
                ((Vehicle)this.Core).UpdateAnimationPos();
                // Clears the animation transformation before the static Transformation is rebuilt
                // from the core's updated position.
                this.CurrentTransformationForAnimation = (Transformation)null;
                Jalvatia.Geometry.PVector3 posVec3 = this._core.PosVec3;
                Transformation transformation = new Transformation(this._core.RotateMatrix);
                // Composes the core's rotation with a translation to its position, so the triangle
                // is turned about the origin first and then placed at the vehicle.
                Transformation t = new Translation(posVec3.X, posVec3.Y, posVec3.Z) * transformation;
                this.Transformation = t;
                // Clears the hover memory so the next drag starts fresh, and unhighlights the line
                // the vehicle ended on.
                this._lastEntityIndex = -1;
                refTransportLine2.Selected = false;
            }
        }

        /// <summary>
        /// Returns the preview mesh to its unrotated heading and re-centres it on the cursor in XY,
        /// using the midpoint of its bounding box as the centre; it does nothing when there is no
        /// temp entity or the first one is not a Mesh.
        /// </summary>
        private void ResetTriangleRotation(JalvatiaBaseModel model, Point3D moveTo)
        {
            if (this.TempEntities.Count <= 0)
                return;
            devDept.Eyeshot.Entities.Mesh mesh = this.TempEntities[0] as devDept.Eyeshot.Entities.Mesh;
            if (mesh == null)
                return;
            mesh.Rotate(-this._rotationAngle, Vector3D.AxisZ);
            this._rotationAngle = 0.0;
            Point3D point3D = new Point3D((((Point2D)mesh.BoxMax).X + ((Point2D)mesh.BoxMin).X) / 2.0, (((Point2D)mesh.BoxMax).Y + ((Point2D)mesh.BoxMin).Y) / 2.0, (mesh.BoxMax.Z + mesh.BoxMin.Z) / 2.0);
            Vector3D pt = new Vector3D(((Point2D)moveTo).X - ((Point2D)point3D).X, ((Point2D)moveTo).Y - ((Point2D)point3D).Y, 0.0);
            mesh.Translate(pt);
            ((Environment)model).Entities.Regen((RegenOptions)null);
            ((Environment)model).Entities.UpdateBoundingBox();
            ((Environment)model).Invalidate();
        }

        /// <summary>
        /// Insertion preview: outside any entity the triangle is unrotated and the selection
        /// cleared; over a guided line, that line is highlighted and the preview triangle is turned
        /// to the line's heading and centred on the cursor.
        /// </summary>
        public override void Insert_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {

            try
            {
                base.Insert_MouseMove(model, moveTo, moveFrom);
                int entityUnderMouseCursor = ((Environment)model).GetEntityUnderMouseCursor(model.MouseLocation, true);
                if (entityUnderMouseCursor < 0)
                {
                    this.ResetTriangleRotation(model, moveTo);
                    ((Environment)model).Entities.ClearSelection();
                    this._lastEntityIndex = -1;
                }
                else
                {
                    // Same entity as the previous event, so the rotation and highlight already
                    // match and the rest of the work is skipped.
                    if (this._lastEntityIndex == entityUnderMouseCursor)
                        return;
                    ((Environment)model).Entities.ClearSelection();
                    RefTransportLine refTransportLine = ((EyeshotCollection<Entity>)((Environment)model).Entities)[entityUnderMouseCursor] as RefTransportLine;
                    if (refTransportLine == null || !(refTransportLine is RefTransportLine) || !(refTransportLine.Core is GuidedLine))
                        return;
                    ((EyeshotCollection<Entity>)((Environment)model).Entities)[entityUnderMouseCursor].Selected = true;
                    this._lastEntityIndex = entityUnderMouseCursor;
                    double num1 = 0.0;
                    TransportLine coreLine = refTransportLine.Core as TransportLine;
                    // For curved lines the heading is sampled at half the arc length plus
                    // ArrowInterval, i.e. 250 units past the middle of the arc.
                    if (coreLine is ICurvedLine)
                    {
                        ICurvedLine curvedLine = coreLine as ICurvedLine;
                        num1 = curvedLine.GetObjectRadianAtDistance(curvedLine.GetLengthByRadiusNArcDegree(curvedLine.Radius, curvedLine.ArcDegree) / 2.0 + RefVehicle.ArrowInterval);
                    }
                    else
                    {
                        // For straight lines the heading is the start-to-end direction in XY,
                        // measured as an angle from +Y because the triangle's apex points along
                        // +Y.
                        Vector3D vector3D = new Vector3D(coreLine.EndPoint.PosVec3.X - coreLine.StartPoint.PosVec3.X, coreLine.EndPoint.PosVec3.Y - coreLine.StartPoint.PosVec3.Y, 0.0);
                        // A line whose start and end coincide has no direction, so the preview is
                        // left unrotated; the highlight and _lastEntityIndex set above remain.
                        if (vector3D.Length == 0.0)
                            return;
                        vector3D.Normalize();
                        num1 = (double)Jalvatia.Geometry.PVector2.AbsoluteAngleRadian(new Jalvatia.Geometry.PVector2(0.0, 1.0), new Jalvatia.Geometry.PVector2(((Point2D)vector3D).X, ((Point2D)vector3D).Y));
                    }
                    if (this.TempEntities.Count > 0)
                    {
                        devDept.Eyeshot.Entities.Mesh mesh = this.TempEntities[0] as devDept.Eyeshot.Entities.Mesh;
                        if (mesh != null)
                        {
                            // The previous angle is undone before the new one is applied, keeping
                            // _rotationAngle equal to the mesh's total turn.
                            mesh.Rotate(-this._rotationAngle, Vector3D.AxisZ);
                            mesh.Rotate(num1, Vector3D.AxisZ);
                            this._rotationAngle = num1;
                            Point3D point3D = new Point3D((((Point2D)mesh.BoxMax).X + ((Point2D)mesh.BoxMin).X) / 2.0, (((Point2D)mesh.BoxMax).Y + ((Point2D)mesh.BoxMin).Y) / 2.0, (((Entity)mesh).BoxMax.Z + ((Entity)mesh).BoxMin.Z) / 2.0);
                            Vector3D pt = new Vector3D(((Point2D)moveTo).X - ((Point2D)point3D).X, ((Point2D)moveTo).Y - ((Point2D)point3D).Y, 0.0);
                            mesh.Translate(pt);
                        }
                    }
                    // Lifts the reference to the cursor's Z so the preview sits at the hovered
                    // line's height.
                    this.Translate(0.0, 0.0, moveTo.Z - this.CurrentPoint.Z);
                    ((Environment)model).Entities.Regen((RegenOptions)null);
                    ((Environment)model).Entities.UpdateBoundingBox();
                    ((Environment)model).Invalidate();
                    this._lastEntityIndex = entityUnderMouseCursor;
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        protected virtual string GetTypeName()
        {
            return typeof(RefVehicle).Name;
        }

        /// <summary>
        /// Completes an insertion by creating the core if it is missing, registering a block named
        /// after the core that copies the entities of the block named for this runtime type, and
        /// attaching a new RefVehicle to a guided line. Returns true with that one reference, false
        /// after a message when no guided line is found, and false after logging on any exception.
        /// </summary>
        public override bool Insert_MouseUp(
          JalvatiaBaseModel model,
          Point3D moveTo,
          out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();
            try
            {
                NodeReference nodeReference = (NodeReference)null;
                if (this._core == null)
                {
                    this._core = this.CreateMatchSimObj() as SimNode;
                    ((TXNode)this._core).Height = this.Height;
                }
                Block block1 = new Block(this._core.Name);
                foreach (Entity entity in ((KeyedCollection<string, Block>)((Environment)model).Blocks)[this.GetType().Name].Entities)
                    block1.Entities.Add(entity);
                if (!((KeyedCollection<string, Block>)((EyeshotKeyedCollection<Block>)((Environment)model).Blocks)).Contains(this._core.Name))
                    ((EyeshotKeyedCollection<Block>)((Environment)model).Blocks).Add(block1);
                RefVehicle objectToAdd = (RefVehicle)this.CreateNodeReference(this._core.Name);
                objectToAdd.Core = (SimNode)this._core;
                objectToAdd.Height = this.Height;
                int entityUnderMouseCursor = ((Environment)model).GetEntityUnderMouseCursor(model.MouseLocation, true);
                if (entityUnderMouseCursor >= 0)
                    nodeReference = (NodeReference)((EyeshotCollection<Entity>)((Environment)model).Entities)[entityUnderMouseCursor];
                if (nodeReference == null)
                {
                    // With nothing under the cursor, the target falls back to the recorded LineID
                    // and then to the core vehicle's own Line.
                    if ((int)this.LineID != 0)
                    {
                        nodeReference = model.NodeReferenceByID[this.LineID];
                    }
                    else
                    {
                        GuidedLine line = ((Vehicle)this.Core).Line;
                        if (line != null && line.ID != 0U)
                            nodeReference = model.NodeReferenceByID[line.ID];
                    }
                }
                if (nodeReference is RefTransportLine && nodeReference.Core is GuidedLine)
                {
                    RefTransportLine refLine = nodeReference as RefTransportLine;
                    GuidedLine core = refLine.Core as GuidedLine;
                    Vehicle vehicle = this.Core as Vehicle;
                    double distance    = 0.0;
                    // A moveTo at the XY origin combined with a positive stored distance marks a
                    // placement without a click position, so the vehicle's own distance is reused
                    // instead of measuring from (0,0).
                    if (((Point2D)moveTo).X == 0.0 && ((Point2D)moveTo).Y == 0.0 && vehicle.Distance > 0.0)
                    {
                        distance = vehicle.Distance;
                    }
                    else
                    {
                        Jalvatia.Geometry.PVector3 point = new Jalvatia.Geometry.PVector3(((Point2D)moveTo).X, ((Point2D)moveTo).Y, core.StartPoint.PosVec3.Z);
                        distance = Math.Round(Jalvatia.Geometry.PVector3.Distance(core.StartPoint.PosVec3, point), 0);
                    }                    
                    // Attaches the new reference; its core is the same object as this._core, so
                    // the vehicle updated and positioned below is the one just attached.
                    this.ConnectToLine(refLine, objectToAdd, distance);
                    vehicle.UpdateAnimationPos();
                    Jalvatia.Geometry.PVector3 posVec3 = this._core.PosVec3;
                    Transformation transformation = new Transformation(this._core.RotateMatrix);
                    Transformation transformation2 = new Translation(posVec3.X, posVec3.Y, posVec3.Z) * transformation;
                    objectToAdd.Transformation = transformation2;
                    returnValues.Add((NodeReference)objectToAdd);

                    return true;
                }
                else
                    MessageBox.Show("The vehicle must be inserted on top of the Guided Line.");
                return false;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Same flow as Insert_MouseUp, except the target line is looked up by the given id rather
        /// than taken from the cursor or LineID.
        /// </summary>
        public override bool Insert_MouseUp_second(
          JalvatiaBaseModel model,
          Point3D moveTo,
          uint id,
          out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();
            try
            {
                NodeReference nodeReference = (NodeReference)null;
                if (this._core == null)
                {
                    this._core = this.CreateMatchSimObj() as SimNode;
                    ((TXNode)this._core).Height = this.Height;
                }
                Block block1 = new Block(this._core.Name);
                foreach (Entity entity in ((KeyedCollection<string, Block>)((Environment)model).Blocks)[this.GetType().Name].Entities)
                    block1.Entities.Add(entity);
                if (!((KeyedCollection<string, Block>)((EyeshotKeyedCollection<Block>)((Environment)model).Blocks)).Contains(this._core.Name))
                    ((EyeshotKeyedCollection<Block>)((Environment)model).Blocks).Add(block1);
                RefVehicle objectToAdd = (RefVehicle)this.CreateNodeReference(this._core.Name);
                objectToAdd.Core = (SimNode)this._core;
                objectToAdd.Height = this.Height;
                nodeReference = model.NodeReferenceByID[id];
                if (nodeReference is RefTransportLine && nodeReference.Core is GuidedLine)
                {
                    RefTransportLine refLine = nodeReference as RefTransportLine;
                    GuidedLine core = refLine.Core as GuidedLine;
                    Vehicle vehicle = this.Core as Vehicle;
                    double distance = 0.0;
                    if (((Point2D)moveTo).X == 0.0 && ((Point2D)moveTo).Y == 0.0 && vehicle.Distance > 0.0)
                    {
                        distance = vehicle.Distance;
                    }
                    else
                    {
                        Jalvatia.Geometry.PVector3 point = new Jalvatia.Geometry.PVector3(((Point2D)moveTo).X, ((Point2D)moveTo).Y, core.StartPoint.PosVec3.Z);
                        distance = Math.Round(Jalvatia.Geometry.PVector3.Distance(core.StartPoint.PosVec3, point), 0);
                    }
                    this.ConnectToLine(refLine, objectToAdd, distance);
                    vehicle.UpdateAnimationPos();
                    Jalvatia.Geometry.PVector3 posVec3 = this._core.PosVec3;
                    Transformation transformation = new Transformation(this._core.RotateMatrix);
                    Transformation transformation2 = new Translation(posVec3.X, posVec3.Y, posVec3.Z) * transformation;
                    objectToAdd.Transformation = transformation2;
                    returnValues.Add((NodeReference)objectToAdd);

                    return true;
                }
                else
                    MessageBox.Show("The vehicle must be inserted on top of the Guided Line.");
                return false;
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Links both sides: the reference records the line ID, distance and layer and joins
        /// refLine.Vehicles, while the core vehicle takes the line's parent node and floor and is
        /// handed to the GuidedLine at that distance. The GuidedLine add is skipped when the
        /// vehicle is already there, so the simulation line never lists it twice.
        /// </summary>
        public void ConnectToLine(
          RefTransportLine refLine,
          RefVehicle refVehicle,
          double distance)
        {
            refVehicle.LineID = refLine.ID;
            refVehicle.Distance = distance;
            refVehicle.LayerName = ((Entity)refLine).LayerName;
            refLine.Vehicles.Add(refVehicle);
            refVehicle.Core.ParentNode = refLine.Core.ParentNode;
            Vehicle vehicle = (Vehicle)refVehicle.Core;
            GuidedLine core = (GuidedLine)refLine.Core;
            ((TXNode)refVehicle.Core).UpdateFloor();
            if (!core.Vehicles.Contains(vehicle))
                core.AddVehicle((Vehicle)refVehicle.Core, distance);
            vehicle.Bay = vehicle.Bay;
        }

        /// <summary>
        /// Removes the vehicle from both the reference line's list and the GuidedLine; refLine must
        /// not be null, as it is dereferenced directly.
        /// </summary>
        public void UnconnectToLine(RefTransportLine refLine, RefVehicle refVehicle)
        {
            refLine.Vehicles.Remove(refVehicle);
            ((GuidedLine)refLine.Core).RemoveVehicle((Vehicle)refVehicle.Core);
        }

        /// <summary>
        /// Builds a fresh core copying Height and Size, plus its own block and reference, and
        /// attaches it to the pasted copy of the original vehicle's line found through
        /// beforeAfterNodes. If that line was not part of the paste, nothing is attached and
        /// returnValues stays empty, yet the method still returns true.
        /// </summary>
        public override bool Paste(
          JalvatiaBaseModel model,
          Point3D moveTo,
          ref Dictionary<SimNode, SimNode> beforeAfterNodes,
          out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();
            SimNode core = this.CreateMatchSimObj() as SimNode;
            ((TXNode)core).Height = this.Height;
            core.Size = ((SimObj)this.Core).Size;
            Block block1 = new Block(core.Name);
            foreach (Entity entity in ((KeyedCollection<string, Block>)((Environment)model).Blocks)[this.GetType().Name].Entities)
                block1.Entities.Add(entity);
            if (!((KeyedCollection<string, Block>)((EyeshotKeyedCollection<Block>)((Environment)model).Blocks)).Contains(core.Name))
                ((EyeshotKeyedCollection<Block>)((Environment)model).Blocks).Add(block1);
            RefVehicle objectToAdd = (RefVehicle)this.CreateNodeReference(core.Name);
            objectToAdd.Core = core;
            objectToAdd.Height = this.Height;
            Vehicle vehicle = (Vehicle)this.Core;
            SimNode pastedLine;
            // Dictionary lookup by the original line; a null vehicle.Line would make TryGetValue
            // throw ArgumentNullException, since this method has no catch.
            RefTransportLine objectToAdd1 = beforeAfterNodes.TryGetValue((SimNode)vehicle.Line, out pastedLine) ? (RefTransportLine)model.NodeReferenceByID[pastedLine.ID] : null;
            if (objectToAdd1 != null)
            {
                GuidedLine core1 = objectToAdd1.Core as GuidedLine;
                Vehicle vehicle1 = core as Vehicle;
                double distance = 0.0;
                if (((Point2D)moveTo).X == 0.0 && ((Point2D)moveTo).Y == 0.0 && vehicle1.Distance > 0.0)
                {
                    distance = vehicle1.Distance;
                }
                else
                {
                    Jalvatia.Geometry.PVector3 point = new Jalvatia.Geometry.PVector3(((Point2D)moveTo).X, ((Point2D)moveTo).Y, core1.StartPoint.PosVec3.Z);
                    distance = Math.Round(Jalvatia.Geometry.PVector3.Distance(core1.StartPoint.PosVec3, point), 0);
                }

                this.ConnectToLine(objectToAdd1, objectToAdd, distance);
                vehicle1.UpdateAnimationPos();
                Jalvatia.Geometry.PVector3 posVec3_3 = core.PosVec3;
                Transformation transformation = new Transformation(core.RotateMatrix);
                Transformation transformation2 = new Translation(posVec3_3.X, posVec3_3.Y, posVec3_3.Z) * transformation;
                objectToAdd.Transformation = transformation2;
                returnValues.Add((NodeReference)objectToAdd);
            }
            return true;
        }

        /// <summary>
        /// After the base move, recolours only while the engine runs or an animation node is in
        /// use, and only when the state-based toggle is on. States not listed keep white, and Color
        /// is written only when it actually changes.
        /// </summary>
        public override void MoveTo(DrawParams data)
        {
            base.MoveTo(data);
            try
            {
                if (SimEngine.Instance.EngineState != ENGINE_STATE.RUN && (ModelManager.Instance.AnimationNode == null || !ModelManager.Instance.AnimationNode.IsUse))
                    return;
                Vehicle core = this.Core as Vehicle;
                System.Drawing.Color gray = System.Drawing.Color.White;
                if (ModelManager.Instance.StateBasedVehicleTogSwitch && core != null)
                {
                    switch (core.State)
                    {
                        case VEHICLE_STATE.NORMAL:
                            gray = System.Drawing.Color.FromArgb((int)byte.MaxValue, 150, 150);
                            break;
                        case VEHICLE_STATE.STOP:
                            gray = System.Drawing.Color.FromArgb((int)byte.MaxValue, (int)byte.MaxValue, 50);
                            break;
                        case VEHICLE_STATE.DOWN:
                            gray = System.Drawing.Color.FromArgb(100, (int)byte.MaxValue, 100);
                            break;
                        case VEHICLE_STATE.TRANSFER:
                            gray = System.Drawing.Color.FromArgb(50, (int)byte.MaxValue, (int)byte.MaxValue);
                            break;
                        case VEHICLE_STATE.MEASURE:
                            gray = System.Drawing.Color.FromArgb(150, 100, (int)byte.MaxValue);
                            break;
                    }
                    if (System.Drawing.Color.Equals((object)this.Color, (object)gray))
                        return;
                    ((Entity)this).Color = gray;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Detaches this vehicle from the line recorded in LineID, on both the reference side and
        /// the GuidedLine side.
        /// </summary>
        public override void Clear(JalvatiaBaseModel model)
        {
            this.UnconnectToLine(model.NodeReferenceByID[this.LineID] as RefTransportLine, this);
        }
    }
}

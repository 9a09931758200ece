/*
 * Places a node on a transport line at a distance from the line's start point, keeping the drawn
 * line's LineComponents list and the simulation line's sensor or station list in step. While
 * dragging, the mouse-move handlers highlight a transport line under the cursor and remember its
 * entity index in _lastEntityIndex. On drop, insert or paste, the handlers work out a distance
 * from the drop point, or from the core's Length when the point is at X=0, Y=0. They then call
 * ConnectToLine, refresh the core's animation position and rebuild Transformation from the core's
 * position and rotation. Moving detaches from the old line first through UnconnectToLine, and
 * Clear detaches on removal.
 */
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Model.User;
using Simulation.Engine;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Logger;
using System.Windows.Forms;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace Jalvatia.Animation
{
    /// <summary>
    /// Holds the category label used to group node details; MAINCATEGORY is a compile-time
    /// constant, so changing it needs a rebuild of every assembly that uses it.
    /// </summary>
    public struct DetailPropertiesCategory
    {
        public const string MAINCATEGORY = "노드 정보";
    }

    public class RefLineComponent : NodeReference
    {
        /// <summary>
        /// Static, so one flag is shared by every instance rather than kept per node.
        /// </summary>
        public static bool IsInserted = false;

        /// <summary>
        /// Built from typeof names, so renaming Sensor or LineStation keeps these entries matching
        /// the type names.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        public static string[] UsableBaseSimNodeType = new string[] { typeof(Sensor).Name, typeof(LineStation).Name };

        [Browsable(false)]
        [Storable(false)]
        private static List<string> _usableSimNodeTypes = null;

        /// <summary>
        /// Filled from UsableBaseSimNodeType and NodeReference.InterfaceConstraints on the first
        /// read and then reused, so later changes to UsableBaseSimNodeType do not affect it.
        /// </summary>
        [Browsable(false)]
        [Storable(false)]
        public static List<string> UsableSimNodeTypes
        {
            get
            {
                if (_usableSimNodeTypes == null)
                {
                    _usableSimNodeTypes = BaseUtill.GetUsableSimNodeTypes(UsableBaseSimNodeType, NodeReference.InterfaceConstraints);
                }
                return _usableSimNodeTypes;
            }
        }

        /// <summary>
        /// ID of the RefTransportLine this component sits on, looked up in model.NodeReferenceByID;
        /// Insert_MouseUp treats 0 as no line.
        /// </summary>
        [Storable(true)]
        public uint LineID { get; set; }

        /// <summary>
        /// Distance along the line from its start point, set by ConnectToLine; when taken from a
        /// mouse point it is rounded to a whole unit.
        /// </summary>
        [Storable(false)]
        public double Distance { get; set; }

        /// <summary>
        /// Index into model.Entities of the last transport line highlighted under the cursor, or -1
        /// for none; mouse-move sets it and mouse-up reads it and resets it.
        /// </summary>
        private int _lastEntityIndex = -1;


        /// <summary>
        /// 참조 Block 으로 노드를 생성할 때 사용하는 생성자
        /// </summary>
        /// <param name="blockName"></param>
        public RefLineComponent(string blockName) : base(blockName)
        {
            IsPossibleMoved = false;
        }

        /// <summary>
        /// RefLineComponent 생성자
        /// </summary>
        /// <param name="blockName">참조블록 이름</param>
        /// <param name="simObj">매칭된 simObj 객체</param>
        public RefLineComponent(string blockName, SimObj simObj)
            : base(blockName)
        {
            IsPossibleMoved = false;
            // The as cast leaves Core null when simObj is not a SimNode.
            Core = simObj as SimNode;
        }
        /// <summary>
        /// Library ToolBox RefLineComponent 대한 btn_Lib_CheckedChanged에 사용하는 초기화 함수
        /// </summary>
        /// <param name="model"></param>
        /// <param name="objects"></param>
        public static void CreateBlock(JalvatiaBaseModel model, params object[] objects)
        {
            // The block is named after the declaring class, the same name Insert_MouseUp and Paste
            // read through GetType().Name when the instance is exactly RefLineComponent.
            Block newBlock = new Block(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);
            double w = 500;
            double h = 50;
            // A 500 by 50 rectangle centred on the origin in the XY plane, with corners (-250,-25)
            // to (250,25); the first corner is repeated to close the outline.
            var refMesh = Mesh.CreatePlanar(
                new List<Point3D> { new Point3D(-w / 2, -h / 2, 0), new Point3D(w / 2, -h / 2, 0), new Point3D(w / 2, h / 2, 0), new Point3D(-w / 2, h / 2, 0), new Point3D(-w / 2, -h / 2, 0) }, Mesh.natureType.Smooth);
            // byParent makes the mesh take its colour from the block reference that draws it, not
            // from the mesh itself.
            refMesh.ColorMethod = colorMethodType.byParent;
            refMesh.Color = Color.LightSkyBlue;
            newBlock.Entities.Add(refMesh);

            model.Blocks.Add(newBlock);
        }

        public override void Move_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                // The component follows the cursor freely by the drag delta; it only snaps onto a
                // line in Move_MouseUp.
                Vector3D Diff = Vector3D.Subtract(moveTo, moveFrom);

                Point3D cp = CurrentPoint + Diff;
                Translate(Diff.X, Diff.Y, Diff.Z);

                //Point on Entity//
                int Index = model.GetEntityUnderMouseCursor(model.MouseLocation, true);
                // Nothing under the cursor clears the target, so a drop here keeps the original
                // line.
                if (Index < 0)
                {
                    _lastEntityIndex = -1;
                    return;
                }

                // The same entity is still hovered, so the selection does not need to be set
                // again.
                if (_lastEntityIndex == Index)
                    return;

                NodeReference refNode = model.Entities[Index] as NodeReference;
                if (refNode == null)
                    return;

                // A hovered entity that is not a transport line returns without resetting
                // _lastEntityIndex, so the last line hovered stays the drop target; unlike
                // Insert_MouseMove, the selection is not cleared here.
                if (!(refNode is RefTransportLine))
                    return;

                model.Entities[Index].Selected = true;

                _lastEntityIndex = Index;
            }
            catch (System.Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 마우스를 움직인 후에 Left Button 을 up 할 때 실행하는 함수, 움직이고 부착할 RefLine 을 받아온다
        /// </summary>
        /// <param name="model"></param>
        /// <param name="moveTo"></param>
        public override void Move_MouseUp(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            // When the component's own line is among the selected nodes, the base move handling
            // runs and no re-attachment happens.
            if (model.SelectedNodeReferences.Contains(model.NodeReferenceByID[LineID]))
            {
                base.Move_MouseUp(model, moveTo, moveFrom);

                return;
            }

            NodeReference refNode = null;
            // Move_MouseMove only stores indices whose entity was a RefTransportLine, so this cast
            // holds as long as the entity list has not changed since.
            if (_lastEntityIndex >= 0)
                refNode = (NodeReference)model.Entities[_lastEntityIndex];

            // The current line and distance are saved before detaching, so a drop away from any
            // line restores the original attachment.
            var pickedLine = model.NodeReferenceByID[LineID] as RefTransportLine;
            double pickedLineDistance = Distance;
            // Detaching first means that reconnecting, even to the same line, leaves no duplicate
            // entry in LineComponents or in the simulation line.
            UnconnectToLine(pickedLine, this);

            RefTransportLine refLine;
            if (refNode is RefTransportLine)
            {
                refLine = refNode as RefTransportLine;
                var transportLine = refLine.Core as TransportLine;

                // The drop point is lifted to the Z of the line's start point before measuring;
                // for example, start (0,0,100) and drop (300,400,0) give endPoint (300,400,100)
                // and a distance of 500.
                PVector3 endPoint = new PVector3(moveTo.X, moveTo.Y, transportLine.StartPoint.PosVec3.Z);
                double distance = System.Math.Round(PVector3.Distance(transportLine.StartPoint.PosVec3, endPoint), 0);

                Distance = distance;
                Selected = true;
            }
            else
            {
                refLine = pickedLine;
                Distance = pickedLineDistance;
            }

            ConnectToLine(refLine, this, Distance);

            // The core's animation position is updated before PosVec3 and RotateMatrix are read
            // below.
            if (Core is Sensor)
                ((Sensor)Core).UpdateAnimationPos();
            else if (Core is LineStation)
                ((LineStation)Core).UpdateAnimationPos();

            CurrentTransformationForAnimation = null;
            {
                PVector3 sp = _core.PosVec3;
                var rotateM = new Transformation(_core.RotateMatrix);
                var trans = new Translation(sp.X, sp.Y, sp.Z);
                // trans * rotateM rotates about the local origin first and then moves the node to
                // the core's position.
                var tr = trans * rotateM;
                Transformation = tr;
            }

            _lastEntityIndex = -1;

            MoveLink(model);
        }

        public override void Insert_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                // Runs the base handling, then the same hover logic as Move_MouseMove, but clears
                // the selection whenever the target changes so that only one line stays
                // highlighted.
                base.Insert_MouseMove(model, moveTo, moveFrom);

                int Index = model.GetEntityUnderMouseCursor(model.MouseLocation, true);
                if (Index < 0)
                {
                    //Remove Selection//
                    model.Entities.ClearSelection();

                    _lastEntityIndex = -1;
                    return;
                }

                if (_lastEntityIndex == Index)
                    return;

                //Remove Selection//
                model.Entities.ClearSelection();

                NodeReference refNode = model.Entities[Index] as NodeReference;
                if (refNode == null)
                    return;

                if (!(refNode is RefTransportLine))
                    return;

                model.Entities[Index].Selected = true;

                _lastEntityIndex = Index;
            }
            catch (System.Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
        }

		/// <summary>
		/// Attaches this instance itself, not a new node, to the node with ID idx, creating a core
		/// first if none exists. On success it returns true with this as the only entry in
		/// returnValues. A target that is not a transport line shows a message and returns false.
		/// </summary>
		public override bool Insert_MouseUp_second(JalvatiaBaseModel model, Point3D moveTo, uint idx, out List<NodeReference> returnValues)
		{
            returnValues = new List<NodeReference>();
            try
            {
                NodeReference refNode = null;

                if (_core == null)
                {
                    _core = CreateMatchSimObj() as SimNode;
                }

                refNode = model.NodeReferenceByID[idx];
                if (refNode is RefTransportLine)
                {

                    RefTransportLine refLine = refNode as RefTransportLine;
                    TransportLine transportLine = refLine.Core as TransportLine;

                    double distance = 0;
                    // X=0, Y=0 counts as no drop point, so the distance comes from the core's
                    // Length when it is positive and otherwise stays 0; for example, a Sensor with
                    // Length 1200 is placed at 1200. A real drop exactly at the origin also takes
                    // this path.
                    if (moveTo.X == 0 && moveTo.Y == 0)
                    {
                        if (Core is Sensor && ((Sensor)Core).Length > 0)
                            distance = ((Sensor)Core).Length;
                        else if (Core is LineStation && ((LineStation)Core).Length > 0)
                            distance = ((LineStation)Core).Length;
                    }
                    else
                    {
                        PVector3 endPoint = new PVector3(moveTo.X, moveTo.Y, transportLine.StartPoint.PosVec3.Z);
                        distance = System.Math.Round(PVector3.Distance(transportLine.StartPoint.PosVec3, endPoint), 0);
                    }

                    ConnectToLine(refLine, this, distance);

                    if (Core is Sensor)
                        ((Sensor)Core).UpdateAnimationPos();
                    else if (Core is LineStation)
                        ((LineStation)Core).UpdateAnimationPos();

                    {
                        PVector3 sp = _core.PosVec3;
                        var rotateM = new Transformation(_core.RotateMatrix);
                        var trans = new Translation(sp.X, sp.Y, sp.Z);
                        var tr = trans * rotateM;

                        base.Transformation = tr;
                    }

                    returnValues.Add(this);

                    _lastEntityIndex = -1;

                    return true;
                }

                MessageBox.Show("The specified Node must be inserted on the line.");
                _lastEntityIndex = -1;
                return false;
            }
            catch (System.Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                _lastEntityIndex = -1;
                return false;
            }
        }

		/// <summary>
		/// Uses this instance as a template: it builds a block named after the core from the class
		/// block's entities, creates a new node that shares this Core and attaches that node to the
		/// line under the cursor or to the stored LineID.
		/// </summary>
		public override bool Insert_MouseUp(JalvatiaBaseModel model, Point3D moveTo, out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();
            try
            {
                NodeReference refNode = null;

                if (_core == null)
                {
                    _core = CreateMatchSimObj() as SimNode;
                }

                //Point on Entity//
                int Index = model.GetEntityUnderMouseCursor(model.MouseLocation, true);

                if (Index >= 0)
                {
                    refNode = (NodeReference)model.Entities[Index];
                }

                // With nothing or only a transport point under the cursor, it falls back to the
                // line stored in LineID, if any.
                if (refNode == null || refNode is RefTransportPoint)
                {
                    if (LineID != 0)
                        refNode = model.NodeReferenceByID[LineID];
                }


                if (refNode is RefTransportLine)
                {

                    Block refBlock = new Block(_core.Name);
                    foreach (Entity entity in model.Blocks[this.GetType().Name].Entities)
                    {
                        refBlock.Entities.Add(entity);
                    }

                    // 새로 생긴 Node의 Block이 기존의 Block에 없을 경우
                    // Node의 Block을 새로 추가한다.
                    if (!model.Blocks.Contains(_core.Name))
                        model.Blocks.Add(refBlock);

                    NodeReference newNode = CreateNodeReference(_core.Name);
                    // The new node shares this template's Core object, so the UpdateAnimationPos
                    // call and the transform below describe the new node.
                    newNode.Core = Core;

                    RefTransportLine refLine = refNode as RefTransportLine;
                    TransportLine transportLine = refLine.Core as TransportLine;

                    double distance = 0;
                    if (moveTo.X == 0 && moveTo.Y == 0)
                    {
                        if (Core is Sensor && ((Sensor)Core).Length > 0)
                            distance = ((Sensor)Core).Length;
                        else if (Core is LineStation && ((LineStation)Core).Length > 0)
                            distance = ((LineStation)Core).Length;
                    }
                    else
                    {
                        PVector3 endPoint = new PVector3(moveTo.X, moveTo.Y, transportLine.StartPoint.PosVec3.Z);
                        distance = System.Math.Round(PVector3.Distance(transportLine.StartPoint.PosVec3, endPoint), 0);
                    }

                    ConnectToLine(refLine, (RefLineComponent)newNode, distance);

                    if (Core is Sensor)
                        ((Sensor)Core).UpdateAnimationPos();
                    else if (Core is LineStation)
                        ((LineStation)Core).UpdateAnimationPos();

                    {
                        PVector3 sp = _core.PosVec3;
                        var rotateM = new Transformation(_core.RotateMatrix);
                        var trans = new Translation(sp.X, sp.Y, sp.Z);
                        var tr = trans * rotateM;

                        newNode.Transformation = tr;
                    }

                    returnValues.Add((NodeReference)newNode);

                    _lastEntityIndex = -1;

                    return true;
                }

                MessageBox.Show("The specified Node must be inserted on the line.");
                _lastEntityIndex = -1;
                return false;
            }
            catch (System.Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
                _lastEntityIndex = -1;
                return false;
            }
        }

        /// <summary>
        /// Records the line on the component, adds it to the line's list, gives its core the line
        /// core's parent, and then registers it with the simulation line. The sensor or station
        /// choice tests this instance's Core, not refLineComponent.Core. A core that is neither
        /// gets only the reference-side bookkeeping.
        /// </summary>
        public virtual void ConnectToLine(RefTransportLine refLine, RefLineComponent refLineComponent, double distance)
        {
            refLineComponent.LineID = refLine.ID;
            refLineComponent.Distance = distance;

            refLineComponent.LayerName = refLine.LayerName;// LayerName(병합기준)은 Line의 Layer명을 따른다

            refLine.LineComponents.Add(refLineComponent);
            refLineComponent.Core.ParentNode = refLine.Core.ParentNode;

            //Line 시뮬레이션 코어에 추가
            if (Core is Sensor)
                ((TransportLine)refLine.Core).AddSensor((Sensor)refLineComponent.Core, distance);
            else if (Core is LineStation)
                ((TransportLine)refLine.Core).AddStation((LineStation)refLineComponent.Core, distance);
        }
        /// <summary>
        /// Reverses the list and simulation registration of ConnectToLine but leaves LineID,
        /// Distance, LayerName and ParentNode unchanged; the sensor or station choice again tests
        /// this instance's Core.
        /// </summary>
        public void UnconnectToLine(RefTransportLine refLine, RefLineComponent refLineComponent)
        {
            refLine.LineComponents.Remove(refLineComponent);

            //Line 시뮬레이션 코어에서 제거
            if (Core is Sensor)
                ((TransportLine)refLine.Core).RemoveSensor((Sensor)refLineComponent.Core);
            else if (Core is LineStation)
                ((TransportLine)refLine.Core).RemoveStation((LineStation)refLineComponent.Core);
        }

        /// <summary>
        /// Creates a new core with the same Size and attaches a new node to the pasted copy of the
        /// original's line, found through beforeAfterNodes, which maps original cores to their
        /// pasted ones. The line must therefore be pasted earlier in the same operation. If no copy
        /// is found, nothing is attached, and it still returns true with an empty list. Cores other
        /// than Sensor or LineStation return false.
        /// </summary>
        public override bool Paste(JalvatiaBaseModel model, Point3D moveTo, ref Dictionary<SimNode, SimNode> beforeAfterNodes, out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();
            returnValues = new List<NodeReference>();
            SimNode newSimCore = CreateMatchSimObj() as SimNode;
            newSimCore.Size = Core.Size;

            Block refBlock = new Block(newSimCore.Name);
            foreach (Entity entity in model.Blocks[this.GetType().Name].Entities)
            {
                refBlock.Entities.Add(entity);
            }

            // 새로 생긴 Node의 Block이 기존의 Block에 없을 경우
            // Node의 Block을 새로 추가한다.
            if (!model.Blocks.Contains(newSimCore.Name))
                model.Blocks.Add(refBlock);


            RefLineComponent newNode = (RefLineComponent)CreateNodeReference(newSimCore.Name);
            newNode.Core = newSimCore;
            newNode.Height = Height;

            RefTransportLine refLine = null;

            if (Core is LineStation)
            {
                LineStation thisStation = (LineStation)Core;
                refLine = beforeAfterNodes.TryGetValue(thisStation.Line, out SimNode pastedLine) ? (RefTransportLine)model.NodeReferenceByID[pastedLine.ID] : null;
            }
            else if (Core is Sensor)
            {
                Sensor thisSensor = (Sensor)Core;
                refLine = beforeAfterNodes.TryGetValue(thisSensor.Line, out SimNode pastedLine) ? (RefTransportLine)model.NodeReferenceByID[pastedLine.ID] : null;
            }
            else
            {
                return false;
            }

            if (refLine != null)
            {
                TransportLine transportLine = refLine.Core as TransportLine;

                double distance = 0;
                // The default distance here uses the new core's Length, not the original's.
                if (moveTo.X == 0 && moveTo.Y == 0)
                {
                    if (newSimCore is Sensor && ((Sensor)newSimCore).Length > 0)
                        distance = ((Sensor)newSimCore).Length;
                    else if (newSimCore is LineStation && ((LineStation)newSimCore).Length > 0)
                        distance = ((LineStation)newSimCore).Length;
                }
                else
                {
                    PVector3 endPoint = new PVector3(moveTo.X, moveTo.Y, transportLine.StartPoint.PosVec3.Z);
                    distance = System.Math.Round(PVector3.Distance(transportLine.StartPoint.PosVec3, endPoint), 0);
                }

                ConnectToLine(refLine, newNode, distance);

                if (newSimCore is Sensor)
                    ((Sensor)newSimCore).UpdateAnimationPos();
                else if (newSimCore is LineStation)
                    ((LineStation)newSimCore).UpdateAnimationPos();

                {
                    PVector3 sp = newSimCore.PosVec3;
                    var rotateM = new Transformation(newSimCore.RotateMatrix);
                    var trans = new Translation(sp.X, sp.Y, sp.Z);
                    var tr = trans * rotateM;

                    newNode.Transformation = tr;
                }

                returnValues.Add(newNode);

                // Dictionary.Add throws if this original core has already been mapped in the same
                // paste.
                beforeAfterNodes.Add(Core, newSimCore);
            }

            return true;
        }

		/// <summary>
		/// Detaches only when the line still exists in the model; otherwise nothing is done.
		/// </summary>
		public override void Clear(JalvatiaBaseModel model)
		{
            if (model.NodeReferenceByID.ContainsKey(LineID))
            {
                RefTransportLine refLine = model.NodeReferenceByID[LineID] as RefTransportLine;
                UnconnectToLine(refLine, this);
            }
        }
	}

    /// <summary>
    /// None is 0, so a default ModelActionType value means None.
    /// </summary>
    public enum ModelActionType
    {
        None = 0,
        Insert = 1,
        Moving = 2,
        EditTransformation = 3,
        Selecting = 4,
        Copy = 5,
    }

    /// <summary>
    /// Part_Cassette is 0, so a default PartType value is Part_Cassette, not Part.
    /// </summary>
    public enum PartType
    {
        Part_Cassette = 0,
        Part = 1,
    }
}

/*
 * Places and edits a reel-splitter group: two splitter boxes side by side, each with a buffer box
 * in front of it and a rail line between two rail points. Create adds two preview boxes to the
 * scene. MouseMove makes them follow the cursor and, after the first left click, turns them toward
 * one of four axis directions. The second left release builds the reference nodes and instanced
 * meshes, groups every child ID under ParentID, links each buffer to its splitter and start point,
 * and then constructs a fresh ReelSplitter for the next placement. Load rebuilds meshes from saved
 * nodes, and ChangeParameter moves the two sides to a new spacing. Reference nodes hold positions
 * 100 times the scene values, so values are divided by 100 going into the scene and multiplied by
 * 100 coming back.
 */
using Jalvatia.Designer.Element;
using THREE;
using System;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Logger;
using System.Drawing;

namespace Jalvatia.Designer
{
    /// <summary>
    /// One instance covers one placement. Its phase flag, its points, its direction and its two
    /// preview meshes are shared by MouseMove and MouseUp, so the two handlers must see the same
    /// instance between clicks.
    /// </summary>
    public class ReelSplitter : Shape
    {
        /// <summary>
        /// True until the first left release. It selects which MouseMove branch runs and whether a
        /// release only locks the start or commits the whole group.
        /// </summary>
        public bool FirstClick { get; set; }
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
        /// <summary>
        /// Direction the group extends in. Every branch compares its components with exactly 1 or
        /// -1, so only the four axis-aligned directions get their own layouts; it starts as +Y.
        /// </summary>
        public Vector3 UnitVector { get; set; }
        public THREE.Color LineColor { get; set; }
        public THREE.Color SplitterColor { get; set; }
        public THREE.Color BufferColor { get; set; }
        public THREE.Color PointColor { get; set; }
        /// <summary>
        /// Preview boxes made by Create. Until Create runs they are null and MouseUp returns
        /// without building anything.
        /// </summary>
        public Mesh LeftSplitter { get; set; }
        public Mesh RightSplitter { get; set; }

        /// <summary>
        /// Distance past the group centre at which each rail line ends, so the near and far lines
        /// overlap by twice this value across the centre.
        /// </summary>
        public float BufferLineSpacing { get; set; }
        /// <summary>
        /// Splitter and buffer sizes are used as mesh scales in the order (depth, length, height)
        /// on X, Y and Z.
        /// </summary>
        public float SplitterLength { get; set; }
        public float BufferLength { get; set; }
        public float SplitterHeight { get; set; }
        public float BufferHeight { get; set; }
        public float SplitterDepth { get; set; }
        public float BufferDepth { get; set; }
        /// <summary>
        /// Centre-to-centre distance between the two splitters in the preview. Each splitter is
        /// shifted by half of it from the shared midpoint.
        /// </summary>
        public float ReelSpacing { get; set; }

        /// <summary>
        /// Sets the defaults for a new placement and assigns this instance to SM.Object. ParentID
        /// stays -1 until MouseUp or Load gives the group a real ID.
        /// </summary>
        public ReelSplitter(ShapeManager shapeManager) : base(shapeManager)
        {
            FirstClick = true;
            StartPoint = new Vector3(999, 999, 999);
            EndPoint = new Vector3();

            SplitterColor = SM.ConvertHexToColor("0x7D7DFF");
            BufferColor = SM.ConvertHexToColor("0xffffff");
            LineColor = SM.ConvertHexToColor("0x66CDAA");
            PointColor = SM.ConvertHexToColor("0xff0000");

            UnitVector = new Vector3(0, 1, 0);

            BufferLineSpacing = 3;
            SplitterLength = 24;
            BufferLength = 16;
            SplitterHeight = 16;
            BufferHeight = 1;
            SplitterDepth = 15;
            BufferDepth = 15;
            // With the default depth of 15 this is 31.5, so each preview splitter sits 15.75 from
            // the midpoint.
            ReelSpacing = 16.5f + SplitterDepth;

            SM.Object = this;
            ParentID = -1;
        }

        /// <summary>
        /// Must run before MouseMove has any effect, because MouseMove checks that TempMeshs is not
        /// empty. Both previews are drawn in BufferColor and only switch to SplitterColor when
        /// MouseUp commits them.
        /// </summary>
        public override void Create(ModelDesigner editor)
        {
            LeftSplitter = GetOpacityBoxUnit(BufferColor);
            RightSplitter = GetOpacityBoxUnit(BufferColor);

            // The scale is (depth, length, height), so an unrotated splitter is 15 wide on X, 24
            // long on Y and 16 high on Z.
            RightSplitter.Scale = new Vector3(SplitterDepth, SplitterLength, SplitterHeight);
            LeftSplitter.Scale = new Vector3(SplitterDepth, SplitterLength, SplitterHeight);

            editor.DESIGNER._scene.Add(LeftSplitter);
            editor.DESIGNER._scene.Add(RightSplitter);

            TempMeshs.Add(LeftSplitter);
            TempMeshs.Add(RightSplitter);
        }
        /// <summary>
        /// Rebuilds meshes from saved records. Each record's _id is looked up as a RefReelSplitter,
        /// and each of its coupled models is drawn with one reusable template mesh per kind. The
        /// template's position and rotation are set for that model just before the SetInstanceMesh
        /// call. Records whose _id does not parse or is not in NodeReferenceByID are skipped. The
        /// try covers the whole loop, so an exception ends processing of the remaining records.
        /// </summary>
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                Mesh pointObj = GetPointUnit(PointColor);
                Mesh lineObj = GetLineUnit(LineColor);
                Mesh conObj = GetConUnit(PointColor);
                Mesh splitterObj = GetBoxUnit(SplitterColor);
                Mesh bufferObj = GetBoxUnit(BufferColor);

                // One template per kind is reused for every model. The values must be set for each
                // model before its SetInstanceMesh call, not afterwards.
                splitterObj.Scale = new Vector3(SplitterDepth, SplitterLength, SplitterHeight);
                bufferObj.Scale = new Vector3(BufferDepth, BufferLength, BufferHeight);
                // Rail points are flattened to 2 by 1 by 2, the same scale MouseUp gives new
                // points.
                pointObj.Scale = new Vector3(2, 1, 2);

                foreach (var attr in data)
                {
                    uint oriID;
                    // A record without an _id key falls back to the string "1" and is looked up as
                    // ID 1.
                    bool refModelCheck = uint.TryParse(attr.GetValueOrDefault("_id", "1"), out oriID);
                    if (refModelCheck)
                    {
                        if (editor.NodeReferenceByID.ContainsKey(oriID))
                        {
                            RefReelSplitter node = editor.NodeReferenceByID[oriID] as RefReelSplitter;
                            // The label entry uses the node's position divided by 100, converting
                            // it from node units to scene units.
                            editor.DESIGNER.DicNameLabel[oriID] = (node.Name, (node.Position.Clone() / 100));

                            #region
                            //고유 ID와 비고유ID 連계 -> undo,redo 편의를 위해
                            editor.DESIGNER._GroupByChildID.Add(node.ID, new List<uint>());
                            // Every coupled model below is recorded under this group key, the same
                            // structure MouseUp builds for a new group.
                            ParentID = (int)node.ID;


                            if (node.Direction.X == 0 && node.Direction.Y == 0)
                            {
                                UnitVector = new Vector3(0, 1, 0);
                            }

                            // The saved Direction becomes the current UnitVector, which decides
                            // the rotation applied below.
                            UnitVector = new Vector3((float)node.Direction.X, (float)node.Direction.Y, (float)node.Direction.Z);

                            // For an X-axis direction, splitters and buffers get a quarter turn
                            // about Z, matching the rotation MouseMove gives the previews. Points
                            // and lines take no rotation from this value.
                            float deg = 0;
                            if (UnitVector.X == 1 || UnitVector.X == -1)
                            {
                                deg = (float)Math.PI / 2;
                            }

                            Mesh mesh = null;
                            THREE.Color col = new THREE.Color();
                            foreach (NodeReference model in node.CoupledModels)
                            {
                                // Every coupled model ID joins the group list, whatever its type.
                                editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(model.ID);
                                if (model is RefSplitter) //Splitter mesh 지정
                                {
                                    // The node position divided by 100 gives the scene position,
                                    // for example 1575 becomes 15.75.
                                    splitterObj.Position = model.Position / 100;
                                    splitterObj.Rotation.Z = deg;
                                    mesh = splitterObj;
                                    col = SplitterColor;
                                }
                                else if (model is RefSplitterBuffer) //Buffer mesh 지정
                                {
                                    bufferObj.Position = model.Position / 100;
                                    bufferObj.Rotation.Z = deg;
                                    mesh = bufferObj;
                                    col = BufferColor;
                                }
                                else if (model is RefShuttleRailPoint) //Point mesh 지정
                                {
                                    pointObj.Position = model.Position / 100;
                                    mesh = pointObj;
                                    col = PointColor;
                                }
                                else if (model is RefShuttleRailLine) //Line mesh 지정
                                {
                                    // A line is drawn only when both end IDs resolve to
                                    // RefShuttleRailPoint nodes. Otherwise this branch leaves mesh
                                    // and col unchanged.
                                    RefShuttleRailLine rl = model as RefShuttleRailLine;
                                    uint fromPointID = rl.FromPointID;
                                    uint toPointID = rl.ToPointID;
                                    if (editor.NodeReferenceByID.ContainsKey(toPointID))
                                    {
                                        RefShuttleRailPoint fromPoint = editor.NodeReferenceByID[toPointID] as RefShuttleRailPoint;
                                        if (fromPoint != null)
                                        {
                                            if (editor.NodeReferenceByID.ContainsKey(fromPointID))
                                            {
                                                RefShuttleRailPoint toPoint = editor.NodeReferenceByID[fromPointID] as RefShuttleRailPoint;
                                                if (toPoint != null)
                                                {
                                                    // StartPoint takes the position of the node with
                                                    // FromPointID and EndPoint the one with ToPointID.
                                                    // The line is centred between them, aimed from start
                                                    // to end, and given length Distance / 100, so a
                                                    // Distance of 1875 gives 18.75.
                                                    StartPoint = toPoint.Position / 100;
                                                    EndPoint = fromPoint.Position / 100;
                                                    lineObj.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                                                    Vector3 unitVector = EndPoint - StartPoint;
                                                    SM.ApplyQuaternionToMesh(lineObj, unitVector, (float)rl.Distance / 100, 1);
                                                    mesh = lineObj;
                                                    col = LineColor;

                                                    // The con mesh copies the line's orientation and
                                                    // centre and sits 0.1 higher on Z. It goes to
                                                    // SetInstanceMesh under the line's own model ID with
                                                    // PointColor.
                                                    conObj.Quaternion.Copy(lineObj.Quaternion);
                                                    conObj.Position = lineObj.Position.Clone();
                                                    conObj.Position.Z += 0.1f;
                                                    SM.SetInstanceMesh(conObj, model.ID, PointColor, editor.DESIGNER);
                                                }
                                            }
                                        }
                                    }
                                }

                                // A model's own ObjectColor replaces the default colour for its
                                // kind unless that colour's Name is "ffffff" or "Transparent".
                                if (model.ObjectColor.Name != "ffffff" && model.ObjectColor.Name != "Transparent")
                                {
                                    col = SM.ConvertDrawingColorToTHREEColor(model.ObjectColor);
                                }
                                SM.SetInstanceMesh(mesh, model.ID, col, editor.DESIGNER);
                            }
                            #endregion
                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// A left press deliberately does nothing; placement happens entirely on release in
        /// MouseUp.
        /// </summary>
        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            switch (eventArgs.Button)
            {
                case MouseButtons.Left:
                    break;
            }
        }

        /// <summary>
        /// The first left release only clears FirstClick, which freezes StartPoint because
        /// MouseMove stops updating it. The second release builds the whole group. Other buttons
        /// are ignored.
        /// </summary>
        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            if (eventArgs.Button == MouseButtons.Left)
            {
                if (FirstClick == true)
                {
                    FirstClick = false;
                }

                else if (FirstClick == false)
                {
                    if (LeftSplitter == null || RightSplitter == null)
                    {
                        return;
                    }

                    // If the end matches the start, nothing is built and FirstClick stays false,
                    // so the next release tries again.
                    if (EndPoint.Equals(StartPoint))
                    {
                        return;
                    }

                    // The preview meshes are renamed and then kept as the committed splitter
                    // meshes rather than being replaced.
                    LeftSplitter.Name = "Box";
                    RightSplitter.Name = "Box";

                    Dictionary<Object3D, NodeReference> nodeDic = new Dictionary<Object3D, NodeReference>();
                    RefReelSplitter refReelSplitter = new RefReelSplitter();

                    // The midpoint of the two splitters is the group centre. It becomes the group
                    // position and the reference that rail line ends are offset from.
                    Vector3 tmpVector = new Vector3().AddVectors(LeftSplitter.Position, RightSplitter.Position).MultiplyScalar(0.5f);
                    CreateGroup(editor, refReelSplitter, tmpVector);

                    //고유 ID와 비고유ID 連계 -> undo,redo 편의를 위해
                    ParentID = (int)refReelSplitter.ID;
                    // Holds the child IDs of this group; the ten IDs are added once all nodes
                    // exist.
                    editor.DESIGNER._GroupByChildID.Add((uint)ParentID, new List<uint>());

                    //레퍼런스 정의 부분
                    //near == left
                    RefSplitter refNearSplitter = new RefSplitter();
                    RefSplitterBuffer refSplitterBuffer_near = new RefSplitterBuffer();

                    RefSplitter refFarSplitter = new RefSplitter();
                    RefSplitterBuffer refSplitterBuffer_far = new RefSplitterBuffer();

                    // The mesh scale is (depth, length, height). For an X direction the box is
                    // turned a quarter about Z, so its length lies along world X and SizeX takes
                    // Scale.Y. Otherwise SizeX takes the depth and SizeZ the length. With the
                    // defaults, X gives 24, 16, 15 and Y gives 15, 16, 24.
                    if (UnitVector.X == 1 || UnitVector.X == -1)
                    {
                        refNearSplitter.SizeX = LeftSplitter.Scale.Y;
                        refNearSplitter.SizeY = LeftSplitter.Scale.Z;
                        refNearSplitter.SizeZ = LeftSplitter.Scale.X;

                        refFarSplitter.SizeX = RightSplitter.Scale.Y;
                        refFarSplitter.SizeY = RightSplitter.Scale.Z;
                        refFarSplitter.SizeZ = RightSplitter.Scale.X;
                    }
                    else
                    {
                        refNearSplitter.SizeX = LeftSplitter.Scale.X;
                        refNearSplitter.SizeY = LeftSplitter.Scale.Z;
                        refNearSplitter.SizeZ = LeftSplitter.Scale.Y;

                        refFarSplitter.SizeX = RightSplitter.Scale.X;
                        refFarSplitter.SizeY = RightSplitter.Scale.Z;
                        refFarSplitter.SizeZ = RightSplitter.Scale.Y;
                    }


                    // This is where the splitters switch from the preview BufferColor to
                    // SplitterColor, each under its new node ID.
                    SM.SetInstanceMesh(LeftSplitter, refNearSplitter.ID, SplitterColor, editor.DESIGNER);
                    SM.SetInstanceMesh(RightSplitter, refFarSplitter.ID, SplitterColor, editor.DESIGNER);


                    Mesh bufferMesh_near = GetBoxUnit(BufferColor);
                    Mesh bufferMesh_far = GetBoxUnit(BufferColor);

                    // Maps each scene object to its node for CreatesComplete. The two con meshes
                    // are never added to it.
                    nodeDic.Add(LeftSplitter, refNearSplitter);
                    nodeDic.Add(RightSplitter, refFarSplitter);

                    // Buffers sit end to end ahead of their splitters: 24 / 2 + 16 / 2 = 20 along
                    // UnitVector. With a +Y direction and the left splitter at (-15.75, 12, 0),
                    // the near buffer lands at (-15.75, 32, 0).
                    Vector3 buf_offset = UnitVector.Clone().MultiplyScalar(SplitterLength / 2 + BufferLength / 2);
                    Vector3 buf_pos_near = new Vector3().AddVectors(LeftSplitter.Position.Clone(), buf_offset);
                    Vector3 buf_pos_far = new Vector3().AddVectors(RightSplitter.Position.Clone(), buf_offset);

                    bufferMesh_near.Position = buf_pos_near;
                    bufferMesh_near.Scale = new Vector3(BufferDepth, BufferLength, BufferHeight);
                    bufferMesh_far.Position = buf_pos_far;
                    bufferMesh_far.Scale = new Vector3(BufferDepth, BufferLength, BufferHeight);

                    Mesh pointMesh_near_start = GetPointUnit(PointColor);
                    Mesh pointMesh_near_end = GetPointUnit(PointColor);
                    Mesh pointMesh_far_start = GetPointUnit(PointColor);
                    Mesh pointMesh_far_end = GetPointUnit(PointColor);

                    Mesh lineMesh_near = GetLineUnit(LineColor);
                    Mesh lineMesh_far = GetLineUnit(LineColor);

                    // New points use the same 2 by 1 by 2 scale that Load gives saved points.
                    pointMesh_near_start.Scale = new Vector3(2, 1, 2);
                    pointMesh_near_end.Scale = new Vector3(2, 1, 2);
                    pointMesh_far_start.Scale = new Vector3(2, 1, 2);
                    pointMesh_far_end.Scale = new Vector3(2, 1, 2);

                    //UnitVector 따른 방향
                    if (UnitVector.Y == 1)
                    {
                        // For +Y, the near line runs 2 below its buffer from the buffer's X to
                        // centre X + BufferLineSpacing, and the far line runs 2 above its buffer
                        // to centre X - BufferLineSpacing. With centre X 0 and the buffers at X
                        // ±15.75, the near line goes from -15.75 to 3 and the far line from 15.75
                        // to -3. Z is set to BufferHeight, not taken from the cursor.
                        pointMesh_near_start.Position = new Vector3(
                            bufferMesh_near.Position.X,
                            bufferMesh_near.Position.Y - 2,
                            BufferHeight);
                        pointMesh_near_end.Position = new Vector3(
                            tmpVector.X + BufferLineSpacing,
                            bufferMesh_near.Position.Y - 2,
                            BufferHeight);

                        pointMesh_far_start.Position = new Vector3(
                            bufferMesh_far.Position.X,
                            bufferMesh_far.Position.Y + 2,
                            BufferHeight);
                        pointMesh_far_end.Position = new Vector3(
                            tmpVector.X - BufferLineSpacing,
                            bufferMesh_far.Position.Y + 2,
                            BufferHeight);
                    }
                    else if (UnitVector.Y == -1)
                    {
                        // For -Y the layout is mirrored: the left splitter is on +X, so the near
                        // line runs toward centre X - spacing and the offsets of 2 swap sides.
                        pointMesh_near_start.Position = new Vector3(
                            bufferMesh_near.Position.X,
                            bufferMesh_near.Position.Y + 2,
                            BufferHeight);
                        pointMesh_near_end.Position = new Vector3(
                            tmpVector.X - BufferLineSpacing,
                            bufferMesh_near.Position.Y + 2,
                            BufferHeight);

                        pointMesh_far_start.Position = new Vector3(
                            bufferMesh_far.Position.X,
                            bufferMesh_far.Position.Y - 2,
                            BufferHeight);
                        pointMesh_far_end.Position = new Vector3(
                            tmpVector.X + BufferLineSpacing,
                            bufferMesh_far.Position.Y - 2,
                            BufferHeight);
                    }
                    else if (UnitVector.X == 1)
                    {
                        // For an X direction the lines run along Y instead. The offsets of 2 move
                        // to X, and each end stops BufferLineSpacing past the centre Y on the far
                        // side from its own splitter.
                        pointMesh_near_start.Position = new Vector3(
                            bufferMesh_near.Position.X - 2,
                            bufferMesh_near.Position.Y,
                            BufferHeight);
                        pointMesh_near_end.Position = new Vector3(
                            bufferMesh_near.Position.X - 2,
                            tmpVector.Y - BufferLineSpacing,
                            BufferHeight);

                        pointMesh_far_start.Position = new Vector3(
                            bufferMesh_far.Position.X + 2,
                            bufferMesh_far.Position.Y,
                            BufferHeight);
                        pointMesh_far_end.Position = new Vector3(
                            bufferMesh_far.Position.X + 2,
                            tmpVector.Y + BufferLineSpacing,
                            BufferHeight);
                    }
                    else if (UnitVector.X == -1)
                    {
                        // For -X this mirrors the +X case, matching how MouseMove places the left
                        // splitter at -Y for this direction.
                        pointMesh_near_start.Position = new Vector3(
                            bufferMesh_near.Position.X + 2,
                            bufferMesh_near.Position.Y,
                            BufferHeight);
                        pointMesh_near_end.Position = new Vector3(
                            bufferMesh_near.Position.X + 2,
                            tmpVector.Y + BufferLineSpacing,
                            BufferHeight);

                        pointMesh_far_start.Position = new Vector3(
                            bufferMesh_far.Position.X - 2,
                            bufferMesh_far.Position.Y,
                            BufferHeight);
                        pointMesh_far_end.Position = new Vector3(
                            bufferMesh_far.Position.X - 2,
                            tmpVector.Y - BufferLineSpacing,
                            BufferHeight);
                    }

                    //Line과 Conjoin pos, quaternion 정하기
                    Vector3 tmpVStart = pointMesh_near_start.Position.Clone();
                    // Point positions are only set for the four axis directions, so the lines
                    // below are measured from whatever those branches produced.
                    Vector3 tmpVEnd = pointMesh_near_end.Position.Clone();
                    // This length is reused for the far line and for both stored Distances. The
                    // mirrored layout above makes both lines ReelSpacing / 2 + BufferLineSpacing
                    // long, 15.75 + 3 = 18.75 with the defaults.
                    float lineDistance = tmpVStart.DistanceTo(tmpVEnd);
                    Vector3 unit_vec = tmpVEnd - tmpVStart;
                    // The line mesh is placed at the midpoint of its two points and then oriented
                    // along the vector from start to end.
                    lineMesh_near.Position = new Vector3().AddVectors(tmpVStart, tmpVEnd).MultiplyScalar(0.5f); //중간좌표
                    SM.ApplyQuaternionToMesh(lineMesh_near, unit_vec, lineDistance, 1);

                    // The con mesh takes the line's orientation and centre and sits 0.1 higher on
                    // Z, as in Load.
                    Mesh conJoinMesh_near = GetConUnit(PointColor);
                    conJoinMesh_near.Quaternion.Copy(lineMesh_near.Quaternion);
                    conJoinMesh_near.Position = lineMesh_near.Position.Clone();
                    conJoinMesh_near.Position.Z += 0.1f;

                    tmpVStart = pointMesh_far_start.Position.Clone();
                    tmpVEnd = pointMesh_far_end.Position.Clone();
                    unit_vec = tmpVEnd - tmpVStart;
                    lineMesh_far.Position = new Vector3().AddVectors(tmpVStart, tmpVEnd).MultiplyScalar(0.5f); //중간좌표
                    SM.ApplyQuaternionToMesh(lineMesh_far, unit_vec, lineDistance, 1);

                    Mesh conJoinMesh_far = GetConUnit(PointColor);
                    conJoinMesh_far.Quaternion.Copy(lineMesh_far.Quaternion);
                    conJoinMesh_far.Position = lineMesh_far.Position.Clone();
                    conJoinMesh_far.Position.Z += 0.1f;



                    //레퍼런스 정의 부분
                    RefShuttleRailPoint refPoint_near_start = new RefShuttleRailPoint();
                    // The IDs of these new nodes are read right away by SetInstanceMesh and by the
                    // group list, so each node must have its ID once constructed.
                    RefShuttleRailPoint refPoint_near_end = new RefShuttleRailPoint();
                    RefShuttleRailPoint refPoint_far_start = new RefShuttleRailPoint();
                    RefShuttleRailPoint refPoint_far_end = new RefShuttleRailPoint();

                    RefShuttleRailLine refLine_near = new RefShuttleRailLine();
                    RefShuttleRailLine refLine_far = new RefShuttleRailLine();


                    // Each line mesh and its con mesh go to SetInstanceMesh under the same line
                    // ID, one in LineColor and one in PointColor.
                    SM.SetInstanceMesh(bufferMesh_near, refSplitterBuffer_near.ID, BufferColor, editor.DESIGNER);
                    SM.SetInstanceMesh(bufferMesh_far, refSplitterBuffer_far.ID, BufferColor, editor.DESIGNER);
                    SM.SetInstanceMesh(pointMesh_near_start, refPoint_near_start.ID, PointColor, editor.DESIGNER);
                    SM.SetInstanceMesh(pointMesh_near_end, refPoint_near_end.ID, PointColor, editor.DESIGNER);
                    SM.SetInstanceMesh(pointMesh_far_start, refPoint_far_start.ID, PointColor, editor.DESIGNER);
                    SM.SetInstanceMesh(pointMesh_far_end, refPoint_far_end.ID, PointColor, editor.DESIGNER);
                    SM.SetInstanceMesh(lineMesh_near, refLine_near.ID, LineColor, editor.DESIGNER);
                    SM.SetInstanceMesh(conJoinMesh_near, refLine_near.ID, PointColor, editor.DESIGNER);
                    SM.SetInstanceMesh(lineMesh_far, refLine_far.ID, LineColor, editor.DESIGNER);
                    SM.SetInstanceMesh(conJoinMesh_far, refLine_far.ID, PointColor, editor.DESIGNER);

                    // Ten child IDs go into the group: two splitters, two buffers, four points and
                    // two lines.
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refNearSplitter.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refFarSplitter.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refSplitterBuffer_near.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refSplitterBuffer_far.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refPoint_near_start.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refPoint_near_end.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refPoint_far_start.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refPoint_far_end.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refLine_near.ID);
                    editor.DESIGNER._GroupByChildID[(uint)ParentID].Add(refLine_far.ID);

                    nodeDic.Add(bufferMesh_near, refSplitterBuffer_near);
                    nodeDic.Add(bufferMesh_far, refSplitterBuffer_far);
                    nodeDic.Add(pointMesh_near_start, refPoint_near_start);
                    nodeDic.Add(pointMesh_near_end, refPoint_near_end);
                    nodeDic.Add(pointMesh_far_start, refPoint_far_start);
                    nodeDic.Add(pointMesh_far_end, refPoint_far_end);
                    nodeDic.Add(lineMesh_near, refLine_near);
                    nodeDic.Add(lineMesh_far, refLine_far);

                    // Runs with ten entries in nodeDic, before the links are made and before the
                    // cross-reference IDs below are filled in.
                    CreatesComplete(editor, nodeDic);

                    //Link 연결부
                    Link lk1 = new Link(SM);
                    // Four links are made: each buffer to its splitter and each buffer to its
                    // start point. End points get no link here.
                    lk1.ClassName = "Link";
                    lk1.NotCommandMakeLink(editor, refSplitterBuffer_near.ID, refNearSplitter.ID, bufferMesh_near.Position, LeftSplitter.Position);

                    Link lk24 = new Link(SM);
                    lk24.ClassName = "Link";
                    lk24.NotCommandMakeLink(editor, refSplitterBuffer_near.ID, refPoint_near_start.ID, bufferMesh_near.Position, pointMesh_near_start.Position);

                    Link lk2 = new Link(SM);
                    lk2.ClassName = "Link";
                    lk2.NotCommandMakeLink(editor, refSplitterBuffer_far.ID, refFarSplitter.ID, bufferMesh_far.Position, RightSplitter.Position);

                    Link lk23 = new Link(SM);
                    lk23.ClassName = "Link";
                    lk23.NotCommandMakeLink(editor, refSplitterBuffer_far.ID, refPoint_far_start.ID, bufferMesh_far.Position, pointMesh_far_start.Position);

                    //Reference 지정부
                    refReelSplitter.LeftSplitterID = refNearSplitter.ID;
                    // Cross-references let ChangeParameter walk from the group to its splitters,
                    // buffers and start points by ID.
                    refReelSplitter.RightSplitterID = refFarSplitter.ID;
                    refReelSplitter.Direction = new Vector3(UnitVector.X, UnitVector.Y, UnitVector.Z);

                    refNearSplitter.Buffer_ID = refSplitterBuffer_near.ID;
                    refFarSplitter.Buffer_ID = refSplitterBuffer_far.ID;

                    refSplitterBuffer_near.StartPoint_ID = refPoint_near_start.ID; //Unitlength 방향에 있는 쪽을 Start로 잡아줌
                    refSplitterBuffer_near.EndPoint_ID = refPoint_near_end.ID; //Unitlength 방향에 있는 쪽을 Start로 잡아줌
                    refSplitterBuffer_near.Splitter_ID = refNearSplitter.ID;

                    refSplitterBuffer_far.StartPoint_ID = refPoint_far_start.ID;
                    refSplitterBuffer_far.EndPoint_ID = refPoint_far_end.ID;
                    refSplitterBuffer_far.Splitter_ID = refFarSplitter.ID;

                    // The start point lists the line in ToLine and the end point in FromLine.
                    // Distance is stored in node units, for example 18.75 × 100 = 1875.
                    refPoint_near_start.ToLine.Add(refLine_near);
                    refPoint_near_end.FromLine.Add(refLine_near);
                    refLine_near.Distance = lineDistance * 100;
                    refLine_near.FromPointID = refPoint_near_start.ID;
                    refLine_near.ToPointID = refPoint_near_end.ID;

                    refPoint_far_start.ToLine.Add(refLine_far);
                    refPoint_far_end.FromLine.Add(refLine_far);
                    refLine_far.Distance = lineDistance * 100;
                    refLine_far.FromPointID = refPoint_far_start.ID;
                    refLine_far.ToPointID = refPoint_far_end.ID;

                    // The new instance's constructor assigns it to SM.Object in place of this one.
                    // Create gives it fresh previews, while this instance's previews stay in the
                    // scene as the committed splitters. It starts again with FirstClick true and a
                    // +Y direction.
                    ReelSplitter tmpReelSplitter = new ReelSplitter(shapeManager);
                    tmpReelSplitter.ClassName = this.ClassName;
                    tmpReelSplitter.Create(editor);
                }
            }
        }

        /// <summary>
        /// Before the first click the previews follow the cursor: for a +Y direction and the cursor
        /// at (10, 5, 0), the end is (10, 29, 0), the midpoint (10, 17, 0), and the splitters sit
        /// at X -5.75 and 25.75. After the first click the cursor only sets the direction; the
        /// start stays fixed.
        /// </summary>
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {


            try
            {
                if (FirstClick == true && TempMeshs.Count > 0)
                {
                    StartPoint = mousePos;
                    Vector3 length = UnitVector.Clone().MultiplyScalar(SplitterLength); //Unit방향 * 길이 출력 for End버튼
                    EndPoint = new Vector3().AddVectors(StartPoint, length);

                    if (LeftSplitter != null && RightSplitter != null)
                    {
                        LeftSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                        RightSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                        // This branch always separates the splitters along X, whatever UnitVector
                        // holds.
                        LeftSplitter.Position.X -= ReelSpacing / 2;
                        RightSplitter.Position.X += ReelSpacing / 2;
                    }
                }
                else if (FirstClick == false && TempMeshs.Count > 0)
                {
                    EndPoint = mousePos; //mouse 기준 중심
                    // The end is recomputed at a fixed SplitterLength from the start, so the
                    // cursor distance does not matter, only the direction GetDirection returns.
                    UnitVector = GetDirection(StartPoint, EndPoint);
                    Vector3 length = UnitVector.Clone().MultiplyScalar(SplitterLength); //Unit방향 * 길이 출력 for End버튼
                    EndPoint = new Vector3().AddVectors(StartPoint, length);

                    if (LeftSplitter != null && RightSplitter != null)
                    {
                        // +Y puts the left splitter at -X, and -Y puts it at +X. +X turns both a
                        // quarter and puts the left at +Y, and -X puts the left at -Y. MouseUp's
                        // point layout and ChangeParameter's shifts follow the same sides.
                        if (UnitVector.Y == 1)
                        {
                            LeftSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            RightSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            LeftSplitter.Position.X -= ReelSpacing / 2;
                            RightSplitter.Position.X += ReelSpacing / 2;
                            LeftSplitter.Rotation.Z = 0;
                            RightSplitter.Rotation.Z = 0;
                        }
                        else if (UnitVector.Y == -1)
                        {
                            LeftSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            RightSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            LeftSplitter.Position.X += ReelSpacing / 2;
                            RightSplitter.Position.X -= ReelSpacing / 2;
                            LeftSplitter.Rotation.Z = 0;
                            RightSplitter.Rotation.Z = 0;
                        }
                        else if (UnitVector.X == 1)
                        {
                            LeftSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            RightSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            LeftSplitter.Rotation.Z = (float)Math.PI / 2;
                            LeftSplitter.Position.Y += ReelSpacing / 2;
                            RightSplitter.Rotation.Z = (float)Math.PI / 2;
                            RightSplitter.Position.Y -= ReelSpacing / 2;
                        }
                        else if (UnitVector.X == -1)
                        {
                            LeftSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            RightSplitter.Position = new Vector3().AddVectors(StartPoint, EndPoint).MultiplyScalar(0.5f);
                            LeftSplitter.Rotation.Z = (float)Math.PI / 2;
                            LeftSplitter.Position.Y -= ReelSpacing / 2;
                            RightSplitter.Rotation.Z = (float)Math.PI / 2;
                            RightSplitter.Position.Y += ReelSpacing / 2;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors while tracking the cursor are logged and do not stop later mouse events.
                ErrorLogger.SaveLog(e);
            }
        }

        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }

        /// <summary>
        /// Moves the two sides of each selected reel splitter to a new spacing given in value. For
        /// each ID that resolves to a RefReelSplitter, it reaches its splitters, buffers and start
        /// points through the stored IDs and shifts each side by half the change in opposite
        /// directions. It then updates the scene positions and gathers the affected links into
        /// retPos and retLink to send back. IDs of other node types are skipped. Any exception is
        /// printed and ends the loop.
        /// </summary>
        public override void ChangeParameter(ModelDesigner editor, string parameter, Object value, List<uint> simIDs)
        {
            //length, rate 말고 direction, position 변경 확인용
            try
            {
                foreach (uint id in simIDs)
                {
                    RefReelSplitter refReelSplitter = editor.NodeReferenceByID[id] as RefReelSplitter;
                    if (refReelSplitter != null)
                    {
                        RefSplitter nearSplitter = editor.NodeReferenceByID[refReelSplitter.LeftSplitterID] as RefSplitter;
                        // Despite its name, farSplitterBuffer holds the right splitter node, not a
                        // buffer.
                        RefSplitter farSplitterBuffer = editor.NodeReferenceByID[refReelSplitter.RightSplitterID] as RefSplitter;

                        RefSplitterBuffer refSplitterBuffer_near = editor.NodeReferenceByID[nearSplitter.Buffer_ID] as RefSplitterBuffer;
                        RefSplitterBuffer refSplitterBuffer_far = editor.NodeReferenceByID[farSplitterBuffer.Buffer_ID] as RefSplitterBuffer;

                        RefShuttleRailPoint refPoint_near_start = editor.NodeReferenceByID[refSplitterBuffer_near.StartPoint_ID] as RefShuttleRailPoint;
                        RefShuttleRailPoint refPoint_far_start = editor.NodeReferenceByID[refSplitterBuffer_far.StartPoint_ID] as RefShuttleRailPoint;

                        Vector3 vecSpPosition = new Vector3((float)nearSplitter.Position.X, (float)nearSplitter.Position.Y, (float)nearSplitter.Position.Z);
                        Vector3 vecPointPosition = new Vector3((float)refSplitterBuffer_near.Position.X, (float)refSplitterBuffer_near.Position.Y, (float)refSplitterBuffer_near.Position.Z);
                        // Each buffer sits ahead of its splitter along the placement direction, so
                        // the direction from splitter to buffer recovers the UnitVector the group
                        // was built with.
                        UnitVector = GetDirection(vecSpPosition, vecPointPosition);

                        double distance = nearSplitter.Position.DistanceTo(farSplitterBuffer.Position); //우선 Position ↔ Position으로 값 비교
                        distance -= 1000;
                        float reelSpacing = float.Parse(value.ToString());
                        // The change is the requested value minus (current splitter distance -
                        // 1000). With a current distance of 3150 and a value of 3000, the change
                        // is 3000 - 2150 = 850, so each side moves 425.
                        reelSpacing -= (float)distance;


                        // For +Y the near side is at -X, so a positive change pushes it further to
                        // -X and the far side to +X, widening the gap. The other branches mirror
                        // the sides MouseMove uses, and the else branch also covers -X.
                        if (UnitVector.Y == 1)
                        {
                            nearSplitter.Position.X -= reelSpacing / 2;
                            refSplitterBuffer_near.Position.X -= reelSpacing / 2;
                            refPoint_near_start.Position.X -= reelSpacing / 2;

                            farSplitterBuffer.Position.X += reelSpacing / 2;
                            refSplitterBuffer_far.Position.X += reelSpacing / 2;
                            refPoint_far_start.Position.X += reelSpacing / 2;
                        }
                        else if (UnitVector.Y == -1)
                        {
                            nearSplitter.Position.X += reelSpacing / 2;
                            refSplitterBuffer_near.Position.X += reelSpacing / 2;
                            refPoint_near_start.Position.X += reelSpacing / 2;

                            farSplitterBuffer.Position.X -= reelSpacing / 2;
                            refSplitterBuffer_far.Position.X -= reelSpacing / 2;
                            refPoint_far_start.Position.X -= reelSpacing / 2;
                        }
                        else if (UnitVector.X == 1)
                        {
                            nearSplitter.Position.Y += reelSpacing / 2;
                            refSplitterBuffer_near.Position.Y += reelSpacing / 2;
                            refPoint_near_start.Position.Y += reelSpacing / 2;

                            farSplitterBuffer.Position.Y -= reelSpacing / 2;
                            refSplitterBuffer_far.Position.Y -= reelSpacing / 2;
                            refPoint_far_start.Position.Y -= reelSpacing / 2;
                        }
                        else
                        {
                            nearSplitter.Position.Y -= reelSpacing / 2;
                            refSplitterBuffer_near.Position.Y -= reelSpacing / 2;
                            refPoint_near_start.Position.Y -= reelSpacing / 2;

                            farSplitterBuffer.Position.Y += reelSpacing / 2;
                            refSplitterBuffer_far.Position.Y += reelSpacing / 2;
                            refPoint_far_start.Position.Y += reelSpacing / 2;
                        }


                        // retPos collects positions to send back. retLink maps each link ID to a
                        // list of ("MoveLink", (from ID, to ID)) entries.
                        Dictionary<uint, THREE.Vector3> retPos = new Dictionary<uint, THREE.Vector3>();
                        //sim Link - <link 유니크 ID, <move명령어, 인자값>>
                        Dictionary<uint, List<(string, Object)>> retLink = new Dictionary<uint, List<(string, Object)>>();
                        List<NodeReference> nodes = new List<NodeReference>(); //Link를 위한 list
                        // Only the splitters and buffers are sent straight to ChangePos, with
                        // positions divided by 100. The start points go through Move below.
                        editor.DESIGNER.ChangePos(nearSplitter.ID, new THREE.Vector3((float)nearSplitter.Position.X / 100, (float)nearSplitter.Position.Y / 100, (float)nearSplitter.Position.Z / 100));
                        editor.DESIGNER.ChangePos(refSplitterBuffer_near.ID, new THREE.Vector3((float)refSplitterBuffer_near.Position.X / 100, (float)refSplitterBuffer_near.Position.Y / 100, (float)refSplitterBuffer_near.Position.Z / 100));
                        editor.DESIGNER.ChangePos(farSplitterBuffer.ID, new THREE.Vector3((float)farSplitterBuffer.Position.X / 100, (float)farSplitterBuffer.Position.Y / 100, (float)farSplitterBuffer.Position.Z / 100));
                        editor.DESIGNER.ChangePos(refSplitterBuffer_far.ID, new THREE.Vector3((float)refSplitterBuffer_far.Position.X / 100, (float)refSplitterBuffer_far.Position.Y / 100, (float)refSplitterBuffer_far.Position.Z / 100));

                        nodes.Add(nearSplitter);
                        nodes.Add(refSplitterBuffer_near);
                        nodes.Add(farSplitterBuffer);
                        nodes.Add(refSplitterBuffer_far);
                        //refPoint_near_start, refPoint_far_start는 Move함수 후 Link함수를 따로 또 실행시켜줘야함

                        foreach (NodeReference node in nodes)
                        {
                            // Links are gathered from both ends of each moved node. A link joining
                            // two moved nodes, such as a buffer and its splitter, gets two
                            // identical entries under the same link ID.
                            foreach (RefLink link in node.FromLinked)
                            {
                                (uint, uint) uniqueCode = (link.FromNode.ID, link.ToNode.ID);
                                (string, Object) moveInfo = ("MoveLink", uniqueCode);

                                if (!retLink.ContainsKey(link.ID))
                                {
                                    retLink[link.ID] = new List<(string, object)>();
                                }
                                retLink[link.ID].Add(moveInfo);
                            }
                            foreach (RefLink link in node.ToLinked)
                            {
                                (uint, uint) uniqueCode = (link.FromNode.ID, link.ToNode.ID);
                                (string, Object) moveInfo = ("MoveLink", uniqueCode);

                                if (!retLink.ContainsKey(link.ID))
                                {
                                    retLink[link.ID] = new List<(string, object)>();
                                }
                                retLink[link.ID].Add(moveInfo);
                            }
                        }

                        Vector3 move = new Vector3(0, 0, 0);
                        // The start points were already shifted above, so Move is given a zero
                        // offset together with retPos and retLink.
                        refPoint_near_start.Move(editor.NodeReferenceByID, move, retPos, retLink, false);
                        refPoint_far_start.Move(editor.NodeReferenceByID, move, retPos, retLink, false);

                        //Position w Link Return
                        if (retPos.Count > 0)
                        {
                            // Nothing is sent when no positions or links were collected.
                            editor.DESIGNER.SetPositionReturn(retPos);
                        }

                        if (retLink.Count > 0)
                        {
                            editor.DESIGNER.SendReturnData(retLink);
                        }

                        editor.DESIGNER.selectionHelper.GenSelLineBySelBox(); //geometry 생성 과정에서 Box 선택 꼬일 경우 대비
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}

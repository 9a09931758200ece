/*
 * Ties a placed equipment object in an Eyeshot scene to a simulation SimNode, called its core, and
 * keeps the two in step. Placement follows Insert_MouseUp and Paste: each builds a named Block
 * from this type's template block, creates a new reference of the same runtime type through its
 * string constructor, and derives its Transformation from the core's position and rotation.
 * Dragging runs in a fixed order: mouse down hides attached links, mouse move translates the node
 * and the core position, and mouse up rebuilds every link. The static loaders turn OBJ files into
 * Blocks with class-prefixed materials. The save methods write the node's fields plus its
 * up-points to SQLite and the XML store.
 */
namespace Jalvatia.Animation
{
    using devDept.Eyeshot;
    using devDept.Eyeshot.Entities;
    using devDept.Eyeshot.Labels;
    using devDept.Eyeshot.Translators;
    using devDept.Geometry;
    using Logger;
    using Jalvatia.Database;
    using static Jalvatia.Database.XmlDB;
    using Jalvatia.Geometry;
    using Jalvatia.Model.Base;
    using Simulation.Engine;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// NodeReference: 설비 객체
    /// </summary>
    [Serializable]
    public partial class NodeReference : ObjectReference
    {
        // 심플레이션 엔진 연결 하는 작업이 먼저 수행 되어아 하는 경우를 위한 플래그객체 = true 시 선 진행
        public static bool ActiveLoad = false;

        /// <summary>
        /// Reads through to the core's LoadLevel and falls back to 99999 when no core is attached.
        /// The setter discards any value, so assigning this property has no effect.
        /// </summary>
        [Browsable(false), Storable(false)]
        public uint LoadLevel
        {
            get
            {
                if (Core != null)
                {
                    return Core.LoadLevel;
                }
                else
                {
                    return 99999u;
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// 사용 가능한 SimNode 타입 리스트
        /// </summary>
        private static List<string> _usableSimNodeTypes = null;

        /// <summary>
        /// Base SimNode type name passed to BaseUtill.GetUsableSimNodeTypes when the usable type
        /// list is first built.
        /// </summary>
        [Browsable(false), Storable(false)]
        public static string[] UsableBaseSimNodeType = new string[] { typeof(SimNode).Name };

        /// <summary>
        /// Interface names passed alongside UsableBaseSimNodeType as constraints when the usable
        /// SimNode type list is built.
        /// </summary>
        [Browsable(false), Storable(false)]
        public static string[] InterfaceConstraints = new string[] { typeof(IVehicle).Name, typeof(ILineStationComponent).Name };

        public static List<string> UsableSimNodeTypes
        {
            get
            {
                // Built lazily on first access and cached in the static field, so every later call
                // returns the same list instance.
                if (NodeReference._usableSimNodeTypes == null)
                {
                    NodeReference._usableSimNodeTypes = BaseUtill.GetUsableSimNodeTypes(UsableBaseSimNodeType, InterfaceConstraints);
                }

                return NodeReference._usableSimNodeTypes;
            }
        }

        public virtual int SaveLevel => 10;

        /// <summary>
        /// 链接线入端
        /// </summary>
        [Storable(false)]
        private List<RefLink> _fromLinked = new List<RefLink>();


        /// <summary>
        /// Links attached to this node, which MoveLink rebuilds after a drag; the setter swaps in
        /// the caller's list rather than copying it.
        /// </summary>
        public List<RefLink> FromLinked
        {
            get { return this._fromLinked; }
            set { this._fromLinked = value; }
        }

        /// <summary>
        /// 链接线出端
        /// </summary>
        [Storable(false)]
        private List<RefLink> _toLinked = new List<RefLink>();

        /// <summary>
        /// Second set of attached links, handled the same way as FromLinked by HideLinks and
        /// MoveLink.
        /// </summary>
        public List<RefLink> ToLinked
        {
            get { return this._toLinked; }
            set { this._toLinked = value; }
        }

        /// <summary>
        /// 是否可移动
        /// </summary>
        private bool _isPossibleMoved = true;

        public bool IsPossibleMoved
        {
            get { return this._isPossibleMoved; }
            set { this._isPossibleMoved = value; }
        }

        /// <summary>
        /// 朝向
        /// </summary>
        private THREE.Vector3 _direction;

        public THREE.Vector3 Direction
        {
            get { return this._direction; }
            set { this._direction = value; }
        }

        /// <summary>
        /// 标签
        /// </summary>
        [Storable(false)]
        protected LeaderAndText _label;

        public LeaderAndText Label
        {
            get { return this._label; }
            set { this._label = value; }
        }

        public NodeReference(string blockName)
            : base(blockName)
        {
        }

        /// <summary>
        /// Returns null when _core is unset or is not a SimNode. Assigning a non-null core also
        /// records its runtime type name in _matchingObjType, so the matching type follows the
        /// core.
        /// </summary>
        public SimNode Core
        {
            get { return _core as SimNode; }
            set
            {
                _core = value;

                if (_core != null)
                {
                    _matchingObjType = _core.GetType().Name;
                }
            }
        }

        public Point3D GetCenterPoint()
        {
            // Midpoint of the bounding box, e.g. BoxMin (0,0,0) and BoxMax (200,100,50) give
            // (100,50,25).
            return (BoxMax + BoxMin) / 2;
        }

        /// <summary>
        /// 이동 마우스 다운
        /// </summary>
        public override void Move_MouseDown(JalvatiaBaseModel model, Point3D moveTo)
        {
            base.Move_MouseDown(model, moveTo);
            // Links are hidden for the whole drag and are only rebuilt in Move_MouseUp through
            // MoveLink.
            this.HideLinks();
        }

        /// <summary>
        /// 이동 마우스 이동
        /// </summary>
        public override void Move_MouseMove(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                // Both Z values are zeroed so the drag delta stays in the XY plane. For example,
                // moveFrom (10,10,5) and moveTo (30,40,7) give a delta of (20,30,0), and a
                // CurrentPoint of (100,50,0) gives (120,80,0) for the core.
                moveTo.Z = 0;
                moveFrom.Z = 0;
                Vector3D delMove = Vector3D.Subtract(moveTo, moveFrom);
                Point3D newCurrent = this.CurrentPoint + delMove;

                // The core position is computed from CurrentPoint plus the delta before Translate
                // runs, so the simulation side receives the intended destination point.
                if (this._core != null)
                {
                    this._core.PosVec3 = new PVector3(newCurrent.X, newCurrent.Y, newCurrent.Z);
                }

                if (Label != null)
                {
                    this.Label.AnchorPoint = CurrentPoint;
                }

                // Moves the drawn entity by the same delta that was applied to the core.
                this.Translate(delMove.X, delMove.Y, delMove.Z);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// 이동 마우스 업
        /// </summary>
        public override void Move_MouseUp(JalvatiaBaseModel model, Point3D moveTo, Point3D moveFrom)
        {
            try
            {
                moveTo.Z = 0;
                moveFrom.Z = 0;

                // On release, the core position is taken from the node's CurrentPoint after all
                // translations instead of from the mouse points.
                if (this._core != null)
                {
                    this._core.PosVec3 = new PVector3(CurrentPoint.X, CurrentPoint.Y, CurrentPoint.Z);
                }

                if (Label != null)
                {
                    this.Label.AnchorPoint = CurrentPoint;
                }

                // Each attached link is rebuilt against the node's final position, which makes the
                // links hidden in Move_MouseDown visible again.
                this.MoveLink(model);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        protected void HideLinks()
        {
            // ToArray iterates over a snapshot of the list, matching the pattern in MoveLink.
            foreach (var link in this.FromLinked.ToArray())
            {
                link.Visible = false;
            }

            foreach (var link in this.ToLinked.ToArray())
            {
                link.Visible = false;
            }
        }

        public void MoveLink(JalvatiaBaseModel model)
        {
            try
            {
                // Iterates over snapshots because ModifyLink removes each link from these lists.
                // Changing a List during foreach would throw InvalidOperationException.
                foreach (var link in this.FromLinked.ToArray())
                {
                    this.ModifyLink(model, link);
                }

                foreach (var link in this.ToLinked.ToArray())
                {
                    this.ModifyLink(model, link);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        /// <summary>
        /// Replaces a link with a freshly created one between the same two nodes and with the same
        /// core. This redraws the link from the nodes' current points.
        /// </summary>
        public void ModifyLink(JalvatiaBaseModel model, RefLink link)
        {
            // Direction and both endpoints are read before the old link is removed, because the
            // replacement is built from these saved values.
            var isToWay = link.ToWay;
            var fromP = link.FromNode.CurrentPoint;
            var toP = link.ToNode.CurrentPoint;

            // The old link is unregistered from both nodes' link lists, from the model's node
            // registry and from the entity list before its replacement is added.
            link.ToNode.FromLinked.Remove(link);
            link.FromNode.ToLinked.Remove(link);
            model.RemoveNodeReference(link);
            model.Entities.Remove(link);

            var updateLink = link.CreateRefLink(model, fromP, toP, link.FromNode, link.ToNode, link.Core);
            updateLink.ToWay = isToWay;
            // The replacement keeps the old direction flag, is anchored at the from-node's point
            // and is left selected.
            updateLink.CurrentPoint = fromP;
            model.AddNodeReference(updateLink);
            model.Entities.Add(updateLink);
            updateLink.Selected = true;
        }

        /// <summary>
        /// 아이템 배치취소시
        /// </summary>
        public virtual void CancelInsert(JalvatiaBaseModel model)
        {
        }

        /// <summary>
        /// GetSimulationType
        /// 시뮬레이션 객체 타입 정보를 반환
        /// </summary>
        public Type GetSimulationType()
        {
            // The name to match comes from RefTypeDefine and not from this type's own name.
            string objName = RefTypeDefine.GetObjName(this.GetType());

            try
            {
                List<Type> typeList = new List<Type>();

                // LoadWithPartialName returns null when an assembly cannot be found, so each
                // assembly is used only if it resolves. The Base assembly's types are listed
                // first, so on a duplicate simple name its type wins over the User one.
                Assembly typeAssem = Assembly.LoadWithPartialName("Jalvatia.Model.Base");

                if (typeAssem != null)
                {
                    typeList.AddRange(typeAssem.GetTypes().ToList());
                }

                typeAssem = Assembly.LoadWithPartialName("Jalvatia.Model.User");

                if (typeAssem != null)
                {
                    typeList.AddRange(typeAssem.GetTypes().ToList());
                }

                foreach (Type typeInfo in typeList)
                {
                    // Only the simple type name is compared, so the first type in either assembly
                    // whose Name equals objName is returned. A failed type load is logged and
                    // yields null, as does no match.
                    if (typeInfo.Name == objName)
                    {
                        return typeInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }

            return null;
        }

        /// <summary>
        /// NodeReference를 생성
        /// </summary>
        protected NodeReference CreateNodeReference(string blockName)
        {
            // Reflection finds a public constructor on the runtime type, so a subclass produces an
            // instance of that subclass. Only a constructor with exactly one string parameter
            // qualifies. Null is returned if the type has none.
            foreach (ConstructorInfo ctor in this.GetType().GetConstructors(BindingFlags.Instance | BindingFlags.Public))
            {
                if (ctor.GetParameters().Length == 1 && ctor.GetParameters()[0].ParameterType.Equals(typeof(string)))
                {
                    // The new instance is set to take its color from its own entity before it is
                    // returned.
                    dynamic tempObj = ctor.Invoke(new object[] { blockName });
                    ((NodeReference)tempObj).ColorMethod = colorMethodType.byEntity;

                    return (NodeReference)tempObj;
                }
            }

            return null;
        }

        /// <summary>
        /// 배치 Mouse Up
        /// </summary>
        public virtual bool Insert_MouseUp(JalvatiaBaseModel model, Point3D moveTo, out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();

            try
            {
                // A preview without a core gets a new simulation object first. Every later step
                // reads _core and would fail without it.
                if (this.Core == null)
                {
                    this.Core = this.CreateMatchSimObj() as SimNode;
                }

                // The new block takes the core's name and holds the same entity instances as the
                // template block registered under this runtime type's name. That template block
                // must already exist in model.Blocks.
                Block previewBlock = new Block(this._core.Name);

                foreach (Entity entity in model.Blocks[this.GetType().Name].Entities)
                {
                    previewBlock.Entities.Add(entity);
                }

                // A block whose name is already registered is kept, and the new preview block is
                // then not used.
                if (!model.Blocks.Contains(this._core.Name))
                {
                    model.Blocks.Add(previewBlock);
                }

                // The placed object is a new reference that points to the core-named block and
                // shares this preview's core.
                NodeReference refObj = this.CreateNodeReference(this._core.Name);
                refObj.Core = this.Core;

                // Only a core still at X=Y=0 takes the click point. The point is raised by Height,
                // e.g. moveTo (500,200,0) with Height 300 gives (500,200,300). A core with a
                // position keeps it.
                if (this._core.PosVec3.X == 0 && this._core.PosVec3.Y == 0)
                {
                    refObj.CurrentPoint = new Point3D(moveTo.X, moveTo.Y, moveTo.Z + this.Height);
                }

                refObj.Height = this.Height;

                // The core refreshes its animation position before PosVec3 is read for the
                // transformation below.
                refObj.Core.UpdateAnimationPos();

                PVector3 poss = this._core.PosVec3;

                Transformation rt = new Transformation(this._core.RotateMatrix);
                // The final transformation is the core rotation followed by a translation to the
                // core position, so the block is rotated about its own origin and then placed.
                Transformation tt = new Translation(poss.X, poss.Y, poss.Z) * rt;

                refObj.Transformation = tt;

                // The layer is set on this preview object, not on refObj, from the currently
                // selected floor.
                this.LayerName = model.SelectedFloorID.ToString();

                // The preview's temporary drawing entities are removed from the model once
                // placement finishes.
                foreach (Entity entity in this.TempEntities)
                {
                    model.TempEntities.Remove(entity);
                }

                returnValues.Add(refObj);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                // Any exception is logged and reported as false, and returnValues then stays
                // empty.
                return false;
            }

            return true;
        }


        /// <summary>
        /// 배치 Mouse Up
        /// </summary>
        public virtual bool Insert_MouseUp_second(JalvatiaBaseModel model, Point3D moveTo, uint idx, out List<NodeReference> returnValues)
        {
            // Follows the same placement steps as Insert_MouseUp, except that Height is not copied
            // onto the new reference.
            returnValues = new List<NodeReference>();

            try
            {
                if (this.Core == null)
                {
                    this.Core = this.CreateMatchSimObj() as SimNode;
                }

                Block previewBlock = new Block(this._core.Name);

                foreach (Entity entity in model.Blocks[this.GetType().Name].Entities)
                {
                    previewBlock.Entities.Add(entity);
                }

                if (!model.Blocks.Contains(this._core.Name))
                {
                    model.Blocks.Add(previewBlock);
                }

                NodeReference refObj = this.CreateNodeReference(this._core.Name);
                refObj.Core = this.Core;

                // As in Insert_MouseUp, the click point raised by this preview's Height is used
                // only while the core sits at X=Y=0.
                if (this._core.PosVec3.X == 0 && this._core.PosVec3.Y == 0)
                {
                    refObj.CurrentPoint = new Point3D(moveTo.X, moveTo.Y, moveTo.Z + this.Height);
                }

                refObj.Core.UpdateAnimationPos();

                PVector3 poss = this._core.PosVec3;

                Transformation rt = new Transformation(this._core.RotateMatrix);
                Transformation tt = new Translation(poss.X, poss.Y, poss.Z) * rt;

                refObj.Transformation = tt;

                this.LayerName = model.SelectedFloorID.ToString();

                foreach (Entity entity in this.TempEntities)
                {
                    model.TempEntities.Remove(entity);
                }

                returnValues.Add(refObj);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 배치 더블 클릭 마우스 업  
        /// </summary>
        public virtual bool Insert_MouseDoubleUp(JalvatiaBaseModel model, Point3D moveTo, out List<NodeReference> returnValues)
        {
            // The base class places nothing on a double click and reports success with an empty
            // list.
            returnValues = new List<NodeReference>();

            return true;
        }

        /// <summary>
        /// 붙여 넣기
        /// beforeAfterNode: 변경 전, 후 SimNode 정보
        /// </summary>
        public virtual bool Paste(
            JalvatiaBaseModel model, Point3D moveTo, ref Dictionary<SimNode, SimNode> beforeAfterNodes, out List<NodeReference> returnValues)
        {
            returnValues = new List<NodeReference>();

            // The paste gets a new simulation object; only its size and angle are copied from the
            // source core. This.Core must be non-null here.
            SimNode newCore = this.CreateMatchSimObj() as SimNode;
            string name = newCore.Name;

            newCore.Size = this.Core.Size;
            newCore.AngleInRadians = this.Core.AngleInRadians;

            Block previewBlock = new Block(name);

            // The block for the copy is built from the template block of this runtime type under
            // the new core's name, as in Insert_MouseUp.
            foreach (Entity entity in model.Blocks[this.GetType().Name].Entities)
            {
                previewBlock.Entities.Add(entity);
            }

            if (!model.Blocks.Contains(name))
            {
                model.Blocks.Add(previewBlock);
            }


            NodeReference refObj = this.CreateNodeReference(name);
            refObj.Core = newCore;
            // The copy is attached to the same parent node as the source.
            refObj.Core.ParentNode = this.Core.ParentNode;

            // TXNode cores refresh their floor after the parent node has been assigned.
            if (refObj.Core is TXNode)
            {
                (refObj.Core as TXNode).UpdateFloor();
            }

            // The copy is moved by moveTo and its CurrentPoint is then set to that same point.
            refObj.Translate(moveTo.X, moveTo.Y, moveTo.Z);
            refObj.CurrentPoint = moveTo;


            refObj.Core.RotateMatrix = this.Core.RotateMatrix;

            // The source core's matrix is used here, which at this point equals the one just
            // copied to the new core. The translation comes from the new core's PosVec3.
            Transformation rt = new Transformation(this._core.RotateMatrix);
            Transformation tt = new Translation(refObj.Core.PosVec3.X, refObj.Core.PosVec3.Y, refObj.Core.PosVec3.Z) * rt;

            refObj.Transformation = tt;
            // MatchingObjType and the layer are copied from the source. This overrides the type
            // name set earlier by the Core setter.
            refObj.MatchingObjType = this.MatchingObjType;
            refObj.LayerName = this.LayerName;
            returnValues.Add(refObj);

            // Records the mapping from the source core to its copy for the caller. Dictionary.Add
            // throws if the same source core is already a key. The method has no try block, so
            // that exception reaches the caller.
            beforeAfterNodes.Add(this.Core, newCore);

            return true;
        }

        /// <summary>
        /// 연결 가능 확인
        /// </summary>
        public virtual bool IsConnect(Point3D moveTo)
        {
            // The base class accepts a connection at any point.
            return true;
        }

        /// <summary>
        /// 모델 파일을 Eyeshot Block으로 반환
        /// LoadModelFile
        /// </summary>
        public static Block LoadModelFile(string filePath, string className, JalvatiaBaseModel model)
        {
            Block tempBlock = new Block(className);

            try
            {
                // A missing file is reported on the console and replaced by a 1000-unit cube, so
                // the caller always gets a non-empty block.
                if (!File.Exists(filePath))
                {
                    Console.WriteLine(className + "의 3D Model인 " + filePath + "   File이 존재하지 않음");
                    tempBlock.Entities.Add(Mesh.CreateBox(1000, 1000, 1000));

                    return tempBlock;
                }

                ReadOBJ readOBJ = new ReadOBJ(filePath);
                readOBJ.DoWork();

                // Each material name is prefixed with the class name, so materials of different
                // models cannot collide. When the prefixed name already exists, the model's
                // existing material is kept.
                foreach (devDept.Graphics.Material mat in readOBJ.Materials)
                {
                    mat.Name = className + "_" + mat.Name;

                    if (!model.Materials.Contains(mat.Name))
                    {
                        model.Materials.Add(mat);
                    }
                }

                for (int i = 0; i < readOBJ.Entities.Length; i++)
                {
                    readOBJ.Entities[i].ColorMethod = colorMethodType.byEntity;

                    // Entities with a material take the prefixed name and the Diffuse color of the
                    // model's material under that key, which may be a material registered by an
                    // earlier load. Entities without a material are drawn light gray.
                    if (!string.IsNullOrEmpty(readOBJ.Entities[i].MaterialName))
                    {
                        string materialKey = className + "_" + readOBJ.Entities[i].MaterialName;

                        readOBJ.Entities[i].MaterialName = materialKey;
                        readOBJ.Entities[i].Color = model.Materials[materialKey].Diffuse;
                    }
                    else
                    {
                        readOBJ.Entities[i].Color = System.Drawing.Color.LightGray;
                    }

                    // Meshes are switched to LightWeight before being added to the block.
                    if (readOBJ.Entities[i] is Mesh)
                    {
                        (readOBJ.Entities[i] as Mesh).LightWeight = true;
                    }

                    tempBlock.Entities.Add(readOBJ.Entities[i]);
                }
            }
            catch (Exception ex)
            {
                // An error is logged and the entities added so far are still returned in the
                // block.
                ErrorLogger.SaveLog(ex);
            }

            return tempBlock;
        }

        /// <summary>
        /// 모델 파일을 Eyeshot Block으로 반환
        /// LoadModelFile
        /// </summary>
        public static Block LoadModelFileJT(string filePath, string className, JalvatiaBaseModel model)
        {
            Block tempBlock = new Block(className);

            try
            {
                if (!File.Exists(filePath))
                {
                    Console.WriteLine(className + "의 3D Model인 " + filePath + "   File이 존재하지 않음");
                    tempBlock.Entities.Add(Mesh.CreateBox(1000, 1000, 1000));

                    return tempBlock;
                }

                ReadOBJ readOBJ = new ReadOBJ(filePath);
                readOBJ.DoWork();

                foreach (devDept.Graphics.Material mat in readOBJ.Materials)
                {
                    mat.Name = className + "_" + mat.Name;

                    if (!model.Materials.Contains(mat.Name))
                    {
                        model.Materials.Add(mat);
                    }
                }

                for (int i = 0; i < readOBJ.Entities.Length; i++)
                {
                    // The class prefix is applied to every entity, including those without a
                    // material name.
                    readOBJ.Entities[i].MaterialName = className + "_" + readOBJ.Entities[i].MaterialName;

                    // When the file defines no materials, entities take their color from the
                    // parent. Otherwise they use their own color, which is not set here.
                    if (readOBJ.Materials.Count == 0)
                    {
                        readOBJ.Entities[i].ColorMethod = colorMethodType.byParent;
                    }
                    else
                    {
                        readOBJ.Entities[i].ColorMethod = colorMethodType.byEntity;
                    }

                    if (readOBJ.Entities[i] is Mesh)
                    {
                        (readOBJ.Entities[i] as Mesh).LightWeight = true;
                    }

                    tempBlock.Entities.Add(readOBJ.Entities[i]);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }

            return tempBlock;
        }

        /// <summary>
        /// Clear
        /// 멤버 변수 초기화
        /// </summary>
        public virtual void Clear(JalvatiaBaseModel model)
        {
        }
        /// <summary>
        /// AddToNodeLabel
        /// Node의 레이블 추가
        /// </summary>
        public void AddToNodeLabel(JalvatiaBaseModel model, NodeReference node)
        {
            // A label is created only once per node. Later calls for a node that already has a
            // label do nothing.
            if (node.Label == null)
            {
                Point3D nodePos = node.CurrentPoint;

                // The label is stored through the model's ID lookup and then read back through
                // node.Label. This requires NodeReferenceByID[node.ID] to be this same node. It
                // shows the core name in bold 8pt Tahoma on semi-transparent yellow with a 10,10
                // offset.
                model.NodeReferenceByID[node.ID].Label = new LeaderAndText(
                    nodePos.X, nodePos.Y, nodePos.Z, node.Core.Name, new System.Drawing.Font("Tahoma", 8, System.Drawing.FontStyle.Bold),
                    System.Drawing.Color.FromArgb(100, System.Drawing.Color.Yellow), new Vector2D(10, 10));
                // Labels start hidden and are registered with the model's label list.
                node.Label.Visible = false;
                model.Labels.Add(node.Label);
            }

        }

        /// <summary>
        /// GetUpPointsInfo
        /// Jalvatia의 자체 DB인 Xmldata에 넣을 SimNode의 UpPoint 정보를 접근하고 가공하여 반환
        /// </summary>
        private Tuple<string, string> GetUpPointsInfo()
        {
            try
            {
                // Up-points are joined with ';' and no trailing separator, e.g. two points give
                // "p1;p2", and an empty list gives an empty string.
                List<Point3D> upPoints = this.GetUpPoints();

                string upPointResult = string.Empty;

                for (int idx = 0; idx < upPoints.Count; idx++)
                {
                    Point3D upPoint = upPoints[idx];

                    if (idx == upPoints.Count - 1)
                    {
                        upPointResult += upPoint.ToString();
                    }
                    else
                    {
                        upPointResult += upPoint.ToString() + ";";
                    }
                }

                // The key "UpPoints" becomes the column name appended after the regular save
                // fields.
                return new Tuple<string, string>("UpPoints", upPointResult);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }

            // Null is returned only when an exception was logged.
            return null;
        }

        /// <summary>
        /// By default a node has one up-point, its current position. Subclasses can return more.
        /// </summary>
        protected virtual List<Point3D> GetUpPoints()
        {
            return new List<Point3D> { this.CurrentPoint };
        }

        /// <summary>
        /// DB 저장
        /// </summary>
        public override bool SaveDB()
        {
            try
            {
                // Each runtime type gets its own SQLite table named after the type.
                string tableName = this.GetType().Name;

                // The up-points entry is appended last, so it becomes the final column of the
                // table and the final inserted value.
                List<Tuple<string, string>> datas = GetSaveDatas(this);
                Tuple<string, string> upPoints = this.GetUpPointsInfo();
                datas.Add(upPoints);

                bool isExist = SQLiteDB.Instance.IsExistDataTable(tableName);
                bool commandResult = true;

                // The table is created from the key/value pairs only when it does not exist yet.
                // If creation fails, nothing is written to SQLite or to the XML store.
                if (!isExist)
                {
                    string query = GetTableQuery(tableName, datas);
                    commandResult = SQLiteDB.Instance.RunSQLQuery(query);
                }

                if (commandResult)
                {
                    List<object> saveDatas = new List<object>();

                    // Values are inserted positionally in the same order as the keys used to build
                    // the table.
                    for (int idx = 0; idx < datas.Count; idx++)
                    {
                        saveDatas.Add(datas[idx].Item2);
                    }

                    SQLiteDB.Instance.Insert(tableName, saveDatas);
                    // The same pairs are also written to the XML store under the UTC element.
                    SaveInstance.InsertData(XML_ELEMENT.UTC, tableName, datas);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
            // Returns true on every path, including after an exception has been logged.
            return true;
        }

        /// <summary>
        /// DB 저장 SnapShot
        /// </summary>
        public override bool SaveDB4SnapShot()
        {
            // Runs the same steps as SaveDB: it builds the same pairs, creates the table if
            // needed, and writes to both SQLite and the XML store.
            try
            {
                string tableName = this.GetType().Name;

                List<Tuple<string, string>> datas = GetSaveDatas(this);
                Tuple<string, string> upPoints = this.GetUpPointsInfo();
                datas.Add(upPoints);

                bool isExist = SQLiteDB.Instance.IsExistDataTable(tableName);
                bool commandResult = true;

                if (!isExist)
                {
                    string query = GetTableQuery(tableName, datas);
                    commandResult = SQLiteDB.Instance.RunSQLQuery(query);
                }

                if (commandResult)
                {
                    List<object> saveDatas = new List<object>();

                    for (int idx = 0; idx < datas.Count; idx++)
                    {
                        saveDatas.Add(datas[idx].Item2);
                    }

                    SQLiteDB.Instance.Insert(tableName, saveDatas);
                    SaveInstance.InsertData(XML_ELEMENT.UTC, tableName, datas);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
            return true;
        }

        public override bool SaveXmlDB()
        {
            try
            {
                // Only the XML store is written here, and it uses the RefTypeDefine object name as
                // the table name instead of the runtime type name.
                string tableName = RefTypeDefine.GetObjName(this.GetType());

                List<Tuple<string, string>> datas = GetSaveDatas(this);
                Tuple<string, string> upPoints = this.GetUpPointsInfo();
                datas.Add(upPoints);

                List<object> saveDatas = new List<object>();

                for (int idx = 0; idx < datas.Count; idx++)
                {
                    saveDatas.Add(datas[idx].Item2);
                }

                SaveInstance.InsertData(XML_ELEMENT.UTC, tableName, datas);
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }


            // Returns true whether or not the write succeeded.
            return true;
        }
    }

    /// <summary>
    /// NodeReferenceInsertion
    /// Path에 따른 NodeReference 정보 ex.. Connector, Section ...
    /// </summary>
    public class NodeReferenceInsertion
    {
        /// <summary>
        /// Carries a node with its up-point and current-point data as strings for placement along a
        /// path.
        /// </summary>
        public NodeReference NodeReference { get; set; }

        /// <summary>
        /// Node 배치시 시뮬레이션 객체의 UpPoint 리스트의 정보를 스트링화 시켜 전달 받는다.
        /// </summary>
        public string UpPointLine { get; set; }

        public string CurrentPointLine { get; set; }

        /// <summary>
        /// Stores the three values as given, without validation or parsing.
        /// </summary>
        public NodeReferenceInsertion(NodeReference nodeReference, string upPointLine, string currentPointLine)
        {
            this.NodeReference = nodeReference;
            this.UpPointLine = upPointLine;
            this.CurrentPointLine = currentPointLine;
        }
    }
}

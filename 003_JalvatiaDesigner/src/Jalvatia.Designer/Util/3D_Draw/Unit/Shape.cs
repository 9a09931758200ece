/*
 * Provides the shared base for the designer's drawing tools. Subclasses override the virtual
 * mouse, key, create, load, copy and parameter hooks. The base class registers finished nodes in
 * the editor's node, tree-item and label dictionaries, and unregisters them together with their
 * links. It also builds the primitive preview meshes and picks the nearest point, line or station
 * to the mouse, comparing in node units that are 100 times the scene units. Each pick first
 * removes the previous outline meshes, then adds outlines for the new pick to the scene and to
 * TempLineSegments, so only the latest pick stays highlighted.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using THREE;
using static Jalvatia.Animation.User.RefLine;

namespace Jalvatia.Designer
{
    /// <summary>
    /// Subclasses supply their behaviour by overriding the virtual members. checkPointType and
    /// checkLineType return false here, so the point and line pickers that call them find nothing
    /// unless a subclass overrides them.
    /// </summary>
    public class Shape
    {
        /// <summary>
        /// Holds the runtime type name, so a subclass instance reports its own class name rather
        /// than "Shape".
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// Preview meshes added to the scene by a tool; KeyDown removes them from the scene on
        /// Escape but leaves the list itself unchanged.
        /// </summary>
        public List<Mesh> TempMeshs { get; protected set; }
        /// <summary>
        /// Outline meshes that highlight the current pick; every picker removes these from the
        /// scene and clears the list before adding new ones.
        /// </summary>
        public List<LineSegments> TempLineSegments { get; protected set; }
        /// <summary>
        /// 그룹 ShapeType = 8;
        /// </summary>
        public int ShapeType { get; set; }
        public uint EditorID { get; set; }
        public uint SimID { get; set; }
        /// <summary>
        /// Parent given to created nodes whose own ParentID is 0 or -1; it is never assigned in the
        /// constructors, so it stays at the int default of 0 until a caller sets it.
        /// </summary>
        public int ParentID { get; set; }
        public bool IsMerge { get; set; }
        /// <summary>
        /// Only the ShapeManager constructor assigns this; after the parameterless constructor it
        /// is null, and GetOpacityBoxUnit and GetBoxUnit, which read SM.TempBoxGeometry, will then
        /// throw.
        /// </summary>
        protected ShapeManager SM { get; set; }
        public THREE.Color TwoConColor { get; set; }

        /// <summary>
        /// shapeManager must not be null, because the colour setup below already calls through SM.
        /// </summary>
        public Shape(ShapeManager shapeManager)
        {
            SM = shapeManager;
            ClassName = this.GetType().Name;
            TempMeshs = new List<Mesh>();
            TempLineSegments = new List<LineSegments>();
            ShapeType = 0;
            EditorID = 0;
            SimID = 0;
            IsMerge = false;
            TwoConColor = SM.ConvertHexToColor("0x7B1FA2");
        }
        /// <summary>
        /// Builds the same defaults without a manager, parsing the colour with this class's own
        /// ConvertHexToColor; SM stays null.
        /// </summary>
        public Shape()
        {
            ClassName = this.GetType().Name;
            TempMeshs = new List<Mesh>();
            TempLineSegments = new List<LineSegments>();
            ShapeType = 0;
            EditorID = 0;
            SimID = 0;
            IsMerge = false;
            TwoConColor = this.ConvertHexToColor("0x7B1FA2");
        }
        /// <summary>
        /// Parses an optional "0x"-prefixed six-digit hex string into 0–1 colour channels. For
        /// example, "0xFF8000" becomes "FF8000", giving r=255, g=128, b=0 and so Color(1.0, 0.502,
        /// 0). Null, empty or wrong-length input gives white. Only a lowercase "0x" prefix is
        /// stripped, so "#FF8000" has length 7 and also gives white. Six characters that are not
        /// hex digits make int.Parse throw a FormatException.
        /// </summary>
        protected Color ConvertHexToColor(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return new Color(1.0f, 1.0f, 1.0f); // 기본 색상: 흰색

            // "0x" 접두사 제거
            if (hex.StartsWith("0x")) { hex = hex.Substring(2); }

            // 6자리 HEX 코드인 경우
            if (hex.Length == 6)
            {
                // Each channel is two hex digits, read from offsets 0, 2 and 4.
                int r = int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                int g = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                int b = int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

                // Dividing by 255 maps each byte into the 0–1 range the Color constructor gets
                // here.
                return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
            }

            // 잘못된 형식의 경우 기본 색상 반환
            return new Color(1.0f, 1.0f, 1.0f);
        }
        /// <summary>
        /// Default tool hooks do nothing; a concrete tool overrides the ones it reacts to.
        /// </summary>
        public virtual void Create(ModelDesigner editor) { }
        public virtual void Load(ModelDesigner editor, List<Dictionary<string, string>> data) { }
        public virtual void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs,Vector3 mousePos, ShapeManager shapeManager) { }
        public virtual void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager) { }
        public virtual void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager) { }
        /// <summary>
        /// On Escape, clears the colour labels and takes every preview and outline mesh out of the
        /// scene, cancelling the current drawing step. The base version returns an empty string for
        /// any key.
        /// </summary>
        public virtual string KeyDown(ModelDesigner editor, PreviewKeyDownEventArgs eventArgs, ShapeManager shapeManager) {
            if (eventArgs.KeyCode == Keys.Escape)
            {
                editor.DESIGNER.ColorLabelClear();
                TempMeshs.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
                TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            }
            return string.Empty;
        }
        /// <summary>
        /// The base tool copies nothing and returns an empty map from ID to new mesh.
        /// </summary>
        public virtual Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId) { return new Dictionary<uint, Mesh>(); }
        public virtual void ChangeParameter(ModelDesigner editor, string parameter, object value, List<uint> simIDs) {}
        /// <summary>
        /// Clears the colour labels and registers every created object through the single-item
        /// overload. It then records one add command for all the passed node values, including any
        /// that the overload skipped as already registered. The tree view is refreshed after each
        /// item and once more at the end.
        /// </summary>
        public virtual void CreatesComplete(ModelDesigner editor, Dictionary<Object3D, NodeReference> nodes)
        {
            editor.DESIGNER.ColorLabelClear();
            foreach (var node in nodes) { CreatesComplete(editor, node); }
            editor.AdddObjectCommand(nodes.Values.ToList());
            editor.RefrashDataInsertedTreeView();
        }
        /// <summary>
        /// Registers one created scene object and its node with the editor. It assigns the name,
        /// floor and position in node units, links the mesh to the node ID, adds the tree item, and
        /// attaches the node to its parent group or gives it a name label.
        /// </summary>
        public virtual void CreatesComplete(ModelDesigner editor, KeyValuePair<Object3D, NodeReference> item)
        {
            NodeReference node = item.Value;
            // A node whose ID is already registered is left untouched. This keeps the Add calls
            // below from throwing on a duplicate key.
            if(editor.NodeReferenceByID.ContainsKey(node.ID)){ return; }
            Object3D mesh = item.Key;
            Vector3 pos = mesh.Position;
            // The name is the type name with every "Ref" removed plus the node's own number; for
            // example, a RefPoint whose NodeGetOwnID gives 3 becomes "Point3".
            uint ownID = node.NodeGetOwnID(editor.NodeReferenceByID);
            node.SetName(node.GetType().Name.Replace("Ref", "") + ownID.ToString());
            // Layer 0 means no floor has been assigned yet, so the currently selected floor's
            // FloorNum is used.
            if (node.Node_Layer == 0)
            {
                node.Node_Layer = (uint)editor.dicFloorTreeItem[editor.SelectFloorID].FloorNum;
            }
            node.ObjectColor = System.Drawing.Color.Transparent;
            // Scene coordinates are scaled by 100 into node units, and FixFloat removes float
            // noise near whole numbers. For example, a scene X of 2.000004 gives 200.0004, which
            // becomes 200, while 1.2345 gives 123.45 and stays unchanged.
            node.Position = new Vector3(FixFloat(pos.X * 100), FixFloat(pos.Y * 100), FixFloat(pos.Z * 100));            
            // Both 0 and -1 count as "no parent given" and are replaced by the tool's ParentID,
            // which is itself 0 unless set.
            if (node.ParentID == 0 || node.ParentID == -1)
            {
                node.ParentID = ParentID;
            }
            // Points and stations also get a point label keyed by ID, storing a clone of the
            // scene-space position rather than the scaled node position.
            if (node is RefPoint || node is RefStation)
            {
                editor.DESIGNER.DicPointNameLabel[node.ID] = (node.Name, pos.Clone());
            }
            // Tags the scene object with the node ID so later lookups from the mesh find the node.
            mesh.SimID = node.ID;
            editor.NodeReferenceByID.Add(node.ID, node);

            uint layer = node.Node_Layer;
            List<Dictionary<string, object>> testFloorData = new List<Dictionary<string, object>>();
            // Finds the floor entry whose FloorNum equals the node's layer. If none matches,
            // FirstOrDefault yields a pair with key 0, and the dicFloorTreeItem lookup on the next
            // line then throws unless a floor with key 0 exists.
            KeyValuePair<int, FloorPlan> Floordt = editor.dicFloorTreeItem.FirstOrDefault(a => a.Value.FloorNum == layer);

            // Builds the tree row from the name, floor key, type name without "Ref", the floor's
            // height, the constant 1 and the node ID.
            Jalvatia.Designer.DataClass.InsertTreeItem insertTreeItem = new Designer.DataClass.InsertTreeItem(node.Name, Floordt.Key, node.GetType().Name.Replace("Ref", ""), editor.dicFloorTreeItem[Floordt.Key].FloorHeight, 1, node.ID, editor);
            // The same tree item is indexed by sim ID and by tree ID and appended to the bound
            // collection; MultipleRemove relies on the sim-ID index to find it again.
            editor.treeSourceBysimId.Add(node.ID, insertTreeItem);
            editor.treeSourceByTreeId.Add(insertTreeItem.ID, insertTreeItem);
            editor.insertedNodeDataSource.Add(insertTreeItem);

            // 그룹에 속해있는 경우는 그룹과 연동해서 추가 해줘야 한다.

            if (node.ParentID != -1)
            {
                // This branch runs for every ParentID except -1, including 0 when neither the node
                // nor the tool set a parent. The node is nested under the parent's tree item if
                // the parent has one, and added once to the parent's CoupledModels if the parent
                // node is registered.
                uint parentID = (uint)node.ParentID;
                if (editor.treeSourceBysimId.ContainsKey(parentID)) {
                    Designer.DataClass.InsertTreeItem pitreeItem = editor.treeSourceBysimId[parentID];
                    pitreeItem.childrenInCategory.Add(insertTreeItem.ID, insertTreeItem);
                    insertTreeItem.SetParentID(pitreeItem.ID, editor);
               }
                if (editor.NodeReferenceByID.ContainsKey(parentID))
                {
                    if (!editor.NodeReferenceByID[parentID].CoupledModels.Contains(node))
                    { 
                        editor.NodeReferenceByID[parentID].CoupledModels.Add(node); 

                    }
                }
            }
            else
            {
                // Top-level nodes get a name label at their scene position, unless they are links
                // or a label with that ID already exists.
                if (!editor.DESIGNER.DicNameLabel.ContainsKey(node.ID) && node is not RefLink)
                {
                    editor.DESIGNER.DicNameLabel[node.ID] = (node.Name, pos.Clone());
                }

            }
            editor.RefrashDataInsertedTreeView();
        }
        /// <summary>
        /// Passes the editor's live insertedNodeDataSource collection, not a copy, so each removal
        /// updates the bound tree directly; the tree view is refreshed once after all nodes are
        /// gone.
        /// </summary>
        public virtual void MultipleRemove(ModelDesigner editor, List<NodeReference> nodes)
        {
            ObservableCollection<Designer.DataClass.InsertTreeItem> itemsToRemove = editor.insertedNodeDataSource;

            foreach(NodeReference item in nodes) { MultipleRemove(editor, item, itemsToRemove); }
            editor.RefrashDataInsertedTreeView();

        }
        /// <summary>
        /// Snaps a value to the nearest integer only when it is within epsilon of it. For example,
        /// 12.0004 gives 12, while 12.3 and 12.001 are returned as they are, since the second
        /// differs by 0.001, which is not below the default epsilon.
        /// </summary>
        protected float FixFloat(float value, float epsilon = 0.001f)
        {
            float floored = MathF.Round(value); // 정수화된 값
            if (MathF.Abs(value - floored) < epsilon)
                return floored; // 정수로 수정
            return value; // 그대로 반환
        }
        /// <summary>
        /// Unregisters one node in this order: detach it from its group's CoupledModels, drop each
        /// link on both link lists together with its object and tree row, then remove the node
        /// itself and its tree row.
        /// </summary>
        public virtual void MultipleRemove(ModelDesigner editor, NodeReference node, ObservableCollection<Designer.DataClass.InsertTreeItem> insertTreeItems)
        {
            if (node.ParentID != -1 && editor.NodeReferenceByID.ContainsKey((uint)node.ParentID))
            {
                NodeReference RefGroup = editor.NodeReferenceByID[(uint)node.ParentID];
                RefGroup.CoupledModels.Remove(node);
            }
            // For each link in this node's FromLinked, the link is taken out of its FromNode's
            // ToLinked list, its object reference is removed, and its tree row, if it has one, is
            // removed from the collection.
            for (int i = 0; i < node.FromLinked.Count; i++)
            {
                RefLink refLine = node.FromLinked[i];
                refLine.FromNode.ToLinked.Remove(refLine);
                editor.RemoveObjReference(refLine);
                editor.treeSourceBysimId.TryGetValue(refLine.ID, out var refLinetTreeItem);
                if (refLinetTreeItem != null)
                {
                    editor.treeSourceByTreeId.TryGetValue(refLinetTreeItem.ParentID, out var ctreeItem);
                    insertTreeItems.Remove(refLinetTreeItem);
                }
            }
            // Mirrors the loop above for ToLinked, detaching each link from its ToNode's
            // FromLinked list.
            for (int i = 0; i < node.ToLinked.Count; i++)
            {

                RefLink refLine = node.ToLinked[i];
                refLine.ToNode.FromLinked.Remove(refLine);

                editor.RemoveObjReference(refLine);

                editor.treeSourceBysimId.TryGetValue(refLine.ID, out var refLinetTreeItem);
                if (refLinetTreeItem != null)
                {
                    editor.treeSourceByTreeId.TryGetValue(refLinetTreeItem.ParentID, out var ctreeItem);
                    insertTreeItems.Remove(refLinetTreeItem);
                }

            }

            editor.RemoveObjReference(node);
            // The indexer throws KeyNotFoundException if the node never got a tree item, so only
            // nodes registered through CreatesComplete or CreateGroup can be removed here. Both
            // branches below remove the row in the same way.
            Designer.DataClass.InsertTreeItem treeItem = editor.treeSourceBysimId[node.ID];
            if (treeItem != null)
            {
                if (editor.treeSourceByTreeId.ContainsKey(treeItem.ParentID))
                {
                    Designer.DataClass.InsertTreeItem ptreeItem = editor.treeSourceByTreeId[treeItem.ParentID];
                    insertTreeItems.Remove(treeItem);
                }
                else
                {
                    insertTreeItems.Remove(treeItem);
                }
            }


        }
        /// <summary>
        /// Registers a group container node. Unlike CreatesComplete, it always uses the selected
        /// floor, marks the node top-level with ParentID -1, and scales the position by 100 without
        /// FixFloat. It also skips the tree-ID index, the mesh SimID and the tree refresh.
        /// </summary>
        public virtual void CreateGroup(ModelDesigner editor, NodeReference node, Vector3 pos)
        {

            uint ownID = node.NodeGetOwnID(editor.NodeReferenceByID);
            node.SetName(node.GetType().Name.Replace("Ref", "") + ownID.ToString());
            node.Node_Layer = (uint)editor.dicFloorTreeItem[editor.SelectFloorID].FloorNum;
            node.ObjectColor = System.Drawing.Color.Transparent;
            node.Position = new Vector3(pos.X * 100, pos.Y * 100, pos.Z * 100);
            node.ParentID = -1;
            editor.NodeReferenceByID.Add(node.ID, node);
            uint layer = node.Node_Layer;
            List<Designer.DataClass.InsertTreeItem> categoryTestItem = new List<Designer.DataClass.InsertTreeItem>();
            List<Dictionary<string, object>> testFloorData = new List<Dictionary<string, object>>();
            KeyValuePair<int, FloorPlan> Floordt = editor.dicFloorTreeItem.FirstOrDefault(item => item.Value.FloorNum == layer);

            Jalvatia.Designer.DataClass.InsertTreeItem insertTreeItem = new Designer.DataClass.InsertTreeItem(node.Name, Floordt.Key, node.GetType().Name.Replace("Ref", ""), editor.dicFloorTreeItem[Floordt.Key].FloorHeight, 1, node.ID, editor);
            editor.treeSourceBysimId.Add(node.ID, insertTreeItem);
            editor.insertedNodeDataSource.Add(insertTreeItem);
            // The rail-line container types get no name label; every other group is labelled at
            // its scene position.
            if (node is not RefAgvRailLines && node is not RefOhtRailLines && node is not RefShuttleRailLines)
            {
                editor.DESIGNER.DicNameLabel[node.ID] = (node.Name, pos.Clone());
            }
        }
        /// <summary>
        /// 두 점 사이의 XY 변위 중 더 큰 축의 단위 방향을 리턴함.
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public Vector3 GetDirection(Vector3 startPoint, Vector3 endPoint)
        {
            // A tie between |dx| and |dy| goes to Y, and identical points give (0,0,0) because
            // Math.Sign(0) is 0. For example, from (0,0) to (3,-5) the Y offset is larger, giving
            // (0,-1,0).
            float dx = endPoint.X - startPoint.X;
            float dy = endPoint.Y - startPoint.Y;

            if (Math.Abs(dx) > Math.Abs(dy))
            {
                return new Vector3(Math.Sign(dx), 0, 0);
            }
            else
            {
                return new Vector3(0, Math.Sign(dy), 0);
            }
        }
        public void SetConPosition(Vector3 startPoint, Vector3 endPoint, Quaternion qut, bool twoway = false)
        {
            return;
        }
        /// <summary>
        /// Copies the vertices into a flat xyz "position" array and each face's a, b and c into the
        /// index buffer. For example, 4 vertices give 12 floats and 2 faces give 6 indices. Only
        /// positions and indices are set on the new geometry.
        /// </summary>
        public BufferGeometry ConvertGeometryToBufferGeometry(THREE.Geometry geometry)
        {
            var bufferGeometry = new BufferGeometry();

            // Vertices를 BufferGeometry의 'position' 속성으로 변환
            var vertices = geometry.Vertices.ToList();
            // Three floats per vertex, so vertex i occupies slots 3i, 3i+1 and 3i+2.
            var positions = new float[vertices.Count * 3];
            for (int i = 0; i < vertices.Count; i++)
            {
                positions[i * 3] = vertices[i].X;
                positions[i * 3 + 1] = vertices[i].Y;
                positions[i * 3 + 2] = vertices[i].Z;
            }
            bufferGeometry.SetAttribute("position", new BufferAttribute<float>(positions, 3));

            // Faces를 BufferGeometry의 'index' 속성으로 변환
            var indices = geometry.Faces.SelectMany(f => new[] { f.a, f.b, f.c }).ToArray();
            bufferGeometry.SetIndex(new BufferAttribute<int>(indices, 1));

            return bufferGeometry;
        }



        /// <summary>
        /// 스테이션 Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetStationUnit()
        {
            // A cylinder of radius 1, height 1 and 10 radial segments, scaled by 0.5 along Y so it
            // is half as tall as it is wide; it is semi-transparent at 0.6 opacity.
            Color color = new Color(255, 255, 0);
            var geometry = new CylinderGeometry(1, 1, 1, 10, 1);
            var material = new MeshPhongMaterial()
            {
                Color = color,
                Opacity = 0.6f,
                Transparent = true
            };
            var mesh = new Mesh(geometry, material);
            mesh.Scale = new Vector3(1, 0.5f, 1);
            mesh.Name = "Station";
            return mesh;
        }
        /// <summary>
        /// 포인트 Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetPointUnit(Color color)
        {
            // A unit cylinder with 10 sides. Rotating it by π/2 about X turns the cylinder's Y
            // axis to lie along Z, so its round face lies in the XY plane.
            var pointrGeometry = new CylinderGeometry(1, 1, 1, 10);
            var pointrMaterial = new MeshPhongMaterial()
            {
                Color = color,
                Transparent = false,
                Opacity = 0.4f, // 40% 불투명
            };
            var pointMesh = new Mesh(pointrGeometry, pointrMaterial);
            pointMesh.Rotation.X = (float)Math.PI / 2;
            pointMesh.Name = "Point";
            return pointMesh;
        }
        /// <summary>
        /// 선 Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetLineUnit(Color color)
        {
            // A 1×1 plane that callers scale to the line's length and width; DoubleSide keeps it
            // visible from either face.
            var lineGeometry = new PlaneGeometry(1, 1, 1, 1);
            var lineMaterial = new MeshStandardMaterial()
            {
                Color = color,
                Transparent = false,
                Opacity = 0.8f, // 80% 불투명
                Side = Constants.DoubleSide
            };
            var lineMesh = new Mesh(lineGeometry, lineMaterial);
            lineMesh.Name = "Line";
            return lineMesh;
        }
        /// <summary>
        /// OpacityBox Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetOpacityBoxUnit(Color color)
        {
            var material = new MeshPhongMaterial()
            {
                Color = color,
                Transparent = true,
                Opacity = 0.6f, // 60% 불투명
            };

            // Shares the manager's single box geometry between all such meshes, so SM must be set;
            // only the material is new per call.
            var mesh = new Mesh(SM.TempBoxGeometry, material);
            mesh.Name = "OpacityBox";
            mesh.Scale = new Vector3(1.0f, 1.0f, 1.0f);

            return mesh;
        }
        /// <summary>
        /// Hexagon Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetHexagonUnit(Color color)
        {
            // Traces a regular hexagon on the unit circle, 60° apart, starting at (1,0). For
            // example, vertex i=1 is at (0.5, 0.866) and i=3 at (-1, 0). The outline is extruded
            // to depth 1 through the "Depth" entry of the settings table.
            var shape = new THREE.Shape();

            // 육각형의 반지름
            float radius = 1f;
            float angle = (float)Math.PI / 3; // 60도 간격

            // 첫 번째 정점 (x = radius, y = 0)
            shape.MoveTo(radius, 0f);

            // 나머지 꼭짓점 계산 (6각형)
            for (int i = 1; i < 6; i++)
            {
                float theta = angle * i;
                float x = radius * (float)Math.Cos(theta);
                float y = radius * (float)Math.Sin(theta);

                // 꼭짓점을 연결하여 육각형 형태 만듦
                shape.LineTo(x, y);
            }
            // 첫 번째 정점과 다시 연결하여 폐곡선 형성
            shape.ClosePath();
            var material = new MeshPhongMaterial()
            {
                Color = color,
                Transparent = true,
                Opacity = 0.6f, // 60% 불투명
            };
            var extrudeSettings = new Hashtable
            {
                ["Depth"] = 1f
            };
            var shapes = new List<THREE.Shape>();
            shapes.Add(shape);
            var mesh = new Mesh(new ExtrudeGeometry(shapes, extrudeSettings), material);
            mesh.Name = "Hexagon";
            return mesh;
        }
        /// <summary>
        /// CrossPointer Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetCrossPointer()
        {
            (float normalizedR, float normalizedG, float normalizedB) = NormalizeRGB(30, 255, 30);
            // NormalizeRGB(30,255,30) gives about (0.118, 1, 0.118). Two 0.1-thick bars, 15×0.5
            // and 0.5×15, share that material and are children of an empty mesh, so moving or
            // scaling the returned parent moves both bars of the cross.
            var material = new MeshBasicMaterial()
            {
                Color = new Color(normalizedR, normalizedG, normalizedB),
            };
            var boxupmesh = new Mesh(new BoxGeometry(15.0f, 0.5f, 0.1f), material);
            boxupmesh.Name = "Box";
            var boxnonmesh = new Mesh(new BoxGeometry(0.5f, 15.0f, 0.1f), material);
            boxnonmesh.Name = "Box";
            var mesh = new Mesh();
            mesh.Add(boxupmesh);
            mesh.Add(boxnonmesh);
            mesh.Name = "CrossPointer";
            return mesh;
        }
        public Mesh GetBoxUnit(Color color)
        {
            var material = new MeshPhongMaterial()
            {
                Color = color
            };
            // Like GetOpacityBoxUnit, this shares SM.TempBoxGeometry and needs SM to be set; the
            // material is opaque.
            var mesh = new Mesh(SM.TempBoxGeometry, material);
            mesh.Name = "Box";
            mesh.Scale = new Vector3(1.0f, 1.0f, 1.0f);
            return mesh;
        }
        public Mesh GetCircleUnit(Color color)
        {
            // A cylinder of radius 0.5 (diameter 1) and height 0.5 with 64 sides; RotateX by π/2
            // turns its axis from Y to Z, so it shows as a disc in the XY plane.
            var poiontGeometry = new CylinderGeometry(0.5f, 0.5f, 0.5f, 64); // 실린더의 지름과 높이
            var poiontMaterial = new MeshStandardMaterial()
            {
                Color = color,
                Transparent = true,
            };
            var circleMesh = new Mesh(poiontGeometry, poiontMaterial);
            circleMesh.Name = "Circle";
            circleMesh.RotateX((float)Math.PI / 2);
            return circleMesh;
        }
        /// <summary>
        /// Shape Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetShapeUnit(Color color)
        {
            // A unit sphere with 32×32 segments, semi-transparent at 0.8 opacity.
            var shapeGeometry = new SphereGeometry(1, 32, 32);
            var shapeMaterial = new MeshPhongMaterial()
            {
                Color = color,
                Transparent = true,
                Opacity = 0.8f, // 80% 불투명
            };
            var shapeMesh = new Mesh(shapeGeometry, shapeMaterial);
            shapeMesh.Name = "Shape";
            return shapeMesh;
        }
        /// <summary>
        /// Con Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetConUnit(Color color)
        {
            // A triangle with its base from (-5,1) to (5,1) and its apex at (0,6), pointing toward
            // +Y. After the 0.3/0.4 scale, the base is 3 wide and the triangle spans Y 0.4 to 2.4
            // above the mesh origin.
            var triangleShape = new THREE.Shape();
            triangleShape.MoveTo(-5, 1); // 좌측 하단
            triangleShape.LineTo(5, 1);  // 우측 하단
            triangleShape.LineTo(0, 6); // 상단
            triangleShape.LineTo(-5, 1); // 다시 좌측 하단으로 닫기
            var triangle = new THREE.ShapeGeometry(new List<THREE.Shape> { triangleShape });
            var material = new MeshPhongMaterial()
            {
                Color = color,
                Transparent = true,
                Opacity = 0.9f, // 90% 불투명
            };
            var mesh = new Mesh(triangle, material);
            mesh.Name = "Arrow";
            mesh.Scale = new Vector3(0.3f, 0.4f, 0.4f);
            return mesh;
        }
        public Mesh GetTwoConUnit(Color color)
        {
            // The mirror of GetConUnit below the origin: base at Y -1, apex at (0,-6), pointing
            // toward -Y. After scaling it spans Y -0.4 to -2.4.
            var triangleShape = new THREE.Shape();
            triangleShape.MoveTo(-5, -1); // 좌측 하단
            triangleShape.LineTo(5, -1);  // 우측 하단
            triangleShape.LineTo(0, -6); // 상단
            triangleShape.LineTo(-5, -1); // 다시 좌측 하단으로 닫기
            var triangle = new THREE.ShapeGeometry(new List<THREE.Shape> { triangleShape });
            var material = new MeshPhongMaterial()
            {
                Color = color,
                Transparent = true,
                Opacity = 0.9f, // 90% 불투명
            };
            var mesh = new Mesh(triangle, material);
            mesh.Name = "TwoArrow";
            mesh.Scale = new Vector3(0.3f, 0.4f, 0.4f);
            return mesh;
        }
        /// <summary>
        /// SourcePin Mesh 유닛 반환
        /// </summary>
        /// <returns></returns>
        public Mesh GetSourcePinUnit(Color color)
        {
            // Reads and parses the OBJ file from the 3D folder on every call and uses only the
            // first child's geometry. A missing file or a result with no children makes this
            // throw.
            var geometryGroup = new OBJLoader().Parse(System.IO.Path.Combine(UtillFunction.Get3DFolderPath(), "SourcePin_vin.obj"));
            var material = new MeshPhongMaterial()
            {
                Color = color
            };
            var mesh = new Mesh(geometryGroup.Children[0].Geometry , material);
            mesh.Name = "SourcePin";
            return mesh;
        }
        /// <summary>
        /// Builds white edge lines from the hit object's geometry. An InstancedMesh's geometry
        /// holds no per-instance placement, so that instance's matrix is read and decomposed into
        /// position, rotation and scale, which are copied onto the outline. The pickers below
        /// overwrite these three fields again with the instance data they fetch.
        /// </summary>
        public LineSegments GetEdges(SelectObject instanceObj)
        {
            var edgeGeo = new EdgesGeometry(instanceObj.object3D.Geometry);
            var edgeMat = new LineBasicMaterial()
            {
                Color = THREE.Color.Hex(0xFFFFFF),
                Transparent = true,
                Opacity = 1.0f
            };
            var edgeMesh = new LineSegments(edgeGeo, edgeMat);
            var im = instanceObj.object3D as InstancedMesh;
            if (im != null)
            {
                var mat = new Matrix4();
                var pos = new Vector3();
                var scale = new Vector3();
                var qut = new Quaternion();

                im.getMatrixAt(instanceObj.Index, mat);
                mat.Decompose(pos, qut, scale);
                edgeMesh.Scale.Copy(scale);
                edgeMesh.Position.Copy(pos);
                edgeMesh.Quaternion.Copy(qut);
            }
            return edgeMesh;
        }

        /// <summary>
        /// Default filters reject every node; a subclass returns true for the point or line types
        /// its pickers should consider.
        /// </summary>
        protected virtual bool checkPointType(NodeReference refNode)
        {
            return false;
        }
        protected virtual bool checkLineType(NodeReference refNode)
        {
            return false;
        }
        /// <summary>
        /// Returns true when pos lies within tolerance, by full 3D distance, of any station on the
        /// rail or of the rail's start or end node. The pickers use this to avoid choosing a rail
        /// where the mouse is really over one of its stations or endpoints.
        /// </summary>
        protected bool IsOverlap(ModelDesigner editor, Vector3 pos, RefStockerRail refLine, int tolerance)
        {
            bool isStationType = false;
            foreach (RefStockerRailStation station in refLine.StationList)
            {
                if (tolerance > pos.DistanceTo(station.Position)) { isStationType = true; break; }
            }
            if (!isStationType)
            {
                var pointA = editor.NodeReferenceByID[refLine.StartPoint_ID].Position;
                var pointB = editor.NodeReferenceByID[refLine.EndPoint_ID].Position;
                if (tolerance > pointA.DistanceTo(pos)) { isStationType = true; }

                else if (tolerance > pointB.DistanceTo(pos)) { isStationType = true; }
            }
            return isStationType;
        }

        /// <summary>
        /// Same test for a RefLine, using its stations and its From and To point nodes.
        /// </summary>
        protected bool IsOverlap(ModelDesigner editor, Vector3 pos, RefLine refLine, int tolerance)
        {
            bool isStationType = false;
            foreach (RefStation station in refLine.StationList)
            {
                if (tolerance > pos.DistanceTo(station.Position)) { isStationType = true; break; }
            }
            if (!isStationType)
            {
                var pointA = editor.NodeReferenceByID[refLine.FromPointID].Position;
                var pointB = editor.NodeReferenceByID[refLine.ToPointID].Position;
                if (tolerance > pointA.DistanceTo(pos)) { isStationType = true; }

                else if (tolerance > pointB.DistanceTo(pos)) { isStationType = true; }
            }
            return isStationType;
        }
        // 해당 함수 호출 시 포인트 또는 선의 ID를 리턴해줌
        protected uint GetPointOrLineIDByRayCast(ModelDesigner editor, List<uint> TempSimID)
        {
            // Picks the node nearest the mouse, in the XY plane and in node units (mouse ×100),
            // within 500 units. Candidates are points that pass checkPointType, are on the
            // selected floor and are not in TempSimID, and lines that pass checkLineType. Lines
            // are only tried while no point has been chosen so far in the dictionary's order, so a
            // later closer point can replace a line but never the reverse. The pick is outlined
            // only if it lies on the selected floor, but its ID is returned either way, with 0
            // meaning nothing was found.
            TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            TempLineSegments.Clear();
            int TempTolerance = 500;
            var minDistance = float.MaxValue;
            uint minDistanceID = 0;
            Type? minDistanceType = null;
            var dir = new Vector2(editor.DESIGNER._vector.X, editor.DESIGNER._vector.Y); // 2D 투영
            foreach (var GroupNode in editor.NodeReferenceByID)
            {
                if (GroupNode.Value is RefPoint point)
                {
                    if (checkPointType(point) && !TempSimID.Contains(point.ID) && point.Node_Layer == editor.SelectedFloor)
                    {
                        // Z is zeroed on both sides so only plan distance counts. For example, a
                        // scene mouse at (1.5, 2.0) becomes (150, 200); a point at (150, 400) is
                        // 200 away and qualifies.
                        var mousePos_ = editor.DESIGNER._vector * 100;
                        var pointPos_ = point.Position.Clone();
                        mousePos_.Z = 0;
                        pointPos_.Z = 0;
                        var distance = pointPos_.DistanceTo(mousePos_);
                        if (distance < minDistance && distance < TempTolerance)
                        {
                            minDistance = distance;
                            minDistanceID = GroupNode.Key;
                            minDistanceType = point.GetType();
                        }
                    }

                }
                else if (GroupNode.Value is RefLine line)
                {
                    if (minDistanceType == null && checkLineType(line) && !TempSimID.Contains(line.ID))
                    {
                        var nodefrom = editor.NodeReferenceByID[line.FromPointID].Position;
                        var nodeTo = editor.NodeReferenceByID[line.ToPointID].Position;
                        var mousePos = editor.DESIGNER._vector * 100;
                        // A line's distance is taken from its nearest point to the mouse. It is
                        // rejected when that point is within 500 of one of its stations or
                        // endpoints, which leaves the area near its ends for point picking.
                        Vector3 closestPoint = ClosestPointOnSegment(mousePos, nodefrom, nodeTo);
                        float distance = closestPoint.DistanceTo(mousePos);
                        if (!IsOverlap(editor, closestPoint, line, TempTolerance) && distance < minDistance && distance < TempTolerance)
                        {
                            minDistance = distance;
                            minDistanceID = GroupNode.Key;
                            minDistanceType = line.GetType();
                        }
                    }
                }
            }
            // Outlines every instanced object registered for the chosen ID, copying each
            // instance's position, scale and rotation onto its outline. Each outline is added to
            // the scene and to TempLineSegments so the next pick or Escape can remove it.
            if (minDistanceID != 0 && editor.NodeReferenceByID[minDistanceID].Node_Layer == editor.SelectedFloor)
            {
                var insts = editor.DESIGNER._Object3DByID[minDistanceID];
                foreach (var item in insts)
                {
                    var inst = editor.DESIGNER._InstanceByTypeNum[item.Type];
                    var dta = editor.DESIGNER.GetDatafromInstaced(inst, item.Index);
                    SelectObject SelectInstanceObj = new SelectObject(inst, item.Index);
                    LineSegments tempEdges = GetEdges(SelectInstanceObj);
                    tempEdges.Position = dta.Position;
                    tempEdges.Scale = dta.Scale;
                    tempEdges.Quaternion = dta.Quaternion;
                    TempLineSegments.Add(tempEdges);
                    editor.DESIGNER._scene.Add(tempEdges);
                }
            }
            return minDistanceID;
        }
        // 해당 함수 호출 시 선을 리턴해줌
        protected uint GetSTKLineIDByRayCast(ModelDesigner editor)
        {
            // Picks the stocker rail nearest the mouse within 500 node units, skipping rails whose
            // nearest point falls on a station or endpoint. No floor filter applies while
            // searching; only the outline depends on the selected floor.
            TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            TempLineSegments.Clear();
            int TempTolerance = 500;
            var minDistance = float.MaxValue;
            uint minDistanceID = 0;
            foreach (var GroupNode in editor.NodeReferenceByID)
            {
                if (GroupNode.Value is RefStockerRail line)
                {
                    var nodefrom = editor.NodeReferenceByID[line.StartPoint_ID].Position;
                    var nodeTo = editor.NodeReferenceByID[line.EndPoint_ID].Position;
                    // 마우스 스냅 위치 계산 정도

                    var mousePos = editor.DESIGNER._vector * 100;
                    Vector3 closestPoint = ClosestPointOnSegment(mousePos, nodefrom, nodeTo);
                    float distance = closestPoint.DistanceTo(mousePos);
                    if (!IsOverlap(editor, closestPoint, line, TempTolerance) && distance < minDistance && distance < TempTolerance)
                    {
                        minDistance = distance;
                        minDistanceID = GroupNode.Key;
                    }
                }
            }
            if (minDistanceID != 0 && editor.NodeReferenceByID[minDistanceID].Node_Layer == editor.SelectedFloor)
            {
                var insts = editor.DESIGNER._Object3DByID[minDistanceID];
                foreach (var item in insts)
                {
                    var inst = editor.DESIGNER._InstanceByTypeNum[item.Type];
                    var dta = editor.DESIGNER.GetDatafromInstaced(inst, item.Index);
                    SelectObject SelectInstanceObj = new SelectObject(inst, item.Index);
                    LineSegments tempEdges = GetEdges(SelectInstanceObj);
                    tempEdges.Position = dta.Position;
                    tempEdges.Scale = dta.Scale;
                    tempEdges.Quaternion = dta.Quaternion;
                    TempLineSegments.Add(tempEdges);
                    editor.DESIGNER._scene.Add(tempEdges);
                    // Stops after the first instanced object, so only one outline is drawn for the
                    // rail.
                    break;
                }
            }
            return minDistanceID;
        }



        // 해당 함수 호출 시 포인트 ID를 리턴해줌
        protected uint GetPointIDByRayCast(ModelDesigner editor)
        {
            // Picks the nearest point that passes checkPointType on the selected floor within 500
            // node units. Unlike GetPointOrLineIDByRayCast, Z is not zeroed, so height differences
            // add to the distance.
            TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            TempLineSegments.Clear();
            int TempTolerance = 500;
            var minDistance = float.MaxValue;
            uint minDistanceID = 0;

            foreach (var GroupNode in editor.NodeReferenceByID)
            {
                if (GroupNode.Value is RefPoint point)
                {
                    if (checkPointType(point) && point.Node_Layer == editor.SelectedFloor)
                    {
                        var mousePos_ = editor.DESIGNER._vector * 100;
                        var distance = point.Position.DistanceTo(mousePos_);
                        if (distance < minDistance && distance < TempTolerance)
                        {
                            minDistance = distance;
                            minDistanceID = GroupNode.Key;
                        }
                    }

                }

            }
            if (minDistanceID != 0 && editor.NodeReferenceByID[minDistanceID].Node_Layer == editor.SelectedFloor)
            {
                var insts = editor.DESIGNER._Object3DByID[minDistanceID];
                foreach (var item in insts)
                {
                    var inst = editor.DESIGNER._InstanceByTypeNum[item.Type];
                    var dta = editor.DESIGNER.GetDatafromInstaced(inst, item.Index);
                    SelectObject SelectInstanceObj = new SelectObject(inst, item.Index);
                    LineSegments tempEdges = GetEdges(SelectInstanceObj);
                    tempEdges.Position = dta.Position;
                    tempEdges.Scale = dta.Scale;
                    tempEdges.Quaternion = dta.Quaternion;
                    TempLineSegments.Add(tempEdges);
                    editor.DESIGNER._scene.Add(tempEdges);
                    break;
                }
            }
            return minDistanceID;
        }


        // 해당 함수 호출 시 스테이션 ID를 리턴해줌
        protected uint GetStationIDByRayCast(ModelDesigner editor, bool isStart = true, uint startNodeID = 0)
        {
            // Picks the nearest station, stocker rail station or point on the selected floor
            // within 500 node units, by 3D distance.
            TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            TempLineSegments.Clear();
            int TempTolerance = 500;
            var minDistance = float.MaxValue;
            uint minDistanceID = 0;
            var dir = new Vector2(editor.DESIGNER._vector.X, editor.DESIGNER._vector.Y); // 2D 투영
            foreach (var GroupNode in editor.NodeReferenceByID)
            {
                if ((GroupNode.Value is RefStation || GroupNode.Value is RefStockerRailStation || GroupNode.Value is RefPoint) && GroupNode.Value.Node_Layer == editor.SelectedFloor)
                {
                    // When choosing an end node (isStart false), a candidate is skipped if its
                    // parent group also contains startNodeID, so the two ends cannot come from the
                    // same group. The _GroupByChildID indexer throws if the parent ID has no
                    // entry.
                    if (!isStart && GroupNode.Value.ParentID > 0)
                    {
                        if (editor.DESIGNER._GroupByChildID[(uint)GroupNode.Value.ParentID].Contains(startNodeID))
                        {
                            continue;
                        }
                    }
                    var mousePos_ = editor.DESIGNER._vector * 100;
                    var distance = GroupNode.Value.Position.DistanceTo(mousePos_);
                    if (distance < minDistance && distance < TempTolerance)
                    {
                        minDistance = distance;
                        minDistanceID = GroupNode.Key;
                    }
                }
            }
            if (minDistanceID != 0 && editor.NodeReferenceByID[minDistanceID].Node_Layer == editor.SelectedFloor)
            {
                var insts = editor.DESIGNER._Object3DByID[minDistanceID];
                foreach (var item in insts)
                {
                    var inst = editor.DESIGNER._InstanceByTypeNum[item.Type];
                    var dta = editor.DESIGNER.GetDatafromInstaced(inst, item.Index);
                    SelectObject SelectInstanceObj = new SelectObject(inst, item.Index);
                    LineSegments tempEdges = GetEdges(SelectInstanceObj);
                    tempEdges.Position = dta.Position;
                    tempEdges.Scale = dta.Scale;
                    tempEdges.Quaternion = dta.Quaternion;
                    TempLineSegments.Add(tempEdges);
                    editor.DESIGNER._scene.Add(tempEdges);
                    // Only the first instanced object of the picked node is outlined.
                    break;
                }
            }
            return minDistanceID;
        }
        // 해당 함수 호출 시 선을 리턴해줌
        protected uint GetLineIDByRayCast(ModelDesigner editor)
        {
            // Picks the nearest line on the selected floor within 500 node units, skipping shuttle
            // rail lines and lines whose nearest point falls on a station or endpoint. The ID is
            // returned whenever one is found. It is only outlined when the line has a parent, with
            // ParentID not -1, and is an AGV or OHT rail line.
            TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            TempLineSegments.Clear();
            int TempTolerance = 500;
            var minDistance = float.MaxValue;
            uint minDistanceID = 0;
            foreach (var GroupNode in editor.NodeReferenceByID)
            {
                if (GroupNode.Value is RefLine line)
                {
                    if (line is RefShuttleRailLine) { continue; }
                    if (line.Node_Layer != editor.SelectedFloor) { continue; }
                    var nodefrom = editor.NodeReferenceByID[line.FromPointID].Position;
                    var nodeTo = editor.NodeReferenceByID[line.ToPointID].Position;
                    // 마우스 스냅 위치 계산 정도

                    var mousePos = editor.DESIGNER._vector * 100;
                    Vector3 closestPoint = ClosestPointOnSegment(mousePos, nodefrom, nodeTo);
                    float distance = closestPoint.DistanceTo(mousePos);
                    if (!IsOverlap(editor, closestPoint, line, TempTolerance) && distance < minDistance && distance < TempTolerance)
                    {
                        minDistance = distance;
                        minDistanceID = GroupNode.Key;
                    }
                }
            }
            if (minDistanceID != 0)
            {
                NodeReference tempDummy = editor.NodeReferenceByID[minDistanceID];
                if (tempDummy.ParentID != -1 && tempDummy.Node_Layer == editor.SelectedFloor)
                {
                    if (tempDummy is RefAgvRailLine || tempDummy is RefOhtRailLine)
                    {
                        var insts = editor.DESIGNER._Object3DByID[minDistanceID];
                        foreach (var item in insts)
                        {
                            var inst = editor.DESIGNER._InstanceByTypeNum[item.Type];
                            var dta = editor.DESIGNER.GetDatafromInstaced(inst, item.Index);
                            SelectObject SelectInstanceObj = new SelectObject(inst, item.Index);
                            LineSegments tempEdges = GetEdges(SelectInstanceObj);
                            tempEdges.Position = dta.Position;
                            tempEdges.Scale = dta.Scale;
                            tempEdges.Quaternion = dta.Quaternion;
                            TempLineSegments.Add(tempEdges);
                            editor.DESIGNER._scene.Add(tempEdges);
                        }
                    }
                }
            }
            return minDistanceID;
        }

        protected bool GetCheckNodeByRayCast(ModelDesigner editor)
        {
            // Returns false as soon as the ray hits an instanced object that maps to a node on the
            // selected floor, and true otherwise, for example over empty space. Any outlines from
            // earlier picks are cleared first.
            TempLineSegments.ForEach(mesh => { editor.DESIGNER._scene.Remove(mesh); });
            TempLineSegments.Clear();
            var intersects = editor.DESIGNER.GetIntersectsByRayCast();
            if (intersects.Count > 0)
            {
                // TypeNum이 낮을수록 앞쪽 (왼쪽 우선)
                intersects.Sort((a, b) =>
                {
                    // Objects that are not InstancedMesh sort as int.MaxValue and so come after
                    // all instanced hits.
                    int typeA = (a.object3D is InstancedMesh aim) ? aim.typeNum : int.MaxValue;
                    int typeB = (b.object3D is InstancedMesh bim) ? bim.typeNum : int.MaxValue;
                    return typeA.CompareTo(typeB); // typeNum 작을수록 앞에
                });

                foreach (var intersect in intersects)
                {
                    var instanceId = intersect.instanceId;
                    if (intersect.object3D is InstancedMesh instanceObj)
                    {
                        var key = (instanceObj.typeNum,instanceId);
                        if (editor.DESIGNER._InstanceToSimID.TryGetValue(key, out uint simID))
                        {
                            if (editor.NodeReferenceByID.TryGetValue(simID, out NodeReference node))
                            {
                                if (node.Node_Layer == editor.SelectedFloor)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Projects onto segment AB in the XY plane only. t is the fraction along AB, clamped to
        /// 0–1, and the result keeps the input point's Z. For example, A=(0,0), B=(10,0) and point
        /// (4,3,7) give t=0.4 and (4,0,7); point (-2,1,7) gives t=-0.2, clamped to 0, so (0,0,7).
        /// When A and B share XY, A itself is returned with A's own Z.
        /// </summary>
        protected static Vector3 ClosestPointOnSegment(Vector3 point, Vector3 a, Vector3 b)
        {
            Vector3 flatPoint = new Vector3(point.X, point.Y, 0);
            Vector3 flatA = new Vector3(a.X, a.Y, 0);
            Vector3 ab = new Vector3(b.X, b.Y, 0) - flatA;
            float abLengthSquared = ab.X * ab.X + ab.Y * ab.Y;  // 선분 AB의 제곱 길이
            if (abLengthSquared == 0.0f) { return a; } // A와 B가 같은 점인 경우
            float t = Vector3.Dot(flatPoint - flatA, ab) / abLengthSquared; // m 위치 비율
            t = Math.Clamp(t, 0f, 1f); // 0~1로 제한
            return new Vector3(a.X + ab.X * t, a.Y + ab.Y * t, point.Z);
        }
        /// <summary>
        /// Turns the mouse into a position along the start-to-end line. With an orthographic
        /// camera, the mouse ray is intersected with a plane that contains the line, and the hit is
        /// projected onto the line's direction; this result is not limited to the segment's ends.
        /// Other cameras go through ProjectMouseOntoSegment, which does clamp. A ray parallel to
        /// the plane, or a hit behind the ray origin, returns startPos.
        /// </summary>
        protected THREE.Vector3 SnapMouseToLine(ModelDesigner editor, Vector3 startPos, Vector3 endPos, Vector3 mousePos)
        {
            var raycaster = new THREE.Raycaster();
            raycaster.SetFromCamera(editor.DESIGNER._vector2d, editor.DESIGNER._camera);
            var ray = raycaster.ray;
            
            if(editor.DESIGNER._camera is OrthographicCamera camera)
            {
                Vector3 lineDir = endPos.Clone().Sub(startPos).Normalize(); // 단축
                Vector3 viewDir = new Vector3(0, 0, 1); // 카메라 방향
                Vector3 right = new Vector3().CrossVectors(lineDir, viewDir).Normalize();
                // The normal is perpendicular to the line within the plane spanned by the line and
                // +Z. For example, a line along (1,0,0) gives right=(0,-1,0) and normal=(0,0,1),
                // so the plane is horizontal through startPos.
                Vector3 normal = new Vector3().CrossVectors(right, lineDir).Normalize();    // 라인>카메라 시점에서만 이을수 있는 평면 수직백터
                THREE.Plane viewPlane = new THREE.Plane(normal, -Vector3.Dot(normal, startPos)); // 시점에 고정되는 평면

                //3. Ray와 평면의 교차점 계산
                float denom = Vector3.Dot(viewPlane.Normal, ray.direction);
                if (Math.Abs(denom) < 1e-6f) // Ray가 평면과 평행 → 교차 안 함
                {
                    return startPos;
                }
                float tView = -(Vector3.Dot(viewPlane.Normal, ray.origin) + viewPlane.Constant) / denom;
                if (tView < 0) // 평면 뒤에 있으면 무시
                {
                    return startPos;
                }
                Vector3 viewHitPoint = ray.origin.Clone().Add(ray.direction.Clone().MultiplyScalar(tView));
                Vector3 relVec = viewHitPoint.Clone().Sub(startPos);
                float proj = Vector3.Dot(relVec, lineDir); // lineDir 기준 거리
                Vector3 snapped = startPos.Clone().Add(lineDir.Clone().MultiplyScalar(proj));

                return snapped;
            }
            else
            {
                return ProjectMouseOntoSegment(ray, editor.DESIGNER._camera, startPos,  endPos); // ray는 Raycaster에서 만든 ray

            }
        }
        /// <summary>
        /// Divides each channel by 255; for example, 51 becomes 0.2 and 255 becomes 1.
        /// </summary>
        public (float normalizedR, float normalizedG, float normalizedB) NormalizeRGB(float R, float G, float B)
        {
            float normalizedR = R / 255f;
            float normalizedG = G / 255f;
            float normalizedB = B / 255f;

            return (normalizedR, normalizedG, normalizedB);
        }

        /// <summary>
        /// Finds the closest approach between the mouse ray and the infinite line through the
        /// segment, then clamps the distance along the line to the segment. Since both directions
        /// are normalised, a and c are 1. For example, a segment from (0,0,0) to (10,0,0) and a ray
        /// from (3,5,10) along (0,0,-1) give b=0, d=-10 and e=3, so t=3, and the result is (3,0,0).
        /// </summary>
        public Vector3 ProjectMouseOntoSegment(Ray ray, Camera camera, Vector3 startPos, Vector3 endPos)
        {
            // 선의 방향 벡터 (정규화)
            Vector3 lineDir = endPos.Clone().Sub(startPos).Normalize();

            Vector3 rayOrigin = ray.origin.Clone();     // Ray의 시작점
            Vector3 rayDir = ray.direction.Clone().Normalize();// Ray의 방향벡터

            Vector3 p1 = startPos.Clone();    // 선분 시작점
            Vector3 p2 = lineDir.Clone();     // 선분 단위 방향벡터

            Vector3 d1 = rayOrigin.Clone().Sub(p1); // gap

            float a = Vector3.Dot(rayDir, rayDir);
            float b = Vector3.Dot(rayDir, p2);
            float c = Vector3.Dot(p2, p2);
            float d = Vector3.Dot(rayDir, d1);
            float e = Vector3.Dot(p2, d1);

            float denominator = a * c - b * b;

            float s, t;
            if (Math.Abs(denominator) < 1e-6f)
            {
                // 평행하면 예외 처리
                s = 0.0f;
                t = d / b;
            }
            else
            {
                s = (b * e - c * d) / denominator; // Ray에서의 거리
                t = (a * e - b * d) / denominator; // 선분에서의 거리
            }

            // Ray에서 가장 가까운 점
            Vector3 onRay = rayOrigin.Clone().Add(rayDir.Clone().MultiplyScalar(s));

            // 선분에서 가장 가까운 점 (선분 길이 안으로 clamp해야 함)
            Vector3 onLine = startPos.Clone().Add(lineDir.Clone().MultiplyScalar(t));

            // t를 실제 선분 길이 범위 내로 제한
            float segmentLength = endPos.Clone().Sub(startPos).Length();
            // t is a distance along the unit direction, so it is clamped to 0..segmentLength, not
            // 0..1; a t of 12 on a 10-long segment gives endPos.
            t = Math.Max(0f, Math.Min(t, segmentLength));

            // 최종 선분 위의 위치
            return startPos.Clone().Add(lineDir.Clone().MultiplyScalar(t));
        }

        /// <summary>
        /// Rounds each axis to the nearest multiple of step, then to two decimals. For example,
        /// with the default 0.01, 1.23456 becomes round(123.456)=123, so 1.23. With step 0.25, 1.3
        /// becomes round(5.2)=5, so 1.25. The second rounding means steps finer than 0.01 still
        /// give two-decimal results.
        /// </summary>
        public Vector3 SnapToGrid(Vector3 pos, float step = 0.01f)
        {


            float x = (float)Math.Round(pos.X / step) * step;
            float y = (float)Math.Round(pos.Y / step) * step;
            float z = (float)Math.Round(pos.Z / step) * step;
            var  tx = (float)Math.Round(x, 2);
            var ty = (float)Math.Round(y, 2);
            var tz = (float)Math.Round(z, 2);
            return new Vector3(tx, ty, tz);
        }
    }
}

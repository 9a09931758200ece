/*
 * Shares geometry, colour and sizing helpers for the designer's shapes and registers nodes as
 * instanced meshes in a ViewPort. SetInstanceMesh is the common path: a geometry-less mesh acts as
 * a container whose Mesh children are registered under one sim ID. CopyEqp and PasteMesh read a
 * node's instances back through GetDatafromInstaced and rebuild them at an offset, the first as
 * scene meshes, the second as instances under pasted IDs. The two-way setters add or hide a second
 * arrow beside an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using THREE;

namespace Jalvatia.Designer
{
    /// <summary>
    /// 도형(Shape)들이 함께 쓰는 메쉬, 색, 기본 크기(m) 관리
    /// </summary>
    public class ShapeManager
    {
        /// <summary>
        /// 지금 그리고 있는 도형
        /// </summary>
        public Shape Object { get; set; }

        public BoxGeometry TempBoxGeometry = new BoxGeometry(1, 1, 1);
        public ShapeGeometry TempConveyorArrowGeometry = ArrowGeometry(false);
        public ShapeGeometry TempConveyorTwoArrowGeometry = ArrowGeometry(true);

        public float GetEQPDepth => 1f;
        public float GetRackWidth => 1f;
        public float GetRackHeight => 1f;
        public float GetRackDepth => 1f;
        /// <summary>
        /// Dividing by 100 turns the node value into metres; a Default_Width of 150 gives 1.5.
        /// </summary>
        public float GetConvWidth => RefConveyor.Default_Width / 100f; // 컨베이어 기본 크기 (노드 값 / 100)
        public float GetConvDistance => RefConveyor.Default_Distance / 100f;
        public float GetBufWidth => 1f;
        public float GetBufDepth => 1f;

        /// <summary>
        /// A triangle tipped at (0, 0.2) with base corners at (±0.2, -0.2); twoWay inserts (0,
        /// -0.6) before closing, adding a second tip facing down.
        /// </summary>
        private static ShapeGeometry ArrowGeometry(bool twoWay)
        {
            var shape = new THREE.Shape();
            shape.MoveTo(-0.2f, -0.2f);
            shape.LineTo(0, 0.2f);
            shape.LineTo(0.2f, -0.2f);
            if (twoWay)
            {
                shape.LineTo(0, -0.6f);
            }
            shape.LineTo(-0.2f, -0.2f);
            return new ShapeGeometry(new List<THREE.Shape> { shape });
        }

        public void SetInstanceMesh(Object3D mesh, uint simID, Color color, ViewPort viewPort)
        {
            // A container's matrix is refreshed and multiplied into each Mesh child, so the child
            // carries the parent's transform when it is registered; nested containers recurse with
            // the combined transform. Non-Mesh children and the container itself are not added.
            if (mesh.Geometry == null)
            {
                mesh.UpdateMatrix();
                foreach (var child in mesh.Children.OfType<Mesh>().ToList())
                {
                    child.ApplyMatrix4(mesh.Matrix);
                    SetInstanceMesh(child, simID, color, viewPort);
                }
                return;
            }
            viewPort.AddInstance(mesh, simID, color);
        }

        public Color ConvertHexToColor(string hex)
        {
            // Null, empty, or not six characters after stripping "#" or "0x" gives white;
            // "#FF8800" becomes 0xFF8800. Characters that aren't hex digits make Convert.ToInt32
            // throw.
            if (string.IsNullOrEmpty(hex))
                return new Color(1.0f, 1.0f, 1.0f);
            if (hex.StartsWith("0x") || hex.StartsWith("#")) { hex = hex.Substring(hex.StartsWith("#") ? 1 : 2); }
            if (hex.Length != 6)
                return new Color(1.0f, 1.0f, 1.0f);
            return new Color(Convert.ToInt32(hex, 16));
        }

        public Color ConvertDrawingColorToTHREEColor(System.Drawing.Color color)
        {
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f);
        }

        /// <summary>
        /// 기본 축(Y)을 direction 으로 돌리는 쿼터니언
        /// </summary>
        public Quaternion ApplyQuaternionToMesh(Vector3 direction)
        {
            var dir = direction.Clone().Normalize();
            var axisY = new Vector3(0, 1, 0);
            // Clamping keeps rounding past ±1 from making Acos return NaN. For direction (1,0,0)
            // the angle is π/2 and the axis is Y×X = (0,0,-1), a quarter turn that carries Y onto
            // X.
            float angle = MathF.Acos(Math.Max(-1f, Math.Min(1f, Vector3.Dot(axisY, dir))));
            var axis = new Vector3().CrossVectors(axisY, dir);
            // Along ±Y the cross product vanishes, so Z is used instead: (0,-1,0) becomes a half
            // turn about Z.
            if (axis.Length() < 1e-6f)
                axis = new Vector3(0, 0, 1);
            return new Quaternion().SetFromAxisAngle(axis.Normalize(), angle);
        }

        /// <summary>
        /// 선 메쉬를 direction 방향, 길이 distance, 폭 width 로 맞춘다.
        /// </summary>
        public void ApplyQuaternionToMesh(Object3D mesh, Vector3 direction, float distance, float width)
        {
            mesh.Quaternion.Copy(ApplyQuaternionToMesh(direction));
            // Y is the axis rotated onto direction, so it takes the length and X the width.
            mesh.Scale = new Vector3(width, distance, 1);
        }

        public void ApplyConveyorQuaternionToMesh(Object3D mesh, Vector3 direction)
        {
            mesh.Quaternion.Copy(ApplyQuaternionToMesh(direction));
        }

        /// <summary>
        /// from 에서 to 로 가는 방향을 45도 단위로 맞춘 단위 벡터
        /// </summary>
        public Vector3 GetSnapPosition(Vector3 from, Vector3 to)
        {
            double angle = Math.Atan2(to.Y - from.Y, to.X - from.X);
            // Snaps to the nearest 45°, using X and Y only. From (0,0) to (3,1) is about 18.4°,
            // ratio 0.41, giving (1,0,0). Exactly 22.5° is ratio 0.5, which Math.Round's to-even
            // rule sends to 0°. Equal points also give (1,0,0).
            double snap = Math.Round(angle / (Math.PI / 4)) * (Math.PI / 4);
            // Rounding makes axis components exactly 0; diagonals become 0.707107.
            return new Vector3((float)Math.Round(Math.Cos(snap), 6), (float)Math.Round(Math.Sin(snap), 6), 0);
        }

        /// <summary>
        /// 원본 노드(ID)의 인스턴스들을 pos 만큼 옮겨 복사한다. (원본 ID, 복사본)
        /// </summary>
        public Dictionary<uint, Mesh> CopyEqp(ModelDesigner editor, Mesh mesh, Vector3 pos)
        {
            var copied = new Dictionary<uint, Mesh>();
            var viewPort = editor.DESIGNER;
            // With no registered instances the result is empty and nothing is added to the scene.
            if (!viewPort._Object3DByID.TryGetValue(mesh.SimID, out var lst))
                return copied;
            var items = lst.ToList();
            Mesh group = null;
            // Several instances go under a new geometry-less Mesh with the same SimID, left at the
            // origin so the children keep their offset positions; a single instance is added
            // directly. The result only ever holds the key mesh.SimID.
            if (items.Count > 1)
            {
                group = new Mesh();
                group.SimID = mesh.SimID;
                copied[mesh.SimID] = group;
                viewPort._scene.Add(group);
            }
            foreach (var item in items)
            {
                var inst = viewPort._InstanceByTypeNum[item.Type];
                var data = viewPort.GetDatafromInstaced(inst, item.Index);
                var copy = new Mesh(inst.Geometry, inst.Material) { Name = inst.Name };
                copy.Position = data.posVector.Clone().Add(pos);
                copy.Quaternion.Copy(data.destRot);
                copy.Scale = data.scaleVector.Clone();
                copy.SimID = mesh.SimID;
                if (group != null)
                {
                    group.Add(copy);
                    continue;
                }
                copied[mesh.SimID] = copy;
                viewPort._scene.Add(copy);
            }
            return copied;
        }

        /// <summary>
        /// 붙여넣은 노드들에 원본 인스턴스를 deltaVec(m) 만큼 옮겨 만든다.
        /// </summary>
        public void PasteMesh(ModelDesigner editor, Dictionary<uint, NodeReference> copyDic, Vector3 deltaVec)
        {
            var viewPort = editor.DESIGNER;
            foreach (var item in copyDic)
            {
                // Nodes whose source ID has no instances get no mesh and no label.
                if (!viewPort._Object3DByID.TryGetValue(item.Key, out var lst))
                    continue;
                foreach (var (type, index) in lst.ToList())
                {
                    var inst = viewPort._InstanceByTypeNum[type];
                    var data = viewPort.GetDatafromInstaced(inst, index);
                    var mesh = new Mesh(inst.Geometry, inst.Material) { Name = inst.Name };
                    mesh.Position = data.posVector.Clone().Add(deltaVec);
                    mesh.Quaternion.Copy(data.destRot);
                    mesh.Scale = data.scaleVector.Clone();
                    // Registered under the pasted node's ID while keeping the source instance's
                    // colour.
                    viewPort.AddInstance(mesh, item.Value.ID, data.color);
                }
                // Only top-level (ParentID -1) non-link nodes get a name label, its position
                // divided by 100 like the meshes; an existing label for that ID is replaced.
                if (item.Value.ParentID == -1 && !(item.Value is RefLink))
                    viewPort.DicNameLabel[item.Value.ID] = (item.Value.Name, item.Value.Position.Clone() / 100f);
            }
        }

        public Mesh AddPortTempMesh()
        {
            var mesh = new Shape(this).GetBoxUnit(new Color(0xFFDDEE));
            mesh.Name = "Port";
            mesh.Scale = new Vector3(0.3f, 0.3f, 0.3f);
            return mesh;
        }

        /// <summary>
        /// 합치기로 생긴 점과 두 선을 편집기에 넣고 그린다.
        /// </summary>
        public void AddMargeLineMesh(ModelDesigner editor, RefPoint point, RefLine line1, RefLine line2)
        {
            void Add(NodeReference node) // 이름 없는 새 노드(선 나누기, 합치기)는 그리기 도구처럼 이름(종류 + 번호)을 붙여 넣는다
            {
                // An unnamed RefPoint, for example, becomes "Point" followed by the number from
                // NodeGetOwnID.
                if (string.IsNullOrEmpty(node.Name))
                    node.SetName(node.GetType().Name.Replace("Ref", "") + node.NodeGetOwnID(editor.NodeReferenceByID));
                editor.AddNodeReference(node);
            }
            var shape = new Shape(this);
            var pointMesh = shape.GetPointUnit(shape.TwoConColor);
            pointMesh.Position = point.Position / 100f;
            pointMesh.Scale = new Vector3(0.2f, 0.2f, 0.2f);
            // The point is registered before the lines, so a line ending at it passes the endpoint
            // check below.
            Add(point);
            SetInstanceMesh(pointMesh, point.ID, shape.TwoConColor, editor.DESIGNER);
            foreach (var line in new[] { line1, line2 })
            {
                Add(line);
                var lineMesh = shape.GetLineUnit(new Color(1, 1, 1));
                SetInstanceMesh(lineMesh, line.ID, new Color(1, 1, 1), editor.DESIGNER);
                // MoveLink with the (from, to) pair goes out only when the editor knows both
                // endpoint IDs.
                if (editor.NodeReferenceByID.ContainsKey(line.FromPointID) && editor.NodeReferenceByID.ContainsKey(line.ToPointID))
                    editor.DESIGNER.SendReturnData(new Dictionary<uint, List<(string, object)>> { { line.ID, new List<(string, object)> { ("MoveLink", ((object)(line.FromPointID, line.ToPointID))) } } });
            }
        }

        public void SetLineTwoway(ModelDesigner editor, uint simID, bool twoWay, Color color)
        {
            SetTwoway(editor.DESIGNER, simID, twoWay, color, "Arrow", new Shape(this).GetTwoConUnit(color));
        }

        public void SetConveyorTwoway(ModelDesigner editor, uint simID, bool twoWay, Color color)
        {
            // The name "ConveyorTwoArrow" is how SetTwoway finds this arrow later; it is placed on
            // the "ConveyorArrow" instance.
            SetTwoway(editor.DESIGNER, simID, twoWay, color, "ConveyorArrow", new Mesh(TempConveyorTwoArrowGeometry, new MeshPhongMaterial() { Color = color }) { Name = "ConveyorTwoArrow" });
        }

        /// <summary>
        /// 양방향이면 한방향 화살표 자리에 반대 화살표(twoMesh)를 더하고, 아니면 뺀다.
        /// </summary>
        private void SetTwoway(ViewPort viewPort, uint simID, bool twoWay, Color color, string arrowName, Mesh twoMesh)
        {
            if (!viewPort._Object3DByID.TryGetValue(simID, out var lst))
                return;
            var two = lst.Where(x => viewPort._InstanceByTypeNum[x.Type].Name == twoMesh.Name).ToList();
            if (!twoWay)
            {
                // Turning off hides each second arrow, drops its sim-ID mapping and removes it
                // from the node's list; other instances stay.
                two.ForEach(x => { viewPort._hidden.Add(x); viewPort._InstanceToSimID.Remove(x); lst.Remove(x); });
                return;
            }
            // Already two-way: nothing is added, so repeated calls don't stack arrows.
            if (two.Count > 0)
                return;
            var arrow = lst.FirstOrDefault(x => viewPort._InstanceByTypeNum[x.Type].Name == arrowName);
            // With no one-way arrow, FirstOrDefault gives the default tuple and nothing is drawn.
            if (arrow == default)
                return;
            var data = viewPort.GetDatafromInstaced(viewPort._InstanceByTypeNum[arrow.Type], arrow.Index);
            twoMesh.Position = data.posVector;
            twoMesh.Quaternion.Copy(data.destRot);
            twoMesh.Scale = data.scaleVector;
            viewPort.AddInstance(twoMesh, simID, color);
        }
    }
}

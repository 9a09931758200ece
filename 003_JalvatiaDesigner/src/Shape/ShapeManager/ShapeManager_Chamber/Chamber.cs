/*
 * Places a chamber marker made of a hexagon, a circle and six surrounding boxes, and reloads saved
 * chambers. Create adds the preview meshes, and MouseMove keeps them around the cursor. A left
 * release over a node makes one RefChamber, with the hexagon as its object. It registers every
 * preview mesh as an instance under that chamber's ID, then starts a new Chamber tool. Load
 * rebuilds only a hexagon for each saved chamber, at its stored position divided by 100.
 */
using Jalvatia.Animation;
using Jalvatia.Animation.User;
using Jalvatia.Designer.MouseControl;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using THREE;
using static Jalvatia.Designer.ModelDesigner;

namespace Jalvatia.Designer
{
    /// <summary>
    /// Chamber placement tool; Size scales all of its preview parts.
    /// </summary>
    public class Chamber : Shape
    {
        #region Variables
        public Color Color { get; set; }
        public List<Mesh> BoxMeshs { get; set; } = new List<Mesh>();
        public float Size { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Registers this instance as the current tool and starts with no parent group.
        /// </summary>
        public Chamber(ShapeManager shapeManager) : base(shapeManager)
        {
            Color = shapeManager.ConvertHexToColor("0xADD8E6");
            shapeManager.Object = this;
            ParentID = -1;
            Size = 10f;
        }
        #endregion

        #region Features
        /// <summary>
        /// Builds the preview: a flat hexagon, a circle scaled eight times wider than it is deep,
        /// and six translucent boxes tracked in both TempMeshs and BoxMeshs. The boxes are arranged
        /// around the cursor in MouseMove.
        /// </summary>
        public override void Create(ModelDesigner editor)
        {
            Mesh mesh = GetHexagonUnit(Color);
            Color col = new Color(1, 1, 1);
            Mesh mesh2 = GetCircleUnit(col);
            mesh.Scale.Set(Size, Size, 0.1f);
            mesh2.Scale.Set(Size * 8, Size, Size * 8);
            TempMeshs.Add(mesh);
            TempMeshs.Add(mesh2);
            mesh.Position.Set(999f, 999f, 999f);
            editor.DESIGNER._scene.Add(mesh);
            mesh2.Position.Set(999f, 999f, 999f);
            editor.DESIGNER._scene.Add(mesh2);
            for (int i = 0; i < 6; i++)
            {
                Mesh mesh3 = GetOpacityBoxUnit(col);
                TempMeshs.Add(mesh3);
                BoxMeshs.Add(mesh3);
                mesh3.Scale.Set(Size * 4, Size * 4, Size);
                editor.DESIGNER._scene.Add(mesh3);
            }
        }
        /// <summary>
        /// Presses have no effect; placement happens on MouseUp.
        /// </summary>
        public override void MouseDown(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            switch (eventArgs.Button)
            {
                case MouseButtons.Left:
                    break;
                case MouseButtons.Right:
                    break;
                default:
                    return;
            }
        }
        /// <summary>
        /// A release that misses every node leaves the preview in place and creates nothing.
        /// </summary>
        public override void MouseUp(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {
            switch (eventArgs.Button)
            {
                case MouseButtons.Left:
                    if (GetCheckNodeByRayCast(editor))
                    {
                        RefChamber refChamber = new RefChamber();
                        // Only the hexagon at TempMeshs[0] is paired with the record; the circle
                        // and boxes become extra instances of the same ID.
                        var line = TempMeshs[0];
                        Dictionary<Object3D, NodeReference> objects = new Dictionary<Object3D, NodeReference>
                        {
                            { line, refChamber }
                        };
                        CreatesComplete(editor, objects);
                        foreach (var item in TempMeshs)
                        {
                            // Meshes named "Circle" keep a white instance colour; every other mesh
                            // uses Color.
                            if (item.Name == "Circle")
                            {
                                Color col2 = new Color(1, 1, 1);
                                SM.SetInstanceMesh(item, refChamber.ID, col2, editor.DESIGNER);
                            }
                            else
                            {
                                SM.SetInstanceMesh(item, refChamber.ID, Color, editor.DESIGNER);
                            }
                        }
                        Chamber chamber = new Chamber(shapeManager);
                        chamber.ClassName = ClassName;
                        chamber.Create(editor);
                    }
                    break;
                case MouseButtons.Right:
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// The hexagon follows the cursor and the circle sits 10 units above it. Each box is placed
        /// on a hexagonal ring and turned according to its position.
        /// </summary>
        public override void MouseMove(ModelDesigner editor, MouseEventArgs eventArgs, Vector3 mousePos, ShapeManager shapeManager)
        {

            if (TempMeshs.Count > 0)
            {
                foreach (var item in TempMeshs)
                {
                    if (item.Name == "Circle")
                    {
                        item.Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z + 10);
                    }
                    else if (item.Name == "Hexagon")
                    {
                        item.Position = new Vector3(mousePos.X, mousePos.Y, mousePos.Z);
                    }
                }

                foreach (var item in BoxMeshs)
                {
                    // 正六邊形的對角線長度
                    double diagonalLength = Size * 4.5f * Math.Sqrt(3);
                    int index = BoxMeshs.IndexOf(item);
                    // 六個正方體均勻分布在一個正六邊形上
                    if (index >= 0 && index < 6)
                    {
                        // 計算正六邊形的六個角度
                        float angle = (float)((index + 0.5) * Math.PI / 3);
                        // 計算六個正方體的位置
                        double x = mousePos.X + diagonalLength * (float)Math.Cos(angle);
                        double y = mousePos.Y + diagonalLength * (float)Math.Sin(angle);
                        item.Position = new Vector3((float)x, (float)y, mousePos.Z);
                        // After LookAt aims the box at the cursor, a rotation taking its world
                        // direction onto +Z is placed before its current rotation.
                        item.LookAt(mousePos);
                        Vector3 forwardVector = new Vector3(0, 0, 1);
                        Quaternion quaternion = new Quaternion();
                        quaternion.SetFromUnitVectors(item.GetWorldDirection(new Vector3()), forwardVector);
                        item.Quaternion = quaternion * item.Quaternion;
                    }
                }
            }
        }

        /// <summary>
        /// One hexagon mesh at Size in all three axes is reused for every saved chamber. Colours
        /// named "ffffff" or "Transparent" fall back to Color. Any exception ends loading with no
        /// report.
        /// </summary>
        public override void Load(ModelDesigner editor, List<Dictionary<string, string>> data)
        {
            try
            {
                Mesh mesh = GetHexagonUnit(Color);
                mesh.Scale.Set(Size, Size, Size);
                foreach (Dictionary<string, string> row in data)
                {
                    if (uint.TryParse(row.GetValueOrDefault("_id", "1"), out uint _id) && editor.NodeReferenceByID.ContainsKey(_id))
                    {
                        var groupRef = editor.NodeReferenceByID[_id];
                        editor.DESIGNER.DicNameLabel[_id] = (groupRef.Name, groupRef.Position.Clone() / 100);
                        mesh.Position = groupRef.Position / 100;

                        if (groupRef.ObjectColor.Name != "ffffff" && groupRef.ObjectColor.Name != "Transparent")
                        {
                            Color col = SM.ConvertDrawingColorToTHREEColor(groupRef.ObjectColor);
                            SM.SetInstanceMesh(mesh, _id, col, editor.DESIGNER);
                        }
                        else
                        {
                            SM.SetInstanceMesh(mesh, _id, Color, editor.DESIGNER);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Copying goes straight to the shared equipment copy.
        /// </summary>
        public override Dictionary<uint, Mesh> Copy(ModelDesigner editor, Mesh mesh, Vector3 pos, bool copyMeshByOriId)
        {
            return SM.CopyEqp(editor, mesh, pos);
        }
        #endregion
    }
}

// Stands in for the scene side of devDept Eyeshot (devDept.Eyeshot, devDept.Graphics, Translators, Labels):
// the model control holds its blocks, entities, labels and materials; nothing is rendered, so the render
// context's calls do nothing and the view is taken as a plain plan view (WorldToScreen, picking).
// ReadOBJ really reads Wavefront OBJ files (vertices, faces, materials).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public enum regenType { RegenOnlyWhenNecessary }

    public class RegenOptions
    {
    }

    public class FrustumParams
    {
    }

    public class DrawParams
    {
        public RenderContextBase RenderContext { get; set; } = new RenderContextBase();
    }

    [Serializable]
    public class EyeshotCollection<T> : Collection<T>
    {
    }

    [Serializable]
    public abstract class EyeshotKeyedCollection<T> : KeyedCollection<string, T>
    {
    }

    [Serializable]
    public class BlockKeyedCollection : EyeshotKeyedCollection<Block>
    {
        protected override string GetKeyForItem(Block item) => item.Name;
    }

    public class MaterialKeyedCollection : EyeshotKeyedCollection<Material>
    {
        protected override string GetKeyForItem(Material item) => item.Name;
    }

    [Serializable]
    public class EntityList : EyeshotCollection<Entity>
    {
        // the blocks that block references in this list refer to
        internal BlockKeyedCollection Blocks;

        public void Add(Entity entity, Color color)
        {
            entity.Color = color;
            entity.ColorMethod = colorMethodType.byEntity;
            Add(entity);
        }

        public void AddRange(IEnumerable<Entity> entities)
        {
            foreach (var entity in entities)
                Add(entity);
        }

        public void Regen() => UpdateBoundingBox();

        public void Regen(RegenOptions options) => Regen();

        public void UpdateBoundingBox()
        {
            foreach (var entity in this)
                entity.UpdateBoundingBox(Blocks);
        }

        public void ClearSelection()
        {
            foreach (var entity in this)
                entity.Selected = false;
        }
    }

    /// <summary>
    /// The 3-D scene control: a plain UserControl holding the scene; nothing is drawn.
    /// </summary>
    public class Environment : UserControl
    {
        public class DrawSceneParams
        {
        }

        public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();
        public EntityList Entities { get; }
        public EyeshotCollection<Entity> TempEntities { get; } = new EyeshotCollection<Entity>();
        public EyeshotCollection<LeaderAndText> Labels { get; } = new EyeshotCollection<LeaderAndText>();
        public MaterialKeyedCollection Materials { get; } = new MaterialKeyedCollection();
        public RenderContextBase renderContext { get; } = new RenderContextBase();

        public Environment()
        {
            Entities = new EntityList { Blocks = Blocks };
        }

        /// <summary>
        /// Nothing is drawn, so the scene is taken as a plan view: one unit a pixel, Y up from the bottom edge.
        /// </summary>
        public Point3D WorldToScreen(Point3D p) => new Point3D(p.X, Height - p.Y, 0);

        /// <summary>
        /// Index in Entities of the first visible entity whose box holds the mouse position in the plan view; -1 if none.
        /// </summary>
        public int GetEntityUnderMouseCursor(Point mousePosition, bool firstOnly)
        {
            Entities.UpdateBoundingBox();
            double x = mousePosition.X, y = Height - mousePosition.Y;
            for (int i = 0; i < Entities.Count; i++)
            {
                Entity e = Entities[i];
                if (e.Visible && e.BoxMin != null && e.BoxMin.X <= x && x <= e.BoxMax.X && e.BoxMin.Y <= y && y <= e.BoxMax.Y)
                    return i;
            }
            return -1;
        }
    }

    public class Model : Environment
    {
    }
}

namespace devDept.Eyeshot.Labels
{
    // The code names this type in an alias only.
    public class View
    {
    }
}

namespace devDept.Graphics
{
    public enum depthStencilStateType { xAlways }

    public class Material
    {
        public string Name { get; set; }
        public Color Diffuse { get; set; }

        internal Material(string name, Color diffuse)
        {
            Name = name;
            Diffuse = diffuse;
        }
    }

    /// <summary>
    /// Drawing calls; there is no renderer, so they do nothing.
    /// </summary>
    public class RenderContextBase
    {
        public void MultMatrixModelView(Transformation transformation)
        {
        }

        public void EnableXOR(bool enable)
        {
        }

        public void SetState(depthStencilStateType state)
        {
        }

        public void SetLineSize(float size)
        {
        }

        public void DrawLine(Point3D from, Point3D to)
        {
        }
    }
}

namespace devDept.Eyeshot.Translators
{
    /// <summary>
    /// Reads a Wavefront OBJ file: one mesh per object, group or material change; materials (name, diffuse
    /// colour) from its mtllib files.
    /// </summary>
    public class ReadOBJ
    {
        readonly string _fileName;

        public Entity[] Entities { get; private set; } = new Entity[0];
        public List<Material> Materials { get; } = new List<Material>();

        public ReadOBJ(string fileName)
        {
            _fileName = fileName;
        }

        public void DoWork()
        {
            var vertices = new List<Point3D>();
            var meshes = new List<Mesh>();
            var meshVertices = new List<Point3D>();
            var triangles = new List<IndexTriangle>();
            var map = new Dictionary<int, int>();
            string material = null;

            void Flush()
            {
                if (triangles.Count > 0)
                    meshes.Add(new Mesh(meshVertices.ToArray(), triangles.ToArray()) { MaterialName = material });
                meshVertices = new List<Point3D>();
                triangles = new List<IndexTriangle>();
                map = new Dictionary<int, int>();
            }

            int Index(string token)
            {
                int i = int.Parse(token.Split('/')[0], CultureInfo.InvariantCulture);
                i = i < 0 ? vertices.Count + i : i - 1;
                if (!map.TryGetValue(i, out int local))
                {
                    local = meshVertices.Count;
                    map[i] = local;
                    meshVertices.Add(vertices[i]);
                }
                return local;
            }

            foreach (var raw in File.ReadLines(_fileName))
            {
                var t = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length == 0)
                    continue;
                switch (t[0])
                {
                    case "v":
                        vertices.Add(new Point3D(D(t[1]), D(t[2]), D(t[3])));
                        break;
                    case "f":
                        var face = t.Skip(1).Select(Index).ToList();
                        for (int i = 1; i + 1 < face.Count; i++)
                            triangles.Add(new IndexTriangle(face[0], face[i], face[i + 1]));
                        break;
                    case "o":
                    case "g":
                        Flush();
                        break;
                    case "usemtl":
                        Flush();
                        material = t.Length > 1 ? t[1] : null;
                        break;
                    case "mtllib":
                        ReadMaterials(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_fileName)), string.Join(" ", t.Skip(1))));
                        break;
                }
            }
            Flush();
            Entities = meshes.ToArray();
        }

        void ReadMaterials(string fileName)
        {
            if (!File.Exists(fileName))
                return;
            Material current = null;
            foreach (var raw in File.ReadLines(fileName))
            {
                var t = raw.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length > 1 && t[0] == "newmtl")
                    Materials.Add(current = new Material(t[1], Color.LightGray));
                else if (t.Length > 3 && t[0] == "Kd" && current != null)
                    current.Diffuse = Color.FromArgb((int)(255 * D(t[1])), (int)(255 * D(t[2])), (int)(255 * D(t[3])));
            }
        }

        static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);
    }
}

// Stand-in for the THREE (three.js C# port) library: geometries, buffer attributes, shapes, materials,
// textures and constants. They keep the values they are given and draw nothing; each geometry knows
// its local bounding box, which Box3 and Raycaster use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace THREE
{
    public class Face3
    {
        public int a, b, c;
    }

    public class Geometry
    {
        public List<Vector3> Vertices = new List<Vector3>();
        public List<Face3> Faces = new List<Face3>();

        // Scale/RotateZ applied to the geometry itself
        private readonly Matrix4 _applied = new Matrix4();

        /// <summary>
        /// Unlike three.js, whose Geometry.scale (like rotateZ) transforms the vertices at once,
        /// this stub leaves Vertices unchanged and only folds the factors into _applied, which only
        /// BoundingBox reads.
        /// </summary>
        public Geometry Scale(float x, float y, float z)
        {
            _applied.MultiplyMatrices(new Matrix4().Set(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1), _applied);
            return this;
        }

        public Geometry RotateZ(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            _applied.MultiplyMatrices(new Matrix4().Set(c, -s, 0, 0, s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1), _applied);
            return this;
        }

        // box of the geometry before Scale/RotateZ
        internal virtual Box3 LocalBox()
        {
            var box = new Box3();
            foreach (var v in Vertices)
                box.ExpandByPoint(v);
            return box;
        }

        internal Box3 BoundingBox()
        {
            return LocalBox().ApplyMatrix4(_applied);
        }

        internal static Box3 Box(float x0, float y0, float z0, float x1, float y1, float z1)
        {
            return new Box3().ExpandByPoint(new Vector3(x0, y0, z0)).ExpandByPoint(new Vector3(x1, y1, z1));
        }
    }

    public interface IBufferAttribute
    {
    }

    public class BufferAttribute<T> : IBufferAttribute
    {
        public T[] Array;
        public int ItemSize { get; set; }
        public Type Type { get; set; }
        public bool NeedsUpdate { get; set; }
        public bool Normalized;

        public BufferAttribute()
        {
            Array = new T[0];
            Type = typeof(T);
        }

        public BufferAttribute(T[] array, int itemSize, bool? normalized = null)
        {
            Array = array;
            ItemSize = itemSize;
            Normalized = normalized ?? false;
            Type = typeof(T);
        }

        public BufferAttribute<T> CopyVector3sArray(Vector3[] vectors)
        {
            Array = new T[vectors.Length * 3];
            for (int i = 0; i < vectors.Length; i++)
            {
                Array[i * 3] = (T)Convert.ChangeType(vectors[i].X, typeof(T));
                Array[i * 3 + 1] = (T)Convert.ChangeType(vectors[i].Y, typeof(T));
                Array[i * 3 + 2] = (T)Convert.ChangeType(vectors[i].Z, typeof(T));
            }
            return this;
        }
    }

    public class InstancedBufferAttribute<T> : BufferAttribute<T>
    {
        public InstancedBufferAttribute(T[] array, int itemSize) : base(array, itemSize)
        {
        }
    }

    public class BufferGeometry : Geometry
    {
        public Dictionary<string, IBufferAttribute> Attributes = new Dictionary<string, IBufferAttribute>();
        public BufferAttribute<int> Index;
        private Geometry _source;

        public BufferGeometry SetAttribute(string name, IBufferAttribute attribute)
        {
            Attributes[name] = attribute;
            return this;
        }

        public BufferGeometry SetIndex(List<int> index)
        {
            return SetIndex(new BufferAttribute<int>(index.ToArray(), 1));
        }

        public BufferGeometry SetIndex(BufferAttribute<int> index)
        {
            Index = index;
            return this;
        }

        public BufferGeometry Copy(BufferGeometry source)
        {
            // Unlike three.js, whose copy clones the index and each attribute, this copy shares
            // the same attribute objects and Index with source; it keeps source so that LocalBox
            // can fall back to its box when no float position attribute exists.
            Attributes = new Dictionary<string, IBufferAttribute>(source.Attributes);
            Index = source.Index;
            _source = source;
            return this;
        }

        internal override Box3 LocalBox()
        {
            if (Attributes.TryGetValue("position", out var attribute) && attribute is BufferAttribute<float> position)
            {
                var box = new Box3();
                for (int i = 0; i + 2 < position.Array.Length; i += 3)
                    box.ExpandByPoint(new Vector3(position.Array[i], position.Array[i + 1], position.Array[i + 2]));
                return box;
            }
            return _source != null ? _source.BoundingBox() : base.LocalBox();
        }
    }

    public class InstancedBufferGeometry : BufferGeometry
    {
        public int InstanceCount;
    }

    public class EdgesGeometry : BufferGeometry
    {
        private readonly Geometry _geometry;

        /// <summary>
        /// Builds no edge lines, unlike three.js, which fills a position attribute with the edge
        /// segments; here the geometry is kept only to answer its bounding box.
        /// </summary>
        public EdgesGeometry(Geometry geometry)
        {
            _geometry = geometry;
        }

        internal override Box3 LocalBox()
        {
            return _geometry.BoundingBox();
        }
    }

    public class BoxGeometry : BufferGeometry
    {
        public float Width, Height, Depth;

        /// <summary>
        /// Segment counts are ignored and no position, normal or uv attributes are made, unlike
        /// three.js, which builds those buffers. Only the sizes are kept, for LocalBox, as with the
        /// plane, cylinder, sphere and shape geometries below.
        /// </summary>
        public BoxGeometry(float width = 1, float height = 1, float depth = 1, int widthSegments = 1, int heightSegments = 1, int depthSegments = 1)
        {
            Width = width;
            Height = height;
            Depth = depth;
        }

        internal override Box3 LocalBox()
        {
            return Box(-Width / 2, -Height / 2, -Depth / 2, Width / 2, Height / 2, Depth / 2);
        }
    }

    public class PlaneGeometry : BufferGeometry
    {
        public float Width, Height;

        public PlaneGeometry(float width = 1, float height = 1, float widthSegments = 1, float heightSegments = 1)
        {
            Width = width;
            Height = height;
        }

        internal override Box3 LocalBox()
        {
            return Box(-Width / 2, -Height / 2, 0, Width / 2, Height / 2, 0);
        }
    }

    // along the Y axis, centred on the origin
    public class CylinderGeometry : BufferGeometry
    {
        public float RadiusTop, RadiusBottom, Height;

        public CylinderGeometry(float radiusTop = 1, float radiusBottom = 1, float height = 1, int? radialSegments = null, int? heightSegments = null)
        {
            RadiusTop = radiusTop;
            RadiusBottom = radiusBottom;
            Height = height;
        }

        internal override Box3 LocalBox()
        {
            float r = Math.Max(RadiusTop, RadiusBottom);
            return Box(-r, -Height / 2, -r, r, Height / 2, r);
        }
    }

    public class ConeGeometry : CylinderGeometry
    {
        public ConeGeometry(float radius = 1, float height = 1, int? radialSegments = null) : base(0, radius, height, radialSegments)
        {
        }
    }

    public class SphereGeometry : BufferGeometry
    {
        public float Radius;

        public SphereGeometry(float radius = 1, float? widthSegments = null, float? heightSegments = null)
        {
            Radius = radius;
        }

        internal override Box3 LocalBox()
        {
            return Box(-Radius, -Radius, -Radius, Radius, Radius, Radius);
        }
    }

    // flat shapes in the XY plane
    public class ShapeGeometry : BufferGeometry
    {
        public List<Shape> Shapes;

        public ShapeGeometry(List<Shape> shapes, float? curveSegments = null)
        {
            Shapes = shapes;
        }

        internal override Box3 LocalBox()
        {
            var box = new Box3();
            foreach (var p in Shapes.SelectMany(s => s.Points))
                box.ExpandByPoint(new Vector3(p.X, p.Y, 0));
            return box;
        }
    }

    // shapes extruded along +Z by the option "Depth" (default 1)
    public class ExtrudeGeometry : ShapeGeometry
    {
        public float Depth = 1;

        public ExtrudeGeometry(List<Shape> shapes, Hashtable options) : base(shapes)
        {
            if (options != null && options["Depth"] != null)
                Depth = Convert.ToSingle(options["Depth"]);
        }

        internal override Box3 LocalBox()
        {
            var box = base.LocalBox();
            if (!box.IsEmpty())
                box.ExpandByPoint(new Vector3(box.Min.X, box.Min.Y, Depth));
            return box;
        }
    }

    public class Shape
    {
        public List<Vector2> Points = new List<Vector2>();

        public Shape MoveTo(float x, float y)
        {
            Points.Add(new Vector2(x, y));
            return this;
        }

        public Shape LineTo(float x, float y)
        {
            Points.Add(new Vector2(x, y));
            return this;
        }

        public void ClosePath()
        {
            if (Points.Count > 0 && (Points[0].X != Points[Points.Count - 1].X || Points[0].Y != Points[Points.Count - 1].Y))
                Points.Add(new Vector2(Points[0].X, Points[0].Y));
        }
    }

    public static class Constants
    {
        public const int NormalBlending = 1;
        public const int DoubleSide = 2;
        public const int RepeatWrapping = 1000;
    }

    public class Texture
    {
        public string SourceFile;
        public int WrapS;
        public int WrapT;
    }

    public class Material
    {
        public Color? Color;
        public Color Specular;
        public bool Transparent;
        public float Opacity = 1;
        public float Metalness;
        public float Roughness = 1;
        public int Side;
        public Texture Map;
        public Texture NormalMap;
        public float DisplacementScale = 1;
        public float Shininess = 30;
        public float LineWidth = 1;
        public bool DepthTest = true;
        public bool VertexColors;
        public bool Wireframe;
        public int Blending = Constants.NormalBlending;
        public Action<Hashtable, IGLRenderer> OnBeforeCompile;

        // a material of the same kind with the same values, which can then be changed alone
        public Material Clone()
        {
            return (Material)MemberwiseClone();
        }
    }

    public class MeshBasicMaterial : Material
    {
    }

    public class MeshLambertMaterial : Material
    {
    }

    public class MeshPhongMaterial : Material
    {
    }

    public class MeshStandardMaterial : Material
    {
    }

    public class LineBasicMaterial : Material
    {
    }

    public class ShaderMaterial : Material
    {
        public Hashtable Parameters;
        public string VertexShader;
        public string FragmentShader;

        public ShaderMaterial(Hashtable parameters = null)
        {
            Parameters = parameters;
        }
    }

    public class GLUniform : Dictionary<string, object>
    {
    }

    public class GLUniforms : Dictionary<string, GLUniform>
    {
    }
}

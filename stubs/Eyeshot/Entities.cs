// Stands in for devDept.Eyeshot.Entities (Eyeshot's CAD entities). Entities hold their vertices, and
// moving, rotating and scaling them, their bounding boxes, block explosion and region extrusion compute
// for real; curved shapes are held as polylines and extrusions as prisms. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public enum colorMethodType { byLayer, byEntity, byParent }

    [Serializable]
    public abstract class Entity
    {
        public Point3D[] Vertices { get; set; }
        public Color Color { get; set; } = Color.Black;
        public colorMethodType ColorMethod { get; set; }
        public string LayerName { get; set; }
        public bool Selected { get; set; }
        public bool Visible { get; set; } = true;
        public object EntityData { get; set; }
        public string MaterialName { get; set; }
        public regenType RegenMode { get; set; } = regenType.RegenOnlyWhenNecessary;

        public virtual Point3D BoxMin => Vertices == null || Vertices.Length == 0 ? null
            : new Point3D(Vertices.Min(p => p.X), Vertices.Min(p => p.Y), Vertices.Min(p => p.Z));

        public virtual Point3D BoxMax => Vertices == null || Vertices.Length == 0 ? null
            : new Point3D(Vertices.Max(p => p.X), Vertices.Max(p => p.Y), Vertices.Max(p => p.Z));

        public Size3D BoxSize
        {
            get
            {
                Point3D min = BoxMin, max = BoxMax;
                return min == null ? new Size3D(0, 0, 0) : new Size3D(max.X - min.X, max.Y - min.Y, max.Z - min.Z);
            }
        }

        internal virtual void TransformBy(Transformation t)
        {
            if (Vertices != null)
                Vertices = Vertices.Select(p => t * p).ToArray();
        }

        public void Translate(double dx, double dy, double dz) => TransformBy(new Translation(dx, dy, dz));

        public void Translate(Vector3D v) => Translate(v.X, v.Y, v.Z);

        public void Rotate(double angleInRadians, Vector3D axis) => Rotate(angleInRadians, axis, Point3D.Origin);

        public void Rotate(double angleInRadians, Vector3D axis, Point3D center) => TransformBy(Transformation.Rotation(angleInRadians, axis, center));

        public void Scale(double factor) => Scale(Point3D.Origin, factor);

        public void Scale(Point3D center, double factor) => TransformBy(Transformation.Scaling(center, factor));

        /// <summary>
        /// Regen does nothing in this stub. In Eyeshot it rebuilds the entity's drawable data from
        /// its geometry, and chordalErr sets the tessellation tolerance for curved shapes.
        /// </summary>
        public virtual void Regen(double chordalErr)
        {
        }

        internal virtual void UpdateBoundingBox(BlockKeyedCollection blocks)
        {
        }

        public virtual object Clone()
        {
            var e = (Entity)MemberwiseClone();
            e.Vertices = Vertices?.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
            return e;
        }
    }

    [Serializable]
    public class IndexTriangle
    {
        public int V1 { get; set; }
        public int V2 { get; set; }
        public int V3 { get; set; }

        public IndexTriangle(int v1, int v2, int v3)
        {
            V1 = v1;
            V2 = v2;
            V3 = v3;
        }
    }

    [Serializable]
    public class Mesh : Entity
    {
        public enum natureType { Plain, Smooth }

        public IndexTriangle[] Triangles { get; set; } = new IndexTriangle[0];
        public natureType MeshNature { get; set; }
        public bool LightWeight { get; set; }

        public Mesh()
        {
            Vertices = new Point3D[0];
        }

        public Mesh(Point3D[] vertices, IndexTriangle[] triangles)
        {
            Vertices = vertices;
            Triangles = triangles;
        }

        /// <summary>
        /// Appends the other mesh's vertices and triangles.
        /// </summary>
        public void MergeWith(Mesh other)
        {
            int offset = Vertices.Length;
            Vertices = Vertices.Concat(other.Vertices).ToArray();
            Triangles = Triangles.Concat(other.Triangles.Select(t => new IndexTriangle(t.V1 + offset, t.V2 + offset, t.V3 + offset))).ToArray();
        }

        public override object Clone()
        {
            var m = (Mesh)base.Clone();
            m.Triangles = Triangles.Select(t => new IndexTriangle(t.V1, t.V2, t.V3)).ToArray();
            return m;
        }

        /// <summary>
        /// Box from the origin to (width, depth, height).
        /// </summary>
        public static Mesh CreateBox(double width, double depth, double height) =>
            Prism(new[] { new Point3D(0, 0, 0), new Point3D(width, 0, 0), new Point3D(width, depth, 0), new Point3D(0, depth, 0) }, new Vector3D(0, 0, height));

        /// <summary>
        /// Cylinder on the Z axis, from z = 0 to height.
        /// </summary>
        public static Mesh CreateCylinder(double radius, double height, int slices) =>
            Prism(Enumerable.Range(0, slices).Select(i => new Point3D(radius * Math.Cos(2 * Math.PI * i / slices), radius * Math.Sin(2 * Math.PI * i / slices), 0)).ToArray(),
                new Vector3D(0, 0, height));

        /// <summary>
        /// Sphere around the origin.
        /// </summary>
        public static Mesh CreateSphere(double radius, int slices, int stacks)
        {
            var vertices = new List<Point3D>();
            var triangles = new List<IndexTriangle>();
            for (int i = 0; i <= stacks; i++)
            {
                double phi = Math.PI * i / stacks;
                for (int j = 0; j < slices; j++)
                {
                    double theta = 2 * Math.PI * j / slices;
                    vertices.Add(new Point3D(radius * Math.Sin(phi) * Math.Cos(theta), radius * Math.Sin(phi) * Math.Sin(theta), radius * Math.Cos(phi)));
                    if (i < stacks)
                    {
                        int a = i * slices + j, b = i * slices + (j + 1) % slices;
                        triangles.Add(new IndexTriangle(a, a + slices, b + slices));
                        triangles.Add(new IndexTriangle(a, b + slices, b));
                    }
                }
            }
            return new Mesh(vertices.ToArray(), triangles.ToArray());
        }

        /// <summary>
        /// Flat mesh filling the closed outline (fan triangulation).
        /// </summary>
        public static Mesh CreatePlanar(IList<Point3D> outline, natureType nature)
        {
            var points = Outline(outline);
            return new Mesh(points, Fan(points.Length, 0).ToArray()) { MeshNature = nature };
        }

        /// <summary>
        /// The closed outline swept by the extrusion vector: two caps and the side walls.
        /// </summary>
        internal static Mesh Prism(IList<Point3D> outline, Vector3D extrusion)
        {
            var bottom = Outline(outline);
            int n = bottom.Length;
            var triangles = Fan(n, 0).Concat(Fan(n, n).Select(t => new IndexTriangle(t.V1, t.V3, t.V2))).ToList();
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                triangles.Add(new IndexTriangle(i, j, n + j));
                triangles.Add(new IndexTriangle(i, n + j, n + i));
            }
            return new Mesh(bottom.Concat(bottom.Select(p => p + extrusion)).ToArray(), triangles.ToArray());
        }

        /// <summary>
        /// The outline's points without repeats (a closing point equal to the first is dropped).
        /// </summary>
        internal static Point3D[] Outline(IList<Point3D> outline)
        {
            var points = outline.Where((p, i) => i == 0 || !p.Equals(outline[i - 1])).ToList();
            if (points.Count > 1 && points[0].Equals(points[points.Count - 1]))
                points.RemoveAt(points.Count - 1);
            return points.ToArray();
        }

        static IEnumerable<IndexTriangle> Fan(int n, int offset) =>
            Enumerable.Range(1, Math.Max(0, n - 2)).Select(i => new IndexTriangle(offset, offset + i, offset + i + 1));
    }

    [Serializable]
    public class Brep : Entity
    {
        internal IndexTriangle[] Triangles = new IndexTriangle[0];

        public Mesh ConvertToMesh() => new Mesh(Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray(), Triangles) { Color = Color, ColorMethod = ColorMethod };
    }

    [Serializable]
    public class Solid : Brep
    {
        public double SmoothingAngle { get; set; }

        /// <summary>
        /// weldNow is ignored in this stub, so the vertices are never welded. In Eyeshot, passing
        /// true welds coincident vertices of the resulting mesh.
        /// </summary>
        public Mesh ConvertToMesh(bool weldNow) => ConvertToMesh();
    }

    public interface ICurve
    {
    }

    [Serializable]
    public class Line : Entity, ICurve
    {
        public colorMethodType LineTypeMethod { get; set; }
        public float LineTypeScale { get; set; }
        public float LineWeight { get; set; }

        public Line(Point3D start, Point3D end)
        {
            Vertices = new[] { new Point3D(start.X, start.Y, start.Z), new Point3D(end.X, end.Y, end.Z) };
        }

        public Line(Plane plane, Point2D start, Point2D end) : this(plane.PointAt(start.X, start.Y), plane.PointAt(end.X, end.Y))
        {
        }

        public Line(Plane plane, double x1, double y1, double x2, double y2) : this(plane.PointAt(x1, y1), plane.PointAt(x2, y2))
        {
        }
    }

    /// <summary>
    /// Circular arc, held as a polyline from its start to its end point.
    /// </summary>
    [Serializable]
    public class Arc : Entity, ICurve
    {
        public Point3D EndPoint => Vertices[Vertices.Length - 1];

        /// <summary>
        /// Arc around center (world coordinates) in a plane parallel to plane, angles in radians from its X axis.
        /// </summary>
        public Arc(Plane plane, Point3D center, double radius, double startAngle, double endAngle)
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(endAngle - startAngle) / (Math.PI / 32)));
            Vertices = Enumerable.Range(0, n + 1).Select(i => startAngle + (endAngle - startAngle) * i / n)
                .Select(a => center + plane.AxisX * (radius * Math.Cos(a)) + plane.AxisY * (radius * Math.Sin(a))).ToArray();
        }

        public Arc(Plane plane, Point2D center, double radius, double startAngle, double endAngle)
            : this(plane, plane.PointAt(center.X, center.Y), radius, startAngle, endAngle)
        {
        }

        /// <summary>
        /// Counter-clockwise arc around center from start to end (plane coordinates).
        /// </summary>
        public Arc(Plane plane, Point2D center, Point2D start, Point2D end)
            : this(plane, center, Math.Sqrt((start.X - center.X) * (start.X - center.X) + (start.Y - center.Y) * (start.Y - center.Y)),
                  Math.Atan2(start.Y - center.Y, start.X - center.X), CcwEnd(center, start, end))
        {
        }

        static double CcwEnd(Point2D center, Point2D start, Point2D end)
        {
            double a0 = Math.Atan2(start.Y - center.Y, start.X - center.X), a1 = Math.Atan2(end.Y - center.Y, end.X - center.X);
            return a1 <= a0 ? a1 + 2 * Math.PI : a1;
        }
    }

    [Serializable]
    public class LinearPath : Entity, ICurve
    {
        public LinearPath(Plane plane, params Point2D[] points)
        {
            Vertices = points.Select(p => plane.PointAt(p.X, p.Y)).ToArray();
        }
    }

    [Serializable]
    public class CompositeCurve : Entity, ICurve
    {
        public CompositeCurve(params ICurve[] curves)
        {
            Vertices = curves.SelectMany(c => ((Entity)c).Vertices).ToArray();
        }
    }

    /// <summary>
    /// Planar region bounded by closed curves; extruding it sweeps every contour along the plane normal.
    /// </summary>
    [Serializable]
    public class Region : Entity
    {
        Point3D[][] _contours;
        Vector3D _normal;

        public Region(ICurve[] contours, Plane plane)
        {
            _contours = contours.Select(c => Mesh.Outline(((Entity)c).Vertices)).ToArray();
            _normal = plane.AxisZ;
            Vertices = _contours.SelectMany(c => c).ToArray();
        }

        public Region(ICurve contour, Plane plane) : this(new[] { contour }, plane)
        {
        }

        public static Region CreatePolygon(params Point2D[] points) => new Region(new LinearPath(new Plane(), points), new Plane());

        internal override void TransformBy(Transformation t)
        {
            Point3D o = t * Point3D.Origin, n = t * _normal;
            _normal = new Vector3D(n.X - o.X, n.Y - o.Y, n.Z - o.Z);
            _contours = _contours.Select(c => c.Select(p => t * p).ToArray()).ToArray();
            Vertices = _contours.SelectMany(c => c).ToArray();
        }

        /// <summary>
        /// chordalErr is ignored here because contours are already polylines and nothing is
        /// tessellated again. In Eyeshot it sets how finely curved contours are divided before they
        /// are swept.
        /// </summary>
        public Mesh ExtrudeAsMesh(double amount, double chordalErr, Mesh.natureType meshNature = Mesh.natureType.Plain)
        {
            var mesh = new Mesh { MeshNature = meshNature };
            foreach (var contour in _contours)
                mesh.MergeWith(Mesh.Prism(contour, _normal * amount));
            return mesh;
        }

        /// <summary>
        /// Eyeshot builds a boundary-representation solid with faces and edges. This stub's Solid
        /// holds only the extruded mesh's vertices and triangles, and chordalErr is again ignored.
        /// </summary>
        public Solid ExtrudeAsSolid(double amount, double chordalErr)
        {
            Mesh mesh = ExtrudeAsMesh(amount, chordalErr);
            return new Solid { Vertices = mesh.Vertices, Triangles = mesh.Triangles };
        }
    }

    [Serializable]
    public class Triangle : Entity
    {
        public Triangle(Point3D p1, Point3D p2, Point3D p3)
        {
            Vertices = new[] { p1, p2, p3 };
        }
    }

    [Serializable]
    public class LeaderAndText : Entity
    {
        public Point3D AnchorPoint { get; set; }

        /// <summary>
        /// text, font and offset are dropped in this stub, which keeps only the anchor point and
        /// the colour. Eyeshot's LeaderAndText stores them to draw the label's text and leader.
        /// </summary>
        public LeaderAndText(double x, double y, double z, string text, Font font, Color color, Vector2D offset)
        {
            AnchorPoint = new Point3D(x, y, z);
            Color = color;
        }
    }

    /// <summary>
    /// Named group of entities, placed in a scene by block references.
    /// </summary>
    [Serializable]
    public class Block
    {
        public string Name { get; }
        public EntityList Entities { get; } = new EntityList();

        public Block(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A block placed by a transformation; its bounding box is that of the block's entities once placed.
    /// </summary>
    [Serializable]
    public class BlockReference : Entity
    {
        Point3D _boxMin, _boxMax;

        public string BlockName { get; set; }
        public Transformation Transformation { get; set; } = new Transformation();

        public override Point3D BoxMin => _boxMin;
        public override Point3D BoxMax => _boxMax;

        public BlockReference(string blockName)
        {
            BlockName = blockName;
        }

        /// <summary>
        /// Block at (x, y, z), turned by rotationAngle (radians) about Z.
        /// </summary>
        public BlockReference(double x, double y, double z, string blockName, double rotationAngle) : this(blockName)
        {
            Transformation = new Translation(x, y, z) * Transformation.Rotation(rotationAngle, Vector3D.AxisZ, Point3D.Origin);
        }

        internal override void TransformBy(Transformation t)
        {
            Transformation = t * Transformation;
            _boxMin = _boxMax = null;
        }

        /// <summary>
        /// Copies of the block's entities, placed by this reference's transformation.
        /// </summary>
        public Entity[] Explode(BlockKeyedCollection blocks)
        {
            if (!blocks.Contains(BlockName))
                return new Entity[0];
            return blocks[BlockName].Entities.Select(e =>
            {
                var copy = (Entity)e.Clone();
                copy.TransformBy(Transformation);
                return copy;
            }).ToArray();
        }

        internal override void UpdateBoundingBox(BlockKeyedCollection blocks)
        {
            var boxes = Explode(blocks).Select(e => { e.UpdateBoundingBox(blocks); return e; }).Where(e => e.BoxMin != null).ToList();
            _boxMin = boxes.Count == 0 ? null : new Point3D(boxes.Min(e => e.BoxMin.X), boxes.Min(e => e.BoxMin.Y), boxes.Min(e => e.BoxMin.Z));
            _boxMax = boxes.Count == 0 ? null : new Point3D(boxes.Max(e => e.BoxMax.X), boxes.Max(e => e.BoxMax.Y), boxes.Max(e => e.BoxMax.Z));
        }

        /// <summary>
        /// The render context's calls do nothing in this stub, so MoveTo has no effect. In Eyeshot
        /// it applies the reference's transformation to the model-view matrix before the block's
        /// entities are drawn.
        /// </summary>
        public virtual void MoveTo(DrawParams data)
        {
            data.RenderContext.MultMatrixModelView(Transformation);
        }

        /// <summary>
        /// Nothing is drawn, so there is no view frustum to leave.
        /// </summary>
        public virtual bool IsInFrustum(FrustumParams data, Point3D center, double radius)
        {
            return true;
        }

        protected virtual void Animate(int frameNumber)
        {
        }
    }
}

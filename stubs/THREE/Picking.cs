// Stand-in for the THREE (three.js C# port) library: bounding boxes, rays, planes, picking and the
// Bezier curve the designer samples. Picking is real: the ray from the camera through the mouse is
// tested against the bounding box of each mesh (and of each instance of an InstancedMesh).
using System;
using System.Collections.Generic;

namespace THREE
{
    public class Box3
    {
        public Vector3 Min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        public Vector3 Max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

        internal bool IsEmpty()
        {
            return Max.X < Min.X || Max.Y < Min.Y || Max.Z < Min.Z;
        }

        public Box3 ExpandByPoint(Vector3 point)
        {
            Min.Set(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
            Max.Set(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
            return this;
        }

        public Vector3 GetCenter(Vector3 target)
        {
            return IsEmpty() ? target.Set(0, 0, 0) : target.AddVectors(Min, Max).MultiplyScalar(0.5f);
        }

        public Vector3 GetSize()
        {
            return IsEmpty() ? new Vector3() : new Vector3().SubVectors(Max, Min);
        }

        // world box of the object and its descendants
        public Box3 SetFromObject(Object3D obj)
        {
            Min.Set(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Max.Set(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            obj.UpdateWorldMatrixFromParents();
            obj.UpdateMatrixWorld();
            ExpandByObject(obj);
            return this;
        }

        private void ExpandByObject(Object3D obj)
        {
            if (obj.Geometry != null)
            {
                var box = obj.Geometry.BoundingBox();
                if (obj is InstancedMesh instanced)
                {
                    var m = new Matrix4();
                    for (int i = 0; i < instanced.Count; i++)
                    {
                        instanced.getMatrixAt(i, m);
                        Union(box.Clone().ApplyMatrix4(new Matrix4().MultiplyMatrices(obj.MatrixWorld, m)));
                    }
                }
                else
                    Union(box.ApplyMatrix4(obj.MatrixWorld));
            }
            foreach (var child in obj.Children)
                ExpandByObject(child);
        }

        internal Box3 Clone()
        {
            var box = new Box3();
            box.Min.Copy(Min);
            box.Max.Copy(Max);
            return box;
        }

        private void Union(Box3 box)
        {
            if (box.IsEmpty())
                return;
            ExpandByPoint(box.Min);
            ExpandByPoint(box.Max);
        }

        // box around the 8 transformed corners
        internal Box3 ApplyMatrix4(Matrix4 m)
        {
            if (IsEmpty())
                return this;
            var corners = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                corners.Add(new Vector3((i & 1) == 0 ? Min.X : Max.X, (i & 2) == 0 ? Min.Y : Max.Y, (i & 4) == 0 ? Min.Z : Max.Z).ApplyMatrix4(m));
            Min.Set(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Max.Set(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            foreach (var c in corners)
                ExpandByPoint(c);
            return this;
        }
    }

    public class Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin = null, Vector3 direction = null)
        {
            this.origin = origin ?? new Vector3();
            this.direction = direction ?? new Vector3(0, 0, -1);
        }

        internal Ray ApplyMatrix4(Matrix4 m)
        {
            var end = origin.Clone().Add(direction).ApplyMatrix4(m);
            origin.ApplyMatrix4(m);
            direction.SubVectors(end, origin).Normalize();
            return this;
        }

        // distance along the ray to the box (0 when the origin is inside), or null when it misses
        internal float? DistanceToBox(Box3 box)
        {
            if (box.IsEmpty())
                return null;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            float[] o = { origin.X, origin.Y, origin.Z }, d = { direction.X, direction.Y, direction.Z };
            float[] lo = { box.Min.X, box.Min.Y, box.Min.Z }, hi = { box.Max.X, box.Max.Y, box.Max.Z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return null;
                    continue;
                }
                double t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < 0 || tmin > tmax)
                return null;
            return (float)Math.Max(tmin, 0);
        }
    }

    public class Plane
    {
        public Vector3 Normal;
        public float Constant;

        public Plane(Vector3 normal = null, float constant = 0)
        {
            Normal = normal ?? new Vector3(1, 0, 0);
            Constant = constant;
        }
    }

    public class Intersection
    {
        public float Distance;
        public Vector3 Point;
        public Object3D object3D;
        public int instanceId = -1;
    }

    public class Raycaster
    {
        public Ray ray = new Ray();

        // coords: mouse position in normalized device coordinates (-1..1, y up)
        public void SetFromCamera(Vector2 coords, Camera camera)
        {
            if (camera is OrthographicCamera ortho)
            {
                ray.origin.Set(coords.X, coords.Y, (ortho.Near + ortho.Far) / (ortho.Near - ortho.Far)).Unproject(camera);
                ray.direction.Set(0, 0, -1).TransformDirection(camera.MatrixWorld);
            }
            else
            {
                camera.UpdateMatrixWorld();
                ray.origin.SetFromMatrixPosition(camera.MatrixWorld);
                ray.direction.Set(coords.X, coords.Y, 0.5f).Unproject(camera).Sub(ray.origin).Normalize();
            }
        }

        public List<Intersection> IntersectObject(Object3D obj, bool recursive = false)
        {
            var intersects = new List<Intersection>();
            // Here the world matrices of the object, its parents and, when recursive, its
            // descendants are recomputed before testing. Three.js raycasts against matrixWorld as
            // it stands.
            obj.UpdateWorldMatrixFromParents();
            Intersect(obj, recursive, intersects);
            intersects.Sort((a, b) => a.Distance.CompareTo(b.Distance));
            return intersects;
        }

        public List<Intersection> IntersectObjects(List<Object3D> objects, bool recursive = false)
        {
            var intersects = new List<Intersection>();
            foreach (var obj in objects)
            {
                obj.UpdateWorldMatrixFromParents();
                Intersect(obj, recursive, intersects);
            }
            intersects.Sort((a, b) => a.Distance.CompareTo(b.Distance));
            return intersects;
        }

        private void Intersect(Object3D obj, bool recursive, List<Intersection> intersects)
        {
            // An invisible object and its whole subtree are skipped in this stub. Three.js
            // raycasting filters by layers and does not look at visible.
            if (!obj.Visible)
                return;
            // Only Mesh objects can be hit, and the test is against the geometry's bounding box
            // rather than its triangles, so Distance and Point lie on the box surface. Three.js
            // tests every triangle and can also hit lines, while a LineSegments object is never
            // hit here.
            if (obj is Mesh && obj.Geometry != null)
            {
                var box = obj.Geometry.BoundingBox();
                if (obj is InstancedMesh instanced)
                {
                    var m = new Matrix4();
                    for (int i = 0; i < instanced.Count; i++)
                    {
                        instanced.getMatrixAt(i, m);
                        Hit(obj, box, new Matrix4().MultiplyMatrices(obj.MatrixWorld, m), i, intersects);
                    }
                }
                else
                    Hit(obj, box, obj.MatrixWorld, -1, intersects);
            }
            if (recursive)
                foreach (var child in obj.Children)
                {
                    if (child.MatrixAutoUpdate)
                        child.UpdateMatrix();
                    child.MatrixWorld.MultiplyMatrices(obj.MatrixWorld, child.Matrix);
                    Intersect(child, true, intersects);
                }
        }

        private void Hit(Object3D obj, Box3 box, Matrix4 world, int instanceId, List<Intersection> intersects)
        {
            // an object of zero size (singular matrix) is hit by no ray, as in three.js (its inverse is all zero)
            if (world.Determinant() == 0)
                return;
            var inverse = new Matrix4().Invert(world);
            var local = new Ray(ray.origin.Clone(), ray.direction.Clone()).ApplyMatrix4(inverse);
            float? t = local.DistanceToBox(box);
            if (t == null)
                return;
            var point = local.origin.Clone().AddScaledVector(local.direction, t.Value).ApplyMatrix4(world);
            // The Intersection carries no face, normal or uv, which three.js fills in for mesh
            // hits.
            intersects.Add(new Intersection { Distance = point.DistanceTo(ray.origin), Point = point, object3D = obj, instanceId = instanceId });
        }
    }

    public class QuadraticBezierCurve3
    {
        public Vector3 V0, V1, V2;

        public QuadraticBezierCurve3(Vector3 v0, Vector3 v1, Vector3 v2)
        {
            V0 = v0;
            V1 = v1;
            V2 = v2;
        }

        // divisions + 1 points from V0 to V2
        public List<Vector3> GetPoints(int divisions)
        {
            var points = new List<Vector3>();
            for (int i = 0; i <= divisions; i++)
            {
                float t = (float)i / divisions, k = 1 - t;
                points.Add(new Vector3().AddScaledVector(V0, k * k).AddScaledVector(V1, 2 * k * t).AddScaledVector(V2, t * t));
            }
            return points;
        }
    }
}

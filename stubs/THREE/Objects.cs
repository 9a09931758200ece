// Stand-in for the THREE (three.js C# port) library: the scene graph (Object3D, Mesh, InstancedMesh,
// Group, Scene, LineSegments). Objects hold their children, parent, transform, matrices and the
// project's SimID/Layer; nothing is drawn.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace THREE
{
    public class Object3D
    {
        private static int _nextId;

        public int Id = NewId();
        public string Name = "";
        public object Tag;
        public uint SimID;
        public int Layer;

        public Object3D Parent;
        public List<Object3D> Children = new List<Object3D>();

        public Vector3 Up = new Vector3(0, 1, 0);
        public Vector3 Position = new Vector3();
        public Euler Rotation = new Euler();
        public Quaternion Quaternion = new Quaternion();
        public Vector3 Scale = new Vector3(1, 1, 1);

        public Matrix4 Matrix = new Matrix4();
        public Matrix4 MatrixWorld = new Matrix4();
        public bool MatrixAutoUpdate = true;
        public bool MatrixWorldNeedsUpdate;

        public bool Visible = true;
        public bool FrustumCulled = true;

        public Geometry Geometry;
        public Material Material;
        public List<Material> Materials = new List<Material>();

        internal static int NewId()
        {
            return System.Threading.Interlocked.Increment(ref _nextId);
        }

        public Object3D()
        {
            Rotation.Owner = this;
        }

        public Object3D Add(Object3D obj)
        {
            if (obj == this)
                return this;
            obj.Parent?.Remove(obj);
            obj.Parent = this;
            Children.Add(obj);
            return this;
        }

        public Object3D Remove(Object3D obj)
        {
            if (Children.Remove(obj))
                obj.Parent = null;
            return this;
        }

        public void UpdateMatrix()
        {
            Matrix.Compose(Position, Quaternion, Scale);
            MatrixWorldNeedsUpdate = true;
        }

        public void UpdateMatrixWorld(bool force = false)
        {
            // The force argument has no effect in this stub: every call recomputes the world
            // matrix of this object and of its whole subtree. Three.js recomputes a world matrix
            // only when it is flagged as needing an update or force is set.
            if (MatrixAutoUpdate)
                UpdateMatrix();
            if (Parent == null)
                MatrixWorld.Copy(Matrix);
            else
                MatrixWorld.MultiplyMatrices(Parent.MatrixWorld, Matrix);
            MatrixWorldNeedsUpdate = false;
            foreach (var child in Children)
                child.UpdateMatrixWorld(force);
        }

        // brings the world matrices of this object and its parents up to date
        internal void UpdateWorldMatrixFromParents()
        {
            Parent?.UpdateWorldMatrixFromParents();
            if (MatrixAutoUpdate)
                UpdateMatrix();
            if (Parent == null)
                MatrixWorld.Copy(Matrix);
            else
                MatrixWorld.MultiplyMatrices(Parent.MatrixWorld, Matrix);
        }

        public void SetRotationFromQuaternion(Quaternion q)
        {
            Quaternion.Copy(q);
        }

        public void SetRotationFromAxisAngle(Vector3 axis, float angle)
        {
            Quaternion.SetFromAxisAngle(axis, angle);
        }

        public Object3D ApplyQuaternion(Quaternion q)
        {
            Quaternion.Copy(new Quaternion().MultiplyQuaternions(q, Quaternion));
            return this;
        }

        public void ApplyMatrix4(Matrix4 m)
        {
            if (MatrixAutoUpdate)
                UpdateMatrix();
            Matrix.MultiplyMatrices(m, Matrix);
            Matrix.Decompose(Position, Quaternion, Scale);
        }

        // rotation about the object's own axis
        private Object3D RotateOnAxis(Vector3 axis, float angle)
        {
            Quaternion.Multiply(new Quaternion().SetFromAxisAngle(axis, angle));
            return this;
        }

        public Object3D RotateX(float angle)
        {
            return RotateOnAxis(new Vector3(1, 0, 0), angle);
        }

        public Object3D RotateY(float angle)
        {
            return RotateOnAxis(new Vector3(0, 1, 0), angle);
        }

        public Object3D RotateZ(float angle)
        {
            return RotateOnAxis(new Vector3(0, 0, 1), angle);
        }

        // turns the object's +Z axis (a camera's -Z axis) toward the world point target
        public void LookAt(Vector3 target)
        {
            UpdateWorldMatrixFromParents();
            var worldPos = new Vector3().SetFromMatrixPosition(MatrixWorld);
            var m = this is Camera ? new Matrix4().LookAt(worldPos, target, Up) : new Matrix4().LookAt(target, worldPos, Up);
            Quaternion.SetFromRotationMatrix(m);
            if (Parent != null)
            {
                var pq = new Quaternion();
                Parent.MatrixWorld.Decompose(new Vector3(), pq, new Vector3());
                Quaternion.Copy(new Quaternion(-pq.X, -pq.Y, -pq.Z, pq.W).Multiply(Quaternion));
            }
        }

        // world direction of the object's +Z axis (a camera's -Z axis)
        public virtual Vector3 GetWorldDirection(Vector3 target)
        {
            UpdateWorldMatrixFromParents();
            float[] e = MatrixWorld.Elements;
            return target.Set(e[8], e[9], e[10]).Normalize();
        }
    }

    public class Mesh : Object3D
    {
        public Mesh(Geometry geometry = null, Material material = null)
        {
            Geometry = geometry;
            Material = material;
            if (material != null)
                Materials.Add(material);
        }

        // shares geometry and materials, copies the transform, clones the children
        public Mesh Clone()
        {
            // An InstancedMesh cloned here shares its InstanceMatrix and InstanceColor buffers
            // with the original, because only the fields reset below get new objects. Three.js
            // copies the instance matrices into the clone.
            var mesh = (Mesh)MemberwiseClone();
            mesh.Id = NewId();
            mesh.Parent = null;
            mesh.Position = Position.Clone();
            mesh.Quaternion = Quaternion.Clone();
            mesh.Scale = Scale.Clone();
            mesh.Up = Up.Clone();
            mesh.Rotation = new Euler { Owner = mesh };
            mesh.Matrix = Matrix.Clone();
            mesh.MatrixWorld = MatrixWorld.Clone();
            mesh.Materials = new List<Material>(Materials);
            mesh.Children = new List<Object3D>();
            foreach (var child in Children)
                mesh.Add(child is Mesh m ? m.Clone() : child is LineSegments l ? l.Clone() : child);
            return mesh;
        }
    }

    public class InstancedMesh : Mesh
    {
        public int Count;
        public int typeNum;
        public bool IsSimNode;
        public BufferAttribute<float> InstanceMatrix;
        public BufferAttribute<float> InstanceColor;

        public InstancedMesh(Geometry geometry, Material material, int count) : base(geometry, material)
        {
            Init(count);
        }

        public InstancedMesh(Geometry geometry, List<Material> materials, int count) : base(geometry, null)
        {
            Materials = materials;
            Material = materials?.Count > 0 ? materials[0] : null;
            Init(count);
        }

        private void Init(int count)
        {
            Count = count;
            var array = new float[count * 16];
            for (int i = 0; i < count; i++)
                new Matrix4().Elements.CopyTo(array, i * 16);
            InstanceMatrix = new BufferAttribute<float>(array, 16);
        }

        public void setMatrixAt(int index, Matrix4 matrix)
        {
            matrix.Elements.CopyTo(InstanceMatrix.Array, index * 16);
        }

        public void getMatrixAt(int index, Matrix4 matrix)
        {
            System.Array.Copy(InstanceMatrix.Array, index * 16, matrix.Elements, 0, 16);
        }

        public void setColorAt(int index, Color color)
        {
            if (InstanceColor == null)
                InstanceColor = new BufferAttribute<float>(new float[Count * 3], 3);
            InstanceColor.Array[index * 3] = color.R;
            InstanceColor.Array[index * 3 + 1] = color.G;
            InstanceColor.Array[index * 3 + 2] = color.B;
        }

        /// <summary>
        /// The body is empty in this stub, so no bounding sphere is ever computed. In three.js this
        /// method sets a sphere that encloses every instance.
        /// </summary>
        public void ComputeBoundingSphere()
        {
        }
    }

    public class Group : Object3D
    {
    }

    public class Scene : Object3D
    {
    }

    public class LineSegments : Object3D
    {
        public LineSegments(Geometry geometry = null, Material material = null)
        {
            Geometry = geometry;
            Material = material;
        }

        // shares geometry and material, copies the transform
        public LineSegments Clone()
        {
            // Only the name, visibility, position, rotation and scale are carried over. Children
            // and other fields such as Up or MatrixAutoUpdate keep their defaults. The three.js
            // clone copies these fields and also clones the children.
            var line = new LineSegments(Geometry, Material) { Name = Name, Visible = Visible };
            line.Position.Copy(Position);
            line.Quaternion.Copy(Quaternion);
            line.Scale.Copy(Scale);
            return line;
        }
    }

    public static class ThreeObjectExtension
    {
        // an independent copy made through binary serialization
        public static T DeepCopy<T>(this T obj) where T : new()
        {
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}

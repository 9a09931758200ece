// Stand-in for the THREE (three.js C# port) library: cameras, renderer, trackball controls and loaders.
// Nothing is drawn. Cameras compute their projection (used by Vector3.Project and Raycaster); the
// OBJ/MTL loaders read the vertices, objects and material colours of their files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace THREE
{
    // perspective camera looking down its -Z axis
    public class Camera : Object3D
    {
        public float Fov;
        public float Aspect;
        public float Near;
        public float Far;
        public Matrix4 ProjectionMatrix = new Matrix4();

        public Camera(float fov = 50, float aspect = 1, float near = 0.1f, float far = 2000)
        {
            Fov = fov;
            Aspect = aspect;
            Near = near;
            Far = far;
            UpdateProjectionMatrix();
        }

        public Vector3 Front => GetWorldDirection(new Vector3());

        public virtual void UpdateProjectionMatrix()
        {
            float top = Near * (float)Math.Tan(Fov * Math.PI / 360), height = 2 * top, width = Aspect * height;
            float left = -width / 2, right = left + width, bottom = top - height;
            ProjectionMatrix.Set(2 * Near / (right - left), 0, (right + left) / (right - left), 0,
                                 0, 2 * Near / (top - bottom), (top + bottom) / (top - bottom), 0,
                                 0, 0, -(Far + Near) / (Far - Near), -2 * Far * Near / (Far - Near),
                                 0, 0, -1, 0);
        }

        public override Vector3 GetWorldDirection(Vector3 target)
        {
            base.GetWorldDirection(target);
            return target.Set(-target.X, -target.Y, -target.Z);
        }
    }

    public class OrthographicCamera : Camera
    {
        public float Left, Right, Top, Bottom;

        public OrthographicCamera(float left = -1, float right = 1, float top = 1, float bottom = -1, float near = 0.1f, float far = 2000)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            Near = near;
            Far = far;
            UpdateProjectionMatrix();
        }

        public override void UpdateProjectionMatrix()
        {
            float w = 1 / (Right - Left), h = 1 / (Top - Bottom), p = 1 / (Far - Near);
            ProjectionMatrix.Set(2 * w, 0, 0, -(Right + Left) * w,
                                 0, 2 * h, 0, -(Top + Bottom) * h,
                                 0, 0, -2 * p, -(Far + Near) * p,
                                 0, 0, 0, 1);
        }
    }

    public interface IGLRenderer
    {
    }

    public struct BindingStateStruct
    {
    }

    public class GLState
    {
        public int? currentProgram { get; set; }
    }

    public class GLBindingStates
    {
        public BindingStateStruct currentState;
        public BindingStateStruct defaultState;
    }

    public class GLRenderer : IGLRenderer
    {
        public GLState state = new GLState();
        public GLBindingStates bindingStates = new GLBindingStates();
        public int Width, Height;

        public virtual void Resize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        // brings the matrices up to date; draws nothing
        public void Render(Scene scene, Camera camera)
        {
            scene.UpdateMatrixWorld();
            if (camera.Parent == null)
                camera.UpdateMatrixWorld();
        }
    }

    public class TrackballControls
    {
        public Camera Camera;
        public Vector3 target = new Vector3();

        public TrackballControls(Camera camera)
        {
            Camera = camera;
        }

        // keeps the camera looking at target
        public void Update()
        {
            // Mouse input is not handled, so the camera is never rotated, zoomed or panned.
            // Three.js TrackballControls applies those movements before looking at the target.
            Camera.LookAt(target);
        }
    }

    public class TextureLoader
    {
        public static Texture Load(string path)
        {
            // No image is read; the texture only records the path. Three.js loads the image data.
            return new Texture { SourceFile = path };
        }
    }

    public class MTLLoader
    {
        public class MaterialCreator
        {
            public Dictionary<string, Material> Materials = new Dictionary<string, Material>();
        }

        // materials by "newmtl" name, with their diffuse colour "Kd" and opacity "d"
        public MaterialCreator Parse(string path)
        {
            var creator = new MaterialCreator();
            Material material = null;
            foreach (var line in File.ReadAllLines(path))
            {
                var t = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length < 2)
                    continue;
                // Every other statement, such as Ks, Ns or map_Kd, is skipped, so materials get no
                // specular colour, shininess or texture map. Three.js reads these.
                if (t[0] == "newmtl")
                    creator.Materials[t[1]] = material = new MeshPhongMaterial();
                else if (material != null && t[0] == "Kd" && t.Length >= 4)
                    material.Color = new Color(OBJLoader.Number(t[1]), OBJLoader.Number(t[2]), OBJLoader.Number(t[3]));
                else if (material != null && t[0] == "d")
                {
                    material.Opacity = OBJLoader.Number(t[1]);
                    material.Transparent = material.Opacity < 1;
                }
            }
            return creator;
        }
    }

    public class OBJLoader
    {
        private MTLLoader.MaterialCreator _materials;

        public void SetMaterials(MTLLoader.MaterialCreator materials)
        {
            _materials = materials;
        }

        internal static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // one Mesh per object ("o"/"g") that has faces; its faces as triangles in a "position" attribute
        public Group Parse(string path)
        {
            var group = new Group();
            var vertices = new List<Vector3>();
            Mesh mesh = null;
            var positions = new List<float>();
            foreach (var line in File.ReadAllLines(path).Concat(new[] { "o" }))
            {
                var t = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length == 0)
                    continue;
                if (t[0] == "v" && t.Length >= 4)
                    vertices.Add(new Vector3(Number(t[1]), Number(t[2]), Number(t[3])));
                else if (t[0] == "o" || t[0] == "g" || mesh == null)
                {
                    if (mesh != null && positions.Count > 0)
                    {
                        ((BufferGeometry)mesh.Geometry).SetAttribute("position", new BufferAttribute<float>(positions.ToArray(), 3));
                        group.Add(mesh);
                    }
                    positions.Clear();
                    mesh = new Mesh(new BufferGeometry(), new MeshPhongMaterial()) { Name = t[0] == "o" || t[0] == "g" ? string.Join(" ", t.Skip(1)) : "" };
                }
                if (t[0] == "usemtl" && _materials != null && t.Length > 1 && _materials.Materials.TryGetValue(t[1], out var material))
                {
                    // A later usemtl in the same object replaces the mesh's only material.
                    // Three.js gives each usemtl span its own material through geometry groups.
                    mesh.Material = material;
                    mesh.Materials = new List<Material> { material };
                }
                else if (t[0] == "f")
                {
                    // Only the vertex index of each face corner is used, and vt and vn data are
                    // ignored, so no uv or normal attribute is built. Three.js builds both
                    // attributes.
                    var index = t.Skip(1).Select(f => int.Parse(f.Split('/')[0])).Select(i => i < 0 ? vertices.Count + i : i - 1).ToList();
                    for (int i = 1; i + 1 < index.Count; i++)
                        foreach (int k in new[] { index[0], index[i], index[i + 1] })
                            positions.AddRange(new[] { vertices[k].X, vertices[k].Y, vertices[k].Z });
                }
            }
            return group;
        }
    }
}

namespace THREE.OpenGL
{
    internal static class Namespace
    {
    }
}

namespace THREE.WinForms
{
    internal static class Namespace
    {
    }
}

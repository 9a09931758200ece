/*
 * Builds the GPU-instanced 3D meshes for conveyors, equipment and port equipment in the Viewport
 * scene, with one InstancedMesh per batch and one instance per model object. Each generator
 * divides model coordinates by 100, shapes each instance with a scratch Object3D, and writes the
 * result with setMatrixAt. Each also records bookkeeping in shared dictionaries: mesh Id to
 * instance index to object ID, mesh Id to object ID to matrix, object ID to instance index for
 * color animation, and object ID to mesh Id. Several of these use Dictionary.Add, so object IDs
 * that collide within or across generators throw. LoadEqpModelOnce separately builds a static
 * equipment material on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalvatia.Model.Base;
using THREE;
using Color = THREE.Color;
 
namespace Jalvatia.Simulation.UI
{
    public partial class Viewport
    {
        /// <summary>
        /// Builds three instanced meshes in which instance i is lstConv[i]: the rail body in mesh1,
        /// which gets a per-conveyor color, and two guard-rail boxes in mesh2 and mesh3 on either
        /// side of it. The twoway flag picks the rail OBJ asset and decides whether mesh1 goes into
        /// _ConveyorTwoWayMesh or _ConveyorMesh, replacing whatever mesh that field held.
        /// </summary>
        private unsafe void GenConveyor1(List<Conveyor> lstConv, bool twoway)
        {
            Group group;
            if (twoway)
            {
                // The path is resolved from the executable's startup folder, and every rail
                // instance shares the geometry of the parsed group's first child.
                string path = Application.StartupPath + "/asset/ConveyorTwoWayRail.obj";
                group = new OBJLoader().Parse(path);
            }
            else
            {
                string path = Application.StartupPath + "/asset/ConveyorRail.obj";
                group = new OBJLoader().Parse(path);
            }


            // First() throws if the parsed OBJ has no children, so the asset must contain at least
            // one mesh.
            var Geo = group.Children.First().Geometry;
            // This is a unit cube, so each guard-rail instance's scale equals its size in scene
            // units.
            var conveyorSideGeo = new BoxGeometry(1, 1, 1, 1, 1, 1);
            var conveyorPartsGeo = new ConeGeometry(3, 4.2f, 64);
            // Both guard-rail meshes share this material, so changing it affects both sides of
            // every conveyor.
            MeshStandardMaterial sideOn = new MeshStandardMaterial();
            sideOn.Color = Color.Hex(0x5c6d92);
            sideOn.Metalness = 0.6f;
            sideOn.Roughness = 0.3f;
            sideOn.Transparent = true;
            MeshStandardMaterial sideMeshMaterial = sideOn;

            // The _dicTexture indexer throws if the texture type was never loaded. The CONVEYOR
            // map must also be non-null, because its wrap mode is set below without a check; only
            // the normal map is guarded.
            Texture textureNormal = _dicTexture[TEXTURE_TYPE.CONVEYORNOMAL];
            Material railMaterial = new MeshStandardMaterial()
            {
                Map = _dicTexture[TEXTURE_TYPE.CONVEYOR],
                NormalMap = textureNormal,
                DisplacementScale = 0.8f
            };
            // Repeat wrapping tiles the texture when UVs fall outside 0..1, instead of clamping at
            // the edge.
            railMaterial.Map.WrapS = Constants.RepeatWrapping;
            railMaterial.Map.WrapT = Constants.RepeatWrapping;
            if (railMaterial.NormalMap != null)
            {
                railMaterial.NormalMap.WrapS = Constants.RepeatWrapping;
                railMaterial.NormalMap.WrapT = Constants.RepeatWrapping;
            }
            // The instance count is fixed at lstConv.Count. An empty list gives a mesh with no
            // instances, and the loop below does nothing.
            var mesh1 = new InstancedMesh(Geo, railMaterial, lstConv.Count);

            if (twoway)
                _ConveyorTwoWayMesh = mesh1;
            else
            {
                _ConveyorMesh = mesh1;
            }
            // Both meshes share the unit cube and material. mesh3 holds the side offset along +dir
            // and mesh2 the side along -dir.
            var mesh2 = new InstancedMesh(conveyorSideGeo, sideMeshMaterial, lstConv.Count); //외각선 생성
            var mesh3 = new InstancedMesh(conveyorSideGeo, sideMeshMaterial, lstConv.Count); //외각선 생성

            mesh2.Name = "ConvGuardRail";
            mesh3.Name = "ConvGuardRail";
            float zOffset = 2f;

            // Each mesh gets its own index-to-ID table keyed by mesh Id, and the ContainsKey
            // guards prevent a duplicate-key throw on these tables.
            if (!_dicIdByInstanced.ContainsKey(mesh1.Id))
                _dicIdByInstanced.Add(mesh1.Id, new Dictionary<int, uint>());
            if (!_dicIdByInstanced.ContainsKey(mesh2.Id))
                _dicIdByInstanced.Add(mesh2.Id, new Dictionary<int, uint>());
            if (!_dicIdByInstanced.ContainsKey(mesh3.Id))
                _dicIdByInstanced.Add(mesh3.Id, new Dictionary<int, uint>());

            unsafe
            {
                nint ptr = 0;
                for (int i = 0; i < lstConv.Count; ++i)
                {
                    var c = lstConv[i];
                    // Only UseMTBF conveyors are registered for color animation, keyed by ID with
                    // instance index i. The table is shared with the equipment generators, so a
                    // repeated ID makes Add throw.
                    if (c.UseMTBF)
                        _dicAniColorNode.Add((uint)c.ID, i);
                    if (!_dicIdByInstanced[mesh1.Id].ContainsKey(i))
                        _dicIdByInstanced[mesh1.Id].Add(i, (uint)c.ID);
                    if (!_dicIdByInstanced[mesh3.Id].ContainsKey(i))
                        _dicIdByInstanced[mesh3.Id].Add(i, (uint)c.ID);
                    if (!_dicIdByInstanced[mesh2.Id].ContainsKey(i))
                        _dicIdByInstanced[mesh2.Id].Add(i, (uint)c.ID);

                    // Coordinates are divided by 100. For example, a start of (0,0,0) and an end
                    // of (1000,0,0) give from (0,0,0), to (10,0,0), length 10 and direction
                    // (1,0,0).
                    Vector3 from = new Vector3((float)c.StartPoint.PosVec3.X / 100, (float)c.StartPoint.PosVec3.Y / 100, (float)c.StartPoint.PosVec3.Z / 100); // 시작점
                    Vector3 to = new Vector3((float)c.EndPoint.PosVec3.X / 100, (float)c.EndPoint.PosVec3.Y / 100, (float)c.EndPoint.PosVec3.Z / 100); // 끝점
                    float length = (to - from).Length();
                    Vector3 direction = new Vector3().SubVectors(to, from).Normalize(); // 방향 벡터

                    // obj carries the rail's transform. In the example, body_c is the midpoint
                    // (5,0,0), and the scale is Width/1500 across and length along, so Width 1500
                    // gives (1, 10, 1).
                    Object3D obj = new Object3D(); // 도형 (물체)을 3차원 공간 작표 상에 배치할 때 origin을 기준으로 X, Y, Z축으로 추가 변형할 수 있음.
                    // 도형 중앙---> 포인트1과 포인트2의 중앙
                    Vector3 body_c = new Vector3(from.X + (to.X - from.X) / 2, from.Y + (to.Y - from.Y) / 2, from.Z + (to.Z - from.Z) / 2); // 벡터 포인트1과 포인트2의 차의 절반값
                    // 도형 Scale
                    Vector3 scale = new Vector3((float)c.Width / 1500, length, 1.0f); // X축: 폭, ThreeJS Y축(길이): 에지간 거리, Z축(두께): 1.0f
                                                                                      // 도형 회전 (1): 비교대상벡터(ex. -Z축(0,-1, 0))에서 목표 벡터(방향벡터)로 회전
                                                                                      // 방향(위쪽을 향눈)벡터에서 방향(from -> to) 회전(ver. 95 기준)
                                                                                      // 피사체(from)에서 관찰대상(to)의 정면벡터

                    //1. front : to - from 정규화된 벡터로 정면벡터를 구한다.
                    Vector3 to1 = to.Clone().Sub(from).Normalize();

                    //2. Up : 상단 업벡터를 구한다.
                    Vector3 right = new Vector3(0, 0f, 1);

                    //3. to x Up : 피사체의 우측 벡터를 구한다.
                    Vector3 from1 = to1.Clone().Normalize();
                    // from1 is the travel direction, Up = (0,0,1) × from1 is the horizontal
                    // sideways axis, and right is recomputed as from1 × Up, the upward axis
                    // perpendicular to the conveyor. For from1 (1,0,0) this gives Up (0,1,0) and
                    // right (0,0,1). A segment running straight along Z makes the first cross
                    // product zero and leaves the basis undefined.
                    Vector3 Up = right.Clone().Cross(from1).Normalize();

                    //4. to x (to x Up) : 피사체의 위쪽 방향 벡터를 구한다. (직각)
                    right = from1.Clone().Cross(Up).Normalize();

                    //5. to x (Up x to) : 좌측 벡터도 구할수 있지만 생략한다.

                    //6. 구해진 방향 벡터로 행렬을 구한다.
                    Matrix4 matrix = new Matrix4();
                    // Set takes its arguments row by row, so the three vectors become the matrix
                    // columns: local X maps to the travel direction, local Y to Up and local Z to
                    // right. The example yields the identity matrix.
                    matrix.Set
                    (
                        from1.X, Up.X, right.X, 0.0f,
                        from1.Y, Up.Y, right.Y, 0.0f,
                        from1.Z, Up.Z, right.Z, 0.0f,
                        0, 0, 0, 1.0f
                    );


                    Quaternion rotationTo = new Quaternion();
                    // This is a quarter turn (π/2) about -Z, multiplied on the right so it acts in
                    // the local frame before the basis rotation. In the example, local Y then ends
                    // up along +X, the travel direction, so the guard rails carry their length on
                    // the Y scale.
                    rotationTo.SetFromAxisAngle(new Vector3(0, 0, -1), 1.5707963268f); // engine 셀렉트에 대한 회전값 보정

                    Quaternion quaternion = new Quaternion();
                    quaternion.SetFromRotationMatrix(matrix);
                    quaternion.Multiply(rotationTo);

                    obj.Quaternion.Copy(quaternion);

                    // Only the rail gets this extra local tilt; the guard rails use the quaternion
                    // unchanged. After the tilt, the rail's local Z axis runs along the conveyor.
                    obj.RotateX(-1.5707963268f);
                    Color edgeColor;
                    // A color whose Name is "ffffff" is replaced by a fixed hex edge color. Any
                    // other color goes through NormalizeRGB into a THREE.Color.
                    if (c.MeshColor.Name == "ffffff")
                        edgeColor = Color.Hex(0xB8C8E2);
                    else
                    {
                        var (r, g, b) = NormalizeRGB(c.MeshColor.R, c.MeshColor.G, c.MeshColor.B);
                        edgeColor = new Color(r, g, b);
                    }
                    obj.Position.Set(body_c.X, body_c.Y, body_c.Z);
                    // Y and Z are swapped because the tilt puts length on local Z. The example
                    // scale becomes (1, 1, 10).
                    obj.Scale.Set(scale.X, scale.Z, scale.Y);
                    obj.UpdateMatrix();
                    // The cross product with +Z is the horizontal perpendicular to the conveyor;
                    // for direction (1,0,0) it is (0,-1,0).
                    var dir = new Vector3().CrossVectors
                             (direction, new Vector3(0f, 0f, 1));
                    dir.Normalize();
                    // Height and Width are divided by 100. The guard rails are thickness 3 wide
                    // and margin (height/5) tall. For example, Width 1500 and Height 500 give
                    // width 15, margin 1 and offset 15/2 + 3/2 = 9.
                    float height = (float)c.Height / 100;
                    float width = (float)c.Width / 100;
                    float thickness = 3f;
                    float margin = height / 5f;

                    float offset = width / 2f + thickness / 2f;
                    // The mesh3 instance center is body_c + dir*offset, which is (5,-9,0) in the
                    // example. Its scale is (thickness, length, margin) in the rotated frame,
                    // where X points sideways and Z upward.
                    Vector3 vdir = new Vector3(dir.X, dir.Y, dir.Z).MultiplyScalar(offset);
                    Vector3 s = new Vector3(body_c.X, body_c.Y, body_c.Z);
                    s.Add(vdir);

                    Object3D objRightLeft = new Object3D();
                    objRightLeft.SetRotationFromQuaternion(quaternion);
                    objRightLeft.Position.Set(s.X, s.Y, s.Z );
                    objRightLeft.Scale.Set(thickness, scale.Y, margin);
                    objRightLeft.UpdateMatrix();
                    mesh3.setMatrixAt(i, objRightLeft.Matrix);

                    Vector3 s3 = new Vector3(body_c.X, body_c.Y, body_c.Z);
                    // This is the mirror side for mesh2, at body_c - dir*offset, which is (5,9,0)
                    // in the example.
                    Vector3 vdir2 = new Vector3(dir.X, dir.Y, dir.Z).MultiplyScalar(-1f * offset);
                    s3.Add(vdir2);
                    Object3D objOne = new Object3D();
                    objOne.SetRotationFromQuaternion(quaternion);
                    objOne.Position.Set(s3.X, s3.Y, s3.Z );
                    objOne.Scale.Set(thickness, scale.Y, margin);
                    objOne.UpdateMatrix();
                    mesh2.setMatrixAt(i, objOne.Matrix);
                    Object3D obj1 = new Object3D();
                    obj1.SetRotationFromQuaternion(quaternion);
                    obj1.Position.Set(body_c.X, body_c.Y, body_c.Z + zOffset);

                    if (lstConv[i].IsTwoWay)
                    {
                        var dir2 = direction * 5f;
                        obj1.Position.Set((body_c.X + dir2.X), (body_c.Y + dir2.Y), (body_c.Z + zOffset));
                        Object3D obj2 = new Object3D();
                        obj2.SetRotationFromQuaternion(quaternion);
                        obj2.Position.Set((body_c.X - dir2.X), (body_c.Y - dir2.Y), (body_c.Z + zOffset));
                        obj2.Scale.Set(1f, -1f, 0.01f);
                        obj2.UpdateMatrix();
                        ptr = (nint)(((byte*)ptr) + 1);
                    }
                    obj1.Scale.Set(1f, 1f, 0.01f);
                    obj1.UpdateMatrix();

                    // Only the rail instance gets a per-instance color; the guard rails keep the
                    // shared material color.
                    mesh1.setMatrixAt(i, obj.Matrix);
                    mesh1.setColorAt(i, edgeColor);
                    // Each mesh keeps an object-ID-to-matrix table. Two conveyors with the same ID
                    // in lstConv make Add throw, even though the index tables above tolerate
                    // repeats.
                    if (!_dicinstancedMatrixById.ContainsKey(mesh1.Id))
                        _dicinstancedMatrixById.Add(mesh1.Id, new Dictionary<uint, Matrix4>());
                    _dicinstancedMatrixById[mesh1.Id].Add((uint)c.ID, obj.Matrix);
                    if (!_dicinstancedMatrixById.ContainsKey(mesh2.Id))
                        _dicinstancedMatrixById.Add(mesh2.Id, new Dictionary<uint, Matrix4>());
                    _dicinstancedMatrixById[mesh2.Id].Add((uint)c.ID, objOne.Matrix);
                    if (!_dicinstancedMatrixById.ContainsKey(mesh3.Id))
                        _dicinstancedMatrixById.Add(mesh3.Id, new Dictionary<uint, Matrix4>());
                    _dicinstancedMatrixById[mesh3.Id].Add((uint)c.ID, objRightLeft.Matrix);
                }
                // NeedsUpdate flags the instance matrices for upload after the writes above, and
                // culling is turned off for each batch. All three meshes are named "Conveyor",
                // which replaces the "ConvGuardRail" names set earlier.
                mesh1.InstanceMatrix.NeedsUpdate = true;
                mesh1.FrustumCulled = false;
                mesh1.MatrixWorldNeedsUpdate = true;
                mesh1.Name = "Conveyor";
                mesh2.InstanceMatrix.NeedsUpdate = true;
                mesh2.FrustumCulled = false;
                mesh2.MatrixWorldNeedsUpdate = true;
                mesh2.Name = "Conveyor";
                mesh3.InstanceMatrix.NeedsUpdate = true;
                mesh3.FrustumCulled = false;
                mesh3.MatrixWorldNeedsUpdate = true;
                mesh3.Name = "Conveyor";
            }
            // All three meshes are drawn, but only mesh1 is added to _lstSelectableObjs.
            AddScene(mesh1);
            AddScene(mesh3);
            AddScene(mesh2);
            _lstSelectableObjs.Add(mesh1);
        }

        /// <summary>
        /// Builds the static s_eqpBaseMaterial only while it is null, so later calls return without
        /// loading anything. These texture paths are relative to the working directory rather than
        /// StartupPath; Eqp1u becomes the color map and Eqp2u the normal map.
        /// </summary>
        private void LoadEqpModelOnce()
        {
            if (s_eqpBaseMaterial == null)
            {
                // s_eqpBaseMaterial 생성
                Texture textureNormal = TextureLoader.Load("../../../asset/textures/Eqp1u.jpg");
                Texture texture = TextureLoader.Load("../../../asset/textures/Eqp2u.jpg");

                s_eqpBaseMaterial = new MeshStandardMaterial
                {
                    Map = textureNormal,
                    NormalMap = texture,
                    DisplacementScale = 0.8f,
                    Shininess = 10f,
                    Roughness = 0.4f,
                    Metalness = 0.5f,
                    Side = Constants.DoubleSide,
                };
            }
        }
        /// <summary>
        /// Builds one instanced mesh from the first child of EQP.obj, with one instance per
        /// equipment and a per-instance matrix and color. It registers every ID in the shared
        /// tables, adds the mesh to the scene and the selectable list, and passes it to
        /// InstancedLineMesh after all instances are written.
        /// </summary>
        private void GenEquipment(List<Equipment> eqps)
        {
            var loader = new OBJLoader();
            var matLoader = new MTLLoader();
            var eqpGroupByShapeType = new Dictionary<ShapeType, List<Equipment>>();
            var dicObjMat = new Dictionary<ShapeType, (string objPath, string matPath)>();

            InstancedMesh outMesh = null;
            var geometry = new BoxGeometry(1, 1, 1, 1, 1, 1);
            // Textures are loaded again on every call; Eqp1u becomes Map and Eqp2u becomes
            // NormalMap.
            Texture textureNormal = TextureLoader.Load(Application.StartupPath + "/asset/textures/Eqp1u.jpg");
            Texture textureDiffuse = TextureLoader.Load(Application.StartupPath + "/asset/textures/Eqp2u.jpg");

            MeshStandardMaterial eqpMaterial = new MeshStandardMaterial
            {
                Map = textureNormal,
                NormalMap = textureDiffuse,
                DisplacementScale = 0.8f,
                Metalness = 0.5f,
                Side = Constants.DoubleSide,
            };

            string path = Application.StartupPath + "/asset/EQP.obj";
            var group1 = loader.Parse(path);
            var Geo = group1.Children.First().Geometry;
            outMesh = new InstancedMesh(Geo, eqpMaterial, eqps.Count);
            if (!_dicIdByInstanced.ContainsKey(outMesh.Id))
                _dicIdByInstanced.Add(outMesh.Id, new Dictionary<int, uint>());
            //GPU인스턴싱
            _dicInstancedMeshById.Add(outMesh.Id, outMesh);

            for (int i = 0; i < eqps.Count; ++i)
            {
                var eqp = eqps[i];

                // Instance index i maps to the equipment ID, and this table is filled in list
                // order.
                if (!_dicIdByInstanced[outMesh.Id].ContainsKey(i))
                    _dicIdByInstanced[outMesh.Id].Add(i, (uint)eqp.ID);

                var emObj = new Object3D();
                var pos = eqp.PosVec3;
                var size = new Vector3(1, 1, 1);
                Color meshColor;
                // A color whose Name is "ffffff" yields white; any other color goes through
                // NormalizeRGB.
                if (eqp.MeshColor.Name == "ffffff")
                    meshColor = Color.Hex(0xffffff);
                else
                {
                    var (r, g, b) = NormalizeRGB(eqp.MeshColor.R, eqp.MeshColor.G, eqp.MeshColor.B);
                    meshColor = new Color(r, g, b);
                }

                float depthExpansion = 1f;
                // depthExpansion (Depth/100) raises the center by half the scaled depth.
                depthExpansion = (float)eqp.Depth / 100;

                var center = new Vector3((float)eqp.Width / 100, (float)eqp.Height / 100, (float)eqp.Depth / 100);

                // Position uses /100 while scale uses /14. For example, Width 140, Height 280 and
                // Depth 200 at (1000,500,0) give position (10, 5, 1) and scale (10, 20, about
                // 14.29).
                emObj.Position.Set((float)pos.X / 100, (float)pos.Y / 100, (float)pos.Z / 100 + (float)depthExpansion / 2);
                emObj.Scale.Set((float)eqp.Width / 14, (float)eqp.Height / 14, (float)eqp.Depth / 14);
                // Degrees are converted to radians by multiplying by π/180, and the rotations are
                // applied in local space in the order X, Y, Z, so reordering them changes the
                // result.
                emObj.RotateX(eqp.RotateX * 0.017453292f);
                emObj.RotateY(eqp.RotateY * 0.017453292f);
                emObj.RotateZ(eqp.RotateZ * 0.017453292f);
                emObj.UpdateMatrix();

                outMesh.setMatrixAt(i, emObj.Matrix);
                outMesh.setColorAt(i, meshColor);
                if (!_dicinstancedMatrixById.ContainsKey(outMesh.Id))
                    _dicinstancedMatrixById.Add(outMesh.Id, new Dictionary<uint, Matrix4>());
                // Add throws on a repeated equipment ID. _dicPropertyLabel uses TryAdd, so the
                // first position stored for an ID wins. _dicAniColorNode and
                // _dicInstancedMeshIdByInstancedMesh are shared with the other generators and use
                // Add.
                _dicinstancedMatrixById[outMesh.Id].Add((uint)eqp.ID, emObj.Matrix);
                _dicPropertyLabel.TryAdd((uint)eqp.ID, emObj.Position);

                _dicAniColorNode.Add((uint)eqp.ID, i);
                _dicInstancedMeshIdByInstancedMesh.Add((uint)eqp.ID, outMesh.Id);

            }
            outMesh.Name = "Eqp";
            AddScene(outMesh);
            outMesh.FrustumCulled = false;
            // The flags mark the matrices and the colors written by setColorAt for upload, and the
            // bounding sphere is recomputed only after every instance matrix is set.
            outMesh.InstanceMatrix.NeedsUpdate = true;
            outMesh.InstanceColor.NeedsUpdate = true;
            outMesh.ComputeBoundingSphere();

            InstancedLineMesh(outMesh);
            _lstSelectableObjs.Add(outMesh);
        }

        /// <summary>
        /// Follows GenEquipment but applies no rotation and uses a flat material color. It collects
        /// every equipment's ports into one list, then builds a second instanced mesh with one box
        /// per port.
        /// </summary>
        private void GenPortEqp(List<PortEquipment> eqps)
        {
            var loader = new OBJLoader();
            var matLoader = new MTLLoader();
            var eqpGroupByShapeType = new Dictionary<ShapeType, List<PortEquipment>>();
            var dicObjMat = new Dictionary<ShapeType, (string objPath, string matPath)>();

            InstancedMesh outMesh = null;
            var geometry = new BoxGeometry(1, 1, 1, 1, 1, 1);
            Texture textureNormal = TextureLoader.Load(Application.StartupPath + "/asset/textures/Eqp1u.jpg");
            Texture textureDiffuse = TextureLoader.Load(Application.StartupPath + "/asset/textures/Eqp2u.jpg");

            // This is a flat-colored material; each instance's color still comes from setColorAt.
            MeshStandardMaterial eqpMaterial = new MeshStandardMaterial
            {
                Color = Color.Hex(0xcccccc),
                DisplacementScale = 0.8f,
                Metalness = 0.5f,
                Side = Constants.DoubleSide
            };

            string path = Application.StartupPath + "/asset/EQP.obj";
            var group1 = loader.Parse(path);
            var Geo = group1.Children.First().Geometry;
            outMesh = new InstancedMesh(Geo, eqpMaterial, eqps.Count);
            if (!_dicIdByInstanced.ContainsKey(outMesh.Id))
                _dicIdByInstanced.Add(outMesh.Id, new Dictionary<int, uint>());
            //GPU인스턴싱
            _dicInstancedMeshById.Add(outMesh.Id, outMesh);
            List<Port> ports = new List<Port>();
            for (int i = 0; i < eqps.Count; ++i)
            {
                var eqp = eqps[i];

                if (!_dicIdByInstanced[outMesh.Id].ContainsKey(i))
                    _dicIdByInstanced[outMesh.Id].Add(i, (uint)eqp.ID);

                var emObj = new Object3D();
                var pos = eqp.PosVec3;
                var size = new Vector3(1, 1, 1);
                Color meshColor;
                if (eqp.MeshColor.Name == "ffffff")
                    meshColor = Color.Hex(0xffffff);
                else
                {
                    var (r, g, b) = NormalizeRGB(eqp.MeshColor.R, eqp.MeshColor.G, eqp.MeshColor.B);
                    meshColor = new Color(r, g, b);
                }

                float depthExpansion = 1f;
                depthExpansion = (float)eqp.Depth / 100;

                var center = new Vector3((float)eqp.Width / 100, (float)eqp.Height / 100, (float)eqp.Depth / 100);

                // Unlike GenEquipment, no RotateX, RotateY or RotateZ is applied, so port
                // equipment stays axis-aligned.
                emObj.Position.Set((float)pos.X / 100, (float)pos.Y / 100, (float)pos.Z / 100 + (float)depthExpansion / 2);
                emObj.Scale.Set((float)eqp.Width / 14, (float)eqp.Height / 14, (float)eqp.Depth / 14);
                emObj.UpdateMatrix();

                outMesh.setMatrixAt(i, emObj.Matrix);
                outMesh.setColorAt(i, meshColor);
                if (!_dicinstancedMatrixById.ContainsKey(outMesh.Id))
                    _dicinstancedMatrixById.Add(outMesh.Id, new Dictionary<uint, Matrix4>());
                _dicinstancedMatrixById[outMesh.Id].Add((uint)eqp.ID, emObj.Matrix);
                _dicPropertyLabel.TryAdd((uint)eqp.ID, emObj.Position);

                _dicAniColorNode.Add((uint)eqp.ID, i);
                _dicInstancedMeshIdByInstancedMesh.Add((uint)eqp.ID, outMesh.Id);
                // Ports are appended in equipment order, so a port's instance index follows this
                // flattened order.
                ports.AddRange(eqp.Ports);
            }
            outMesh.Name = "PortEqp";
            AddScene(outMesh);
            outMesh.FrustumCulled = false;
            outMesh.InstanceMatrix.NeedsUpdate = true;
            outMesh.InstanceColor.NeedsUpdate = true;
            outMesh.ComputeBoundingSphere();

            InstancedLineMesh(outMesh);
            _lstSelectableObjs.Add(outMesh);

            BoxGeometry geometry2 = new BoxGeometry(1, 1, 1, 1, 1, 1);
            MeshStandardMaterial eqpMaterial2 = new MeshStandardMaterial
            {
                Color = Color.Hex(0xefefef),
                DisplacementScale = 0.8f,
                Metalness = 0.5f,
                Side = Constants.DoubleSide
            };

            InstancedMesh portMesh = null;
            // The instance count is the total number of ports; zero ports gives an empty mesh.
            portMesh = new InstancedMesh(geometry2, eqpMaterial2, ports.Count);
            if (!_dicIdByInstanced.ContainsKey(portMesh.Id))
                _dicIdByInstanced.Add(portMesh.Id, new Dictionary<int, uint>());
            //GPU인스턴싱
            _dicInstancedMeshById.Add(portMesh.Id, portMesh);
            for (int i = 0; i < ports.Count; ++i)
            {
                var eqp = ports[i];

                if (!_dicIdByInstanced[portMesh.Id].ContainsKey(i))
                    _dicIdByInstanced[portMesh.Id].Add(i, (uint)eqp.ID);

                var emObj = new Object3D();
                var pos = eqp.PosVec3;
                var size = new Vector3(1, 1, 1);
                Color meshColor;
                if (eqp.MeshColor.Name == "ffffff")
                    meshColor = Color.Hex(0xffffff);
                else
                {
                    var (r, g, b) = NormalizeRGB(eqp.MeshColor.R, eqp.MeshColor.G, eqp.MeshColor.B);
                    meshColor = new Color(r, g, b);
                }

                float depthExpansion = 1f;
                // Every port gets a fixed size of 10. A unit box scaled by 10 spans ±5, so raising
                // its center by 5 puts its bottom at Z/100; a port at (2000,0,0) sits centered at
                // (20,0,5).
                depthExpansion = 10;

                emObj.Position.Set((float)pos.X / 100, (float)pos.Y / 100, (float)pos.Z / 100 + (float)depthExpansion / 2);
                emObj.Scale.Set(depthExpansion, depthExpansion, depthExpansion);
                emObj.UpdateMatrix();

                portMesh.setMatrixAt(i, emObj.Matrix);
                portMesh.setColorAt(i, meshColor);
                if (!_dicinstancedMatrixById.ContainsKey(portMesh.Id))
                    _dicinstancedMatrixById.Add(portMesh.Id, new Dictionary<uint, Matrix4>());
                // Port IDs go into the object-to-mesh table shared with equipment IDs through Add,
                // so a collision throws. Ports are not registered in _dicAniColorNode or
                // _dicPropertyLabel.
                _dicinstancedMatrixById[portMesh.Id].Add((uint)eqp.ID, emObj.Matrix);
                _dicInstancedMeshIdByInstancedMesh.Add((uint)eqp.ID, portMesh.Id);
            }
            portMesh.Name = "Port";
            AddScene(portMesh);
            portMesh.FrustumCulled = false;
            portMesh.InstanceMatrix.NeedsUpdate = true;
            portMesh.InstanceColor.NeedsUpdate = true;
            portMesh.ComputeBoundingSphere();

            InstancedLineMesh(portMesh);
            _lstSelectableObjs.Add(portMesh);


        }
    }
}

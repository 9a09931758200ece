/*
 * Builds scene objects for person rail lines, stocker cranes and stocker rails from simulation
 * model data, dividing model coordinates by 100 to get scene units. Person lines become one
 * instanced mesh of stretched boxes, with each instance index mapped to its line ID and each
 * line's matrix recorded under the mesh ID. Each crane is a group cloned from two meshes of a
 * parsed OBJ file and is stored by ID in the animation-node dictionary. Each stocker rail is a
 * single colored box mesh that is only added to the scene, while person lines and cranes also join
 * the selectable-object list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalvatia.Model.Base;
using Simulation.Engine;
using THREE;
using Color = THREE.Color;
using MathHelper = OpenTK.Mathematics.MathHelper;

namespace Jalvatia.Simulation.UI
{
    public partial class Viewport
    {
        /// <summary>
        /// Builds one instanced mesh with a unit box per line, then stretches each box along Y to
        /// the line's length, turns it onto the line's direction and centres it on the line. The
        /// result replaces the _personLineInstMesh field.
        /// </summary>
        void GenPersonRailLine(List<PersonLine> lstLine)
        {
            var geometryBox = new BoxGeometry(1 , 1 , 0.5f);
            var materialBox = new MeshPhongMaterial { Opacity = 0.1f , Transparent = true };

            // The instance count equals the list size, so instance i always belongs to lstLine[i].
            _personLineInstMesh = new InstancedMesh(geometryBox , materialBox , lstLine.Count);

            // Records, per instanced mesh, which line ID each instance index holds.
            if (_dicIdByInstanced.ContainsKey(_personLineInstMesh.Id) == false)
            {
                _dicIdByInstanced.Add(_personLineInstMesh.Id , new Dictionary<int , uint>());
            }

            for (int i = 0 ; i < lstLine.Count ; i++)
            {
                PersonLine line = lstLine[i];

                if (_dicIdByInstanced[_personLineInstMesh.Id].ContainsKey(i) == false)
                {
#pragma warning disable CA1854 // ContainsKey와 indexer를 이중으로 조회하지 말고 TryGetValue를 사용하세요.
                    _dicIdByInstanced[_personLineInstMesh.Id].Add(i , line.ID);
#pragma warning restore CA1854 // ContainsKey와 indexer를 이중으로 조회하지 말고 TryGetValue를 사용하세요.
                }

                // Model coordinates divided by 100, so a point at X 2500 lands at scene X 25.
                var start = new Vector3((float)line.StartPoint.PosVec3.X / 100 , (float)line.StartPoint.PosVec3.Y / 100 , (float)line.StartPoint.PosVec3.Z / 100);
                var end = new Vector3((float)line.EndPoint.PosVec3.X / 100 , (float)line.EndPoint.PosVec3.Y / 100 , (float)line.EndPoint.PosVec3.Z / 100);
                var length = (end - start).Length();
                var centerPos = new Vector3().SubVectors(start , end).Normalize();
                // A direction pointing almost exactly along -X or -Y is flipped to start-to-end.
                // For start (0,0,0) and end (10,0,0), start minus end is (-1,0,0), so it becomes
                // (1,0,0).
                if (centerPos.X < 0 && Math.Abs(centerPos.X) > 0.99 || centerPos.Y < 0 && Math.Abs(centerPos.Y) > 0.99)
                {
                    centerPos = new Vector3().SubVectors(end , start).Normalize();
                }
                var axis = new Vector3(0 , 1 , 0);
                var radians = axis.AngleTo(centerPos);

                var m1 = new Object3D();
                var ttt = new Vector3(start.X + (end.X - start.X) / 2 , start.Y + (end.Y - start.Y) / 2 , start.Z + (end.Z - start.Z) / 2);
                // The box is 1 unit along Y, so a Y scale of the length makes it span the line
                // exactly.
                var s1 = new Vector3(1 , length , 1);
                var quaternion = new Quaternion();
                // Rotates the box's Y axis onto the line direction so the stretched side lies
                // along the line.
                quaternion.SetFromUnitVectors(axis , centerPos);
                m1.SetRotationFromQuaternion(quaternion);

                var color = new Color();
                if (line.MeshColor.Name == "ffffff")
                {
                    color = Color.Hex(0xffffff);
                }
                else
                {
                    var rgb = NormalizeRGB(line.MeshColor.R , line.MeshColor.G , line.MeshColor.B);
                    color = new Color(rgb.r , rgb.g , rgb.b);
                }
                m1.Position.Set(ttt.X , ttt.Y , ttt.Z);
                m1.Scale.Set(s1.X , s1.Y , s1.Z);

                // Composes position, rotation and scale into m1.Matrix, which becomes instance i's
                // transform.
                m1.UpdateMatrix();

                _personLineInstMesh.setMatrixAt(i , m1.Matrix);
                _personLineInstMesh.setColorAt(i , color);

                if (_dicinstancedMatrixById.ContainsKey(_personLineInstMesh.Id) == false)
                {
                    _dicinstancedMatrixById.Add(_personLineInstMesh.Id , new Dictionary<uint , Matrix4>());
                }
                // Dictionary.Add throws if two lines in the list share an ID.
                _dicinstancedMatrixById[_personLineInstMesh.Id].Add(line.ID , m1.Matrix);
            }
            _personLineInstMesh.Name = "PersonLine";
            _personLineInstMesh.FrustumCulled = false;
            // Marks the instance matrices as changed so the new transforms are uploaded.
            _personLineInstMesh.InstanceMatrix.NeedsUpdate = true;

            AddScene(_personLineInstMesh);
            _lstSelectableObjs.Add(_personLineInstMesh);
        }

        /// <summary>
        /// Parses the crane model from the startup folder on each call and gives one shared
        /// material to every mesh child before cloning per crane.
        /// </summary>
        void GenStockerCrane(List<StockerCrane> lstStockerCrane)
        {
            Group objFile = new OBJLoader().Parse(Application.StartupPath + "/asset/Crane.obj");
            Material craneMaterial = new MeshStandardMaterial()
            {
                Map = _dicTexture[TEXTURE_TYPE.CRANE] ,
                NormalMap = _dicTexture[TEXTURE_TYPE.CRANENOMAL] ,
                DisplacementScale = 0.8f ,
                Shininess = 1.0f ,
                Specular = Color.Hex(0xfffff) ,
                Metalness = 0.6f ,
                Roughness = 0.2f ,
            };
            ApplyEdgesOnlyToGroup(objFile);
            foreach (var ele in objFile.Children)
            {
                if (ele is Mesh mesh)
                {
                    mesh.Material = craneMaterial;
                }
            }
            // Relies on child order in the OBJ file: index 1 is the mast and index 0 the vertical
            // part.
            var MastMesh = objFile.Children[1] as Mesh; // mast index - 1
            var VerticalMesh = objFile.Children[0] as Mesh; // VerticalMesh - 0

            for (int k = 0 ; k < lstStockerCrane.Count ; k++)
            {
                StockerCrane stockerCrane = lstStockerCrane[k];

                Group group = new Group();
                // Clones per crane so each crane can be scaled and moved independently.
                Mesh verticalM = VerticalMesh.Clone() as Mesh;
                Mesh mastM = MastMesh.Clone() as Mesh;

                group.Add(mastM);
                group.Add(verticalM);

                // Rack height is the stocker's rack size height times the first rack's height, and
                // First() throws if the stocker has no racks.
                float rackheight = (float)(stockerCrane.ConnectedStocker.RackSizeHeight * stockerCrane.ConnectedStocker.LstRack.First().Height);
                var originSize = new Box3().SetFromObject(verticalM).GetSize();
                var scale = new Vector3(originSize.X , rackheight / originSize.Y , originSize.Z);
                // Y scale is rack height over mesh height, divided by 100. A rack height of 2000
                // over a mesh height of 10 gives 200, then 2.
                verticalM.Scale.Set(1.0f , (float)scale.Y / 100 , 1.0f);

                var nextPoint = stockerCrane.ConnectedStocker.Rail.StartPoint.PosVec3;
                // The normalized rail direction from start to end is stored on the crane model as
                // well as used for orientation below.
                var dirVec = stockerCrane.ConnectedStocker.Rail.EndPoint.PosVec3 - nextPoint;
                dirVec.Normalize();
                stockerCrane.Direction = dirVec;

                group.MatrixAutoUpdate = true;
                group.Position.X = (float)stockerCrane.PosVec3.X / 100;
                group.Position.Y = (float)stockerCrane.PosVec3.Y / 100;
                group.Position.Z = 0 / 100;
                // Model Z becomes the vertical mesh's local Y, which the following 90° X rotation
                // maps to scene Z.
                verticalM.Position.Y = (float)stockerCrane.PosVec3.Z / 100;

                group.Name = "StockerCrane";
                group.RotateX(MathHelper.PiOver2);

                if (stockerCrane.MeshColor.Name != "ffffff")
                {
                    var rgb = NormalizeRGB(stockerCrane.MeshColor.R , stockerCrane.MeshColor.G , stockerCrane.MeshColor.B);
                    foreach (Object3D obj in group.Children)
                    {
                        // Clones the material before tinting so the shared crane material stays
                        // unchanged for other cranes.
                        var craneMat = ((Mesh)obj).Materials.First().Clone();
                        craneMat.Color = new Color(rgb.r , rgb.g , rgb.b);
                        ((Mesh)obj).Materials[0] = craneMat;
                    }
                }

                // Rails with no Y component turn the crane a further 90° about its local Y axis.
                if (dirVec.Y == 0)
                {
                    group.RotateY(MathHelper.PiOver2);
                }

                group.Layer = stockerCrane.Layer;
                group.SimID = stockerCrane.ID;
                foreach (Object3D child in group.Children)
                {
                    child.SimID = stockerCrane.ID;
                }

                // TryAdd keeps the first group for a repeated ID, though the new group is still
                // added to the scene.
                _dicAniNode.TryAdd(stockerCrane.ID , group);
                AddScene(group);
                _lstSelectableObjs.Add(group);
            }
        }

        /// <summary>
        /// Builds a flat box of width 1 and thickness 0.1 whose length lies along Y, then rotates
        /// the geometry itself about Z onto the rail direction.
        /// </summary>
        void GenStockerRailLine(StockerRail line)
        {
            var start = new Vector3((float)line.StartPoint.PosVec3.X / 100 , (float)line.StartPoint.PosVec3.Y / 100 , (float)line.StartPoint.PosVec3.Z / 100);
            var end = new Vector3((float)line.EndPoint.PosVec3.X / 100 , (float)line.EndPoint.PosVec3.Y / 100 , (float)line.EndPoint.PosVec3.Z / 100);
            var width = 1;
            var height = (end - start).Length();
            var centerPos = new Vector3().SubVectors(start , end).Normalize();
            // This choice keeps the direction's X at or below zero, because AngleTo is unsigned
            // and a positive Z rotation turns +Y toward -X. For start (0,0) and end (10,0), the
            // direction is (-1,0,0) and the angle is π/2, which maps +Y onto it.
            if (end.X - start.X < 0)
            {
                centerPos = new Vector3().SubVectors(end , start).Normalize();
            }
            var axis = new Vector3(0 , 1 , 0);
            var radians = axis.AngleTo(centerPos);
            var geometry = new BoxGeometry(width , height , 0.1f);
            geometry.RotateZ(radians);
            var material = new MeshLambertMaterial();
            var railMesh = new Mesh(geometry , material);
            var color = new Color();
            // A stocker colored white gets a red rail instead.
            if (line.ConnectedStocker.MeshColor.Name == "ffffff")
            {
                color = Color.Hex(0xff0000);
            }
            else
            {
                var rgb = NormalizeRGB(line.ConnectedStocker.MeshColor.R , line.ConnectedStocker.MeshColor.G , line.ConnectedStocker.MeshColor.B);
                color = new Color(rgb.r , rgb.g , rgb.b);
            }

            railMesh.FrustumCulled = false;
            railMesh.Name = "StockerRail";
            railMesh.SimID = line.ID;
            railMesh.Layer = line.Layer;
            material.Color = color;
            // The geometry is already rotated, so the mesh only needs moving to the rail's
            // midpoint.
            railMesh.Position.X = (float)start.X + (end.X - start.X) / 2;
            railMesh.Position.Y = (float)start.Y + (end.Y - start.Y) / 2;
            railMesh.Position.Z = (float)start.Z + (end.Z - start.Z) / 2;

            AddScene(railMesh);
        }
    }
}

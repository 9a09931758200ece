/*
 * Builds the 3D rail layout of the simulation viewport from model lists: AGV rail lines with arrow
 * cones, shuttle rail lines, and OHT rail points, stations and lines. Each method turns its list
 * into InstancedMesh objects, divides model coordinates by 100 into scene units, and places each
 * instance at its point or at the midpoint of its segment. Each instance takes its colour from the
 * model's MeshColor, except that the name "ffffff" selects a per-kind default. Every method fills
 * two lookups kept on the Viewport: _dicIdByInstanced maps mesh Id and instance index to model ID,
 * and _dicinstancedMatrixById maps mesh Id and model ID to that instance's matrix. Meshes reach
 * the scene through AddScene, and the line meshes of the three rail kinds are also put into
 * _lstSelectableObjs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalvatia.Model.Base;
using Jalvatia.Geometry;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraCharts;
using DevExpress.XtraTab;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using Jalvatia.UI.Simulation.Base;
using System.Drawing;
using THREE.OpenGL;
using WinForms = System.Windows.Forms;

using THREE;
using THREE.WinForms;
using DevExpress.XtraMap;
using DevExpress.Map.Native;
using Simulation.Engine;
using DevExpress.XtraMap.Native;
using Color = THREE.Color;
using Quaternion = THREE.Quaternion;
using DevExpress.XtraGrid.Views.WinExplorer;
using Jalvatia.Model.Common;
using Jalvatia.Model.MOM;
using Jalvatia.Common;
using Jalvatia.Model;
using Simulation.Model;
using System.Windows.Forms;

namespace Jalvatia.Simulation.UI
{
    public partial class Viewport
    {
        /// <summary>
        /// Draws AGV rails as three meshes: one box per line, one flattened arrow cone per line,
        /// and, for two-way lines only, a reversed cone in a separate mesh. The meshes held in the
        /// three fields from an earlier call are removed from the scene first, so calling this
        /// again replaces the AGV rails instead of stacking them. Only the line box mesh goes into
        /// _lstSelectableObjs; the cones are drawn but not added there.
        /// </summary>
        private void GenAgvRailLine(List<AgvRailLine> lstLine)
        {
            // 공통
            BoxGeometry lineGeometry = new BoxGeometry(3, 1, 0.1f, 1, 1, 1);
            var agvLineColor = Color.Hex(0xc0c0c0);
            // acvTwoWayConeColor is applied to every cone, both the forward cones of all lines and
            // the reversed cones of two-way lines.
            var acvTwoWayConeColor = new Color(0xff9999);
            var lineMaterial = new MeshPhongMaterial()
            {
                Specular = Color.Hex(0xffffff),
                Shininess = 60,
            };
            // The cone geometry and material are shared by the forward-cone mesh and the two-way
            // mesh.
            var coneGeometry = new ConeGeometry(1.25f, 2.5f, 64);
            var lineCylinderMaterial = new MeshStandardMaterial()
            {
                Metalness = 0.5f,
                Roughness = 0.3f,
                Transparent = true,
            };


            if (_agvLineInstMesh != null)
            {
                this.RemoveScene(_agvLineInstMesh);
                _agvLineInstMesh = null;
            }
            if (_agvConeInstMesh != null)
            {
                this.RemoveScene(_agvConeInstMesh);
                _agvConeInstMesh = null;
            }
            if (_agvTwoWayConeInstMesh != null)
            {
                this.RemoveScene(_agvTwoWayConeInstMesh);
                _agvTwoWayConeInstMesh = null;
            }

            // 양방향 화살표 모형
            if (lstLine.Find(x => x.IsTwoWay) != null)
            {
                // The two-way mesh is sized to exactly the number of two-way lines; when there are
                // none the field stays null, and the null check before AddScene skips it.
                _agvTwoWayConeInstMesh = new InstancedMesh(coneGeometry, lineCylinderMaterial, lstLine.FindAll(x => x.IsTwoWay).Count);
                _agvTwoWayConeInstMesh.setColorAt(0, new Color());
                if (!_dicIdByInstanced.ContainsKey(_agvTwoWayConeInstMesh.Id))
                {
                    _dicIdByInstanced.Add(_agvTwoWayConeInstMesh.Id, new Dictionary<int, uint>());
                }
            }
            // Writing a colour at index 0 before the loop gives each mesh its per-instance colour
            // buffer before any instance is filled, which InstanceColor.NeedsUpdate relies on at
            // the end; the loop later overwrites index 0 with the real colour.
            _agvConeInstMesh = new InstancedMesh(coneGeometry, lineCylinderMaterial, lstLine.Count);
            _agvConeInstMesh.setColorAt(0, new Color());
            _agvLineInstMesh = new InstancedMesh(lineGeometry, lineMaterial, lstLine.Count);
            _agvLineInstMesh.setColorAt(0, new Color());

            if (!_dicIdByInstanced.ContainsKey(_agvLineInstMesh.Id))
            {
                _dicIdByInstanced.Add(_agvLineInstMesh.Id, new Dictionary<int, uint>());
            }
            if (!_dicIdByInstanced.ContainsKey(_agvConeInstMesh.Id))
            {
                _dicIdByInstanced.Add(_agvConeInstMesh.Id, new Dictionary<int, uint>());
            }

            var positions = new float[lstLine.Count * 3];
            // twoWayIndex counts only two-way lines, so the two-way mesh is packed: the k-th
            // two-way line in list order becomes instance k, while the cone and line meshes use
            // the list index i.
            var twoWayIndex = 0;
            for (var i = 0; i < lstLine.Count; i++)
            {
                var line = lstLine[i];

                // obj dictionary
                if (!_dicIdByInstanced[_agvLineInstMesh.Id].ContainsKey(i))
                {
                    _dicIdByInstanced[_agvLineInstMesh.Id].Add(i, line.ID);
                }
                if (!_dicIdByInstanced[_agvConeInstMesh.Id].ContainsKey(i))
                {
                    _dicIdByInstanced[_agvConeInstMesh.Id].Add(i, line.ID);
                }

                // Dividing by 100 converts model coordinates to scene units, e.g. a model point at
                // (1000, 0, 0) lands at (10, 0, 0).
                Vector3 start = new Vector3((float)line.StartPoint.PosVec3.X / 100f, (float)line.StartPoint.PosVec3.Y / 100f, (float)line.StartPoint.PosVec3.Z / 100f);
                Vector3 end = new Vector3((float)line.EndPoint.PosVec3.X / 100f, (float)line.EndPoint.PosVec3.Y / 100f, (float)line.EndPoint.PosVec3.Z / 100f);
                float coneHeight = (end - start).Length();
                Vector3 directionVector = new Vector3().SubVectors(end, start).Normalize();
                Vector3 standardVector = new Vector3(0, 1, 0);
                var angle = standardVector.AngleTo(directionVector);
                Object3D lineobj = new Object3D(); // 라인
                Object3D coneObj = new Object3D(); // 화살표
                // Worked case: start (0,0,0) and end (10,0,0) give length 10, midpoint (5,0,0) and
                // direction (1,0,0); the quaternion turns the box's Y axis onto +X and the Y scale
                // of 10 makes it span 0 to 10.
                Vector3 new_position = new Vector3(start.X + (end.X - start.X) / 2f, start.Y + (end.Y - start.Y) / 2f, start.Z + (end.Z - start.Z) / 2f);
                Vector3 new_scale = new Vector3(1, coneHeight, 1);
                Color color = new Color();
                // A model colour named "ffffff" is replaced by the silver-grey agvLineColor; any
                // other colour has its R, G and B passed through NormalizeRGB.
                if (line.MeshColor.Name == "ffffff")
                {
                    color = agvLineColor;
                }
                else
                {
                    var rgb = NormalizeRGB(line.MeshColor.R, line.MeshColor.G, line.MeshColor.B);
                    color = new Color(rgb.Item1, rgb.Item2, rgb.Item3);
                }
                var quaternion = new Quaternion();
                // SetFromUnitVectors turns local +Y onto directionVector; both inputs must be unit
                // length, which is why the direction was normalised above.
                quaternion.SetFromUnitVectors(standardVector, directionVector);
                lineobj.SetRotationFromQuaternion(quaternion);
                lineobj.Position.Set(new_position.X, new_position.Y, new_position.Z);
                lineobj.Scale.Set(new_scale.X, new_scale.Y, new_scale.Z);
                lineobj.UpdateMatrix();
                // AGV Cone             
                Vector3 conePosition = new Vector3(start.X + (end.X - start.X) / 2f, start.Y + (end.Y - start.Y) / 2f, start.Z + (end.Z - start.Z) / 2f);
                coneObj = new Object3D();
                // The Z scale of 0.01 flattens the cone into a thin arrow lying over the line; it
                // sits at the midpoint, 0.3 above the line in Z, and after the rotation its tip
                // (the +Y end of a cone geometry) points from start toward end.
                coneObj.Scale.Set(1, 1, 0.01f);
                coneObj.Position.Set(conePosition.X, conePosition.Y, conePosition.Z + 0.3f);
                if (lstLine[i].IsTwoWay)
                {
                    // For a two-way line the forward cone moves 3 units toward end and a second
                    // cone 3 units toward start, both at Z + 0.25; in the worked case above they
                    // sit at (8,0,0.25) and (2,0,0.25).
                    var offset = directionVector * 3f;
                    coneObj.Position.Set(conePosition.X + offset.X, conePosition.Y + offset.Y, conePosition.Z + 0.25f);
                    Object3D twoWayConeObj = new Object3D();
                    // The -1 Y scale mirrors the second cone, so with the same rotation its tip
                    // points back toward start.
                    twoWayConeObj.Scale.Set(1, -1, 0.01f);
                    twoWayConeObj.SetRotationFromQuaternion(quaternion);
                    twoWayConeObj.Position.Set(conePosition.X - offset.X, conePosition.Y - offset.Y, conePosition.Z + 0.25f);
                    twoWayConeObj.UpdateMatrix();
                    _agvTwoWayConeInstMesh.setMatrixAt(twoWayIndex, twoWayConeObj.Matrix);
                    _agvTwoWayConeInstMesh.setColorAt(twoWayIndex, acvTwoWayConeColor);

                    if (!_dicIdByInstanced[_agvTwoWayConeInstMesh.Id].ContainsKey(twoWayIndex))
                    {
                        _dicIdByInstanced[_agvTwoWayConeInstMesh.Id].Add(twoWayIndex, line.ID);
                    }
                    if (!_dicinstancedMatrixById.ContainsKey(_agvTwoWayConeInstMesh.Id))
                    {
                        _dicinstancedMatrixById.Add(_agvTwoWayConeInstMesh.Id, new Dictionary<uint, Matrix4>());
                    }
                    // Dictionary.Add throws on a repeated key, so each line ID must be unique
                    // within lstLine; the same holds for the cone and line tables below.
                    _dicinstancedMatrixById[_agvTwoWayConeInstMesh.Id].Add(line.ID, twoWayConeObj.Matrix);
                    twoWayIndex++;
                }
                coneObj.SetRotationFromQuaternion(quaternion);
                coneObj.UpdateMatrix();
                _agvConeInstMesh.setMatrixAt(i, coneObj.Matrix);
                _agvConeInstMesh.setColorAt(i, acvTwoWayConeColor);

                // 라인
                {
                    _agvLineInstMesh.setMatrixAt(i, lineobj.Matrix);
                    _agvLineInstMesh.setColorAt(i, color);

                    if (!_dicinstancedMatrixById.ContainsKey(_agvConeInstMesh.Id))
                    {
                        _dicinstancedMatrixById.Add(_agvConeInstMesh.Id, new Dictionary<uint, Matrix4>());
                    }
                    _dicinstancedMatrixById[_agvConeInstMesh.Id].Add(line.ID, coneObj.Matrix);
                    if (!_dicinstancedMatrixById.ContainsKey(_agvLineInstMesh.Id))
                    {
                        _dicinstancedMatrixById.Add(_agvLineInstMesh.Id, new Dictionary<uint, Matrix4>());
                    }
                    _dicinstancedMatrixById[_agvLineInstMesh.Id].Add(line.ID, lineobj.Matrix);
                }
            }
            // All three AGV meshes share the name "AgvRailLine". The NeedsUpdate flags mark the
            // matrix and colour buffers written in the loop for upload.
            _agvLineInstMesh.Name = "AgvRailLine";
            _agvLineInstMesh.FrustumCulled = false;
            _agvLineInstMesh.InstanceMatrix.NeedsUpdate = true;
            _agvLineInstMesh.InstanceColor.NeedsUpdate = true;
            this.AddScene(_agvLineInstMesh);

            _agvConeInstMesh.Name = "AgvRailLine";
            _agvConeInstMesh.FrustumCulled = false;
            _agvConeInstMesh.InstanceMatrix.NeedsUpdate = true;
            _agvConeInstMesh.InstanceColor.NeedsUpdate = true;
            this.AddScene(_agvConeInstMesh);
            if (_agvTwoWayConeInstMesh != null)
            {
                _agvTwoWayConeInstMesh.Name = "AgvRailLine";
                _agvTwoWayConeInstMesh.FrustumCulled = false;
                _agvTwoWayConeInstMesh.InstanceMatrix.NeedsUpdate = true;
                _agvTwoWayConeInstMesh.InstanceColor.NeedsUpdate = true;
                this.AddScene(_agvTwoWayConeInstMesh);
            }
            _lstSelectableObjs.Add(_agvLineInstMesh);
        }

        /// <summary>
        /// Draws all shuttle rail lines as one mesh of boxes 5 wide. No earlier shuttle mesh is
        /// removed and no field keeps this one, so every call adds another mesh to the scene and
        /// another entry to _lstSelectableObjs.
        /// </summary>
        private void GenShuttleRailLine(List<ShuttleRailLine> lstLine)
        {
            {
                /* 셔틀 레일 라인을 InstancedMesh를 처리함. */
                var geometry = new BoxGeometry(5, 1, 0.1f, 1, 1, 1);
                var material = new MeshPhongMaterial();
                var instMesh = new InstancedMesh(geometry, material, lstLine.Count);
                instMesh.setColorAt(0, new Color());

                // obj dictionary
                if (!_dicIdByInstanced.ContainsKey(instMesh.Id))
                {
                    _dicIdByInstanced.Add(instMesh.Id, new Dictionary<int, uint>());
                }

                var positions = new float[lstLine.Count * 3];
                for (var i = 0; i < lstLine.Count; i++)
                {
                    var line = lstLine[i];

                    // obj dictionary
                    if (!_dicIdByInstanced[instMesh.Id].ContainsKey(i))
                    {
                        _dicIdByInstanced[instMesh.Id].Add(i, line.ID);
                    }

                    Vector3 start = new Vector3((float)line.StartPoint.PosVec3.X / 100f, (float)line.StartPoint.PosVec3.Y / 100f, (float)line.StartPoint.PosVec3.Z / 100f);
                    Vector3 end = new Vector3((float)line.EndPoint.PosVec3.X / 100f, (float)line.EndPoint.PosVec3.Y / 100f, (float)line.EndPoint.PosVec3.Z / 100f);
                    var length = (end - start).Length();
                    // AngleTo returns an unsigned angle, and RotateZ by a positive angle turns +Y
                    // toward -X. Picking start-end, or end-start when end.X < start.X, always
                    // gives a direction with X ≤ 0, so the counterclockwise turn lands the box's Y
                    // axis on the segment. Example: start (0,0), end (10,0) give direction
                    // (-1,0,0) and angle π/2, and RotateZ(π/2) maps +Y to -X.
                    Vector3 directionVector = new Vector3().SubVectors(start, end).Normalize();
                    if (end.X - start.X < 0)
                    {
                        directionVector = new Vector3().SubVectors(end, start).Normalize();
                    }
                    Vector3 standardVector = new Vector3(0, 1, 0);
                    var angle = standardVector.AngleTo(directionVector);
                    var obj = new Object3D();
                    Vector3 new_position = new Vector3(start.X + (end.X - start.X) / 2f, start.Y + (end.Y - start.Y) / 2f, start.Z + (end.Z - start.Z) / 2f);
                    Vector3 new_scale = new Vector3(1, length, 1);
                    Color color = new Color();
                    // A model colour named "ffffff" becomes medium aquamarine; other colours go
                    // through NormalizeRGB.
                    if (line.MeshColor.Name == "ffffff")
                    {
                        NormalizeRGB(238, 215, 121);
                        color = Color.ColorName(ColorKeywords.mediumaquamarine);
                    }
                    else
                    {
                        var rgb = NormalizeRGB(line.MeshColor.R, line.MeshColor.G, line.MeshColor.B);
                        color = new Color(rgb.Item1, rgb.Item2, rgb.Item3);
                    }

                    obj.Position.Set(new_position.X, new_position.Y, new_position.Z);
                    obj.Scale.Set(new_scale.X, new_scale.Y, new_scale.Z);
                    // The only rotation is about Z, so every box lies in the XY plane; a
                    // difference in Z between start and end changes the length and midpoint but
                    // not the orientation.
                    obj.RotateZ(angle);
                    obj.UpdateMatrix();
                    instMesh.setMatrixAt(i, obj.Matrix);
                    instMesh.setColorAt(i, color);

                    if (!_dicinstancedMatrixById.ContainsKey(instMesh.Id))
                    {
                        _dicinstancedMatrixById.Add(instMesh.Id, new Dictionary<uint, Matrix4>());
                    }
                    _dicinstancedMatrixById[instMesh.Id].Add(line.ID, obj.Matrix);
                }
                instMesh.Name = "ShuttleRailLine";
                instMesh.FrustumCulled = false;
                instMesh.InstanceMatrix.NeedsUpdate = true;
                instMesh.InstanceColor.NeedsUpdate = true;
                this.AddScene(instMesh);
                _lstSelectableObjs.Add(instMesh);
            }
        }

        /// <summary>
        /// Draws each OHT rail point as a cylinder of radius 1 and height 1, scaled by 2 to radius
        /// 2 and height 2. Unlike the rail lines, this mesh is not stored in a field or added to
        /// _lstSelectableObjs, and only the instance matrices are flagged for update.
        /// </summary>
        private void GenOhtRailPoint(List<OhtRailPoint> lst)
        {
            var geometry = new CylinderGeometry(1, 1, 1);
            var material = new MeshLambertMaterial()
            {
                Color = Color.Hex(0x7777ff),
                Opacity = 0.5f,
                Transparent = false
            };
            var instMesh = new InstancedMesh(geometry, material, lst.Count);
            if (!_dicIdByInstanced.ContainsKey(instMesh.Id))
            {
                _dicIdByInstanced.Add(instMesh.Id, new Dictionary<int, uint>());
            }
            for (var i = 0; i < lst.Count; i++)
            {
                var point = lst[i];
                var obj = new Object3D();
                PVector3 pos = point.PosVec3;
                var scale = new Vector3(2, 2, 2);
                Color color = new Color();
                // A model colour named "ffffff" uses the same 0x7777ff as the material colour;
                // other colours go through NormalizeRGB.
                if (point.MeshColor.Name == "ffffff")
                {
                    color = Color.Hex(0x7777ff);
                }
                else
                {
                    var rgb = NormalizeRGB(point.MeshColor.R, point.MeshColor.G, point.MeshColor.B);
                    color = new Color(rgb.Item1, rgb.Item2, rgb.Item3);
                }
                obj.Position.Set((float)pos.X / 100f, (float)pos.Y / 100f, (float)pos.Z / 100f);
                obj.Scale.Set(scale.X, scale.Y, scale.Z);
                // A cylinder's axis is its local Y; rotating by π/2 about X turns that axis to +Z,
                // so each point is an upright puck on the XY plane.
                obj.RotateX(((float)Math.PI / 2));
                obj.UpdateMatrix();
                instMesh.setMatrixAt(i, obj.Matrix);
                instMesh.setColorAt(i, color);
                if (!_dicIdByInstanced[instMesh.Id].ContainsKey(i))
                {
                    _dicIdByInstanced[instMesh.Id].Add(i, point.ID);
                }
                if (!_dicinstancedMatrixById.ContainsKey(instMesh.Id))
                {
                    _dicinstancedMatrixById.Add(instMesh.Id, new Dictionary<uint, Matrix4>());
                }
                // Add throws on a repeated key, so point IDs must be unique within the list.
                _dicinstancedMatrixById[instMesh.Id].Add(point.ID, obj.Matrix);
            }
            instMesh.Name = "OhtRailPoint";
            instMesh.FrustumCulled = false;
            instMesh.InstanceMatrix.NeedsUpdate = true;
            this.AddScene(instMesh);
        }
        /// <summary>
        /// Draws OHT rail stations with the same cylinder shape, size and upright rotation as the
        /// rail points, under the name "OhtRailLineStation"; like the points, this mesh is not made
        /// selectable.
        /// </summary>
        private void GenOhtRailStation(List<OhtRailLineStation> lst)
        {
            var geometry = new CylinderGeometry(1, 1, 1);
            var material = new MeshPhongMaterial()
            {
                Opacity = 0.5f,
                Transparent = false
            };
            var instMesh = new InstancedMesh(geometry, material, lst.Count);
            if (!_dicIdByInstanced.ContainsKey(instMesh.Id))
            {
                _dicIdByInstanced.Add(instMesh.Id, new Dictionary<int, uint>());
            }
            for (var i = 0; i < lst.Count; i++)
            {
                var point = lst[i];
                var obj = new Object3D();
                PVector3 pos = point.PosVec3;
                var scale = new Vector3(2, 2, 2);
                if (!_dicIdByInstanced[instMesh.Id].ContainsKey(i))
                {
                    _dicIdByInstanced[instMesh.Id].Add(i, point.ID);
                }
                Color color = new Color();
                // A model colour named "ffffff" becomes 0x0777ff here, the station default; other
                // colours go through NormalizeRGB.
                if (point.MeshColor.Name == "ffffff")
                {
                    color = Color.Hex(0x0777ff);
                }
                else
                {
                    var rgb = NormalizeRGB(point.MeshColor.R, point.MeshColor.G, point.MeshColor.B);
                    color = new Color(rgb.Item1, rgb.Item2, rgb.Item3);
                }
                obj.Position.Set((float)pos.X / 100f, (float)pos.Y / 100f, (float)pos.Z / 100f);
                obj.Scale.Set(scale.X, scale.Y, scale.Z);
                obj.RotateX(((float)Math.PI / 2));
                obj.UpdateMatrix();
                instMesh.setMatrixAt(i, obj.Matrix);
                instMesh.setColorAt(i, color);
                if (!_dicinstancedMatrixById.ContainsKey(instMesh.Id))
                {
                    _dicinstancedMatrixById.Add(instMesh.Id, new Dictionary<uint, Matrix4>());
                }
                _dicinstancedMatrixById[instMesh.Id].Add(point.ID, obj.Matrix);
            }
            instMesh.Name = "OhtRailLineStation";
            instMesh.FrustumCulled = false;
            instMesh.InstanceMatrix.NeedsUpdate = true;
            this.AddScene(instMesh);
        }
        /// <summary>
        /// Draws all OHT rail lines as one mesh of boxes 1 wide and 0.5 deep, each stretched along
        /// Y to its segment length. The mesh is kept in _ohtLineInstMesh and made selectable; an
        /// earlier mesh in that field is not removed from the scene before it is overwritten.
        /// </summary>
        private void GenOhtRailLine(List<OhtRailLine> lstLine)
        {
            var geometry = new BoxGeometry(1, 1, 0.5f, 1, 1, 1);
            var material = new MeshPhongMaterial()
            {
                Color = new Color(0.8f, 0.8f, 0.9f),
                Shininess = 2,
                Specular = new Color().SetHex(0xcccccc),
            };
            _ohtLineInstMesh = new InstancedMesh(geometry, material, lstLine.Count);
            if (!_dicIdByInstanced.ContainsKey(_ohtLineInstMesh.Id))
            {
                _dicIdByInstanced.Add(_ohtLineInstMesh.Id, new Dictionary<int, uint>());
            }
            for (var i = 0; i < lstLine.Count; i++)
            {
                var line = lstLine[i];
                if (!_dicIdByInstanced[_ohtLineInstMesh.Id].ContainsKey(i))
                {
                    _dicIdByInstanced[_ohtLineInstMesh.Id].Add(i, line.ID);
                }
                Vector3 start = new Vector3((float)line.StartPoint.PosVec3.X / 100f, (float)line.StartPoint.PosVec3.Y / 100f, (float)line.StartPoint.PosVec3.Z / 100f);
                Vector3 end = new Vector3((float)line.EndPoint.PosVec3.X / 100f, (float)line.EndPoint.PosVec3.Y / 100f, (float)line.EndPoint.PosVec3.Z / 100f);
                var length = (end - start).Length();
                Vector3 directionVector = new Vector3().SubVectors(start, end).Normalize();
                // A direction pointing almost exactly along -X or -Y (component below -0.99) is
                // flipped to end-start. Example: start (0,0,0), end (0,5,0) give (0,-1,0), which
                // becomes (0,1,0). The box is symmetric about its centre, so either sign covers
                // the same span from start to end.
                if (directionVector.X < 0 && Math.Abs(directionVector.X) > 0.99 || directionVector.Y < 0 && Math.Abs(directionVector.Y) > 0.99)
                {
                    directionVector = new Vector3().SubVectors(end, start).Normalize();
                }
                Vector3 standardVector = new Vector3(0, 1, 0);
                var angle = standardVector.AngleTo(directionVector);
                var obj = new Object3D();
                Vector3 new_position = new Vector3(start.X + (end.X - start.X) / 2f, start.Y + (end.Y - start.Y) / 2f, start.Z + (end.Z - start.Z) / 2f);
                Vector3 new_scale = new Vector3(1, length, 1);
                var quaternion = new Quaternion();
                // The quaternion turns local +Y onto the chosen direction, so unlike the shuttle
                // rails these boxes follow slopes in Z as well.
                quaternion.SetFromUnitVectors(standardVector, directionVector);
                obj.SetRotationFromQuaternion(quaternion);
                Color color = new Color();
                // A model colour named "ffffff" becomes 0x00fff0; other colours go through
                // NormalizeRGB.
                if (line.MeshColor.Name == "ffffff")
                {
                    color = Color.Hex(0x00fff0);
                }
                else
                {
                    var rgb = NormalizeRGB(line.MeshColor.R, line.MeshColor.G, line.MeshColor.B);
                    color = new Color(rgb.Item1, rgb.Item2, rgb.Item3);
                }
                obj.Position.Set(new_position.X, new_position.Y, new_position.Z);
                obj.Scale.Set(new_scale.X, new_scale.Y, new_scale.Z);
                obj.UpdateMatrix();
                _ohtLineInstMesh.setMatrixAt(i, obj.Matrix);
                _ohtLineInstMesh.setColorAt(i, color);
                if (!_dicinstancedMatrixById.ContainsKey(_ohtLineInstMesh.Id))
                {
                    _dicinstancedMatrixById.Add(_ohtLineInstMesh.Id, new Dictionary<uint, Matrix4>());
                }
                // Add throws on a repeated key, so line IDs must be unique within lstLine.
                _dicinstancedMatrixById[_ohtLineInstMesh.Id].Add(line.ID, obj.Matrix);
            }
            _ohtLineInstMesh.Name = "OhtRailLine";
            _ohtLineInstMesh.FrustumCulled = false;
            _ohtLineInstMesh.InstanceMatrix.NeedsUpdate = true;
            this.AddScene(_ohtLineInstMesh);
            _lstSelectableObjs.Add(_ohtLineInstMesh);
        } 
    }
}

/*
 * Builds a standalone 3D scene of AGV rail lines, points and stations, then colours each line by a
 * traffic count accumulated per line ID. The constructor creates one grey box per line, keyed by
 * line ID, and a cylinder per point or station, then aims the camera at the lines' bounding box.
 * Callers reset counts with InitCount and add amounts with AddLineCount. They may read GetMaxCount
 * to build colour ranges, then call ApplyColor and Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Model.Base;
using OpenTK.WinForms;
using THREE;
using Color = THREE.Color;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Simulation.UI
{
    /// <summary>
    /// Throughput 화면의 3D 뷰 : AGV 레일(라인)마다 통과량을 세고, 범위별 색으로 칠함
    /// </summary>
    public class ThroughputVP
    {
        private GLControl _glControl;
        private GLRenderer _renderer = new GLRenderer();
        private Scene _scene = new Scene();
        private Camera _camera;
        private TrackballControls _controls;
        /// <summary>
        /// Line ID to its mesh, filled once in the constructor. ApplyColor walks this map, so a
        /// line that was never counted is still recoloured, either grey or by a range that contains
        /// zero.
        /// </summary>
        private Dictionary<uint, Mesh> _dicLineMesh = new Dictionary<uint, Mesh>();
        /// <summary>
        /// Accumulated count per line ID; a line absent here counts as zero.
        /// </summary>
        private Dictionary<uint, int> _dicLineCount = new Dictionary<uint, int>();

        public ThroughputVP(List<AgvRailLine> lines, List<AgvRailPoint> points, List<AgvRailLineStation> stations, GLControl glControl)
        {
            _glControl = glControl;
            _camera = new Camera(45, glControl.AspectRatio, 0.1f, 100000);
            _controls = new TrackballControls(_camera);

            var box = new Box3();
            foreach (var line in lines)
            {
                // Model positions are divided by 100 to get scene positions, e.g. X = 2500 lands
                // at 25.
                var start = new Vector3((float)line.StartPoint.PosVec3.X / 100, (float)line.StartPoint.PosVec3.Y / 100, (float)line.StartPoint.PosVec3.Z / 100);
                var end = new Vector3((float)line.EndPoint.PosVec3.X / 100, (float)line.EndPoint.PosVec3.Y / 100, (float)line.EndPoint.PosVec3.Z / 100);
                var mesh = new Mesh(new BoxGeometry(1, 1, 0.1f), new MeshBasicMaterial() { Color = Color.Hex(0xc0c0c0) });
                // A unit box is centred on the segment midpoint, stretched along local Y to the
                // segment length, and rotated so local Y points from start to end.
                mesh.Position.Copy(start.Clone().Add(end).MultiplyScalar(0.5f));
                // The 0.01 floor keeps a zero-length line from getting a zero scale.
                mesh.Scale.Set(1, Math.Max(0.01f, start.DistanceTo(end)), 1);
                mesh.Quaternion.SetFromUnitVectors(new Vector3(0, 1, 0), end.Clone().Sub(start).Normalize());
                mesh.SimID = line.ID;
                _scene.Add(mesh);
                _dicLineMesh[line.ID] = mesh;
                box.ExpandByPoint(start);
                box.ExpandByPoint(end);
            }
            // Cast<Station> throws InvalidCastException for any point that is not a Station, so
            // every point must be one.
            foreach (var station in points.Cast<Station>().Concat(stations))
            {
                var mesh = new Mesh(new CylinderGeometry(1, 1, 0.2f), new MeshBasicMaterial() { Color = Color.Hex(0x606060) });
                mesh.Position.Set((float)station.PosVec3.X / 100, (float)station.PosVec3.Y / 100, (float)station.PosVec3.Z / 100);
                _scene.Add(mesh);
            }

            // With no lines the box stays empty, so the camera keeps its default position.
            if (lines.Count > 0)
            {
                var center = box.GetCenter(new Vector3());
                var size = box.GetSize();
                // The camera sits on +Z above the centre, backed off by the larger of the X and Y
                // extents plus 10. For lines spanning 40 by 20 it is 50 above the centre.
                _camera.Position.Set(center.X, center.Y, center.Z + Math.Max(size.X, size.Y) + 10);
                _controls.target.Copy(center);
                _controls.Update();
            }
        }

        public void Render()
        {
            _renderer.Render(_scene, _camera);
        }

        public void InitCount()
        {
            _dicLineCount.Clear();
        }

        public void AddLineCount(uint lineID, int amount)
        {
            // TryGetValue leaves count at 0 for a new line, so the first add stores the amount
            // itself; adding 3 then 2 gives 5.
            _dicLineCount.TryGetValue(lineID, out int count);
            _dicLineCount[lineID] = count + amount;
        }

        public int GetMaxCount()
        {
            // Max throws on an empty sequence, so an empty dictionary returns 0 instead.
            return _dicLineCount.Count == 0 ? 0 : _dicLineCount.Values.Max();
        }

        /// <summary>
        /// 통과량이 (min, max) 범위에 드는 라인을 그 범위의 색으로
        /// </summary>
        public void ApplyColor(List<Tuple<int, int, System.Drawing.Color>> ranges)
        {
            foreach (var item in _dicLineMesh)
            {
                _dicLineCount.TryGetValue(item.Key, out int count);
                // The first range whose inclusive bounds hold the count wins, so overlaps resolve
                // by list order. A count of 10 with (0,10) and (10,20) takes the first range. A
                // count outside every range falls back to grey.
                var range = ranges.FirstOrDefault(x => x.Item1 <= count && count <= x.Item2);
                // System.Drawing components 0–255 are scaled to 0–1 for THREE.Color.
                item.Value.Material.Color = range == null ? Color.Hex(0xc0c0c0) : new Color(range.Item3.R / 255f, range.Item3.G / 255f, range.Item3.B / 255f);
            }
        }
    }
}

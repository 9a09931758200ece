/*
 * Box selection for the 3D view. select projects each visible instance's position with the current
 * camera and keeps those whose screen point lies in the rectangle between startPoint and endPoint,
 * limited to nodes on the given floor. Results are SelectObject pairs of instanced mesh and
 * instance index, kept in collection, which the viewport also adds to directly.
 */
using System;
using System.Collections.Generic;
using THREE;

namespace Jalvatia.Designer
{
    /// <summary>
    /// 선택된 인스턴스 하나 (InstancedMesh 와 인스턴스 번호)
    /// </summary>
    public class SelectObject
    {
        public Object3D object3D;
        public int Index;

        public SelectObject(Object3D object3D, int index)
        {
            this.object3D = object3D;
            this.Index = index;
        }
    }

    /// <summary>
    /// 화면 사각형(startPoint~endPoint, 정규화 좌표) 안의 인스턴스를 고른다.
    /// </summary>
    public class SelectionBox
    {
        public List<SelectObject> collection = new List<SelectObject>();
        public Vector3 startPoint = new Vector3();
        public Vector3 endPoint = new Vector3();
        private ViewPort _viewPort;

        public SelectionBox(ViewPort viewPort)
        {
            _viewPort = viewPort;
        }

        public List<SelectObject> select(uint floor)
        {
            collection.Clear();
            // Min and max make the drag direction irrelevant: start (0.5, -0.2) and end (-0.1,
            // 0.4) give X in [-0.1, 0.5] and Y in [-0.2, 0.4].
            float minX = Math.Min(startPoint.X, endPoint.X), maxX = Math.Max(startPoint.X, endPoint.X);
            float minY = Math.Min(startPoint.Y, endPoint.Y), maxY = Math.Max(startPoint.Y, endPoint.Y);
            // Brings the camera's world matrix up to date so projection uses its current position.
            _viewPort._camera.UpdateMatrixWorld();
            foreach (var item in _viewPort._InstanceToSimID)
            {
                // Skips hidden instances, instances whose node is no longer in the designer, and
                // nodes on other floors.
                if (_viewPort._hidden.Contains(item.Key) || !_viewPort._editor.NodeReferenceByID.TryGetValue(item.Value, out var node) || node.Node_Layer != floor)
                    continue;
                var inst = _viewPort._InstanceByTypeNum[item.Key.Item1];
                // Projection gives normalized device coordinates, the same space as the rectangle.
                var p = _viewPort.GetDatafromInstaced(inst, item.Key.Item2).posVector.Clone().Project(_viewPort._camera);
                if (p.X >= minX && p.X <= maxX && p.Y >= minY && p.Y <= maxY)
                    collection.Add(new SelectObject(inst, item.Key.Item2));
            }
            // Returns the same list object, which the next call clears.
            return collection;
        }
    }

    public enum EditorType
    {
        Select,
        Move,
        Copy
    }
}

/*
 * Extends the Eyeshot model with a registry of NodeReference objects keyed by ID, a selection
 * list, the chosen floor and the last mouse position. Each mouse move records the cursor position,
 * and GetNodeRefrenceByPoint later hit-tests that stored point, so picking follows where the
 * cursor last moved.
 */
using devDept.Eyeshot;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Jalvatia.Animation
{
    /// <summary>
    /// JalvatiaBaseModel: NodeReference 를 담는 Eyeshot 모델 (선택 층, 선택 노드, 마우스 위치)
    /// </summary>
    public class JalvatiaBaseModel : devDept.Eyeshot.Model
    {
        public Dictionary<uint, NodeReference> NodeReferenceByID { get; } = new Dictionary<uint, NodeReference>();

        public List<NodeReference> SelectedNodeReferences { get; } = new List<NodeReference>();

        public uint SelectedFloorID { get; set; }

        public double SelectedFloorHeight { get; set; }

        public Point MouseLocation { get; private set; }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            MouseLocation = e.Location;
            base.OnMouseMove(e);
        }

        public void AddNodeReference(NodeReference node)
        {
            // Uses indexer assignment, so a second node with the same ID replaces the first
            // instead of throwing.
            NodeReferenceByID[node.ID] = node;
        }

        public void RemoveNodeReference(NodeReference node)
        {
            NodeReferenceByID.Remove(node.ID);
            // Also drops the node from the selection, so a removed node cannot stay selected.
            SelectedNodeReferences.Remove(node);
        }

        /// <summary>
        /// 마우스 아래 NodeReference (없으면 null)
        /// </summary>
        public NodeReference GetNodeRefrenceByPoint()
        {
            int index = GetEntityUnderMouseCursor(MouseLocation, true);

            // The code treats a negative index as no hit. An entity that is not a NodeReference
            // also gives null, through the as cast.
            return index < 0 ? null : Entities[index] as NodeReference;
        }
    }
}

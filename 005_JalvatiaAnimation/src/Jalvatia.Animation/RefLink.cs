/*
 * Joins a from node to a to node. Connecting adds the link to the from node's ToLinked and the to
 * node's FromLinked, and NodeReference.Move walks those lists to report "MoveLink" entries. FromID
 * and ToID come from the held nodes and read 0 when a node is not set. LoadXml rebuilds links from
 * the model file's Link rows, but only for rows whose end nodes are already in the dictionary, and
 * it shifts every ID by IndexFactor.
 */
using devDept.Geometry;
using Jalvatia.Database;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Vector3 = THREE.Vector3;

namespace Jalvatia.Animation
{
    /// <summary>
    /// RefLink: 두 노드의 연결 (모델 파일의 Link: FromID, ToID, _twoWay)
    /// </summary>
    public class RefLink : NodeReference
    {
        [Storable(false)]
        public static int LoadLevel = 11;

        [Storable(false)]
        private NodeReference _fromNode;

        [Storable(false)]
        private NodeReference _toNode;

        [Storable(true)]
        private bool _twoWay = false;

        [Browsable(false)]
        public NodeReference FromNode
        {
            get { return _fromNode; }
            set { _fromNode = value; }
        }

        [Browsable(false)]
        public NodeReference ToNode
        {
            get { return _toNode; }
            set { _toNode = value; }
        }

        [Browsable(false)]
        [Storable(true)]
        public uint FromID => _fromNode == null ? 0 : _fromNode.ID;

        [Browsable(false)]
        [Storable(true)]
        public uint ToID => _toNode == null ? 0 : _toNode.ID;

        public string ToNodeName => _toNode == null ? string.Empty : _toNode.Name;

        public bool ToWay
        {
            get { return _twoWay; }
            set { _twoWay = value; }
        }

        public RefLink()
        {
        }

        /// <summary>
        /// from → to 연결, pos 는 링크 가운데
        /// </summary>
        public void SetLink(Vector3 pos, NodeReference fromNode, NodeReference toNode)
        {
            Position = pos;
            // The layer is copied from the from node; LoadXml then overwrites it with the row's
            // value.
            Node_Layer = fromNode.Node_Layer;
            Connect(fromNode, toNode);
        }

        private void Connect(NodeReference fromNode, NodeReference toNode)
        {
            _fromNode = fromNode;
            _toNode = toNode;
            // Registering the link at both ends lets each node find it: the from node lists it as
            // outgoing and the to node as incoming.
            fromNode.ToLinked.Add(this);
            toNode.FromLinked.Add(this);
        }

        /// <summary>
        /// 같은 두 노드를 잇는 새 링크 (노드 이동 후 다시 그릴 때)
        /// </summary>
        public RefLink CreateRefLink(JalvatiaBaseModel model, Point3D fromPoint, Point3D toPoint, NodeReference fromNode, NodeReference toNode, SimNode core)
        {
            RefLink link = new RefLink();
            link.Core = core;
            link.Node_Layer = fromNode.Node_Layer;
            // Places the new link at the midpoint of the two points. For example, from (0,0,0) to
            // (10,4,0) gives (5,2,0).
            link.Position = new Vector3((float)(fromPoint.X + toPoint.X) / 2, (float)(fromPoint.Y + toPoint.Y) / 2, (float)(fromPoint.Z + toPoint.Z) / 2);
            link.Connect(fromNode, toNode);

            return link;
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (DataRow dr in XmlDB.Instance.GetDataTablebyNodeName("Link").Rows)
            {
                try
                {
                    // FromID and ToID are shifted by the same IndexFactor as _id, so the end nodes
                    // are looked up in the same offset ID range. For example, a row with _id 5 and
                    // a factor of 1000 becomes 1005.
                    uint id = TryGetUInt(dr, "_id", 0) + IndexFactor;
                    uint fromID = TryGetUInt(dr, "FromID", 0) + IndexFactor;
                    uint toID = TryGetUInt(dr, "ToID", 0) + IndexFactor;

                    // Rows whose end nodes are not yet in the dictionary are skipped, so nodes
                    // must be loaded before links.
                    if (!NodeReferenceByID.TryGetValue(fromID, out NodeReference fromNode) || !NodeReferenceByID.TryGetValue(toID, out NodeReference toNode))
                        continue;

                    RefLink link = new RefLink();
                    link.SetID(id);
                    link.SetName(TryGetString(dr, "_name", string.Empty));
                    link.ToWay = TryGetBoolean(dr, "_twoWay", false);
                    link.SetLink(TryGetPosition(dr, "Position", "0,0,0"), fromNode, toNode);
                    // Overrides the layer that SetLink copied from the from node; the default is
                    // 1.
                    link.Node_Layer = TryGetUInt(dr, "Node_Layer", 1);
                    link.ObjectColor = TryGetColor(dr);

                    // Add throws on a duplicate ID. By then SetLink has already registered the
                    // link on both end nodes.
                    NodeReferenceByID.Add(link.ID, link);
                }
                catch (Exception e)
                {
                    // Any failing row is written to the console and skipped, and the remaining
                    // rows still load.
                    Console.WriteLine(e.ToString());
                }
            }
        }
    }
}

/*
 * Represents a top-level source node. It is loaded from the Source table, copied through the base
 * copy logic, and can be replaced in place by a sink that keeps the same identity, position and
 * links.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using static Jalvatia.Model.Base.GlobalVariables;


namespace Jalvatia.Animation.User
{
    public class RefSource : NodeReference
    {
        [StorableAttrubute(false)] public static int LoadLevel = 10;
        #region Constructor

        public RefSource()
        {
            ParentID = -1;
        }

        public RefSource(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        #endregion

        #region LoadXML 
        /// <summary>
        /// Builds one RefSource per Source row, offsetting the ID and any parent ID other than -1
        /// by IndexFactor. A duplicate ID makes Dictionary.Add throw, and with no try block this
        /// ends the load.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (System.Data.DataRow itemRow in XmlDB.Instance.GetDataTablebyNodeName("Source").Rows)
            {
                var name = TryGetString(itemRow, "_name", string.Empty);
                var id = TryGetUInt(itemRow, "_id", 0);

                var parentId = TryGetInt(itemRow, "_parentID", -1);
                if (IndexFactor != 0)
                    id += IndexFactor;

                var nodeReference = new RefSource(name);
                nodeReference.SetID(id);
                nodeReference.SetName(name);
                nodeReference.Node_Layer = TryGetUInt(itemRow, "Node_Layer", 1);
                if (parentId != -1)
                    nodeReference.ParentID = parentId + (int)IndexFactor;

                nodeReference.Position = TryGetPosition(itemRow);
                nodeReference.ObjectColor = NodeReference.TryGetColor(itemRow);

                NodeReferenceByID.Add(nodeReference.ID, nodeReference);
            }
        }

        /// <summary>
        /// Replaces this source with a new RefSink under the same ID in nodeReferenceByID. The sink
        /// takes this node's name, layer, parent, position, color and both link lists. Each link is
        /// then redirected: links in FromLinked get the sink as ToNode, and links in ToLinked get
        /// it as FromNode. This source object itself is not changed, but it is no longer the entry
        /// in the dictionary.
        /// </summary>
        public void ConvertToSink(Dictionary<uint, NodeReference> nodeReferenceByID)
        {        
            var nodeReference = new RefSink(this.Name);

            nodeReference.SetID(this.ID);
            nodeReference.SetName(this.Name);
            nodeReference.Node_Layer = this.Node_Layer;
            nodeReference.ParentID = this.ParentID;
            nodeReference.Position = this.Position;
            nodeReference.ObjectColor = this.ObjectColor;
            nodeReference.FromLinked = this.FromLinked;
            nodeReference.ToLinked = this.ToLinked;

            nodeReferenceByID[nodeReference.ID] = nodeReference;

            foreach (var fromLink in FromLinked)
            {
                fromLink.ToNode = nodeReference;
            }

            foreach (var toLink in ToLinked)
            {
                toLink.FromNode = nodeReference;
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// Creates a RefSource when no target is given, lets base.Copy fill it and returns it.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID,
    Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj is null)
                obj = new RefSource();

            var source = obj as RefSource;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, source);

            return source;
        }

        #endregion
    }
}

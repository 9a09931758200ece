/*
 * Represents a top-level sink node, created with ParentID -1, that is rebuilt from the Sink table
 * and duplicated through the base copy logic.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.Collections.Generic;
using static Jalvatia.Model.Base.GlobalVariables;

namespace Jalvatia.Animation.User
{
    public class RefSink : NodeReference
    {
        [StorableAttrubute(false)] public static int LoadLevel = 10;

        #region Constructor 

        public RefSink()
        {
            ParentID = -1;
        }
        public RefSink(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        #endregion

        #region LoadXml/Save 

        /// <summary>
        /// Builds one RefSink per Sink row. It adds IndexFactor to the ID and to any parent ID
        /// other than -1, so ID 4 with IndexFactor 100 becomes 104. There is no try block, so a
        /// failing row, such as a duplicate ID that makes Dictionary.Add throw, ends the loop and
        /// the exception leaves this method.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (System.Data.DataRow itemRow in XmlDB.Instance.GetDataTablebyNodeName("Sink").Rows)
            {
                  var name = TryGetString(itemRow, "_name", string.Empty);
                var id = TryGetUInt(itemRow, "_id", 0);

                var parentId = TryGetInt(itemRow, "_parentID", -1);
                if (IndexFactor != 0)
                    id += IndexFactor;

                var nodeReference = new RefSink(name);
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
        #endregion

        #region Copy 

        /// <summary>
        /// Creates a RefSink when no target is given, lets base.Copy fill it and returns it.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID,
    Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj is null)
                obj = new RefSink();

            var sink = obj as RefSink;

             base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, sink);

            return sink;
        }
        #endregion 
    }
}

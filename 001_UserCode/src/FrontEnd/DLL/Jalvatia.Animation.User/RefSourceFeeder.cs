/*
 * Declares a top-level pin-sample node type whose loader turns each SourcePinSample row into a
 * RefSource node.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.Collections.Generic;

namespace Jalvatia.Animation.User
{
    public class RefSourcePinSample : NodeReference
    {
        [StorableAttrubute(false)] public static int LoadLevel = 10;

        #region Constructor 

        public RefSourcePinSample()
        {
            ParentID = -1; 
        }
        public RefSourcePinSample(string blockName) : base(blockName)
        {
            ParentID = -1; 
        }

        #endregion

        #region LoadXml/Save

        /// <summary>
        /// Each row becomes a RefSource, not a RefSourcePinSample. It is built with the block name
        /// "Source" plus the offset ID and then renamed to the row's _name. Example: _id 7 with
        /// IndexFactor 100 gives ID 107 and block name "Source107". A duplicate ID throws from
        /// Dictionary.Add, and nothing here catches it.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            foreach (System.Data.DataRow itemRow in XmlDB.Instance.GetDataTablebyNodeName("SourcePinSample").Rows)
            {
                var name = TryGetString(itemRow, "_name", string.Empty);
                var id = TryGetUInt(itemRow, "_id", 0);

                var parentId = TryGetInt(itemRow, "_parentID", -1);
                if (IndexFactor != 0)
                    id += IndexFactor;

                var nodeReference = new RefSource("Source" + id.ToString());
                nodeReference.SetID(id);
                nodeReference.SetName(name);
                nodeReference.Node_Layer = TryGetUInt(itemRow, "Node_Layer", 1);
                if (parentId != -1)
                    nodeReference.ParentID = parentId + (int)IndexFactor;

                nodeReference.Position = TryGetPosition(itemRow);

                nodeReference.ObjectColor = NodeReference.TryGetColor(itemRow);

                NodeReferenceByID.Add(nodeReference.ID, nodeReference); ;
            }
        }
        #endregion
    }
}

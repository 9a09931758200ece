/*
 * Models a chamber node that adds no data to the base NodeReference. LoadXml creates one chamber
 * per Chamber table row, offsetting the ID and parent by IndexFactor, while Copy and
 * CheckInteGrity defer to the base. LinkListSet fills a static list, shared by all chambers, with
 * the IDs this chamber links to.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;
using Jalvatia.Database;

namespace Jalvatia.Animation.User
{
    #region Chamber Node
    [Category("\t\t\t\t\tChamber Node\t\t\t\t\t")]
    public class RefChamber : NodeReference
    {
        public RefChamber()
        { 
            this.ParentID = -1;
        }

        public RefChamber(string blockName) : base(blockName)
        { 
            this.ParentID = -1;
        }

        // 1. Load_Xml
        #region Load Xml
        [StorableAttrubute(false)]
        public static new int LoadLevel = 1;
         
        /// <param name="IndexFactor"></param>
        /// <param name="NodeReferenceByID"></param>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // There is no try/catch here: a bad row, or an ID already in the dictionary, throws
            // out of LoadXml and stops the remaining rows.
            foreach (DataRow dataRow in XmlDB.Instance.GetDataTablebyNodeName("Chamber").Rows)
            {
                string name = TryGetString(dataRow, "_name", string.Empty);
                uint id = TryGetUInt(dataRow, "_id", 0);
                int parentID = TryGetInt(dataRow, "_parentID", -1);
                if (IndexFactor != 0)
                    id = id + IndexFactor;

                RefChamber refNewNodeRef = new RefChamber(name);
                refNewNodeRef.SetID(id);
                refNewNodeRef.SetName(name);
                refNewNodeRef.Node_Layer = TryGetUInt(dataRow, "Node_Layer", 1);
                refNewNodeRef.ObjectColor = TryGetColor(dataRow);
                refNewNodeRef.Position = TryGetPosition(dataRow, "Position", "0,0,0");
                if (parentID != -1)
                    refNewNodeRef.ParentID = parentID + (int)IndexFactor;
                NodeReferenceByID.Add(refNewNodeRef.ID, refNewNodeRef);
            }
        }
        #endregion

        // 2. Delete_UNdo_Connect
        #region Delete_Undo_Connect 
        [ReadOnly(true)]
        public static List<uint> Link_List = new List<uint>();
        #endregion

        // 3. Move
        #region Move

        #endregion

        // 4. Delete
        #region Delete

        #endregion

        // 5. Select
        #region Select

        #endregion

        // 6. Copy
        #region Copy
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if(obj == null)
            obj = new RefChamber();
            RefChamber refNodeReference = obj as RefChamber;

            // Chamber has no fields of its own, so copying is only the base copy onto a new or
            // given RefChamber.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refNodeReference);
            return refNodeReference;
        }
        /// <summary>
        /// Rebuilds the static Link_List from this chamber. It is cleared, 0 goes first, then the
        /// ToNode ID of each link in ToLinked, so links to 7 and 9 give 0, 7, 9. All chambers write
        /// the same list, so the last caller's links are what it holds.
        /// </summary>
        public void LinkListSet()
        {
            Link_List.Clear();
            Link_List.Add(0);
            foreach (var item in ToLinked)
            {
                Link_List.Add(item.ToNode.ID);
            }
        }
        #endregion

        // 7. Check Data Error
        #region Check Data Error
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3) > ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
        }
        #endregion
    }
    #endregion Chamber Node
}

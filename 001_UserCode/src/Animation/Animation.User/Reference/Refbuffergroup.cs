/*
 * Models a buffer group: a node that owns a set of coupled models and acts on them as a unit. It
 * holds buffer width and depth, a two-floor flag and the IDs of its start and end buffers. LoadXml
 * creates groups from the BufferGroup table, offsetting every ID by IndexFactor and skipping IDs
 * already registered. Move, Delete, DeleteUndo_Connect and Copy each apply their action to the
 * group and to every entry of CoupledModels, while Select returns the group alone and the
 * integrity check reports nothing.
 */
using Logger;
using Jalvatia.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using THREE;

namespace Jalvatia.Animation.User
{
    #region BufferGroup Node
    [Category("\t\t\t\t\tBufferGroup Node\t\t\t\t\t")]
    public class RefBufferGroup : NodeReference
    {
        public RefBufferGroup() 
        { 
            this.ParentID = -1;
        }

        public RefBufferGroup(string blockName) : base(blockName)
        {
            this.ParentID = -1;
        }

        // 1. Load_Xml
        #region Load Xml
        [StorableAttrubute(false)]
        public static double Default_Width = 820;

        [StorableAttrubute(false)]
        public static double Default_Depth = 820;

        public static new int LoadLevel = 0;

        private List<RefBuffer> _bufferList = new List<RefBuffer>();

        private double _bufWidth = 820;

        private double _bufDepth = 820;

        /// <summary>
        /// The start and end IDs are stored already offset by the load's IndexFactor, so they line
        /// up with the offset node IDs.
        /// </summary>
        private uint _startBufferID;
        private uint _endBufferID;
        private bool _isTwoFloorGroup;

        public uint StartBufferID
        {
            get { return _startBufferID; }
            set { _startBufferID = value; }
        }

        public uint EndBufferID
        {
            get { return _endBufferID; }
            set { _endBufferID = value; }
        }

        [Category("1. Node Info")]
        [DisplayName("1. Floor Buffer Type")]
        [Description("Buffer Type")]
        public bool IsTwoFloorGroup
        {
            get { return _isTwoFloorGroup; }
            set { _isTwoFloorGroup = value; }
        }

        public List<RefBuffer> BufferList
        {
            get { return _bufferList; }
            set { _bufferList = value; }
        }

        public double GetBufWidth()
        {
            return _bufWidth;
        }

        public double GetBufDepth()
        {
            return _bufDepth;
        }

        public void SetBufWidth(double width)
        {
            _bufWidth = width;
        }

        public void SetBufDepth(double depth)
        {
            _bufDepth = depth;
        }

        /// <param name="IndexFactor"></param>
        /// <param name="NodeReferenceByID"></param>
        public static void LoadXml(uint IndexFactor
                                 , Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable refBufferGroupTable = XmlDB.Instance.GetDataTablebyNodeName("BufferGroup");

            foreach (DataRow dataRow in refBufferGroupTable.Rows)
            {
                // Any failure within a row is swallowed, and that row produces no node.
                try
                {
                    string name = TryGetString(dataRow, "_name", string.Empty);
                    uint id = TryGetUInt(dataRow, "_id", 0);
                    int parentID = TryGetInt(dataRow, "_parentID", -1);

                    // IndexFactor shifts every ID from this load: with IndexFactor 1000, an _id of
                    // 5 and a _parentID of 2 become 1005 and 1002.
                    if (IndexFactor != 0)
                        id = id + IndexFactor;

                    // An ID already present keeps its existing node, and this row is skipped
                    // without overwriting it.
                    if (NodeReferenceByID.ContainsKey(id) == true)
                        continue;
                    
                    // The block name is always "BufferGroup"; the row's own name is applied by
                    // SetName.
                    RefBufferGroup refNewNodeRef = new RefBufferGroup("BufferGroup");
                    refNewNodeRef.SetID(id);
                    refNewNodeRef.SetName(name);
                    refNewNodeRef.Node_Layer = TryGetUInt(dataRow, "Node_Layer", 1);
                    refNewNodeRef.ObjectColor = TryGetColor(dataRow);
                    // The offset is added even when the column is missing, so a default of 0
                    // becomes IndexFactor (1000 in the example above).
                    refNewNodeRef.StartBufferID = TryGetUInt(dataRow, "_startBufferID", 0) + IndexFactor;
                    refNewNodeRef.EndBufferID = TryGetUInt(dataRow, "_endBufferID", 0) + IndexFactor;
                    refNewNodeRef._bufWidth = TryGetDouble(dataRow, "_bufWidth", 820);
                    refNewNodeRef._bufDepth = TryGetDouble(dataRow, "_bufDepth", 820);
                    refNewNodeRef.IsTwoFloorGroup = TryGetBoolean(dataRow, "_isTwoFloorGroup", false);
                    refNewNodeRef.Position = TryGetPosition(dataRow, "Position", "0,0,0");
                    // A parent of -1 means no parent and is kept as is; any other parent is
                    // shifted the same way as the ID.
                    if (parentID != -1)
                        refNewNodeRef.ParentID = parentID + (int)IndexFactor;
                    NodeReferenceByID.Add(refNewNodeRef.ID, refNewNodeRef);
                }
                catch
                {

                }
            }
        }
        #endregion
          
        // 2. Delete_UNdo_Connect
        #region Delete_Undo_Connect
        /// <param name="nodeReferenceByID"></param>
        /// <param name="lstDeleteNodes"></param>
        /// <returns></returns>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID
                                                    , Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            // Puts the coupled models back into the dictionary first and the group last, and
            // returns their IDs in that order.
            var lUndoNodeIDs = new List<uint>();

            try
            {
                foreach (var item in this.CoupledModels)
                {
                    nodeReferenceByID.Add(item.ID, item);
                    lUndoNodeIDs.Add(item.ID);
                }
                nodeReferenceByID.Add(this.ID, this);
                lUndoNodeIDs.Add(this.ID);
            }
            catch(Exception expt)
            {
                // Add throws on a key already present. The loop then stops and the exception is
                // logged, but nodes added before it stay in both the dictionary and the returned
                // list.
                ErrorLogger.SaveLog(expt);
            }
            return lUndoNodeIDs;
        }
        #endregion

        // 3. Move
        #region Move
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID
                                , Vector3 changePos
                                , Dictionary<uint, Vector3> returnValues
                                , Dictionary<uint, List<(string, object)>> returnData
                                , bool isUpdate = false)
        {
            // Each coupled model is shifted by the same offset as the group. Every link in its
            // FromLinked and ToLinked lists gets a ("MoveLink", (fromID, toID)) entry in
            // returnData under the link's ID.
            foreach (var item in this.CoupledModels)
            {
                item.Position += changePos;

                foreach (var link in item.FromLinked)
                {
                    object value = (link.FromNode.ID, link.ToNode.ID);

                    var action = ("MoveLink", value);
                    // Entries are appended to an existing list rather than replacing it, so a link
                    // attached to two coupled models collects one entry from each side.
                    if (!returnData.ContainsKey(link.ID))
                        returnData[link.ID] = new List<(string PropertyName, object value)>();
                    returnData[link.ID].Add(action);
                }

                foreach (var link in item.ToLinked)
                {
                    object value = (link.FromNode.ID, link.ToNode.ID);
                    var action = ("MoveLink", value);
                    if (!returnData.ContainsKey(link.ID))
                        returnData[link.ID] = new List<(string PropertyName, object value)>();
                    returnData[link.ID].Add(action);
                }
            }
            // The group's own position moves last, and the method reports success in every case.
            Position += changePos;

            return true;
        }
        #endregion
        
        // 4. Delete
        #region Delete
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID
                                  , ref List<NodeReference> returnValues
                                  , List<uint> deleteNodeIDs)
        {
            // After the base handles this node, every coupled model is appended to returnValues as
            // well.
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);

            foreach (var item in this.CoupledModels)
            {
                returnValues.Add(item);
            }
        }
        #endregion

        // 5. Select
        #region Select
        /// <summary>
        /// Group 노드를 Select할 경우 작동하는 메서드
        /// </summary>
        /// <param name="nodeReferenceByID">
        /// 노드 레퍼런스 딕셔너리 
        /// String : Key ID Value : NodeReference
        /// </param>
        /// <param name="selectIDs">선택한 항목들의 ID 리스트</param>
        /// <param name="isMove"></param>
        /// <returns></returns>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID
                                                       , List<uint> selectIDs
                                                       , bool isMove = true)
        {
            // The group selects itself as a whole, with an empty link list and isMove passed
            // through.
            var selectedLinks = new List<uint>();

            return ((NodeReference)this, selectedLinks, isMove);
        }
        #endregion

        // 6. Copy
        #region Copy
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID
                                           , Dictionary<uint, NodeReference> CopiedNodeByOriID
                                           , Vector3 pos, uint layerName
                                           , ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefBufferGroup();
            // Width, depth and floor type are set on the target before base.Copy fills the common
            // fields.
            RefBufferGroup refNodeReference = obj as RefBufferGroup;

            refNodeReference._bufWidth = _bufWidth;
            refNodeReference._bufDepth = _bufDepth;
            refNodeReference.IsTwoFloorGroup = IsTwoFloorGroup;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refNodeReference);

            // Each coupled model copies itself into the same dictionaries with the same position
            // and layer, with no target object passed.
            for (int i = 0; i < CoupledModels.Count; i++)
            {
                CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName);
            }

            return refNodeReference;
        }
        #endregion

        // 7. Check Data Error
        #region Check Data Error
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID
                                          , ref List<LogData> ErrorList
                                          , ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        #endregion
    }
    #endregion BufferGroup
}

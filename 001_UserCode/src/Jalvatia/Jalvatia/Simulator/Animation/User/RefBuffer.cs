/*
 * Models a storage buffer node that can belong to a RefBufferGroup. It has a capacity, a floor
 * number, a generated part type, and loading and unloading times scaled by
 * SettingList.Instance.TimeMatching. LoadXml reads the "Buffer" table. When a row names a parent
 * group that is already registered, the buffer takes its width and depth from that group and joins
 * the group's BufferList and CoupledModels. Selection defers to the group: selecting every buffer
 * of a group selects the group instead, and Move only records the current position. Copy links a
 * copied buffer to a copied parent group and carries over its start or end role.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using THREE;
using Color = THREE.Color;

namespace Jalvatia.Animation.User
{
    public class RefBuffer : NodeReference
    {
        #region [STATICS]

        public static int LoadLevel = 4;
        #endregion

        #region [VARIABLE]

        private string _genPartType = string.Empty;

        /// <summary>
        /// Default footprint of 820 on each side. LoadXml replaces it with the parent group's size,
        /// and SetBufWidth and SetBufDepth can also set it.
        /// </summary>
        [StorableAttrubute(false)]
        private double _bufWidth = 820;

        [StorableAttrubute(false)]
        private double _bufDepth = 820;

        private uint _capa = 1;


        /// <summary>
        /// Starts as false, the same value LoadXml uses when the column is missing.
        /// </summary>
        private bool _isGenEmptyPart;
        private int _bufferFloor = 1;

        #endregion

        #region [PROPERTIES]

        [Category("1. Node Info")]
        [TypeConverter(typeof(FormatStringConverter))]
        public string GenPartType
        {
            get => _genPartType;
            set => _genPartType = value;
        }

        [Category("1. Node Info")]
        public bool IsGenEmptyPart
        {
            get => _isGenEmptyPart;
            set => _isGenEmptyPart = value;
        }

        /// <summary>
        /// Initialised to 30 in internal units, which reads as 30 seconds only when TimeMatching is
        /// 1. The property divides by TimeMatching on read.
        /// </summary>
        private double _loadingTime = 30;

        [Category("1. Node Info")]
        [DisplayName("1.LoadingTime | ( second )")]
        public double LoadingTime
        {
            get => _loadingTime / SettingList.Instance.TimeMatching;
            set => _loadingTime = value * SettingList.Instance.TimeMatching;
        }

        private double _unloadingTime = 30;

        [Category("1. Node Info")]
        [DisplayName("2.UnLoadingTime | ( second )")]
        public double UnLoadingTime
        {
            get => _unloadingTime / SettingList.Instance.TimeMatching;
            set => _unloadingTime = value * SettingList.Instance.TimeMatching;
        }

        [Category("1. Node Info")]
        [DisplayName("3.Capa")]
        public uint Capa
        {
            get => _capa;
            set => _capa = value;
        }


        public int BufferFloor
        {
            get => _bufferFloor;
            set => _bufferFloor = value;
        }

        #endregion
        
        #region [CONSTRUCTOR]
        public RefBuffer()
        {
            base.ParentID = -1;
        }

        
		public RefBuffer(string blockName) : base(blockName)
        {
            base.ParentID = -1;
        }
        
		/// <summary>
		/// Returns nothing and registers nodes only in NodeReferenceByID. A buffer is linked to its
		/// group only if that group is already in the dictionary, so groups have to be loaded
		/// before buffers.
		/// </summary>
		public static void LoadXml(
			uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
		{
			DataTable dataTableByNodeName = XmlDB.Instance.GetDataTablebyNodeName("Buffer");
			foreach (DataRow dataRow in dataTableByNodeName.Rows)
			{
				try
				{
					string name = NodeReference.TryGetString(dataRow, "_name", string.Empty);
					uint num = NodeReference.TryGetUInt(dataRow, "_id", 0U);
					int defaultValue = NodeReference.TryGetInt(dataRow, "_parentID", -1);
                    if (IndexFactor != 0U)
					{
						num += IndexFactor;
					}
					// A row whose shifted ID is already registered is skipped before any node is
					// built, so the first row with a given ID wins.
					if (NodeReferenceByID.ContainsKey(num))
					{
						continue;
					}
					RefBuffer opNode = new RefBuffer(name);
					opNode.ObjectColor = NodeReference.TryGetColor(dataRow);
					RefBufferGroup refBufGroup = null;
					// A _parentID of -1 means no parent. Any other value gets the same IndexFactor
					// shift, so _parentID 3 with IndexFactor 100 gives 103.
					if (defaultValue != -1)
					{
						opNode.ParentID = defaultValue + (int)IndexFactor;
						// If the parent is not registered yet, or is not a RefBufferGroup,
						// ParentID stays set, but the buffer keeps its default size and joins no
						// group.
						if (NodeReferenceByID.ContainsKey((uint)opNode.ParentID))
						{
							refBufGroup = (NodeReferenceByID[(uint)opNode.ParentID] as RefBufferGroup);
						}
					}
					opNode.Capa = NodeReference.TryGetUInt(dataRow, "_capa", 1U);
					opNode.Node_Layer = NodeReference.TryGetUInt(dataRow, "Node_Layer", 1U);
					opNode.IsGenEmptyPart = NodeReference.TryGetBoolean(dataRow, "_isGenEmptyPart", false);
					opNode.GenPartType = NodeReference.TryGetString(dataRow, "_genPartType", string.Empty);
					
					opNode.SetName(name);
					opNode.SetID(num);
					
					opNode.BufferFloor = NodeReference.TryGetInt(dataRow, "_bufferFloor", 1);
					// Joining the group here lets the group list the buffer both in BufferList and
					// among its CoupledModels.
					if (refBufGroup != null)
					{
						opNode._bufWidth = refBufGroup.GetBufWidth();
						opNode._bufDepth = refBufGroup.GetBufDepth();
						refBufGroup.BufferList.Add(opNode);
						refBufGroup.CoupledModels.Add(opNode);
					}
					opNode.Position = NodeReference.TryGetPosition(dataRow, "Position", "0,0,0");
					NodeReferenceByID.Add(opNode.ID, opNode);
				}
				catch
				{
				}
			}
		}
        #endregion

        /// <summary>
        /// Decides which node a selection acts on. It returns the chosen node, any member IDs that
        /// go with it, and whether the group as a whole is moved.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint,NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> retList = new List<uint>();
            // The incoming isMove is ignored, and the result starts as false.
            isMove = false;

            // A single selected ID always picks this buffer alone, even when it belongs to a
            // group.
            if (selectIDs.Count == 1)
            {
                retList.Add(ID);
                isMove = false;
                return (this, retList, isMove);
            }
            // If the parent group is already selected, the buffer yields null and the group
            // handles the action. A ParentID of -1 casts to uint.MaxValue, which this check and
            // the lookup below normally do not match.
            if (selectIDs.Contains((uint)this.ParentID))
                return (null, retList, isMove);
            nodeReferenceByID.TryGetValue((uint)this.ParentID, out NodeReference parentNode);
            if (parentNode is RefBufferGroup bufferGroup)
            {
                // Example: a group 10 with buffers 11 and 12. The selection [11, 12] returns the
                // group with retList [11, 12] and isMove true. The selection [11, 13] returns this
                // buffer with an empty list.
                List<uint> modelIDs = bufferGroup.CoupledModels.Where(model => model is RefBuffer).Select(model => model.ID).ToList();
                if (!selectIDs.Contains(parentNode.ID) &&
                    modelIDs.Any() &&
                    modelIDs.All(id => selectIDs.Contains(id)))
                {
                    retList.AddRange(modelIDs);
                    // Adds the group's ID to the caller's list. Later buffers of the same group
                    // then hit the parent check above and return null instead of returning the
                    // group again.
                    selectIDs.Add(parentNode.ID);
                    isMove = true;
                    return (parentNode, retList, isMove);
                }
            }

            return (this, retList, isMove);
        }

        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, THREE.Vector3 changePos, Dictionary<uint, THREE.Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData,
            bool isUpdate = false)
        {
            // Records the position only the first time, so repeated calls keep the first value.
            // The buffer itself is not moved, and the method reports false.
            if (returnValues.ContainsKey(ID) == false)
            {
                returnValues.Add(ID, Position);
            }
            return false;
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {

        }


        /// <summary>
        /// Creates a new RefBuffer when obj is null. The hard cast throws if the obj passed in is
        /// of another type.
        /// </summary>
        public override ObjectReference Copy(
            ref Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> CopiedNodeByOriID,
            THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefBuffer();
            RefBuffer originalProcessOpNode = (RefBuffer)obj;

            originalProcessOpNode.IsGenEmptyPart = this.IsGenEmptyPart;
            originalProcessOpNode.Capa = this.Capa;
            originalProcessOpNode.GenPartType = this.GenPartType;
            // The footprint fields are copied raw, with no scaling. The times go through the
            // properties and are rescaled by TimeMatching.
            originalProcessOpNode._bufWidth = this._bufWidth;
            originalProcessOpNode._bufDepth = this._bufDepth;
            originalProcessOpNode.BufferFloor = this.BufferFloor;
            originalProcessOpNode.LoadingTime = LoadingTime;
            originalProcessOpNode.UnLoadingTime = UnLoadingTime;
            

            // base.Copy runs before the group link, so the copy's ID read below is the one
            // base.Copy leaves on it.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, originalProcessOpNode);

            // Links only when the parent group was copied in the same operation. The original
            // group must still be in nodeReferenceByID, and both entries must be RefBufferGroup,
            // or the lookups below throw.
            if (ParentID != -1 && CopiedNodeByOriID.ContainsKey((uint)ParentID))
            {
                RefBufferGroup oriRefBufGroup = nodeReferenceByID[(uint)ParentID]as RefBufferGroup;
                RefBufferGroup copyRefBufferGroup = CopiedNodeByOriID[(uint)ParentID] as RefBufferGroup;
                copyRefBufferGroup.BufferList.Add(originalProcessOpNode);
                // If the original buffer was the group's start or end buffer, the copied group
                // gets the copy's ID in that role.
                if (oriRefBufGroup.StartBufferID == ID)
                {
                    copyRefBufferGroup.StartBufferID = originalProcessOpNode.ID;
                }
                else if (oriRefBufGroup.EndBufferID == ID)
                {
                    copyRefBufferGroup.EndBufferID = originalProcessOpNode.ID;
                }
            }

            return originalProcessOpNode;
        }

        /// <summary>
        /// Sets the raw width directly, with no unit scaling, and the same goes for SetBufDepth.
        /// </summary>
        public void SetBufWidth(double width)
        {
            _bufWidth = width;
        }

        public void SetBufDepth(double depth)
        {
            _bufDepth = depth;
        }

        /// <summary>
        /// Tells the property grid that GenPartType has standard values and that only those may be
        /// chosen.
        /// </summary>
        private class FormatStringConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }
        }
    }
}

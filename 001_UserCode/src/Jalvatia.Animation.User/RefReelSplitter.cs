/*
 * A reel splitter node in the layout graph: it is built from database rows, and it carries child
 * nodes in CoupledModels that are moved, deleted, restored and copied along with it. Processing
 * time and aisle width are stored scaled by the global SettingList factors, and the public
 * properties divide that scaling out. LoadXml shifts every ID by IndexFactor so that several
 * layouts can share one dictionary. Move, Delete, DeleteUndo_Connect and Copy each act on the
 * coupled children first or after the base call, and then on the splitter itself.
 */
using DevExpress.Utils.Serializing.Helpers;
using Jalvatia.Database;
using Jalvatia.Database.Common;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using THREE;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// ReelSplitter
    /// </summary>
    public class RefReelSplitter : NodeReference
    {
        public static int LoadLevel = 0;
        /// <summary>
        /// Stored in internal time units: with TimeMatching 2, setting ProcessingTime to 5 stores
        /// 10, and reading it back gives 5.
        /// </summary>
        private double processingTime = 5;

        /// <summary>
        /// Stored in internal length units. The raw default of 1650 is not divided by UnitMaching
        /// until it is read through Aisle.
        /// </summary>
        private double _aisle = 1650;

        [Category("1. Node Info")]
        [DisplayName("ProcessingTime | ( second )")]
        [Browsable(false)]
        public double ProcessingTime
        {
            get
            {
                return this.processingTime / SettingList.Instance.TimeMatching;
            }
            set
            {
                this.processingTime = value * SettingList.Instance.TimeMatching;
            }
        }

        [Category("1. Node Info")]
        [DisplayName("AisleWidth | ( millimeter )")]
        [UnitVariable(true)]
        public double Aisle { 
            get
            {
                return this._aisle / SettingList.Instance.UnitMaching;
            }
            set 
            {
                this._aisle = value * SettingList.Instance.UnitMaching;
            } 
        }

        /// <summary>
        /// These IDs are kept exactly as read from the row. LoadXml does not shift them by
        /// IndexFactor.
        /// </summary>
        private uint leftSplitterID;
        private uint rightSplitterID;
        
        public uint LeftSplitterID
        {
            get
            {
                return leftSplitterID;
            }
            set
            {
                leftSplitterID = value;
            }
        }

        public uint RightSplitterID
        {
            get
            {
                return rightSplitterID;
            }
            set
            {
                rightSplitterID = value;
            }
        }
        public RefReelSplitter() : base()
        {
            ParentID = -1;
        }

        public RefReelSplitter(string blockName) : base(blockName)
        {
            ParentID = -1;
        }
        /// <summary>
        /// Each row of the ReelSplitter table becomes one splitter, and missing columns fall back
        /// to the given defaults. Nothing here catches errors, so a bad row or a duplicate ID stops
        /// the whole load.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            //  DB에서 조회
            System.Data.DataTable xmlTable = XmlDB.Instance.GetDataTablebyNodeName("ReelSplitter");

            foreach (System.Data.DataRow node in xmlTable.Rows)
            {
                string nodeName = TryGetString(node, "_name", string.Empty);

                uint nodeID = TryGetUInt(node, "_id", 0);
                int parentId = TryGetInt(node, "_parentID", -1);

                // With IndexFactor 1000, a row with _id 5 is stored under 1005.
                if (IndexFactor != 0)
                {
                    nodeID += IndexFactor;
                }

                RefReelSplitter tmpObj = new RefReelSplitter(nodeName);
                tmpObj.SetID(nodeID);
                tmpObj.SetName(nodeName);
                tmpObj.ProcessingTime = TryGetDouble(node, "processingTime", 5);
                tmpObj.Node_Layer = TryGetUInt(node, "Node_Layer", 1);
                tmpObj.ObjectColor = TryGetColor(node);
                tmpObj.Direction = TryGetPosition(node, "_direction", "0,0,0");
                tmpObj.Position = TryGetPosition(node, "Position", "0,0,0");
                tmpObj.Aisle = TryGetDouble(node, "_aisle", 1650);
                // The parent ID gets the same offset, so the link survives the shift. -1 means no
                // parent and is left unchanged.
                if (parentId != -1)
                {
                    tmpObj.ParentID = parentId + (int)IndexFactor;
                }
                tmpObj.leftSplitterID = TryGetUInt(node, "leftSplitterID", 0);
                tmpObj.rightSplitterID = TryGetUInt(node, "rightSplitterID", 0);

                // Position이 없으면 _startPosition 사용
                if (tmpObj.Position.X == 0 && tmpObj.Position.Y == 0)
                {
                    // Used only when both X and Y of Position are 0. Z is ignored in that check.
                    Vector3 position = TryGetPosition(node, "_startPosition", "0,0,0");
                    tmpObj.Position = position;
                }
                // Dictionary.Add throws on a key that is already present, so two rows whose IDs
                // match after the offset abort the loop.
                NodeReferenceByID.Add(tmpObj.ID, tmpObj);
            }
        }

        /// <summary>
        /// Undoing a delete puts the coupled children back into the map first and then the
        /// splitter, and it returns their IDs in that order. If an ID is already present, Add
        /// throws, the error is logged, and only the IDs added before that point are returned.
        /// </summary>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            List<uint> returnValue = new List<uint>();

            try
            {
                foreach (NodeReference item in CoupledModels)
                {
                    nodeReferenceByID.Add(item.ID, item);
                    returnValue.Add(item.ID);
                }

                nodeReferenceByID.Add(ID, this);
                returnValue.Add(ID);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }

            return returnValue;
        }

        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            // A purely vertical shift is refused with false. A zero vector passes and is applied
            // as a no-op.
            if (changePos.X == 0 && changePos.Y == 0 && changePos.Z != 0)
            {
                return false;
            }

            foreach (NodeReference tmpModel in CoupledModels)
            {
                tmpModel.Position += changePos;

                // Every link attached to a moved child gets a "MoveLink" entry holding its
                // endpoint IDs, keyed by link ID, and the list is created on first use. A link
                // with both ends among the children receives two entries.
                foreach (RefLink fromLink in tmpModel.FromLinked)
                {
                    //기본 config의 FIX모드의 경우 자동으로 이동되는 Link에 대한 처리가 필요
                    var linkIds = (fromLink.FromNode.ID, fromLink.ToNode.ID);
                    var setValue = ("MoveLink", (object)linkIds);
                    if (!returnData.ContainsKey((fromLink).ID))
                    {
                        returnData[(fromLink).ID] = new List<(string methodName, object param)>();
                    }
                    returnData[(fromLink).ID].Add(setValue);
                }

                foreach (RefLink toLink in tmpModel.ToLinked)
                {
                    //기본 config의 FIX모드의 경우 자동으로 이동되는 Link에 대한 처리가 필요
                    var linkIds = (toLink.FromNode.ID, toLink.ToNode.ID);
                    var setValue = ("MoveLink", (object)linkIds);
                    if (!returnData.ContainsKey((toLink).ID))
                    {
                        returnData[(toLink).ID] = new List<(string methodName, object param)>();
                    }
                    returnData[(toLink).ID].Add(setValue);
                }
            }

            Position += changePos;

            return true;
        }

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            foreach (NodeReference model in CoupledModels)
            {
                returnValues.Add(model);
            }
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefReelSplitter();
            }
            RefReelSplitter newObj = (obj as RefReelSplitter);

            // Copied through the public properties, so the value is unscaled on read and rescaled
            // on write.
            newObj.ProcessingTime = this.ProcessingTime;
            newObj.Aisle = this.Aisle;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, newObj);

            // Each child is copied on its own with a null target, so each child's own Copy
            // override creates its copy.
            for (int i = 0; i < this.CoupledModels.Count; i++)
            {
                this.CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, null);
            }

            return newObj;
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {

        }
    }
}

/*
 * Implements a group node that gathers OHT rail lines, points and stations in CoupledModels so
 * they can be moved, deleted, restored and copied together. LoadXml creates groups from the
 * "OhtRailLines" table; members add themselves to CoupledModels as their own tables load. Move
 * shifts every member and reports, through returnData, the links that must be redrawn, plus a bay
 * refresh under key 0.
 */
using System.Data;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefOhtRailLines : NodeReference
    {
        [StorableAttrubute(false)]
        public static int LoadLevel = 0;

        public RefOhtRailLines() : base()
        {
        }

        public RefOhtRailLines(string blockName) : base(blockName)
        {
        }

        /// <summary>
        /// Offsets only the group's own ID and parent ID. The empty catch skips a failing row
        /// silently, for example one whose ID is already in the dictionary.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable =
                XmlDB.Instance.GetDataTablebyNodeName("OhtRailLines");
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Point Info
                    string name = TryGetString(row, "_name", string.Empty);
                    uint id = TryGetUInt(row, "_id", 0);
                    int parentID = TryGetInt(row, "_parentID", -1);

                    if (IndexFactor != 0)
                    {
                        id = id + IndexFactor;
                    }

                    RefOhtRailLines refOhtRailLines = new RefOhtRailLines("OhtRailLines");
                    refOhtRailLines.SetID(id);
                    refOhtRailLines.SetName(name);
                    refOhtRailLines.Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                    refOhtRailLines.ObjectColor = TryGetColor(row);
                    refOhtRailLines.Position = TryGetPosition(row, "Position", "0,0,0");

                    if (parentID != -1) refOhtRailLines.ParentID = parentID + (int)IndexFactor;
                    NodeReferenceByID.Add(refOhtRailLines.ID, refOhtRailLines);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Undo 할 시 연결된 모델의 검색 최적화를 위해 NominIds에 등록한다.
        /// </summary>
        /// <param name="lstDeleteNodes">삭제한 모델 중 연결되어 있던 노드의 Id 리스트 </param>
        public override List<uint> DeleteUndo_Connect(Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> lstDeleteNodes)
        {
            // Re-registers every member and then the group itself, returning the IDs that were
            // added. Dictionary.Add throws on an ID already present; the exception is logged and
            // the list holds only the IDs added before it.
            List<uint> nominIds = new List<uint>();
            try
            {
                foreach (var coupledModel in CoupledModels)
                {
                    nodeReferenceByID.Add(coupledModel.ID, coupledModel);
                    nominIds.Add(coupledModel.ID);
                }

                nodeReferenceByID.Add(this.ID, this);
                nominIds.Add(this.ID);
            }
            catch (Exception ex)
            {
                Logger.ErrorLogger.SaveLog(ex);
            }
            return nominIds;
        }

        /// <summary>
        /// After the base delete, every member is appended to returnValues so the caller handles
        /// them along with the group.
        /// </summary>
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues,
            List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID,ref returnValues, deleteNodeIDs);
            foreach (var coupledModel in CoupledModels)
            {
                returnValues.Add(coupledModel);
            }
        }

        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            // Each member is shifted by changePos. Every link touching a member gets a
            // ("MoveLink", (from, to)) entry keyed by link ID, so a link between two members
            // collects two entries.
            foreach (var coupledModel in CoupledModels)
            {
                coupledModel.Position += changePos;

                foreach (var link in coupledModel.FromLinked)
                {
                    var para = (link.FromNode.ID, link.ToNode.ID);
                    var item = ("MoveLink", para);
                    if (!returnData.ContainsKey(link.ID))
                        returnData[link.ID] = new List<(string, object)>();
                    returnData[link.ID].Add(item);
                }
                foreach (var link in coupledModel.ToLinked)
                {
                    var para = (link.FromNode.ID, link.ToNode.ID);
                    var item = ("MoveLink", para);
                    if (!returnData.ContainsKey(link.ID))
                        returnData[link.ID] = new List<(string, object)>();
                    returnData[link.ID].Add(item);
                }
            }
            // Key 0 is used as a shared slot for a single group-level "BaySetting" request, not
            // tied to any link.
            if (returnData.ContainsKey(0) == false) returnData[0] = new List<(string, object)>();
            returnData[0].Add(("BaySetting", null));
            this.Position = this.Position + changePos;



            // Returns true to report a move, unlike the station's Move, which returns false.
            return true;
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        /// <summary>
        /// base.Copy fills the group copy first. Each member's own Copy then runs with the same
        /// maps, so a line member brings its stations and endpoints through RefOhtRailLine.Copy.
        /// Only the group copy is returned.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName,
            ObjectReference obj = null)
        {
            if (obj == null) obj = new RefOhtRailLines();
            RefOhtRailLines andyTrack = obj as RefOhtRailLines;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName,
                andyTrack);

            // 심플로 작성된 경로점들이 CoupledModels에 있는 경우 여기서 복사
            for (int i = 0; i < this.CoupledModels.Count; i++)
                this.CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName);

            return andyTrack;
        }
    }
}

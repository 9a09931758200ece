/*
 * Models one overhead-transport rail segment between two rail points. It holds curve, crab and
 * attachment flags, plus a bay list that is mirrored into a comma-joined ID string. LoadXml builds
 * segments from the "OhtRailLine" table and resolves both endpoints and the parent group from the
 * shared ID dictionary, so those nodes must already be registered; rows whose endpoints are
 * missing are skipped. Each loaded line is wired into its endpoints' ToLine/FromLine lists and
 * into its parent RefOhtRailLines group. Select can widen a pick to the whole group, and Copy
 * clones the line with its stations and endpoints under one shared copied group.
 */
using DevExpress.XtraGrid.Views.Grid;
using Logger;
using Jalvatia.Animation;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefOhtRailLine : RefLine
    {
        /// <summary>
        /// Static load-order value, kept out of storage by the attribute. It lies between the group
        /// value 0 and the station value 5, which fits LoadXml here needing groups present and
        /// station loading needing lines present.
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 4;

        /// <summary>
        /// Bay IDs as strings. AddBay keeps _bayList_ID in step with this list, but assigning
        /// BayList or calling BayList.AddRange does not, which is why LoadXml sets BayList_ID on
        /// its own.
        /// </summary>
        private List<String> _bay = new List<string>();
        private bool _isCrab;      // Crab 가능 여부
        private bool _isCurve;   // Curve 여부
        /// <summary>
        /// Stored as an int and exposed as ATTACHMENT through Attacment.
        /// </summary>
        private int _attachment;      // Part Attachment, Part의 Z축이 단면에 적용되는 옵션 Rigid : Z축이 단면과 일치, Loose : Z축이 시스템과 일치
        private String _bayList_ID = string.Empty;
        public List<String> BayList { get => _bay; set => _bay = value; }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("3.IsCurve")]
        [System.ComponentModel.Description("Curve설정 ")]
        public bool IsCurve
        {
            get
            {
                return _isCurve;
            }

            set
            {
                _isCurve = value;
            }
        }

        [System.ComponentModel.Category("1. Node Info")]
        [System.ComponentModel.DisplayName("5.Attatchment Type")]
        [System.ComponentModel.Description("Part Attachment, Part의 Z축이 단면에 적용되는 옵션 Rigid : Z축이 단면과 일치, Loose : Z축이 시스템과 일치")]
        public ATTACHMENT Attacment // Part Attachment, Part의 Z축이 단면에 적용되는 옵션 Rigid : Z축이 단면과 일치, Loose : Z축이 시스템과 일치
        {
            get
            {
                return (ATTACHMENT)_attachment;
            }

            set
            {
                // Goes from the enum to its name and back to an int. Enum.Parse also accepts a
                // numeric string, so an integer cast to ATTACHMENT in LoadXml that has no named
                // member passes through with its number unchanged.
                _attachment = (int)(Enum.Parse(typeof(ATTACHMENT), value.ToString()));
            }
        }

        public String BayList_ID
        {
            get
            {
                return _bayList_ID;
            }

            set
            {
                _bayList_ID = value;
            }
        }


        public bool IsCrab
        {
            get
            {
                return _isCrab;
            }

            set
            {
                _isCrab = value;
            }
        }



        public RefOhtRailLine() : base()
        {
        }

        public RefOhtRailLine(string blockName) : base(blockName)
        {
        }

        /// <summary>
        /// Builds a line from two known positions. An id of 0 or a null/empty name keeps the base
        /// defaults. Distance is the straight-line length, so sp (0,0,0) and ep (3,4,0) give 5. The
        /// final Translate moves the object to the start point.
        /// </summary>
        public RefOhtRailLine(uint layerName, uint toid, uint fromid, bool twoWay, Vector3 sp, Vector3 ep, uint id = 0, string name = null) : base()
        {
            Node_Layer = layerName;
            _toPoint_ID = toid;
            _fromPoint_ID = fromid;
            IsTwoWay = twoWay;
            StartPos = sp;
            EndPos = ep;

            if (id != 0)
                SetID(id);
            if (!String.IsNullOrEmpty(name))
                SetName(name);

            Distance = sp.DistanceTo(ep);

            Translate(sp.X, sp.Y, sp.Z);
        }

        public void AddBay(string bay)
        {
            _bay.Add(bay);
            setStrBayList();
        }

        /// <summary>
        /// Rebuilds the joined string from scratch on each call: ["B1","B2"] becomes "B1,B2", and
        /// an empty list gives "".
        /// </summary>
        private void setStrBayList()
        {
            _bayList_ID = "";
            for (int i = 0; i < _bay.Count; i++)
            {
                string _bayid = _bay[i];
                if (i == 0)
                {
                    _bayList_ID = _bayid.ToString();
                }
                else
                {
                    _bayList_ID += "," + _bayid.ToString();
                }
            }
        }

        /// <summary>
        /// Reads every "OhtRailLine" row. A non-zero IndexFactor shifts the row's own ID, its
        /// endpoint IDs and its parent ID by the same amount, so a second layout can be merged
        /// without its references colliding with IDs already in the dictionary.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("OhtRailLine");
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    // Point Info
                    string name = TryGetString(row, "_name", string.Empty);
                    uint fromPoint = TryGetUInt(row, "_fromPoint_ID", 0);
                    uint toPoint = TryGetUInt(row, "_toPoint_ID", 0);
                    uint id = TryGetUInt(row, "_id", 0);
                   
                    string bayid = TryGetString(row, "_bayList_ID", string.Empty); // 쉼표(,) 로 분리 변경해서 내부저장 함
                    int parentID = TryGetInt(row, "_parentID", -1);
                    List<string> bayList = new List<string>();
                    // For example, a factor of 1000 maps row id 5 with from-point 2 and to-point 3
                    // to 1005, 1002 and 1003.
                    if (IndexFactor != 0)
                    {

                        fromPoint = fromPoint + IndexFactor;
                        toPoint = toPoint + IndexFactor;
                        id = id + IndexFactor;
                    }

                    // Both endpoints must already be registered. If either is missing, the row is
                    // dropped without any log.
                    if (!NodeReferenceByID.TryGetValue(fromPoint, out NodeReference FromPoint))
                        continue;
                    if (!NodeReferenceByID.TryGetValue(toPoint, out NodeReference ToPoint))
                        continue;

                    // Bay List Sting 값 List<Bay> 으로 변경
                    RefOhtRailLine ohtRailLine = new RefOhtRailLine(name);
                    ohtRailLine._fromPoint_ID = FromPoint.ID;
                    ohtRailLine._toPoint_ID = ToPoint.ID;
                    ohtRailLine.PathWeight = TryGetUInt(row, "_pathWeight");
                    ohtRailLine.SpeedLimit = TryGetUInt(row, "_speedLimit", 2000);
                    ohtRailLine.Attacment = (ATTACHMENT)TryGetInt(row, "_attachment");
                    ohtRailLine.ObjectColor = TryGetColor(row);
                    if (parentID != -1) ohtRailLine.ParentID = parentID + (int)IndexFactor;
                    ohtRailLine.Node_Layer = TryGetUInt(row, "Node_Layer", 1);
                    // Empty pieces are discarded, so "B1,,B2" gives the list B1,B2, while
                    // BayList_ID keeps the raw text.
                    foreach (String _bay in bayid.Split(','))
                    {
                        if (!_bay.Equals(string.Empty))
                        {
                            bayList.Add(_bay);
                        }
                    }
                    (FromPoint as RefOhtRailPoint).ToLine.Add(ohtRailLine);
                    (ToPoint as RefOhtRailPoint).FromLine.Add(ohtRailLine);
                    ohtRailLine.SetName(name);
                    // The ID is set before the dictionary Add below. A duplicate ID makes Add
                    // throw, and the catch writes the exception to the console and moves on to the
                    // next row.
                    ohtRailLine.SetID(id);
                    ohtRailLine.StartPos = FromPoint.Position;
                    ohtRailLine.EndPos = ToPoint.Position;
                    // The midpoint of the endpoints, e.g. (0,0,0) and (10,0,0) give (5,0,0).
                    ohtRailLine.Position = (FromPoint.Position + ToPoint.Position) / 2;
                    ohtRailLine.IsTwoWay = TryGetBoolean(row, "_isTwoWay", false);
                    ohtRailLine.Distance = FromPoint.Position.DistanceTo(ToPoint.Position);
                    ohtRailLine.BayList_ID = bayid;
                    ohtRailLine.BayList.AddRange(bayList);
                    ohtRailLine.Disable = TryGetBoolean(row, "_disable", false);
                    ohtRailLine.IsCurve = TryGetBoolean(row, "_isCurve", false);
                    ohtRailLine.IsCrab = TryGetBoolean(row, "_isCrab", false);
                    // With no parent, ParentID stays -1, which casts to uint.MaxValue as the
                    // lookup key. The line is only added to the group's CoupledModels when that
                    // key holds a RefOhtRailLines.
                    if (NodeReferenceByID.ContainsKey((uint)ohtRailLine.ParentID))
                    {
                        if (NodeReferenceByID[(uint)ohtRailLine.ParentID] is RefOhtRailLines Lines)
                        {
                            Lines.CoupledModels.Add(ohtRailLine);
                        }
                    }
                    NodeReferenceByID.Add(ohtRailLine.ID, ohtRailLine);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        public override RefPoint GetPoint()
        {
            return new RefOhtRailPoint();
        }

        public override RefLine GetLine()
        {
            return new RefOhtRailLine();
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
        }

        /// <summary>
        /// The isMove argument is overwritten, so this override always reports false. If the
        /// selection holds one ID, the line selects itself and returns its own ID in the removed
        /// list. If the parent is already selected, null is returned so the group handles the pick.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> removedIds = new List<uint>();
            isMove = false;

            if (selectIDs.Count == 1)
            {
                removedIds.Add(ID);
                return (this, removedIds, isMove);
            }

            if (selectIDs.Contains((uint)ParentID))
                return (null, removedIds, isMove);

            if (!nodeReferenceByID.TryGetValue((uint)ParentID, out NodeReference parentNode))
                return (this, removedIds, isMove);
            if (parentNode is RefOhtRailLines group)
            {
                List<uint> nodeIdList = group.CoupledModels
                    .Where(model => model is RefOhtRailPoint).Select(model => model.ID).ToList();

                // Any() is required because All() is true on an empty list. Without it, a group
                // with no rail points would be promoted as soon as anything in it was picked.
                if (!selectIDs.Contains(parentNode.ID) && nodeIdList.Any() &&
                    nodeIdList.All(id => selectIDs.Contains(id)))
                {
                    // This mutates the caller's selection list, so later calls in the same pass
                    // see the group as selected and return null.
                    selectIDs.Add(parentNode.ID);
                    return (parentNode, removedIds, isMove);
                }
            }

            return (this, removedIds, isMove);
        }

        /// <summary>
        /// The flags are copied onto the target before base.Copy. The copied group is fetched or
        /// created first so the stations, the line and both endpoints can all be re-parented to it.
        /// Stations are copied before the line, and the endpoints after it.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName,
            ObjectReference obj = null)
        {
            if (obj == null) obj = new RefOhtRailLine();
            RefOhtRailLine oriLine = obj as RefOhtRailLine;
            oriLine.IsCrab = this.IsCrab;
            oriLine.Attacment = this.Attacment;
            oriLine.IsCurve = this.IsCurve;

            RefOhtRailLines og = CreateOrGetParent(nodeReferenceByID, CopiedNodeByOriID);
            oriLine.ParentID = (int)og.ID;

            // 스테이션 복사
            foreach (RefStation station in StationList)
            {
                CopyPointOrStation(station.ID, nodeReferenceByID, CopiedNodeByOriID,
                    pos, layerName, og);
            }

            // 라인 복사
            RefOhtRailLine ret = base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName,
                oriLine) as RefOhtRailLine;

            // 점 복사
            CopyPointOrStation(FromPointID, nodeReferenceByID, CopiedNodeByOriID,
                pos, layerName, og);
            CopyPointOrStation(ToPointID, nodeReferenceByID, CopiedNodeByOriID,
                pos, layerName, og);
            return ret;
        }

        /// <summary>
        /// Returns the group already copied for this line's original parent during the current
        /// copy. Otherwise it creates one, keyed by the original ParentID, so sibling lines copied
        /// together share a single new group.
        /// </summary>
        private RefOhtRailLines CreateOrGetParent(Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> copiedNodeByOriID)
        {
            if (ParentID != -1 && copiedNodeByOriID.TryGetValue((uint)ParentID, out NodeReference parent))
            {
                return parent as RefOhtRailLines;
            }

            RefOhtRailLines parentCopy = new RefOhtRailLines();
            // A line with ParentID -1 is keyed under uint.MaxValue, so parentless lines copied in
            // one operation also end up in one shared new group.
            copiedNodeByOriID[(uint)ParentID] = parentCopy;
            nodeReferenceByID.TryAdd(parentCopy.ID, parentCopy);

            return parentCopy;
        }

        private void CopyPointOrStation(uint originalId,
            Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> copiedNodeByOriID,
            Vector3 deltaPos, uint layerName,
            RefOhtRailLines copiedParent
        )
        {
            // The dictionary indexer throws KeyNotFoundException if originalId is not registered.
            // Whatever Copy returns is then attached to the copied group by setting its ParentID.
            NodeReference copied = nodeReferenceByID[originalId].Copy(ref nodeReferenceByID, copiedNodeByOriID,
                deltaPos, layerName) as NodeReference;
            copied.ParentID = (int)copiedParent.ID;
        }
    }
}

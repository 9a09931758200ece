/*
 * Describes a stacking equipment node that extends RefEQP with the part type and count it
 * generates, four timing values, a cell consumption count and per-model anode and cathode cell
 * counts. LoadXml reads the "StackEQP" table, or the "Stack" table when that is empty, lets the
 * shared RefEQP loader fill the common fields, and then sets the stack-specific ones. Copy carries
 * these fields over before the base copy runs. CheckInteGrity adds errors when the per-model
 * counts or the part type are missing.
 */
using Logger;
using Jalvatia.Animation;
using Jalvatia.Model.Base;
using Jalvatia.Database;
using System;
using THREE;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace Jalvatia.Animation.User
{
    public class RefStackEQP : RefEQP
    {
        [Browsable(false)]
        public uint ExportCapa { get; set; }
        [Browsable(false)]
        public uint ProcessingCapa { get; set; }
        [Browsable(false)]
        public PartQuantityOptions CheckPartQuantity { get; }

        private string _genPartType = string.Empty;
        [Category("1. Node Info")]
        [TypeConverter(typeof(FormatStringConverter))]
        public string GenPartType
        {
            get { return _genPartType; }
            set { _genPartType = value; }
        }

        private uint _genPartCnt = 1;
        [Category("1. Node Info")]
        [Browsable(false)]
        public uint GenPartCnt
        {
            get { return _genPartCnt; }
            set { _genPartCnt = value; }
        }

        /// <summary>
        /// The four time properties are shown in seconds, but the stored value is multiplied by
        /// SettingList.Instance.TimeMatching. Example: with a TimeMatching of 10, setting 20 stores
        /// 200 and reading gives back 20.
        /// </summary>
        [Category("2. 노드 Spec 정보")]
        [DisplayName("1.MoveToProcBufTime | ( second ) ")]
        public double MoveToProcBufTime { get { return _moveToProcBufTime / SettingList.Instance.TimeMatching; } set { _moveToProcBufTime = value * SettingList.Instance.TimeMatching; } }
        [Category("2. 노드 Spec 정보")]
        [DisplayName("2.PartFillTime | ( second ) ")]
        public double PartFillTime { get { return _jrFillTime / SettingList.Instance.TimeMatching; } set { _jrFillTime = value * SettingList.Instance.TimeMatching; } }
        [Category("2. 노드 Spec 정보")]
        [DisplayName("3.MoveToBenchBufTime | ( second ) ")]
        public double MoveToBenchBufTime { get { return _jrMoveToBenchBufTime / SettingList.Instance.TimeMatching; } set { _jrMoveToBenchBufTime = value * SettingList.Instance.TimeMatching; } }
        [Category("2. 노드 Spec 정보")]
        [DisplayName("4.MoveToOutPartTime | ( second ) ")]
        public double MoveToOutPartTime { get { return _jrMoveToOutTrayTime / SettingList.Instance.TimeMatching; } set { _jrMoveToOutTrayTime = value * SettingList.Instance.TimeMatching; } }

        /// <summary>
        /// The default of 150 is applied only when the row lacks _consumeCellCnt.
        /// </summary>
        [Category("1. Node Info")]
        [Description("설정된 Part를 생성하는데 소모되는 양,음 Cell 개수")]
        public int ConsumeCellCnt { get { return _consumeCellCnt; } set { _consumeCellCnt = value; } }
        [Category("1. Node Info")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ExpandableString AnodeCellCntByModel { get; set; }
        [Category("1. Node Info")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ExpandableString CathodeCellCntByModel{ get; set; }
        private double      _moveToProcBufTime;
        private double      _jrFillTime;
        private double      _jrMoveToBenchBufTime;
        private double      _jrMoveToOutTrayTime;
        private int         _consumeCellCnt;

        /// <summary>
        /// Marks standard values as supported and exclusive for GenPartType, so the property grid
        /// treats that property as a choice from a list rather than free text.
        /// </summary>
        private class FormatStringConverter : System.ComponentModel.StringConverter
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

        public RefStackEQP()
        {
            ParentID = -1;
        }

        public RefStackEQP(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public RefStackEQP(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }

        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dtReturnJR = XmlDB.Instance.GetDataTablebyNodeName("StackEQP");
            List<NodeReference> LstNode = new List<NodeReference>();

            // An empty "StackEQP" table makes the loader read the older "Stack" node name instead.
            // Every later column lookup in the loop uses whichever table was chosen.
            if (dtReturnJR.Rows.Count == 0)
                dtReturnJR = XmlDB.Instance.GetDataTablebyNodeName("Stack");

            foreach (DataRow row in dtReturnJR.Rows)
            {
                try
                {
                    string name = TryGetString(row, "_name", string.Empty);
                    uint id = TryGetUInt(row, "_id", 0);

                    RefStackEQP matMovingEQP = new RefStackEQP(name);
                    // LoadEqpXml returns the node to keep. It is cast back to RefStackEQP, so it
                    // must hand back a RefStackEQP.
                    matMovingEQP = (RefStackEQP)LoadEqpXml(IndexFactor, matMovingEQP, id, row, dtReturnJR);
                    
                    matMovingEQP.GenPartType = TryGetString(row, "_genPartType", string.Empty);
                    matMovingEQP.GenPartCnt = TryGetUInt(row, "_genPartCnt", 1);
                    // File values go through the second-based setters, so a missing column
                    // defaults to 20 seconds before TimeMatching scaling.
                    matMovingEQP.MoveToProcBufTime = TryGetDouble(row, "_moveToProcBufTime", 20);
                    matMovingEQP.PartFillTime = TryGetDouble(row, "_jrFillTime", 20);
                    matMovingEQP.MoveToBenchBufTime = TryGetDouble(row, "_jrMoveToBenchBufTime", 20);
                    matMovingEQP.MoveToOutPartTime = TryGetDouble(row, "_jrMoveToOutTrayTime", 20);
                    matMovingEQP.ConsumeCellCnt = TryGetInt(row, "_consumeCellCnt", 150);
                    // A present column is split on commas. For example, "3,4" gives the two
                    // entries "3" and "4". A missing column leaves the property null, which
                    // CheckInteGrity reports.
                    matMovingEQP.AnodeCellCntByModel = dtReturnJR.Columns.Contains("_anodeCellcntByModel") ? new ExpandableString(row["_anodeCellcntByModel"].ToString().Split(',')) : null;
                    matMovingEQP.CathodeCellCntByModel = dtReturnJR.Columns.Contains("_cathodeCellcntByModel") ? new ExpandableString(row["_cathodeCellcntByModel"].ToString().Split(',')) : null;

                    matMovingEQP.SetName(name);
                    // If the ID is already in the dictionary, Add throws and the row never reaches
                    // LstNode. The returned list therefore holds only the rows that were
                    // registered.
                    NodeReferenceByID.Add(matMovingEQP.ID, matMovingEQP);

                    LstNode.Add(matMovingEQP);
                }
                catch (Exception)
                {
                    
                }
            }
            return LstNode;
        }

        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefStackEQP();
            }
            RefStackEQP newnode = (RefStackEQP)obj as RefStackEQP;
            newnode.GenPartType = GenPartType;
            newnode.GenPartCnt = GenPartCnt;
            // MoveToProcBufTime is copied through its property, which divides and then multiplies
            // by TimeMatching. The other three times copy the stored fields directly.
            newnode.MoveToProcBufTime = MoveToProcBufTime;
            newnode._jrFillTime = _jrFillTime;
            newnode._jrMoveToBenchBufTime = _jrMoveToBenchBufTime;
            newnode._jrMoveToOutTrayTime = _jrMoveToOutTrayTime;

            newnode.ConsumeCellCnt = ConsumeCellCnt;
            newnode.AnodeCellCntByModel = AnodeCellCntByModel;
            newnode.CathodeCellCntByModel = CathodeCellCntByModel;

            // Stack-specific fields are set before base.Copy, so the base copy works on a node
            // that is already filled in.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName,newnode);
            return newnode;
        }

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
            if (AnodeCellCntByModel == null || CathodeCellCntByModel == null)
            {
                ErrorList.Add(new LogData
                {
                    ErrorType = ERRORTYPE.NONE,
                    ID = ID,
                    Name = Name,
                    LogDetail = "CntByModel 을 입력하지 않았습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = GetType().Name,
                    LayerName = Node_Layer
                });
                // Both checks write ErrorPos[ID] by index. If both fail, the later "Error GenPart"
                // label replaces "Error Model", while ErrorList keeps both entries.
                ErrorPos[ID] = ("Error Model", Position);
            }
            // Only an empty string counts as missing here, which is the value LoadXml assigns when
            // the column is absent.
            if (_genPartType == string.Empty)
            {
                ErrorList.Add(new LogData
                {
                    ErrorType = ERRORTYPE.SETTING_CHECK,
                    ID = ID,
                    Name = Name,
                    LogDetail = "GenPartType을 입력하지 않았습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = GetType().Name,
                    LayerName = Node_Layer
                });
                ErrorPos[ID] = ("Error GenPart", Position);
            }
        }
    }
}

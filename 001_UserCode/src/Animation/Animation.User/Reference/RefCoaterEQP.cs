/*
 * Defines the coater equipment node. Besides the equipment fields it takes from RefEQP, it carries
 * a generated part type and count, three timing values, a reverse ratio and a per-model count
 * list, all shown in the property grid. LoadXml builds one node per row of the coater table,
 * registers it in the shared ID dictionary and returns the nodes it made. Copy moves these values
 * onto a new or given node before the base copy. CheckInteGrity adds coater-specific entries after
 * the base checks, and timing values are stored scaled by SettingList.Instance.TimeMatching and
 * converted back on read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using THREE;
namespace Jalvatia.Animation.User
{
    #region Coater EQP
    [Category("\t\t\t\t\tCoater EQP\t\t\t\t\t")]
    public class RefCoaterEQP : RefEQP
    {
        /// <summary>
        /// These defaults match the fallbacks LoadXml uses: an empty part type and a count of 1.
        /// </summary>
        private string _genPartType = string.Empty;
        private uint _genPartCnt = 1;
        /// <summary>
        /// The three time fields hold values already multiplied by
        /// SettingList.Instance.TimeMatching, so they should be read and written through their
        /// properties to apply the scaling once in each direction.
        /// </summary>
        private double _moveToReadyBufTime;
        private double _rotationTime;
        private double _moveToWaitBufTime;
        private double _reverseRatio;
        private ExpandableString _cntByModel;
        public RefCoaterEQP()
        {
            ParentID = -1;
        }
        public RefCoaterEQP(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        [Browsable(false)]
        public uint ExportCapa { get; set; }

        [Browsable(false)]
        public uint ProcessingCapa { get; set; }

        [Browsable(false)]
        public PartQuantityOptions CheckPartQuantity { get; }

        [Category("1. Node Info")]
        [TypeConverter(typeof(FormatStringConverter))]
        public string GenPartType
        {
            get
            {
                return _genPartType;
            }
            set
            {
                _genPartType = value;
            }
        }
        

        [Category("1. Node Info")]
        [Browsable(false)]
        public uint GenPartCnt
        {
            get
            {
                return _genPartCnt;
            }
            set
            {
                _genPartCnt = value;
            }
        }
       
        [Category("2. Node Spec Info")]
        [DisplayName("1.MoveToReadyBufTime | ( second ) ")]
        public double MoveToReadyBufTime
        {
            get
            {

                // The getter divides by the current TimeMatching and the setter multiplies by it.
                // With TimeMatching 2, setting 40 stores 80 and reading gives 40 back; if
                // TimeMatching changes between the two, the value read changes with it. The other
                // two time properties work the same way.
                return _moveToReadyBufTime / SettingList.Instance.TimeMatching;
            }
            set
            {
                _moveToReadyBufTime = value * SettingList.Instance.TimeMatching;
            }
        }

        [Category("2. Node Spec Info")]
        [DisplayName("3.RotationTime | ( second ) ")]
        public double  RotationTime
        {
            get
            {

                return _rotationTime / SettingList.Instance.TimeMatching;
            }
            set
            {
                _rotationTime = value * SettingList.Instance.TimeMatching;
            }
        }

        [Category("2. Node Spec Info")]
        [DisplayName("2.MoveToWaitBufTime | ( second ) ")]
        public double MoveToWaitBufTime
        {
            get
            {
                return _moveToWaitBufTime / SettingList.Instance.TimeMatching;
            }
            set
            {
                _moveToWaitBufTime = value * SettingList.Instance.TimeMatching;
            }
        }

        [Category("1. Node Info")]
        [DisplayName("ReverseRatio | ( percent ) ")]
        [Description("Part reverse generation ratio")]
        public double ReverseRatio
        {
            // Stored as given, with no TimeMatching scaling; LoadXml defaults it to 50.
            get { return _reverseRatio; }
            set { _reverseRatio = value; }
        }

        [Category("1. Node Info")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ExpandableString CntByModel
        {
            get { return _cntByModel; }
            set { _cntByModel = value; }
        }


        // 1. Load_Xml
        #region Load Xml
        public static new int LoadLevel = 9;

        /// <summary>
        /// Tells the property grid that GenPartType offers standard values and accepts only those.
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
        /// <param name="IndexFactor"></param>
        /// <param name="NodeReferenceByID"></param>
        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            // Rows come from the CoaterEQP table; when it has no rows, the Coater table is read
            // instead, so either node name loads the same way.
            DataTable refCoaterTable = XmlDB.Instance.GetDataTablebyNodeName("CoaterEQP");
            List<NodeReference> coaterEQPs = new List<NodeReference>();
            if (refCoaterTable.Rows.Count == 0)
                refCoaterTable = XmlDB.Instance.GetDataTablebyNodeName("Coater");

            foreach (DataRow dataRow in refCoaterTable.Rows)
            {
                try
                {

                    string name = TryGetString(dataRow, "_name", string.Empty);
                    uint id = TryGetUInt(dataRow, "_id", 0);

                    RefCoaterEQP refNewNodeRef = new RefCoaterEQP(name);
                    // LoadEqpXml fills the shared equipment fields. If its result is not a
                    // RefCoaterEQP, the cast gives null and the next assignment throws, which the
                    // catch turns into a skipped row.
                    refNewNodeRef = LoadEqpXml(IndexFactor,refNewNodeRef, id, dataRow, refCoaterTable) as RefCoaterEQP;

                    refNewNodeRef.GenPartType = TryGetString(dataRow, "_genPartType", string.Empty);
                    refNewNodeRef.GenPartCnt = TryGetUInt(dataRow, "_genPartCnt", 1);
                    // These values are in seconds and pass through the setters, so they are stored
                    // scaled by TimeMatching; the defaults are 40, 10 and 10 seconds.
                    refNewNodeRef.MoveToReadyBufTime = TryGetDouble(dataRow, "_moveToReadyBufTime", 40);
                    refNewNodeRef.RotationTime = TryGetDouble(dataRow, "_rotationTime", 10);
                    refNewNodeRef.MoveToWaitBufTime = TryGetDouble(dataRow, "_moveToWaitBufTime", 10);
                    refNewNodeRef.ReverseRatio = TryGetDouble(dataRow, "_reverseRatio", 50);
                    // The cell is split on commas, so "2,3" becomes two entries and an empty cell
                    // gives one empty entry. A missing column leaves CntByModel null, which
                    // CheckInteGrity reports as an error.
                    refNewNodeRef.CntByModel = refCoaterTable.Columns.Contains("_cntByModel") ? new ExpandableString(dataRow["_cntByModel"].ToString().Split(',')) : null;

                    refNewNodeRef.SetName(name);
                    // Add throws on an ID already in the dictionary; the node is then neither
                    // registered nor returned, because the catch skips the rest of the row.
                    NodeReferenceByID.Add(refNewNodeRef.ID, refNewNodeRef);
                    coaterEQPs.Add(refNewNodeRef);
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return coaterEQPs;
        }
        #endregion Load_Xml
        
        // 6. Copy
        #region Copy
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefCoaterEQP();
            // A passed obj has to be a RefCoaterEQP for these assignments to succeed; the fields
            // are set on it before base.Copy fills the common parts.
            RefCoaterEQP refNodeReference = obj as RefCoaterEQP;

            refNodeReference.GenPartType = GenPartType;
            refNodeReference.GenPartCnt = GenPartCnt;
            // Time values go out through the getter and back in through the setter, so the stored
            // scaled value round-trips while TimeMatching is unchanged.
            refNodeReference.MoveToReadyBufTime = MoveToReadyBufTime;
            refNodeReference.RotationTime = RotationTime;
            refNodeReference.MoveToWaitBufTime = MoveToWaitBufTime;
            refNodeReference.ReverseRatio = ReverseRatio;
            refNodeReference.CntByModel = this.CntByModel;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refNodeReference);
            return refNodeReference;
        }

        #endregion Copy

        // 7. Check Data Error
        #region Check Data Error

        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, Vector3)> ErrorPos)
        {
            // The base checks run first, so their entries come before the coater ones in
            // ErrorList.
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);

            // Model Cnt정보를 입력하지 않은 경우 ------------------
            if (CntByModel == null)
            {
                ErrorList.Add(new LogData
                {
                    ErrorType = ERRORTYPE.ERROR,
                    ID = this.ID,
                    Name = this.Name,
                    LogDetail = "CntByModel 을 입력하지 않았습니다.",
                    ParentNodeName = this.GetParentNodeName(nodeReferenceByID),
                    Type = this.GetType().Name,
                    LayerName = this.Node_Layer
                });
                // ErrorPos is keyed by node ID. When both checks fail, the GenPart entry below
                // overwrites this one, while ErrorList keeps both records.
                ErrorPos[this.ID] = new System.ValueTuple<string, Vector3>("Error Model", this.Position);

            }

            // This is only a warning, unlike the missing CntByModel error. It fires for the empty
            // default left by the constructor and by LoadXml.
            if (_genPartType == string.Empty)
            {
                ErrorList.Add(new LogData
                {
                    ErrorType = ERRORTYPE.WARNING,
                    ID = this.ID,
                    Name = this.Name,
                    LogDetail = "GenPartType을 입력하지 않았습니다.",
                    ParentNodeName = this.GetParentNodeName(nodeReferenceByID),
                    Type = this.GetType().Name,
                    LayerName = this.Node_Layer
                });
                ErrorPos[this.ID] = new System.ValueTuple<string, Vector3>("Error GenPart", this.Position);

            }
        }
        
        #endregion
    }
    #endregion Coater
}

/*
 * Describes a slitter machine: an equipment node with settings for generated part and shaft part
 * types, five motion times in seconds, a reverse ratio, shaft capacities and a per-model count
 * list. LoadXml reads machines from the SlitterEQP table, or from the Slitter table as a fallback.
 * It hands the common equipment fields to LoadEqpXml before setting the slitter fields. Copy
 * carries every slitter setting into the target before the base copy. CheckInteGrity reports a
 * missing per-model count, part type or shaft part. The time properties convert between seconds
 * and a stored scale through SettingList.Instance.TimeMatching.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms.Design;
using Jalvatia.Database;
using Jalvatia.VirtualCamera;
using static Jalvatia.Animation.MainForm;
using static Jalvatia.Model.Base.GlobalVariables;
using Jalvatia.Model.Base;


namespace Jalvatia.Animation.User
{
    public class RefSlitterEQP : RefEQP
    {
        /// <summary>
        /// Kept out of the property grid by Browsable(false). Starts at 0.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public uint ExportCapa { get; set; } = 0;

        [System.ComponentModel.Browsable(false)]
        public uint ProcessingCapa { get; set; } = 0;

        [System.ComponentModel.Browsable(false)]
        public PartQuantityOptions CheckPartQuantity { get; }


        #region LoadLevel 

        public RefSlitterEQP()
        {
        }

        public RefSlitterEQP(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public RefSlitterEQP(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }

        #endregion

        #region FormatString

        /// <summary>
        /// Reports standard values as supported and exclusive for GenPartType. Unlike the shuttle
        /// rail converter, it does not override GetStandardValues.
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

        /// <summary>
        /// Same settings as FormatStringConverter, applied to GenShaftPart.
        /// </summary>
        private class FormatStringConverterShaft : StringConverter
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

        #endregion

        #region FormatStringProperty
        
        /// <summary>
        /// Part type the slitter generates. An empty value is reported by CheckInteGrity as a
        /// Deficit.
        /// </summary>
        [Category("1. Node Info"), TypeConverter(typeof(FormatStringConverter))]
        public string GenPartType { get => _genPartType; set => _genPartType = value; }

        /// <summary>
        /// Shaft part type. An empty value is reported by CheckInteGrity with ERRORTYPE.Other.
        /// </summary>
        [Category("1. Node Info"), TypeConverter(typeof(FormatStringConverterShaft))]
        public string GenShaftPart { get => _genShaftPart; set => _genShaftPart = value; }
        

        #endregion

        #region Additional Property
        
        /// <summary>
        /// The five time fields hold values already multiplied by TimeMatching. Read and write them
        /// through the properties to work in seconds.
        /// </summary>
        private double _moveToReadyBufTime;
        private double _rotationTime;
        private double _moveToLoadTime;
        private double _shaftLoadTime;
        private double _moveToOutConv;
        private double _reverseRatio;

        [Category("2. 노드 Spec 정보")]
        [DisplayName("1.MoveToReadyBufTime | ( second ) ")]
        public double MoveToReadyBufTime
        {
            // The getter divides and the setter multiplies by TimeMatching, so a round trip
            // returns the same seconds. Example: with TimeMatching 2, setting 40 stores 80 and
            // reading gives 40. If TimeMatching changes later, the value read changes too: a
            // stored 80 reads as 20 at TimeMatching 4.
            get => _moveToReadyBufTime / SettingList.Instance.TimeMatching;
            set => _moveToReadyBufTime = value * SettingList.Instance.TimeMatching;
        }

        [Category("2. 노드 Spec 정보")]
        [DisplayName("2.RotationTime | ( second ) ")]
        public double RotationTime
        {
            get => _rotationTime / SettingList.Instance.TimeMatching;
            set => _rotationTime = value * SettingList.Instance.TimeMatching;
        }

        [Category("2. 노드 Spec 정보")]
        [DisplayName("3.MoveToLoadTime | ( second ) ")]
        public double MoveToLoadTime
        {
            get => _moveToLoadTime / SettingList.Instance.TimeMatching;
            set => _moveToLoadTime = value * SettingList.Instance.TimeMatching;
        }

        [Category("2. 노드 Spec 정보")]
        [DisplayName("4.ShaftLoadTime | ( second ) ")]
        public double ShaftLoadTime
        {
            get => _shaftLoadTime / SettingList.Instance.TimeMatching;
            set => _shaftLoadTime = value * SettingList.Instance.TimeMatching;
        }

        [Category("2. 노드 Spec 정보")]
        [DisplayName("5.MoveToOutConvTime | ( second ) ")]
        public double MoveToOutConvTime
        {
            get => _moveToOutConv / SettingList.Instance.TimeMatching;
            set => _moveToOutConv = value * SettingList.Instance.TimeMatching;
        }
        
        /// <summary>
        /// Stored as given, with no TimeMatching scaling. LoadXml falls back to 50.
        /// </summary>
        [Category("1. Node Info")]
        [DisplayName("ReverseRatio | ( percent ) ")]
        public double ReverseRatio { get => _reverseRatio; set => _reverseRatio = value; }
       
        /// <summary>
        /// The defaults 3, 2, 2 and 2 of these shaft settings match the fallbacks LoadXml uses for
        /// missing columns.
        /// </summary>
        private int _maxNumInShaft = 3;
        [Category("3. 노드 Spec 정보 +")]
        [Description("Shaft가 들 수 있는 최대파트 개수")]
        public int MaxNumInShaft { get => _maxNumInShaft; set => _maxNumInShaft = value; }

        private int _inShaftCapa = 2;
        [Category("3. 노드 Spec 정보 +")]
        [Description("슬리터의 InBuf 최대 샤프트 개수")]
        public int InShaftCapa { get => _inShaftCapa; set => _inShaftCapa = value; }

        private int _outShaftCapa = 2;
        [Category("3. 노드 Spec 정보 +")]
        [Description("슬리터의 OutBuf 최대 샤프트 개수")]
        public int OutShaftCapa { get => _outShaftCapa; set => _outShaftCapa = value; }

        private int _initShaftCnt = 2;
        [Category("3. 노드 Spec 정보 +")]
        [Description("슬리터가 처음 보유한 샤프트 개수")]
        public int InitShaftCnt { get => _initShaftCnt; set => _initShaftCnt = value; }
        
        /// <summary>
        /// Null when the _cntByModel column is empty. CheckInteGrity reports that as an Error.
        /// </summary>
        private ExpandableString _cntByModel;

        [Category("1. Node Info"), TypeConverter(typeof(ExpandableObjectConverter))]
        public ExpandableString CntByModel
        {
            get => _cntByModel;
            set => _cntByModel = value;
        }

        private string _genPartType = string.Empty;
        private string _genShaftPart = string.Empty;
        #endregion
        
        #region LoadCopy

        /// <summary>
        /// Loads every slitter row, registers each node in NodeReferenceByID and returns the nodes
        /// loaded by this call.
        /// </summary>
        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            var dataTable = XmlDB.Instance.GetDataTablebyNodeName("SlitterEQP");

            var nodeList = new List<NodeReference>();

            // If the SlitterEQP table has no rows, the Slitter table is read instead. Rows from
            // the two tables are not combined.
            if (dataTable.Rows.Count == 0)
                dataTable = XmlDB.Instance.GetDataTablebyNodeName("Slitter");

            foreach (System.Data.DataRow itemRow in dataTable.Rows)
            {
                try
                {
                    var name = TryGetString(itemRow, "_name", string.Empty);
                    var id = TryGetUInt(itemRow, "_id", 0);

                    var nodeReference = new RefSlitterEQP();

                    // LoadEqpXml fills the shared equipment fields and returns the node, which is
                    // cast back to RefSlitterEQP. A result of another type throws
                    // InvalidCastException, and the catch below logs it.
                    nodeReference = (RefSlitterEQP) LoadEqpXml(IndexFactor, nodeReference, id, itemRow, dataTable);

                    var tillNgQty = TryGetString(itemRow, "_genShaftPart", string.Empty);
                    var tagID = TryGetUInt(itemRow, "_id", 0);
                    var initShaftCnt = TryGetInt(itemRow, "_initShaftCnt", 2);
                    var reverseRatio = TryGetDouble(itemRow, "_reverseRatio", 50);

                    nodeReference.GenPartType = TryGetString(itemRow, "_genPartType", string.Empty);
                    // The defaults are in seconds (40, 10, 20, 20, 20). They pass through the
                    // setters, so they are stored scaled by TimeMatching.
                    nodeReference.MoveToReadyBufTime = TryGetDouble(itemRow, "_moveToReadyBufTime", 40);
                    nodeReference.RotationTime = TryGetDouble(itemRow, "_rotationTime", 10);
                    nodeReference.MoveToLoadTime = TryGetDouble(itemRow, "_moveToLoadTime", 20);
                    nodeReference.ShaftLoadTime = TryGetDouble(itemRow, "_shaftLoadTime", 20);
                    nodeReference.MoveToOutConvTime = TryGetDouble(itemRow, "_moveToOutConv", 20);
                    nodeReference.GenShaftPart = TryGetString(itemRow, "_genShaftPart", string.Empty);
                    nodeReference.ReverseRatio = TryGetDouble(itemRow, "_reverseRatio", 50);
                    nodeReference.MaxNumInShaft = TryGetInt(itemRow, "_maxNumInShaft", 3);
                    nodeReference.InShaftCapa = TryGetInt(itemRow, "_inShaftCapa", 2);
                    nodeReference.OutShaftCapa = TryGetInt(itemRow, "_outShaftCapa", 2);
                    nodeReference.InitShaftCnt = TryGetInt(itemRow, "_initShaftCnt", 2);
                    nodeReference.GenShaftPart = TryGetString(itemRow, "_genShaftPart", string.Empty);
                    var cntByModel = TryGetString(itemRow, "_cntByModel", string.Empty);
                    // A non-empty value is split on commas, so "a,b,c" gives an ExpandableString
                    // of three entries. An empty or missing value leaves CntByModel null.
                    nodeReference.CntByModel = string.IsNullOrEmpty(cntByModel) ? null : new ExpandableString(cntByModel.Split(','));

                    nodeReference.SetName(name);

                    // Dictionary.Add throws on a duplicate ID. The catch then logs the error, and
                    // the node is left out of nodeList.
                    NodeReferenceByID.Add(nodeReference.ID, nodeReference);

                    nodeList.Add(nodeReference);
                }
                catch (Exception ex)
                {
                    // Row errors go to the error log, and loading continues with the next row.
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }

            return nodeList;
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies the slitter settings through the properties, then lets base.Copy handle the
        /// common fields. Times are read in seconds and written back through the setters, so the
        /// stored values match the source while TimeMatching stays the same.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID,
            Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj is null)
                obj = new RefSlitterEQP();

            var machine = obj as RefSlitterEQP;

            machine.GenPartType = GenPartType;
            machine.GenShaftPart = GenShaftPart;
            machine.MoveToReadyBufTime = MoveToReadyBufTime;
            machine.RotationTime = RotationTime;
            machine.MoveToLoadTime = MoveToLoadTime;
            machine.ShaftLoadTime = ShaftLoadTime;
            machine.MoveToOutConvTime = MoveToOutConvTime;
            machine.ReverseRatio = ReverseRatio;
            machine.MaxNumInShaft = MaxNumInShaft;
            machine.InShaftCapa = InShaftCapa;
            machine.OutShaftCapa = OutShaftCapa;
            machine.InitShaftCnt = InitShaftCnt;
            machine.CntByModel = CntByModel;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, machine);

            return machine;
        }

        #endregion

        #region Integrity

        /// <summary>
        /// Runs the base checks, then adds one LogData for each missing slitter setting. All three
        /// checks write ErrorPos[ID], so the last failing check sets the label. Example: with
        /// CntByModel null and GenShaftPart empty, ErrorList gets both entries and ErrorPos ends as
        /// "Error ShaftPart".
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList,
            ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);

            if (CntByModel == null)
            {
                ErrorList.Add(new LogData(LogData.ERRORTYPE.Error)
                {
                    ID = ID,
                    Name = Name,
                    LogDetail = "CntByModel 을 입력하지 않았습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = GetType().Name,
                    LayerName = this.Node_Layer
                });

                ErrorPos[ID] = ("Error Model", this.Position);
            }

            if (_genPartType == string.Empty)
            {
                ErrorList.Add(new LogData(LogData.ERRORTYPE.Deficit)
                {
                    ID = ID,
                    Name = Name,
                    LogDetail = "GenPartType을 입력하지 않았습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = GetType().Name,
                    LayerName = this.Node_Layer
                });

                ErrorPos[ID] = ("Error GenPart", this.Position);
            }

            if (_genShaftPart == string.Empty)
            {
                ErrorList.Add(new LogData(LogData.ERRORTYPE.Other)
                {
                    ID = ID,
                    Name = Name,
                    LogDetail = "GenShaftPart을 입력하지 않았습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = GetType().Name,
                    LayerName = this.Node_Layer
                });

                ErrorPos[ID] = ("Error ShaftPart", this.Position);
            }
        }

        #endregion

        #region Delete

        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues,
            List<uint> deleteNodeIDs)
        {
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
        }

        #endregion
    }
}

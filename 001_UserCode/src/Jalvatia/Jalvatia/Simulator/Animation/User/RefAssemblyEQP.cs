/*
 * Describes an assembly equipment node in the layout model: its jelly roll, can, cap and tray
 * handling times, its in/out capacity for each material, which materials it requires, and the part
 * type it generates. Time values are stored scaled by SettingList.Instance.TimeMatching, and the
 * properties show them in seconds. LoadXml builds one node per row of the "AssemblyEQP" table.
 * RefEQP.LoadEqpXml fills the shared equipment fields first, then the assembly-specific columns
 * are read and the node is registered by ID. Copy writes the assembly settings onto a target node
 * before handing it to the base copy, and CheckInteGrity adds an error when no part type is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using Jalvatia.Database;
using Jalvatia.Model.Base;

namespace Jalvatia.Animation.User
{
    public class RefAssemblyEQP : RefEQP
    {
        #region [STATIC]

        #endregion

        #region [VARIABLE]

        /// <summary>
        /// An empty value means no part type is configured, and CheckInteGrity reports that as an
        /// important error.
        /// </summary>
        private string _genPartType = string.Empty;

        /// <summary>
        /// Starts at 1, the same value LoadXml uses when the _genPartCnt column is missing.
        /// </summary>
        private uint _genPartCnt = 1;



        /// <summary>
        /// The three required flags start as true here and in LoadXml, so a row without these
        /// columns requires can, cap and jelly roll alike.
        /// </summary>
        private bool _isCanRequired = true;

        private bool _isCapRequired = true;

        private bool _isJellyRollRequired = true;
        #endregion

        #region [Browsable FALSE]

        [Browsable(false)]
        public uint ExportCapa { get; set; }

        [Browsable(false)]
        public uint ProcessingCapa { get; set; }

        [Browsable(false)]
        public PartQuantityOptions CheckPartQuantity { get; }
        #endregion

        #region [PROPERTIES]

        #region [TYPE]

        /// <summary>
        /// Uses FormatStringConverter, so the property grid offers this string as a choice from
        /// standard values rather than free text.
        /// </summary>
        [Category("1. Node Info")]
        [TypeConverter(typeof(FormatStringConverter))]
        public string GenPartType
        {
            get => _genPartType;
            set => _genPartType = value;
        }

        /// <summary>
        /// Hidden from the property grid, but LoadXml and Copy still set it.
        /// </summary>
        [Category("1. Node Info")]
        [Browsable(false)]
        public uint GenPartCnt
        {
            get => _genPartCnt;
            set => _genPartCnt = value;
        }
        #endregion

        /// <summary>
        /// Holds the time in internal units: the value set in seconds multiplied by TimeMatching.
        /// Every time field below is scaled the same way.
        /// </summary>
        private double _jellyUnloadTime = 0;

        [Category("2. Node Spec Info")]
        [DisplayName("1.JellyUnloadTime | ( second ) ")]
        public double JellyUnloadTime
        {
            // The getter divides at read time. With TimeMatching 10, setting 2 stores 20 and reads
            // back as 2. If TimeMatching changes between the set and the get, the value read
            // changes with it.
            get => _jellyUnloadTime / SettingList.Instance.TimeMatching;
            set => _jellyUnloadTime = value * SettingList.Instance.TimeMatching;
        }

        private double _canUnloadTime = 0;

        [Category("2. Node Spec Info")]
        [DisplayName("1.CanUnloadTime | ( second ) ")]
        public double CanUnloadTime
        {
            get => _canUnloadTime / SettingList.Instance.TimeMatching;
            set => _canUnloadTime = value * SettingList.Instance.TimeMatching;
        }

        private double _capUnloadTime = 0;

        [Category("2. Node Spec Info")]
        [DisplayName("1.CapUnloadTime | ( second ) ")]
        public double CapUnloadTime
        {
            get => _capUnloadTime / SettingList.Instance.TimeMatching;
            set => _capUnloadTime = value * SettingList.Instance.TimeMatching;
        }

        private double _jellyMoveToOutTime = 0;

        [Category("2. Node Spec Info")]
        [DisplayName("2.JellyMoveToOutTime | ( second ) ")]
        public double JellyMoveToOutTime
        {
            get => _jellyMoveToOutTime / SettingList.Instance.TimeMatching;
            set => _jellyMoveToOutTime = value * SettingList.Instance.TimeMatching;
        }

        private double _canMoveToOutTime = 0;

        [Category("2. Node Spec Info")]
        [DisplayName("2.CanMoveToOutTime | ( second ) ")]
        public double CanMoveToOutTime
        {
            get => _canMoveToOutTime / SettingList.Instance.TimeMatching;
            set => _canMoveToOutTime = value * SettingList.Instance.TimeMatching;
        }

        private double _capMoveToOutTime = 0;

        [Category("2. Node Spec Info")]
        [DisplayName("2.CapMoveToOutTime | ( second ) ")]
        public double CapMoveToOutTime
        {
            get => _capMoveToOutTime / SettingList.Instance.TimeMatching;
            set => _capMoveToOutTime = value * SettingList.Instance.TimeMatching;
        }

        private double _trayMoveToOutTime = 0;

        [Category("2. Node Spec Info")]
        [DisplayName("4.TrayMoveToOutTime | ( second ) ")]
        public double TrayMoveToOutTime
        {
            get => _trayMoveToOutTime / SettingList.Instance.TimeMatching;
            set => _trayMoveToOutTime = value * SettingList.Instance.TimeMatching;
        }

        private double _trayProcessingTime = 0;

        /// <summary>
        /// Shown in the grid as ProcessingTime. LoadXml defaults it to 60 seconds, while the other
        /// times default to 1.
        /// </summary>
        [Category("2. Node Spec Info")]
        [DisplayName("3.ProcessingTime | ( second ) ")]
        [Browsable(true)]
        public double TrayProcessingTime
        {
            get => _trayProcessingTime / SettingList.Instance.TimeMatching;
            set => _trayProcessingTime = value * SettingList.Instance.TimeMatching;
        }

        /// <summary>
        /// Capacities are plain counts with no time scaling. The fields start at 0, but LoadXml
        /// fills in 1 when a column is missing.
        /// </summary>
        private int _inJellyCapa = 0;

        [Category("2. Node Spec Info")]
        public int InJellyCapa
        {
            get => _inJellyCapa;
            set => _inJellyCapa = value;
        }

        private int _outJellyCapa = 0;

        [Category("2. Node Spec Info")]
        public int OutJellyCapa
        {
            get => _outJellyCapa;
            set => _outJellyCapa = value;
        }

        private int _inTrayCapa = 0;

        [Category("2. Node Spec Info")]
        public int InTrayCapa
        {
            get => _inTrayCapa;
            set => _inTrayCapa = value;
        }

        private int _outTrayCapa = 0;

        [Category("2. Node Spec Info")]
        public int OutTrayCapa
        {
            get => _outTrayCapa;
            set => _outTrayCapa = value;
        }

        private int _inCanCapa = 0;

        [Category("2. Node Spec Info")]
        public int InCanCapa
        {
            get => _inCanCapa;
            set => _inCanCapa = value;
        }

        private int _outCanCapa = 0;

        [Category("2. Node Spec Info")]
        public int OutCanCapa
        {
            get => _outCanCapa;
            set => _outCanCapa = value;
        }

        private int _inCapCapa = 0;

        [Category("2. Node Spec Info")]
        public int InCapCapa
        {
            get => _inCapCapa;
            set => _inCapCapa = value;
        }

        private int _outCapCapa = 0;

        [Category("2. Node Spec Info")]
        public int OutCapCapa
        {
            get => _outCapCapa;
            set => _outCapCapa = value;
        }

        [Category("3. Required Material")]
        public bool IsCanRequired
        {
            get => _isCanRequired;
            set => _isCanRequired = value;
        }
        [Category("3. Required Material")]
        public bool IsCapRequired
        {
            get => _isCapRequired;
            set => _isCapRequired = value;
        }
        [Category("3. Required Material")]
        public bool IsJellyRollRequired
        {
            get => _isJellyRollRequired;
            set => _isJellyRollRequired = value;
        }


        #endregion

        #region [CONSTRUCTOR]

        /// <summary>
        /// A ParentID of -1 means the node has no parent.
        /// </summary>
        public RefAssemblyEQP()
        {
            base.ParentID = -1;
        }

        public RefAssemblyEQP(string blockName) : base(blockName)
        {
            base.ParentID = -1;
        }


		/// <summary>
		/// Returns an empty list when the table does not exist, and otherwise one node for each row
		/// that loads without an exception.
		/// </summary>
		public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable source = XmlDB.Instance.GetDataTablebyNodeName("AssemblyEQP");

            List<NodeReference> list = new List<NodeReference>();

            if (source == null) return list;

            foreach (DataRow item in source.Rows)
            {
                try
                {
                    string eqpName = NodeReference.TryGetString(item, "_name", string.Empty);
                    // The ID is read as stored, and IndexFactor is passed on to LoadEqpXml
                    // together with it.
                    uint id = NodeReference.TryGetUInt(item, "_id", 0);
                    RefAssemblyEQP assemblyEQP = new RefAssemblyEQP(eqpName);

                    // LoadEqpXml fills the shared equipment fields and returns the node. The hard
                    // cast throws if that node is not a RefAssemblyEQP, and the catch below then
                    // skips the row.
                    assemblyEQP = (RefAssemblyEQP)RefEQP.LoadEqpXml(IndexFactor, assemblyEQP, id, item, source);
                    
                    assemblyEQP.GenPartType = NodeReference.TryGetString(item, "_genPartType", string.Empty);
                    assemblyEQP.GenPartCnt = NodeReference.TryGetUInt(item, "_genPartCnt", 1);

                    // Time columns are in seconds and go through the setters, so they are scaled
                    // into internal units as they load. A missing column falls back to 1 second.
                    assemblyEQP.JellyUnloadTime = NodeReference.TryGetDouble(item, "_jellyUnloadTime", 1);
                    assemblyEQP.CanUnloadTime = NodeReference.TryGetDouble(item, "_canUnloadTime", 1);
                    assemblyEQP.CapUnloadTime= NodeReference.TryGetDouble(item, "_capUnloadTime", 1);
                    
                    assemblyEQP.JellyMoveToOutTime = NodeReference.TryGetDouble(item, "_jellyMoveToOutTime", 1);
                    assemblyEQP.CanMoveToOutTime = NodeReference.TryGetDouble(item, "_canMoveToOutTime", 1);
                    assemblyEQP.CapMoveToOutTime = NodeReference.TryGetDouble(item, "_capMoveToOutTime", 1);
                    assemblyEQP.TrayMoveToOutTime = NodeReference.TryGetDouble(item, "_trayMoveToOutTime", 1);
                    assemblyEQP.TrayProcessingTime = NodeReference.TryGetDouble(item, "_trayProcessingTime", 60);

                    // Capacity columns default to 1 and the required flags to true when absent.
                    assemblyEQP.InJellyCapa = NodeReference.TryGetInt(item, "_inJellyCapa", 1);
                    assemblyEQP.OutJellyCapa = NodeReference.TryGetInt(item, "_outJellyCapa", 1);
                    assemblyEQP.InTrayCapa = NodeReference.TryGetInt(item, "_inTrayCapa", 1);
                    assemblyEQP.OutTrayCapa = NodeReference.TryGetInt(item, "_outTrayCapa", 1);
                    assemblyEQP.InCanCapa = NodeReference.TryGetInt(item, "_inCanCapa", 1);
                    assemblyEQP.OutCanCapa = NodeReference.TryGetInt(item, "_outCanCapa", 1);
                    assemblyEQP.InCapCapa = NodeReference.TryGetInt(item, "_inCapCapa", 1);
                    assemblyEQP.OutCapCapa = NodeReference.TryGetInt(item, "_outCapCapa", 1);
                    assemblyEQP.IsCanRequired = NodeReference.TryGetBoolean(item, "_isCanRequired", true);
                    assemblyEQP.IsCapRequired = NodeReference.TryGetBoolean(item, "_isCapRequired", true);
                    assemblyEQP.IsJellyRollRequired = NodeReference.TryGetBoolean(item, "_isJellyRollRequired", true);
                    assemblyEQP.SetName(eqpName);

                  
                    // Add throws on a duplicate ID, and the catch then skips the row. Because the
                    // dictionary is filled before the list, a duplicate never reaches the returned
                    // list.
                    NodeReferenceByID.Add(assemblyEQP.ID, assemblyEQP);
                    list.Add(assemblyEQP);
                }
                catch (Exception)
                {
                    // Any exception drops only the current row, and loading continues with the
                    // next one.
                    continue;
                }
            }
            return list;
        }
        #endregion


        /// <summary>
        /// Writes this node's assembly settings into obj, which is a new RefAssemblyEQP when none
        /// is passed. A passed obj must be a RefAssemblyEQP, or the as-cast yields null and the
        /// first assignment throws. base.Copy then handles the shared fields with the given
        /// position and layer.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, THREE.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
                obj = new RefAssemblyEQP();
            RefAssemblyEQP originalProcessOpNode = obj as RefAssemblyEQP;

            originalProcessOpNode.GenPartType = this.GenPartType;
            originalProcessOpNode.GenPartCnt = this.GenPartCnt;
            
            // Times pass through the getter and the setter, so the stored internal value carries
            // over, up to floating-point rounding, as long as TimeMatching is the same on both
            // sides.
            originalProcessOpNode.JellyUnloadTime = this.JellyUnloadTime;
            originalProcessOpNode.CanUnloadTime = this.CanUnloadTime;
            originalProcessOpNode.CapUnloadTime = this.CapUnloadTime;
            originalProcessOpNode.JellyMoveToOutTime = this.JellyMoveToOutTime;
            originalProcessOpNode.CanMoveToOutTime = this.CanMoveToOutTime;
            originalProcessOpNode.CapMoveToOutTime = this.CapMoveToOutTime;
            originalProcessOpNode.TrayMoveToOutTime = this.TrayMoveToOutTime;
            originalProcessOpNode.TrayProcessingTime = this.TrayProcessingTime;
            originalProcessOpNode.InJellyCapa = this.InJellyCapa;
            originalProcessOpNode.OutJellyCapa = this.OutJellyCapa;
            originalProcessOpNode.InTrayCapa = this.InTrayCapa;
            originalProcessOpNode.OutTrayCapa = this.OutTrayCapa;
            originalProcessOpNode.InCanCapa = this.InCanCapa;
            originalProcessOpNode.OutCanCapa = this.OutCanCapa;
            originalProcessOpNode.InCapCapa = this.InCapCapa;
            originalProcessOpNode.OutCapCapa = this.OutCapCapa;
            originalProcessOpNode.IsCanRequired = this.IsCanRequired;
            originalProcessOpNode.IsCapRequired = this.IsCapRequired;
            originalProcessOpNode.IsJellyRollRequired = this.IsJellyRollRequired;

            // Runs after the subclass fields are set, on the same target object that is returned.
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, originalProcessOpNode);
            return originalProcessOpNode;
        }
        /// <summary>
        /// Runs the base checks first, then adds an ERROR_IMPORTANT entry when the part type is an
        /// empty string.
        /// </summary>
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, THREE.Vector3)> ErrorPos)
        {
            base.CheckInteGrity(nodeReferenceByID, ref ErrorList, ref ErrorPos);
            if (_genPartType == string.Empty)
            {
                ErrorList.Add(new LogData
                {
                    ErrorType = ERRORTYPE.ERROR_IMPORTANT,
                    ID = this.ID,
                    Name = this.Name,
                    LogDetail = "GenPartType을 입력하지 않았습니다.",
                    ParentNodeName = GetParentNodeName(nodeReferenceByID),
                    Type = this.GetType().Name,
                    LayerName = this.Node_Layer
                });
                // The indexer overwrites any error position already stored for this ID, so the
                // GenPart marker replaces one the base check may have recorded.
                ErrorPos[ID] = (name: $"Error GenPart", pos: Position);
            }
        }

        /// <summary>
        /// Tells the property grid that the string has standard values and that only those may be
        /// chosen, which makes GenPartType a drop-down.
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

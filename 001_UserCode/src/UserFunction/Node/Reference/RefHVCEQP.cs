/*
 * Defines an equipment node that extends RefEQP with empty-part and filled-part capacities, four
 * unload, load and move times, and a WaitConvID value. LoadXml reads two XmlDB tables, "HVCEQP"
 * and "HVC". It fills the shared equipment fields through LoadEqpXml, adds the node-specific
 * fields, registers each node by ID and returns the loaded nodes as a list. Copy transfers the
 * capacities and times before the base copy runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using THREE;

namespace Jalvatia.Animation.User
{
    public class RefHVCEQP : RefEQP
    {

        #region 변수

        [Category("1. Node Info"), Description("Tray WaitConv ID")]
        public uint WaitConvID
        {
            get { return _waitID; }
            set { _waitID = value; }
        }

        [Category("1. Node Info"), Description("InEmptyPartCapa")]
        public int InEmptyPartCapa
        {
            get { return _inEmptyPartCapa; }
            set { _inEmptyPartCapa = value; }
        }
        [Category("1. Node Info"), Description("OutEmptyPartCapa")]
        public int OutEmptyPartCapa
        {
            get { return _outEmptyPartCapa; }
            set { _outEmptyPartCapa = value; }
        }

        [Category("1. Node Info"), Description("InEmptyPartCapa")]
        public int InFillPartCapa
        {
            get { return _inFillPartCapa; }
            set { _inFillPartCapa = value; }
        }

        [Category("1. Node Info"), Description("OutEmptyPartCapa")]
        public int OutFillPartCapa
        {
            get { return _outFillPartCapa; }
            set { _outFillPartCapa = value; }
        }


        /// <summary>
        /// The four times are entered in seconds and stored multiplied by
        /// SettingList.Instance.TimeMatching; with a factor of 10, setting 30 stores 300 and
        /// reading returns 30.
        /// </summary>
        [Category("2. Node Spec Info"), DisplayName("1. UnLoadTime | ( second ) ")]
        public double UnloadTime
        {
            get { return _unloadTime / SettingList.Instance.TimeMatching; }
            set { _unloadTime = value * SettingList.Instance.TimeMatching; }
        }

        [Category("2. Node Spec Info"), DisplayName("2. MoveToOutEmptyPartTime | ( second ) ")]
        public double MoveToOutEmptyPartTime
        {
            get { return _moveToOutEmptyPartTime / SettingList.Instance.TimeMatching; }
            set { _moveToOutEmptyPartTime = value * SettingList.Instance.TimeMatching; }
        }

        [Category("2. Node Spec Info"), DisplayName("3. LoadTime | ( second ) ")]
        public double LoadTime
        {
            get { return _loadTime / SettingList.Instance.TimeMatching; }
            set { _loadTime = value * SettingList.Instance.TimeMatching; }
        }

        [Category("2. Node Spec Info"), DisplayName("4. MoveToOutFillPartTime | ( second ) ")]
        public double MoveToOutFillPartTime
        {
            get { return _moveToOutFillPartTime / SettingList.Instance.TimeMatching; }
            set { _moveToOutFillPartTime = value * SettingList.Instance.TimeMatching; }
        }

        /// <summary>
        /// Get-only and never assigned in this class, so it keeps its type's default value.
        /// </summary>
        [Browsable(false)] public PartQuantityOptions CheckPartQuantity { get; }
        [Browsable(false)] public uint ExportCapa { get; set; }
        /// <summary>
        /// Capacities default to 6. The time fields hold 30 in stored units, so on a new instance
        /// the time getters return 30 divided by TimeMatching. A load with a missing column instead
        /// sets 30 seconds through the setter.
        /// </summary>
        private int _inFillPartCapa = 6;
        private int _outEmptyPartCapa = 6;
        private int _inEmptyPartCapa = 6;
        private int _outFillPartCapa = 6;
        private double _unloadTime = 30;
        private double _moveToOutEmptyPartTime = 30;
        private double _loadTime = 30;
        private double _moveToOutFillPartTime = 30;
        private uint _waitID;
        #endregion
        

        #region 생성자
        /// <summary>
        /// RefHVC
        /// </summary>
        public RefHVCEQP() : base()
        {
            ParentID = -1;
        }
        public RefHVCEQP(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }
        /// <summary>
        /// Only the name is passed on; ParentID is set to -1 here, as in the other two
        /// constructors.
        /// </summary>
        public RefHVCEQP(string blockName)
            : base(blockName)
        {
            ParentID = -1;
        }
        #endregion

        #region xml 파일을 써야할 경우 => tagname 처리, loadXML 함수 내부에서 Node.Leve(tag node)에 존재하는 변수들의 처리

        /// <summary>
        /// Returns an empty list when neither table exists; otherwise each table that exists is
        /// processed in turn. Every loaded node goes into NodeReferenceByID and then into the
        /// returned list, so a duplicate ID leaves the node out of both.
        /// </summary>
        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            var dtEQP = XmlDB.Instance.GetDataTablebyNodeName("HVCEQP");
            var dtHVC = XmlDB.Instance.GetDataTablebyNodeName("HVC");
            List<NodeReference> returnNode = new List<NodeReference>();
            if (dtEQP == null && dtHVC == null)
            {
                
                return returnNode;
            }
            if (dtEQP != null)
            {
                foreach (DataRow rowData in dtEQP.Rows)
                {
                    // Rows that throw are skipped silently, with nothing logged.
                    try
                    {
                        var readString = TryGetString(rowData, "_name", string.Empty);
                        var readID = TryGetUInt(rowData, "_id", 0);
                        var refHvcEQP = new RefHVCEQP(readString);
                        // The cast expects LoadEqpXml to return the same object it was given, with
                        // the shared fields and the offset ID already set.
                        refHvcEQP = (RefHVCEQP)LoadEqpXml(IndexFactor, refHvcEQP, readID, rowData, dtEQP);
                        refHvcEQP.InEmptyPartCapa = TryGetInt(rowData, "_inEmptyPartCapa", 6);
                        refHvcEQP.OutEmptyPartCapa = TryGetInt(rowData, "_outEmptyPartCapa", 6);
                        refHvcEQP.InFillPartCapa = TryGetInt(rowData, "_inFillPartCapa", 6);
                        refHvcEQP.OutFillPartCapa = TryGetInt(rowData, "_outFillPartCapa", 6);
                        refHvcEQP.UnloadTime = TryGetDouble(rowData, "_unloadTime", 30);
                        refHvcEQP.LoadTime = TryGetDouble(rowData, "_loadTime", 30);
                        refHvcEQP.MoveToOutEmptyPartTime = TryGetDouble(rowData, "_moveToOutEmptyPartTime", 30);
                        refHvcEQP.MoveToOutFillPartTime = TryGetDouble(rowData, "_moveToOutFillPartTime", 30);
                        refHvcEQP.WaitConvID = TryGetUInt(rowData, "_waitID", 0);
                        // Sets the name again after the shared loading step, using the row's
                        // _name.
                        refHvcEQP.SetName(readString);
                        NodeReferenceByID.Add(refHvcEQP.ID, refHvcEQP);
                        returnNode.Add(refHvcEQP);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            if (dtHVC != null)
            {
                foreach (DataRow rowData in dtHVC.Rows)
                {
                    try
                    {
                        // Unlike the HVCEQP rows, the name and ID are read straight from the row,
                        // so a missing or null _id column throws and the row is skipped.
                        var readString = rowData["_name"].ToString();
                        var readID = Convert.ToUInt32(rowData["_id"]);
                        // Created without a name; the name is set later by SetName.
                        var HVCAddSpec = new RefHVCEQP();
                        HVCAddSpec = (RefHVCEQP)LoadEqpXml(IndexFactor, HVCAddSpec, readID, rowData, dtHVC);
                        HVCAddSpec.InEmptyPartCapa = TryGetInt(rowData, "_inEmptyPartCapa", 6);
                        HVCAddSpec.OutEmptyPartCapa = TryGetInt(rowData, "_outEmptyPartCapa", 6);
                        HVCAddSpec.InFillPartCapa = TryGetInt(rowData, "_inFillPartCapa", 6);
                        HVCAddSpec.OutFillPartCapa = TryGetInt(rowData, "_outFillPartCapa", 6);
                        HVCAddSpec.UnloadTime = TryGetDouble(rowData, "_unloadTime", 30);
                        HVCAddSpec.LoadTime = TryGetDouble(rowData, "_loadTime", 30);
                        HVCAddSpec.MoveToOutEmptyPartTime = TryGetDouble(rowData, "_moveToOutEmptyPartTime", 30);
                        HVCAddSpec.MoveToOutFillPartTime = TryGetDouble(rowData, "_moveToOutFillPartTime", 30);
                        HVCAddSpec.WaitConvID = TryGetUInt(rowData, "_waitID", 0);

                        HVCAddSpec.SetName(readString);
                        NodeReferenceByID.Add(HVCAddSpec.ID, HVCAddSpec);
                        returnNode.Add(HVCAddSpec);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            return returnNode;
        }

        /// <summary>
        /// Copies the capacities and times through their properties onto a new or given RefHVCEQP,
        /// which keeps the stored values as long as TimeMatching is unchanged. It then runs
        /// RefEQP's copy on the filled object.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefHVCEQP();
            }
            RefHVCEQP refHVCEQP = obj as RefHVCEQP;
            refHVCEQP.InFillPartCapa = InFillPartCapa;
            refHVCEQP.OutEmptyPartCapa = OutEmptyPartCapa;
            refHVCEQP.InEmptyPartCapa = InEmptyPartCapa;
            refHVCEQP.OutFillPartCapa = OutFillPartCapa;
            refHVCEQP.UnloadTime = UnloadTime;
            refHVCEQP.MoveToOutEmptyPartTime = MoveToOutEmptyPartTime;
            refHVCEQP.LoadTime = LoadTime;
            refHVCEQP.MoveToOutFillPartTime = MoveToOutFillPartTime;


            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refHVCEQP);
            return refHVCEQP;
        }
        #endregion
    }
}

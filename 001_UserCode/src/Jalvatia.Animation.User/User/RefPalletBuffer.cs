/*
 * A pallet buffer node whose part-generation settings are edited in the property grid under "1.
 * Node Info". LoadXml builds one node per row of the "PalletBuffer" table, shifts its ID and
 * parent ID by IndexFactor, and registers it in the shared dictionary. Failing rows are dropped
 * silently. ProcessingTime is stored scaled by SettingList.Instance.TimeMatching and unscaled when
 * read, so the loader and Copy have to respect that scaling.
 */
using DevExpress.XtraEditors;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;
using static Jalvatia.Database.XmlDB;

namespace Jalvatia.Animation.User
{
    public class RefPalletBuffer : NodeReference
    {
        /// <summary>
        /// Reports that GenPartType has a standard value list and that the grid should accept only
        /// values from it. This class supplies no values of its own.
        /// </summary>
        class FormatStringConverter : StringConverter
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
        /// Static, so it is shared by every pallet buffer, and excluded from storage by its
        /// attribute.
        /// </summary>
        [StorableAttrubute(false)]
        public static int LoadLevel = 9;

        string _genPartType = string.Empty;        

        [Category("1. Node Info")]
        [TypeConverter(typeof(FormatStringConverter))]
        public string GenPartType
        {
            get { return _genPartType; }
            set { _genPartType = value; }
        }

        uint _genPartCnt = 1;        
        [Category("1. Node Info")]
        [DisplayName("InitialPartCnt")]
        [Description("Sim 시작 시 가지고 있는 Part의 수량입니다.")]
        public UInt32 GenPartCnt { get { return _genPartCnt; } set { _genPartCnt = value; } }

        uint _minPartCnt = 0;
        [Category("1. Node Info")]
        public uint MinPartCnt
        {
            get { return _minPartCnt; }
            set { _minPartCnt = value; }
        }

        /// <summary>
        /// A new instance starts at 0, but LoadXml uses 10 when the column is missing.
        /// </summary>
        uint _maxPartCnt = 0;
        [Category("1. Node Info")]
        public uint MaxPartCnt
        {
            get { return _maxPartCnt; }
            set { _maxPartCnt = value; }
        }

        uint _pickingConvID = 0;
        [Category("1. Node Info")]
        public uint PickingConvID
        {
            get { return _pickingConvID; }
            set { _pickingConvID = value; }
        }

        string _machingPartList = string.Empty;

        [Category("1. Node Info")]
        public string MachingPartList
        {
            get { return _machingPartList; }
            set { _machingPartList = value; }
        }


        bool _returnPartGen = true;
        [Category("1. Node Info")]
        [Description("채울 파트가 생기기 전까지 계속 파트를 생성합니다.")]
        public bool ReturnPartGen
        {
            get { return _returnPartGen; }
            set { _returnPartGen = value; }
        }

        /// <summary>
        /// The field holds the value multiplied by TimeMatching, and the getter divides it back.
        /// With TimeMatching 2, setting 10 stores 20 and reads back 10. A TimeMatching of 0 makes
        /// the getter's double division return infinity or NaN.
        /// </summary>
        double _processingTime = 10;
        [Category("1. Node Info")]
        [DisplayName("ProcessingTime | ( second )")]
        [Description("Pallet 가 배출되기까지의 시간.")]
        public double ProcessingTime { get { return _processingTime / SettingList.Instance.TimeMatching; } set { _processingTime = value * SettingList.Instance.TimeMatching; } }



        /// <summary>
        /// All three constructors reset ParentID to -1, the "no parent" value that LoadXml tests
        /// before offsetting.
        /// </summary>
        public RefPalletBuffer() : base()
        {
            this.ParentID = -1;
        }

        public RefPalletBuffer(string blockName) : base(blockName)
        {
            this.ParentID = -1;
        }

        public RefPalletBuffer(uint id, string name) : base(id, name)
        {
            this.ParentID = -1;
        }       

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dataTable = XmlDB.Instance.GetDataTablebyNodeName("PalletBuffer");
            foreach (DataRow dr in dataTable.Rows)
            {
                try
                {
                    //여기에 데이터 하나씩 Models에 넣어 준다. 
                    string _name = TryGetString(dr, "_name", string.Empty);
                    uint _id = TryGetUInt(dr, "_id", 0);
                    int _parentID = TryGetInt(dr, "_parentID", -1);

                    if (IndexFactor != 0)
                    {
                        _id += IndexFactor;
                    }

                    RefPalletBuffer NewPalletBufferBlock = new RefPalletBuffer(_name);
                    NewPalletBufferBlock.SetID(_id);
                    NewPalletBufferBlock.SetName(_name);
                    NewPalletBufferBlock.Node_Layer = TryGetUInt(dr, "Node_Layer", 1);
                    NewPalletBufferBlock.GenPartType = TryGetString(dr, "_genPartType", string.Empty);
                    NewPalletBufferBlock.GenPartCnt = TryGetUInt(dr, "_genPartCnt", 1);
                    NewPalletBufferBlock.MinPartCnt = TryGetUInt(dr, "_minPartCnt", 0);
                    NewPalletBufferBlock.MaxPartCnt = TryGetUInt(dr, "_maxPartCnt", 10);
                    NewPalletBufferBlock.PickingConvID = TryGetUInt(dr, "_pickingConvID", 0);
                    NewPalletBufferBlock.MachingPartList = TryGetString(dr, "_machingPartList", string.Empty);
                    NewPalletBufferBlock.ReturnPartGen = TryGetBoolean(dr, "_returnPartGen", true);
                    // This writes the field directly, so the stored number is treated as already
                    // scaled. A stored 20 with TimeMatching 2 reads back as a ProcessingTime of
                    // 10.
                    NewPalletBufferBlock._processingTime = TryGetDouble(dr, "_processingTime", 10);

                    if (_parentID != -1)
                    {
                        NewPalletBufferBlock.ParentID = _parentID + (int)IndexFactor;
                    }
                    NewPalletBufferBlock.Position = TryGetPosition(dr, "Position", "0,0,0");

                    NewPalletBufferBlock.ObjectColor = TryGetColor(dr);

                    // A duplicate ID makes Add throw. The empty catch then drops the row without a
                    // log.
                    NodeReferenceByID.Add(NewPalletBufferBlock.ID, NewPalletBufferBlock);
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// The settings are copied onto a new RefPalletBuffer before the base copy runs.
        /// ProcessingTime goes through the property, so reading divides by TimeMatching and writing
        /// multiplies by it again. The stored field is unchanged while TimeMatching stays the same.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefPalletBuffer();
            }
            var copyObj = obj as RefPalletBuffer;
            copyObj.GenPartType = GenPartType;
            copyObj.GenPartCnt = GenPartCnt;
            copyObj.MinPartCnt = MinPartCnt;
            copyObj.MaxPartCnt = MaxPartCnt;
            copyObj.ReturnPartGen = ReturnPartGen;
            copyObj.ProcessingTime = ProcessingTime;
            copyObj.MachingPartList = MachingPartList;
            return base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, copyObj);
        }



    }
}

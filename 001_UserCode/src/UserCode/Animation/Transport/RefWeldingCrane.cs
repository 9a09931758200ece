/*
 * Defines a welding crane node with import, export and processing capacities, a processing time
 * scaled by a global time factor, an MTBF switch, a part-quantity check and X/Y/Z rotation, all
 * exposed to a property grid and filled from the WeldingCrane XML table. LoadXml makes a node per
 * row by name and hands it to LoadEqpXml, which copies the row's columns in and sets the shifted
 * ID. LoadXml then sets the name and adds the node to the caller's dictionary and to the list it
 * returns. Any row that throws is logged and left out of both.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using Jalvatia.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User.UserClass
{
    public class RefWeldingCrane : NodeReference
    {
        /// <summary>
        /// These are the defaults for a node built in code. LoadEqpXml uses 4 for every missing
        /// capacity column, so a loaded row without _processingCapa ends up with 4 instead of 20.
        /// </summary>
        uint _importCapa = 4;
        uint _exportCapa = 4;
        uint _processingCapa = 20;
        /// <summary>
        /// This is the scaled value behind ProcessingTime, so the default 5 reads back as 5 divided
        /// by TimeMatching.
        /// </summary>
        double processingTime = 5;
        bool _bAvailableMtbf;
        string _checkPartQuantity = PartQuantityOptions.WholeNodeQuantityOK.ToString();
        DistStruct _distMttf;
        DistStruct _distMttr;

        /// <summary>
        /// The rotate properties map straight onto the base node's Rotation components rather than
        /// onto fields of this class.
        /// </summary>
        [Browsable(true)]
        [Category("0. Obj Info")]
        [DisplayName("6.Rotate X")]
        [Description("Obj의 회전값입니다.")]
        [StorableAttrubute(true)]
        public virtual float CurrentRotateX { get => Rotation.X; set => Rotation.X = value; }

        [Browsable(true)]
        [Category("0. Obj Info")]
        [DisplayName("6.Rotate Y")]
        [Description("Obj의 회전값입니다.")]
        [StorableAttrubute(true)]
        public virtual float CurrentRotateY { get => Rotation.Y; set => Rotation.Y = value; }

        [Browsable(true)]
        [Category("0. Obj Info")]
        [DisplayName("6.Rotate Z")]
        [Description("Obj의 회전값입니다.")]
        [StorableAttrubute(true)]
        public virtual float CurrentRotateZ { get => Rotation.Z; set => Rotation.Z = value; }
        [Category("1. Node Info")]
        [Description("ImportCapa")]
        [Browsable(false)]
        public uint ImportCapa { get => _importCapa; set => _importCapa = value; }

        [Category("1. Node Info")]
        [Description("ExportCapa")]
        public uint ExportCapa { get => _exportCapa; set => _exportCapa = value; }

        [Category("1. Node Info")]
        [Description("프로세싱 Capa")]

        public uint ProcessingCapa { get => _processingCapa; set => _processingCapa = value; }

        /// <summary>
        /// Values are multiplied by SettingList TimeMatching on set and divided by its current
        /// value on get. With TimeMatching 4, setting 2 stores 8 and reads back 2. A change to
        /// TimeMatching in between alters what is read.
        /// </summary>
        [Category("1. Node Info")]
        [DisplayName("ProcessingTime | ( second ) ")]
        [Browsable(false)]
        public double ProcessingTime
        {
            get
            {
                return (processingTime / SettingList.Instance.TimeMatching);
            }
            set
            {
                processingTime = value * SettingList.Instance.TimeMatching;
            }
        }
        [Category("1. Node Info")]
        [DisplayName("AvailableMTBF")]
        public bool bAvailableMTBF
        {
            get { return _bAvailableMtbf; }
            set { _bAvailableMtbf = value; }
        }

        /// <summary>
        /// Shown in the property grid as an expandable, read-only entry, as is DistMttr below.
        /// </summary>
        [DisplayName("MTTF")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("1. Node Info")]
        [ReadOnly(true)]
        public DistStruct DistMttf
        {
            get { return _distMttf; }
            set { _distMttf = value; }
        }
        [DisplayName("MTTR")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Category("1. Node Info")]
        [ReadOnly(true)]
        public DistStruct DistMttr
        {
            get { return _distMttr; }
            set { _distMttr = value; }
        }
        [Category("1. Node Info")]
        [Description("CheckPartQuantity")]
        public PartQuantityOptions CheckPartQuantity
        {
            // The value is kept as the enum name text, and Enum.Parse throws when the text names
            // no PartQuantityOptions value.
            get => (PartQuantityOptions)Enum.Parse(typeof(PartQuantityOptions), _checkPartQuantity);
            set => _checkPartQuantity = value.ToString();
        }

        [StorableAttrubute(false)]
        THREE.Vector3 p1;

        double _width;
        double _height;
        double _depth;

        bool _exportPartIsEmpty;
        uint _inViaConvID, _outViaConvID;

        /// <summary>
        /// ParentID is set to -1 here and in the ID-taking constructor, but not in the
        /// parameterless one.
        /// </summary>
        public RefWeldingCrane(string blockName) : base(blockName)
        {
            this.ParentID = -1;
        }

        public RefWeldingCrane()
        {

        }

        ////생성자 2 : 인스탄스 전용
        public RefWeldingCrane(uint id, string name) : base(id, name)
        {
            this.ParentID = -1;
        }

        /// <summary>
        /// Gives back an empty list if the table is absent, else one node per row that loads
        /// without throwing.
        /// </summary>
        public static List<NodeReference> LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            List<NodeReference> lstNode = new List<NodeReference>();
            //Xml로 디비 가져오기
            XmlDB xmlDB = XmlDB.Instance;
            DataTable dt = xmlDB.GetDataTablebyNodeName("WeldingCrane");
            if (dt == null)
            {
                return lstNode;
            }

            foreach (System.Data.DataRow reader in dt.Rows)
            {
                try
                {
                    string name = NodeReference.TryGetString(reader, "_name", string.Empty);
                    uint ID = NodeReference.TryGetUInt(reader, "_id", 0);


                    RefWeldingCrane refLast = new RefWeldingCrane(name);
                    // The same new instance is both the target and the eqpSample argument, and it
                    // comes back with its ID set.
                    refLast = refLast.LoadEqpXml(IndexFactor, refLast, ID, reader, dt);
                    refLast.SetName(name);
                    // 노드 레퍼런스에 넣는다.
                    NodeReferenceByID.Add(refLast.ID, refLast);
                    // Runs only after the dictionary Add succeeds. A duplicate ID throws there,
                    // and the catch skips this list entry as well.
                    lstNode.Add(refLast);
                }
                catch (Exception ex)
                {
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }
            return lstNode;
        }

        [StorableAttrubute(false)]
        public static int LoadLevel = 9;

        /// <summary>
        /// Fills eqpSample, not this, from the row and returns it. Exceptions propagate to LoadXml,
        /// which logs them.
        /// </summary>
        public RefWeldingCrane LoadEqpXml(uint IndexFactor, RefWeldingCrane eqpSample, uint ID, DataRow reader, DataTable dt)
        {
            try
            {
                uint NodeLayer = NodeReference.TryGetUInt(reader, "Node_Layer", 1);
                string CheckPartQuantity = NodeReference.TryGetString(reader, "_checkPartQuantity", PartQuantityOptions.WholeNodeQuantityOK.ToString());
                // The row's _id is shifted by IndexFactor, so 7 with IndexFactor 100 gives 107; a
                // missing _id yields IndexFactor alone.
                if (IndexFactor != 0)
                {
                    ID = ID + IndexFactor;
                }
                THREE.Vector3 p1 = TryGetPosition(reader, "_p1", "0,0,0");
                THREE.Vector3 p2 = TryGetPosition(reader, "_p2", "0,0,0");
                var object0 = UtillFunction.CreateRectangle(p1, p2);

                // This goes through the ProcessingTime setter, so the field stores the integer
                // times TimeMatching; a missing column gives 1.
                eqpSample.ProcessingTime = TryGetInt(reader, "processingTime", 1);
                eqpSample.Position = TryGetPosition(reader, "Position", "0,0,0");
                eqpSample.Node_Layer = NodeLayer;
                eqpSample.ProcessingCapa = TryGetUInt(reader, "_processingCapa", 4);
                eqpSample.ImportCapa = TryGetUInt(reader, "_importCapa", 4);
                eqpSample.ExportCapa = TryGetUInt(reader, "_exportCapa", 4);
                eqpSample.bAvailableMTBF = TryGetBoolean(reader, "_bAvailableMtbf", false);
                // An unknown _checkPartQuantity name makes Enum.Parse throw, which ends loading of
                // this row.
                eqpSample.CheckPartQuantity = (PartQuantityOptions)Enum.Parse(typeof(PartQuantityOptions), CheckPartQuantity);
                eqpSample.CurrentRotateX = (float)TryGetDouble(reader, "CurrentRotateX", 0);
                eqpSample.CurrentRotateY = (float)TryGetDouble(reader, "CurrentRotateY", 0);
                eqpSample.CurrentRotateZ = (float)TryGetDouble(reader, "CurrentRotateZ", 0);
                eqpSample.ObjectColor = TryGetColor(reader);
                eqpSample.ModelFilePath = TryGetString(reader, "modelFilePath", "");

                // 새로운 키방식을 사용한다. 엘리먼트 값으로 부터 찾아낸다.
                eqpSample.SetID(ID);
                return eqpSample;

            }
            catch (Exception ex)
            {
                throw;
            }

        }



    }                                              //End Class
}                                                  //End NameSpace

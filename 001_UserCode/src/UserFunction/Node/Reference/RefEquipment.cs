/*
 * Defines an equipment node with size, rotation, capacity and timing settings, read from the
 * "Equipment" table of XmlDB. LoadXml creates one node per row and hands it to LoadEqpXml, which
 * fills the fields from the row, assigns the offset ID and returns the same instance. Move shifts
 * the node and records a MoveLink entry for each attached link. Copy transfers the settings onto
 * the target before the base copy runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using THREE;
using Console = System.Console;

namespace Jalvatia.Animation.User
{
    public class RefEquipment : NodeReference
    {
        /// <summary>
        /// The three rotation properties read and write the components of the base Rotation vector
        /// directly, so they hold no state of their own.
        /// </summary>
        [Browsable(true), Category("0. Obj Info"), DisplayName("6.Rotate X"), Description("Rotation value of Obj."), StorableAttrubute(true)]
        public virtual float CurrentRotateX
        {
            get { return this.Rotation.X; }
            set { this.Rotation.X = value; }
        }

        [Browsable(true), Category("0. Obj Info"), DisplayName("6.Rotate Y"), Description("Rotation value of Obj."), StorableAttrubute(true)]
        public virtual float CurrentRotateY
        {
            get { return this.Rotation.Y; }
            set { this.Rotation.Y = value; }
        }

        [Browsable(true), Category("0. Obj Info"), DisplayName("6.Rotate Z"), Description("Rotation value of Obj."), StorableAttrubute(true)]
        public virtual float CurrentRotateZ
        {
            get { return this.Rotation.Z; }
            set { this.Rotation.Z = value; }
        }

        /// <summary>
        /// Width, Height and Depth store the value times SettingList.Instance.UnitMaching and
        /// divide on read; with a factor of 2, a Width of 10000 is stored as 20000 and reads back
        /// as 10000.
        /// </summary>
        [Category("0. Obj Info"), DisplayName("9.Width | ( millimeter )"), Description("Width"), UnitVariable(true)]
        public double Width
        {
            get
            {
                return _width / SettingList.Instance.UnitMaching;
            }
            set
            {
                _width = (value * SettingList.Instance.UnitMaching);
            }
        }

        [Category("0. Obj Info"), DisplayName("8.Height | ( millimeter )"), Description("Height"), UnitVariable(true)]
        public double Height
        {
            get
            {
                return _height / SettingList.Instance.UnitMaching;
            }
            set
            {
                _height = (value * SettingList.Instance.UnitMaching);
            }
        }

        [Category("0. Obj Info"), DisplayName("7.Depth | ( millimeter )"), Description("Height from floor"), UnitVariable(true)]
        public double Depth
        {
            get
            {
                return _depth / SettingList.Instance.UnitMaching;
            }
            set
            {
                _depth = (value * SettingList.Instance.UnitMaching);
            }
        }


        #region 변수
        [Category("1. Node Info"), Description("ImportCapa")]
        public uint ImportCapa
        {
            get { return _importCapa; }
            set { _importCapa = value; }
        }

        [Category("1. Node Info"), Description("ExportCapa")]
        public uint ExportCapa
        {
            get { return _exportCapa; }
            set { _exportCapa = value; }
        }

        [Category("1. Node Info"), Description("Processing Capa")]
        public uint ProcessingCapa
        {
            get { return _processingCapa; }
            set { _processingCapa = value; }
        }

        [Category("1. Node Info"), Description("ImportTime")]
        public double ImportTime
        {
            get { return _importTime; }
            set { _importTime = value; }
        }

        [Category("1. Node Info"), Description("MoveToProcessTime")]
        public double MoveToProcTime
        {
            get { return _moveToProcTime; }
            set { _moveToProcTime = value; }
        }

        [Category("1. Node Info"), Description("MoveToExportTime")]
        public double MoveToExportTime
        {
            get { return _moveToExportTime; }
            set { _moveToExportTime = value; }
        }

        [Category("1. Node Info"), Description("ExportTime")]
        public double ExportTime
        {
            get { return _exportTime; }
            set { _exportTime = value; }
        }

        [Category("1. Node Info"), DisplayName("AvailableMTBF")]
        public bool bAvailableMTBF
        {
            get { return _bAvailableMtbf; }
            set { _bAvailableMtbf = value; }
        }


        /// <summary>
        /// The backing field is an int. The setter goes through the enum's text and back, so the
        /// stored int equals the enum value's number. LoadEqpXml and Copy write the int field
        /// directly.
        /// </summary>
        [Category("1. Node Info"), Description("Equipment Type")]
        public EquipmentType EquipmentType
        {
            get { return (EquipmentType)_equipmentType; }
            set { _equipmentType = (int)Enum.Parse(typeof(EquipmentType), value.ToString()); }
        }
        #region MTBF, MTTR
        [Category("1. Node Info"), DisplayName("MTTF")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct DistMttf
        {
            get { return _distMttf; }
            set { _distMttf = value; }
        }

        [Category("1. Node Info"), DisplayName("MTTR")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [ReadOnly(true)]
        public DistStruct DistMttr
        {
            get { return _distMttr; }
            set { _distMttr = value; }
        }

        #endregion
        /// <summary>
        /// Processing and export capacities start at 1; the import capacity and all times start at
        /// 0 until they are set or loaded.
        /// </summary>
        private uint _processingCapa = 1;
        private uint _exportCapa = 1;
        [StorableAttrubute(false)]
        public static int LoadLevel = 9;
        [Category("1. Node Info"), DisplayName("IsPush"), Browsable(true)]
        public bool IsPush
        {
            get { return _ispush; }
            set { _ispush = value; }
        }

        private double _importTime;
        private uint _importCapa;
        private double _moveToProcTime;
        private double _moveToExportTime;
        private double _exportTime;
        private int _processType;
        private bool _ispush;
        private bool _bAvailableMtbf;
        private DistStruct _distMttf;
        private DistStruct _distMttr;
        private int _equipmentType;
        private double _width;
        private double _height;
        private double _depth;


        #endregion

        #region 생성자
        /// <summary>
        /// Unlike the (id, name) constructor, the name-only and parameterless constructors leave
        /// ParentID as the base sets it.
        /// </summary>
        public RefEquipment(string name) : base(name)
        {
        }
        public RefEquipment() : base()
        {
            
        }
        public RefEquipment(uint id, string name) : base(id, name)
        {
            ParentID = -1;
        }


        #endregion

        #region xml 파일을 써야할 경우 => 상속받은곳에서 공통으로 존재하는 tagname 처리, loadXML 함수 내부에서 Node.Leve(tag node)에 존재하는 변수들의 처리

        /// <summary>
        /// Builds a node for every row of the "Equipment" table using the name-only constructor and
        /// lets LoadEqpXml fill it and set its ID. A row that throws, including a duplicate ID in
        /// NodeReferenceByID, is logged through Logger.ErrorLogger and skipped.
        /// </summary>
        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            var dtEQP = XmlDB.Instance.GetDataTablebyNodeName("Equipment");
            foreach (DataRow rowData in dtEQP.Rows)
            {
                try
                {
                    var readString = TryGetString(rowData, "_name", string.Empty);
                    var readID = TryGetUInt(rowData, "_id", 0);
                    var refEQP = new RefEquipment(readString);
                    refEQP = LoadEqpXml(IndexFactor, refEQP, readID, rowData, dtEQP);
                    NodeReferenceByID.Add(refEQP.ID, refEQP);
                }
                catch (Exception ex)
                {
                    Logger.ErrorLogger.SaveLog(ex);
                }
            }
        }
       

        /// <summary>
        /// Shifts Position by changePos. For every link in FromLinked and ToLinked, it appends
        /// ("MoveLink", (from ID, to ID)) to returnData under the link's ID, creating the list on
        /// first use. A link found in both lists gets two entries, and the result is always true.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            Position.Add(changePos);
            foreach (RefLink link in FromLinked)
            {
                (uint, uint) MovedID = (link.FromNode.ID, link.ToNode.ID);
                (string, object) moveddata = ("MoveLink", MovedID);
                if (!returnData.ContainsKey(link.ID))
                {
                    returnData[link.ID] = new List<(string name, object obj)>();
                }
                returnData[link.ID].Add(moveddata);
            }
            foreach (RefLink link in ToLinked)
            {
                (uint, uint) MovedID = (link.FromNode.ID, link.ToNode.ID);
                (string, object) moveddata = ("MoveLink", MovedID);
                if (!returnData.ContainsKey(link.ID))
                {
                    returnData[link.ID] = new List<(string name, object obj)>();
                }
                returnData[link.ID].Add(moveddata);
            }
            return true;
        }
        /// <summary>
        /// Fills eqpSample in place from one row and returns that same object. Missing columns fall
        /// back to layer 1, sizes of 10000 through the unit-scaled setters, import capacity 0,
        /// processing and export capacity 1, times and rotations 0, and the origin position. Any
        /// exception is rethrown to the caller, which skips the row.
        /// </summary>
        public static RefEquipment LoadEqpXml(uint IndexFactor, RefEquipment eqpSample, uint ID, DataRow reader, DataTable dt)
        {
            try
            {
                uint layerData = TryGetUInt(reader, "Node_Layer", 1);
                // Adding zero changes nothing, so this matches always adding IndexFactor; for
                // example, _id 5 with a factor of 1000 gives 1005.
                if (IndexFactor != 0)
                {
                    ID += IndexFactor;
                }
                var eqpPosition1 = TryGetPosition(reader, "_p1", "0,0,0"); ;
                var eqpPosition2 = TryGetPosition(reader, "_p2", "0,0,0");

                var eqp2DShape = UtillFunction.CreateRectangle(eqpPosition1, eqpPosition2);
                eqpSample.Width = TryGetDouble(reader, "_width", 10000);
                eqpSample.Height = TryGetDouble(reader, "_height", 10000);
                eqpSample.Depth = TryGetDouble(reader, "_depth", 10000);
                eqpSample.Position = TryGetPosition(reader, "Position", "0,0,0");
                eqpSample.Node_Layer = layerData;
                // The times are rounded to float precision before being stored as double.
                eqpSample.ImportTime = (float)TryGetDouble(reader, "_importTime", 0);
                eqpSample.ImportCapa = TryGetUInt(reader, "_importCapa", 0);
                eqpSample.MoveToProcTime = (float)TryGetDouble(reader, "_moveToProcTime", 0);
                eqpSample.ProcessingCapa = TryGetUInt(reader, "_processingCapa", 1);
                eqpSample.MoveToExportTime = (float)TryGetDouble(reader, "_moveToExportTime", 0);
                eqpSample.ExportCapa = TryGetUInt(reader, "_exportCapa", 1);
                eqpSample.ExportTime = (float)TryGetDouble(reader, "_exportTime", 0);
                // Written to the int field directly, so no enum parsing happens on load.
                eqpSample._equipmentType = TryGetInt(reader, "_equipmentType", 0);
                eqpSample.bAvailableMTBF = TryGetBoolean(reader, "_bAvailableMtbf", false);
                eqpSample.CurrentRotateX = (float)TryGetDouble(reader, "CurrentRotateX", 0);
                eqpSample.CurrentRotateY = (float)TryGetDouble(reader, "CurrentRotateY", 0);
                eqpSample.CurrentRotateZ = (float)TryGetDouble(reader, "CurrentRotateZ", 0);
                eqpSample.ObjectColor = TryGetColor(reader);
                eqpSample.ModelFilePath = TryGetString(reader, "modelFilePath", "");
                // The offset ID is set after the other fields, on the same object that is then
                // returned.
                eqpSample.SetID(ID);
                eqpSample.IsPush = TryGetBoolean(reader, "_ispush", false);
                return eqpSample;
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Copies the capacities, times, push flag, equipment type, MTBF flag and distributions
        /// onto a new or given RefEquipment. The sizes go through the scaled properties, which
        /// keeps the stored values as long as UnitMaching is unchanged. The base copy runs last, on
        /// the filled object.
        /// </summary>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            if (obj == null)
            {
                obj = new RefEquipment();
            }
            RefEquipment refEQP = obj as RefEquipment;
            refEQP.ImportCapa = ImportCapa;
            refEQP.ExportCapa = ExportCapa;
            refEQP.ProcessingCapa = ProcessingCapa;
            refEQP.ImportTime = ImportTime;
            refEQP.MoveToProcTime = MoveToProcTime;
            refEQP.MoveToExportTime = MoveToExportTime;
            refEQP.ExportTime = ExportTime;
            refEQP.IsPush = IsPush;
            refEQP._equipmentType = _equipmentType;
            refEQP.bAvailableMTBF = bAvailableMTBF;
            refEQP.DistMttf = DistMttf;
            refEQP.DistMttr = DistMttr;
            refEQP.Width = Width;
            refEQP.Height = Height;
            refEQP.Depth = Depth;

            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, refEQP);
            return refEQP;
        }
        #endregion

    }
}

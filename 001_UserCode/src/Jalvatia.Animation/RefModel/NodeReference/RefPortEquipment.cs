/*
 * Represents equipment that owns ports, with size, MTBF settings, MTTF/MTTR distributions and an
 * equipment type. Its ports are kept in both PortList and CoupledModels. Loading reads
 * PortEquipment rows through LoadEqpXml, and RefPort.LoadXml then attaches ports to it by
 * ParentID. Moving, deleting and copying cascade from the equipment to its coupled models, while
 * selection stays on the equipment.
 */
using Jalvatia.Animation.Core.OCS.Parts;
using Jalvatia.Animation.Core.OHT.Parts;
using Jalvatia.Animation.User.SyntheticData;
using Jalvatia.Core;
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.Data;
using THREE;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// Port Equipment 객체
    /// </summary>
    public class RefPortEquipment : NodeReference
    {
        /// <summary>
        /// These failure settings, MTBF availability and the MTTF/MTTR distributions, are carried
        /// over by Copy.
        /// </summary>
        private bool _bAvailableMtbf = false;
        private DistStruct _distMttf = new DistStruct();
        private DistStruct _distMttr = new DistStruct();
        private int _equipmentType = 0;
        private int _partType = 0;
        /// <summary>
        /// Sizes are stored multiplied by SettingList.Instance.UnitMaching; the properties divide
        /// on read and multiply on write. With a factor of 10, setting Width to 500 stores 5000 and
        /// reads back 500.
        /// </summary>
        private double _width = 0;
        private double _height;
        private double _depth;
        /// <summary>
        /// RefPort.LoadXml and RefPort.Copy fill this list from the port side; the ports are also
        /// in CoupledModels.
        /// </summary>
        public List<RefPort> PortList { get => _portList; set => _portList = value; }
        private List<RefPort> _portList = new List<RefPort>();
        [System.ComponentModel.Category("0. Obj Info"),
        System.ComponentModel.DisplayName("9.Width | ( millimeter )"),
        System.ComponentModel.Description("가로길이"),
        UnitVariable(true)]
        public double Width { get { return _width / SettingList.Instance.UnitMaching; } set { _width = value * SettingList.Instance.UnitMaching; } }
        [System.ComponentModel.Category("0. Obj Info"),
        System.ComponentModel.DisplayName("8.Height | ( millimeter )"),
        System.ComponentModel.Description("세로길이"),
        UnitVariable(true)]
        public double Height { get { return _height / SettingList.Instance.UnitMaching; } set { _height = value * SettingList.Instance.UnitMaching; } }

        [System.ComponentModel.Category("0. Obj Info"),
        System.ComponentModel.DisplayName("7.Depth | ( millimeter )"),
        System.ComponentModel.Description("바닥면으로부터의 높이"),
        UnitVariable(true)]
        public double Depth { get { return _depth / SettingList.Instance.UnitMaching; } set { _depth = value * SettingList.Instance.UnitMaching; } }

        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.DisplayName("AvailableMTBF")]
        public bool bAvailableMTBF { get { return _bAvailableMtbf; } set { _bAvailableMtbf = value; } }
        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.Description("설비 타입")]
        public PortEquipmentType EquipmentType { get { return (PortEquipmentType)_equipmentType; } set { _equipmentType = (int)Enum.Parse(typeof(PortEquipmentType), value.ToString()); } }
        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.Description("Part 타입")]
        public EquipmentPartType PartType { get { return (EquipmentPartType)_partType; } set { _partType = (int)Enum.Parse(typeof(EquipmentPartType), value.ToString()); } }
        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.DisplayName("MTTF"),
        System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
        System.ComponentModel.ReadOnly(true)]
        public DistStruct DistMttf { get { return _distMttf; } set { _distMttf = value; } }
        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.DisplayName("MTTR"),
        System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
        System.ComponentModel.ReadOnly(true)]
        public DistStruct DistMttr { get { return _distMttr; } set { _distMttr = value; } }
        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.DisplayName("Port Setting"),
        System.ComponentModel.ReadOnly(true)]
        public string PortSetting { get; set; }
        /// <summary>
        /// Load할 때 생성자
        /// </summary>
        /// <param name="name">블록명</param>
        public RefPortEquipment(string name) : base(name)
        {
        }
        public RefPortEquipment() : base()
        {

        }
        /// <summary>
        /// 노드 정보를 입력하는 생성자
        /// </summary>
        /// <param name="id">object의 ID</param>
        /// <param name="name">object의 Name</param>
        public RefPortEquipment(uint id, string name) : base(id, name)
        {
            // -1 marks the equipment as having no parent.
            ParentID = -1;
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("PortEquipment");
            foreach (DataRow reader in dt.Rows)
            {
                try
                {
                    string name = TryGetString(reader, "_name", string.Empty);
                    uint id = (uint)TryGetUInt(reader, "_id", 0);
                    // The row's name goes to the block-name parameter; SetName below applies it as
                    // the object name after LoadEqpXml.
                    RefPortEquipment eqp = new RefPortEquipment(name);
                    eqp = LoadEqpXml(IndexFactor, eqp, id, reader, dt);
                    eqp.SetName(name); // RefSource.LoadXml 과 같이 (생성자의 name 은 블록명)
                    // A duplicate ID throws; the exception is logged and the row is skipped.
                    NodeReferenceByID.Add(eqp.ID, eqp);
                }
                catch (Exception ex) { Logger.ErrorLogger.SaveLog(ex); }
            }
        }

        /// <summary>
        /// Shifts each coupled model by changePos and then the equipment itself. It queues a
        /// MoveLink entry (link ID mapped to its from/to node IDs) for every link touching a
        /// coupled model. Unlike RefPort.Move, it writes nothing to returnValues, and it returns
        /// true.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, Vector3 changePos, Dictionary<uint, Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            foreach (var coupled in CoupledModels)
            {
                coupled.Position = coupled.Position + changePos;
                foreach (var fromLink in coupled.FromLinked)
                {
                    var updatedLinks = (fromLink.FromNode.ID, fromLink.ToNode.ID);
                    (string type, object value) linlinklink = ("MoveLink", updatedLinks);
                    if (!returnData.ContainsKey(fromLink.ID))
                    {
                        returnData[fromLink.ID] = new List<(string, object)>();
                    }
                    returnData[fromLink.ID].Add(linlinklink);
                }
                foreach (var tpLink in coupled.ToLinked)
                {
                    var updatedLinks = (tpLink.FromNode.ID, tpLink.ToNode.ID);
                    (string type, object value) linlinklink = ("MoveLink", updatedLinks);
                    if (!returnData.ContainsKey(tpLink.ID))
                    {
                        returnData[tpLink.ID] = new List<(string, object)>();
                    }
                    returnData[tpLink.ID].Add(linlinklink);
                }
            }
            Position = Position + changePos;
            return true;
        }
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
            // After the base deletion, every coupled model is also appended to returnValues, so
            // the ports go with the equipment.
            base.Delete(nodeReferenceByID, ref returnValues, deleteNodeIDs);
            foreach (var couple in CoupledModels)
            {
                returnValues.Add(couple);
            }
        }
        /// <summary>
        /// Selection never promotes or adds anything: it returns itself, no extra IDs and the
        /// isMove it was given.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> addModels = new List<uint>();
            return (this, addModels, isMove);
        }
        /// <summary>
        /// Fills an equipment created by the caller from one row and returns it. The ID is shifted
        /// by IndexFactor when non-zero and applied last with SetID.
        /// </summary>
        public static RefPortEquipment LoadEqpXml(uint IndexFactor, RefPortEquipment eqpSample, uint ID, DataRow reader, DataTable dt)
        {
            try
            {

                uint layerName = TryGetUInt(reader, "Node_Layer", 1);
                if (IndexFactor != 0)
                    ID += IndexFactor;
                var point1 = TryGetPosition(reader, "_p1", "0,0,0");
                var point2 = TryGetPosition(reader, "_p2", "0,0,0");
                var points = UtillFunction.CreateRectangle(point1, point2);

                // The 10000 defaults go through the property setters, so they are multiplied by
                // UnitMaching like loaded values.
                eqpSample.Width = TryGetDouble(reader, "_width", 10000);
                eqpSample.Height = TryGetDouble(reader, "_height", 10000);
                eqpSample.Depth = TryGetDouble(reader, "_depth", 10000);

                eqpSample.Position = TryGetPosition(reader, "Position", "0,0,0");
                eqpSample.Node_Layer = layerName;
                eqpSample.bAvailableMTBF = TryGetBoolean(reader, "_bAvailableMtbf", false);
                eqpSample._equipmentType = TryGetInt(reader, "_equipmentType", 0);
                eqpSample.ObjectColor = TryGetColor(reader);
                eqpSample.ModelFilePath = TryGetString(reader, "modelFilePath", "");

                eqpSample.SetID(ID);

                return eqpSample;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 설비와 하위 모델 정보를 복사
        /// </summary>
        /// <param name="nodeReferenceByID">모델 Dictionary</param>
        /// <param name="CopiedNodeByOriID">원본 ID별 복사된 모델</param>
        /// <param name="pos">클릭한 pos</param>
        /// <param name="obj">저장 할 new Object</param>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            // Copies the equipment settings, lets base.Copy handle the node data, then copies each
            // coupled model with no target object. RefPort.Copy then creates each port copy and
            // adds it to the copied equipment's PortList when CopiedNodeByOriID maps this
            // equipment's ID.
            if(obj == null)
                obj = new RefPortEquipment();
            var CopiedModel = (obj as RefPortEquipment);
            CopiedModel.bAvailableMTBF = bAvailableMTBF;
            CopiedModel.DistMttf = DistMttf;
            CopiedModel.DistMttr = DistMttr;
            // Sizes pass through the getters and setters, so the stored scaled value carries over
            // while UnitMaching is unchanged.
            CopiedModel.Width = Width;
            CopiedModel.Height = Height;
            CopiedModel.Depth = Depth;
            CopiedModel.EquipmentType = EquipmentType;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, CopiedModel);

            for (int i = 0; i < this.CoupledModels.Count; i++)
            {
                // The return values are not kept here; the port copies reach the new equipment
                // through RefPort.Copy.
                this.CoupledModels[i].Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName);
            }
            return CopiedModel;
        }

        [StorableAttrubute(false)]
        public static int LoadLevel = 1;
    }
}

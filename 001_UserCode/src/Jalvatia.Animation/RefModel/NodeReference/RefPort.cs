/*
 * Represents a port that sits on a port equipment model. Loading reads Port rows from the XML
 * database and shifts IDs when IndexFactor is non-zero. It attaches each port to its parent
 * equipment's CoupledModels and PortList, which works only when the equipment is already in the
 * dictionary. Selection can promote a full set of ports to their parent, Move does not shift the
 * port, and copying attaches the copy to a copied parent.
 */
using Jalvatia.Database;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TW = THREE;

namespace Jalvatia.Animation.User
{
    /// <summary>
    /// Port 객체
    /// </summary>
    public class RefPort : NodeReference
    {
        /// <summary>
        /// Stored as an int; the PortType setter stores the enum's underlying value.
        /// </summary>
        private int _portType = 0;
        [System.ComponentModel.Category("1. Node Info"),
        System.ComponentModel.Description("Port 타입")]
        public PortType PortType { get { return (PortType)_portType; } set { _portType = (int)Enum.Parse(typeof(PortType), value.ToString()); } }
        /// <summary>
        /// Copy carries Side over; LoadXml does not read it.
        /// </summary>
        public string Side = string.Empty;
        public RefPort() : base()
        {
        }
        /// <summary>
        /// Load할 때 생성자
        /// </summary>
        /// <param name="blockName">블록명</param>
        public RefPort(string blockName) : base(blockName)
        {
            ParentID = -1;
        }

        public static void LoadXml(uint IndexFactor, Dictionary<uint, NodeReference> NodeReferenceByID)
        {
            DataTable dt = XmlDB.Instance.GetDataTablebyNodeName("Port");
            foreach (DataRow reader in dt.Rows)
            {
                try
                {
                    string name = TryGetString(reader, "_name", string.Empty);
                    uint id = (uint)TryGetUInt(reader, "_id", 0);
                    // A non-zero IndexFactor shifts the loaded ID, and the parent reference below,
                    // by the same amount so rows keep pointing at each other.
                    if (IndexFactor != 0)
                        id += IndexFactor;
                    RefPort port = new RefPort("Port");
                    port.SetID(id);
                    port.SetName(name);
                    port._portType = TryGetInt(reader, "_portType", 0); // 저장하는 이름 (_equipmentType 은 설비의 열)
                    port.Node_Layer = TryGetUInt(reader, "Node_Layer", 1);
                    port.ParentID = TryGetInt(reader, "_parentID", -1);
                    // -1 means no parent and is left unshifted.
                    if (IndexFactor != 0 && port.ParentID != -1)
                        port.ParentID += (int)IndexFactor;
                    port.Position = TryGetPosition(reader, "Position", "0,0,0");
                    // The parent is found only if its PortEquipment row is already in the
                    // dictionary, and it is expected to be a RefPortEquipment.
                    if (NodeReferenceByID.TryGetValue((uint)port.ParentID, out var parent))
                    {
                        parent.CoupledModels.Add(port);
                        (parent as RefPortEquipment).PortList.Add(port);
                    }
                    // A duplicate ID throws here; the exception is printed to the console and the
                    // port stays out of the dictionary.
                    NodeReferenceByID.Add(port.ID, port);
                }
                catch (Exception ex) { Console.WriteLine(ex.ToString()); }
            }
        }

        /// <summary>
        /// Decides what a click on this port selects, and ignores the incoming isMove. Example:
        /// equipment E owns ports 11 and 12 and selectIDs is {11, 12}; the result is (E, [11, 12],
        /// true), and E's ID is appended to the caller's selectIDs.
        /// </summary>
        public override (NodeReference, List<uint>, bool) Select(Dictionary<uint, NodeReference> nodeReferenceByID, List<uint> selectIDs, bool isMove = true)
        {
            List<uint> addModels = new List<uint>();
            isMove = false;

            // 선택된 항목이 하나일 경우
            if (selectIDs.Count == 1)
            {
                // A single selection stays on the port and is not moved.
                addModels.Add(this.ID);
                isMove = false;
                return (this, addModels, isMove);
            }

            // 이미 선택된 항목이 부모를 포함할 경우
            if (selectIDs.Contains((uint)ParentID))
            {
                // The parent is already selected, so null is returned and nothing is added.
                return (null, addModels, isMove);
            }

            // 부모 모델을 선택
            nodeReferenceByID.TryGetValue((uint)ParentID, out var parentModel);
            if (parentModel is RefPortEquipment equipment)
            {
                // 부모 모델에 속한 다른 포트 선택
                var relatedPorts = equipment.CoupledModels
                    .Where(model => model is RefPort)
                    .Select(model => model.ID)
                    .ToList();

                // 부모가 선택되지 않았고 모든 포트가 선택되었는지 확인
                if (!selectIDs.Contains(parentModel.ID) && relatedPorts.Any() && relatedPorts.All(id => selectIDs.Contains(id)))
                {
                    addModels.AddRange(relatedPorts);
                    selectIDs.Add(parentModel.ID);
                    isMove = true;
                    return (parentModel, addModels, isMove);
                }
            }

            // 기본적인 경우
            return (this, addModels, isMove);
        }

        /// <summary>
        /// The port is not shifted; its current position is recorded once and false is returned.
        /// RefPortEquipment.Move shifts coupled ports itself.
        /// </summary>
        public override bool Move(Dictionary<uint, NodeReference> nodeReferenceByID, TW.Vector3 changePos, Dictionary<uint, TW.Vector3> returnValues, Dictionary<uint, List<(string, object)>> returnData, bool isUpdate = false)
        {
            if (!returnValues.ContainsKey(ID))
            {
                returnValues.Add(ID, this.Position);
            }
            return false;
        }
        public override void Delete(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<NodeReference> returnValues, List<uint> deleteNodeIDs)
        {
        }

        /// <summary>
        /// Port 정보 
        /// </summary>
        /// <param name="obj">복사될 new Object</param>
        public override ObjectReference Copy(ref Dictionary<uint, NodeReference> nodeReferenceByID, Dictionary<uint, NodeReference> CopiedNodeByOriID, TW.Vector3 pos, uint layerName, ObjectReference obj = null)
        {
            // With no target object a fresh RefPort is created, which is how RefPortEquipment.Copy
            // calls it.
            if(obj == null)
                obj = new RefPort();
            var CopiedModel = obj as RefPort;
            CopiedModel.Side = this.Side;
            CopiedModel.PortType = this.PortType;
            base.Copy(ref nodeReferenceByID, CopiedNodeByOriID, pos, layerName, CopiedModel);
            // The copy joins the copied parent's PortList only when that parent was copied in the
            // same operation.
            if (ParentID != -1 && CopiedNodeByOriID.ContainsKey((uint)ParentID))
            {
                var par = nodeReferenceByID[(uint)ParentID];
                var nPar = CopiedNodeByOriID[(uint)ParentID];
                (nPar as RefPortEquipment).PortList.Add(CopiedModel);
            }
            return CopiedModel;
        }
        public override void CheckInteGrity(Dictionary<uint, NodeReference> nodeReferenceByID, ref List<LogData> ErrorList, ref Dictionary<uint, (string, TW.Vector3)> ErrorPos)
        {

        }
        public static int LoadLevel = 9;
    }
}

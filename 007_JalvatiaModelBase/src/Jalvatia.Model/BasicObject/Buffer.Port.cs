using System;
using System.Collections.Generic;
using System.Data;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    /// <summary>Buffer members of the later version its loaders and the routing nodes are written against.</summary>
    public partial class Buffer
    {
        public string Bay { get; set; }
        public int QuadrantIdx { get; set; }
        /// <summary>The part type the buffer makes when it is a source of empty parts.</summary>
        public string GenPartType { get; set; }
        public bool IsGenEmptyPart { get; set; }
        public double LoadingTime { get; set; } = 30;
        public double UnLoadingTime { get; set; } = 30;
        /// <summary>The equipment (routing node) each part in the buffer is reserved for, by part ID.</summary>
        public Dictionary<uint, TXNode> PartByEQP { get; } = new Dictionary<uint, TXNode>();
        public uint ParentID { get; private set; }

        public int GetCapa()
        {
            return Capa;
        }

        public void SetParentID(uint parentID)
        {
            ParentID = parentID;
        }

        public static int LoadLevel = 4;

        /// <summary>The designer's buffers (Buffer rows), each in the BufferList of its BufferGroup (its _parentID) when it has one.</summary>
        public static void LoadNode_xml()
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("Buffer").Rows)
            {
                string[] pos = row["Position"].ToString().Split(',');
                var buffer = new Buffer(Convert.ToUInt32(row["_id"]), row["_name"].ToString(), Convert.ToInt32(row["_capa"]))
                {
                    IsGenEmptyPart = Convert.ToBoolean(row["_isGenEmptyPart"]),
                    GenPartType = row["_genPartType"].ToString(),
                    LoadingTime = Convert.ToDouble(row["_loadingTime"]),
                    UnLoadingTime = Convert.ToDouble(row["_unloadingTime"]),
                    PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2])),
                    LayerName = row["Node_Layer"].ToString(),
                };
                ModelManager.Instance.AddNode(buffer);
                int groupID = Convert.ToInt32(row["_parentID"]);
                if (groupID != -1)
                {
                    ((BufferGroup)ModelManager.Instance.SimNodes[(uint)groupID]).BufferList.Add(buffer);
                    buffer.SetParentID((uint)groupID);
                }
            }
        }
    }

    /// <summary>Port of a PortEquipment: a buffer the equipment takes parts in from or puts them out to.</summary>
    public class Port : Buffer
    {
        public static new int LoadLevel = 2;

        public Port()
        {
        }

        public Port(uint id, string name) : base(id, name)
        {
        }

        /// <summary>The designer's ports (Port rows), each in the Ports of its PortEquipment (its _parentID).</summary>
        public static new void LoadNode_xml()
        {
            foreach (DataRow row in XmlDB.Instance.GetDataTablebyNodeName("Port").Rows)
            {
                string[] pos = row["Position"].ToString().Split(',');
                var port = new Port(Convert.ToUInt32(row["_id"]), row["_name"].ToString())
                {
                    PortType = (PortType)Convert.ToInt32(row["_portType"]),
                    PosVec3 = new PVector3(Convert.ToDouble(pos[0]), Convert.ToDouble(pos[1]), Convert.ToDouble(pos[2])),
                    LayerName = row["Node_Layer"].ToString(),
                };
                ModelManager.Instance.AddNode(port);
                var eqp = (PortEquipment)ModelManager.Instance.SimNodes[Convert.ToUInt32(row["_parentID"])];
                eqp.Ports.Add(port);
                port.SetParentID(eqp.ID);
            }
        }

        /// <summary>
        /// A part brought to an input port has reached its equipment (its MR is complete) and goes in (ARRIVE at the equipment);
        /// the equipment hears of a part it put out (176: its ArriveToExportBuf) before the buffer hands it on.
        /// </summary>
        protected override void Enter(Time simTime, SimPort port)
        {
            var eqp = ModelManager.Instance.SimNodes[ParentID] as PortEquipment;
            if (PortType == PortType.INPUT)
            {
                port.Object.PosVec3 = PosVec3;
                FactoryManager.Instance.MES.AlarmCompleteMR(simTime, (Part)port.Object, this);
                eqp.ExternalFunction(simTime, new SimPort((int)SimPort.PORT_TYPE.ARRIVE, port.Object, this));
                return;
            }
            eqp.InternalFunction(simTime, new SimPort(176, port.Object));
            base.Enter(simTime, port);
        }

        /// <summary>An output port taken empty: the equipment puts out the part that waited for it (GetWaitPart).</summary>
        protected override void Leave(Time simTime, SimPort port)
        {
            base.Leave(simTime, port);
            if (PortType == PortType.OUTPUT)
                ((PortEquipment)ModelManager.Instance.SimNodes[ParentID]).GetWaitPart(simTime, this);
        }

        /// <summary>Parts already promised to the port.</summary>
        public List<Part> LstAssignedParts { get; } = new List<Part>();

        public PortType PortType { get; set; }

        /// <summary>How loaded the port is: the parts in it and those promised to it.</summary>
        public int GetIncome()
        {
            return EnteredEntities.Count + LstAssignedParts.Count;
        }
    }
}

using System.Collections.Generic;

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
    }

    /// <summary>Port of a PortEquipment: a buffer the equipment takes parts in from or puts them out to.</summary>
    public class Port : Buffer
    {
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

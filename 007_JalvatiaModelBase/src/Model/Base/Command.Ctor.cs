using System;

namespace Jalvatia.Model.Base
{
    public partial class Command
    {
        /// <summary>A command with the ID its control system gives (MR may be null: a command of no MR).</summary>
        public Command(uint id, MR mr, SubCS cs, Part part, Station startNode, Station endNode)
            : this(id, mr, cs)
        {
            this._part = part;
            PartName = part != null ? part.Name : string.Empty;
            StartNode = startNode;
            EndNode = endNode;
        }

        public Command(uint id, MR mr, SubCS cs)
            : this(id)
        {
            Name = this.GetName(_id);
            this.MR = mr;
            if (mr != null)
                MRID = mr.Id;
            this.SubCS = cs;
            CSName = cs.Name;
        }

        /// <summary>The vehicle command's load node (VCommand).</summary>
        public TXNode LoadNode { get { return ((VCommand)this).LoadNode; } }

        public TXNode UnloadNode { get { return ((VCommand)this).UnloadNode; } set { ((VCommand)this).UnloadNode = value; } }

        public Enum CmdType { get { return ((VCommand)this).CmdType; } set { ((VCommand)this).CmdType = value; } }
    }
}

namespace Jalvatia.Model.Base
{

    
    public class OhtCommand : VCommand
    {
        /// <summary>
        /// 해당 명령에 사용되는 VECTOR ID(Start->Bay)
        /// </summary>
        public string STBVector { get; set; }

        /// <summary>
        /// 해당 명령에 사용되는 VECTOR ID(Start->End)
        /// </summary>
        public string TGVector { get; set; }

        /// <summary>
        /// 해당 명령에 사용되는 MR
        /// </summary>
        public MR MR { get; set; }

        /// <summary>
        /// 해당 명령에 사용되는 DISTANCE
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// STBVector, TGVector and Distance are not set here. They stay null and 0 until the caller
        /// assigns them.
        /// </summary>
        public OhtCommand(uint Id, MR mr, SubCS cs, Part part, Station startNode, Station endNode, TXNode loadNode, TXNode unLoadNode, COMMAND_TYPE type)
            : base( Id,  mr,  cs,  part,  startNode,  endNode, loadNode, unLoadNode)
        {
            this.CmdType = type;
            // mr goes to the base constructor and is also kept in this class's own MR property.
            this.MR = mr;
        }
    }
}

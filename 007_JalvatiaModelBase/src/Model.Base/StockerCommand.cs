using System;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Stocker용 command
    /// GUI에서 직접 생성 가능
    /// </summary>
    public class StockerCommand : VCommand
    {
        
        private Enum _type;

        public Enum CmdType
        {
            get
            { return this._type; }
        }

        public StockerCommand(uint Id, MR mr, SubCS cs, Part part, TXNode rail, StockerRailStation startS, StockerRailStation endS, TXNode loadNode, TXNode unloadNode, COMMAND_TYPE type)
            : base(Id, mr, cs, part, startS, endS, loadNode, unloadNode)
        {
            this._type = type;
            base.CmdType = type; // read through Command and VCommand too
        }
    }


}

using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Shuttle용 Command
    /// GUI에서 직접 생성할 수 없음
    /// CS에서 Shuttle Command Schedule 함수의 내부 로직으로 동작
    /// </summary>
    public class ShuttleCommand : VCommand
    {
        public ShuttleCommand(uint Id, MR mr, SubCS cs, Part part, Station startNode, Station endNode, TXNode loadNode, TXNode unLoadNode, COMMAND_TYPE type)
            : base(Id, mr, cs, part, startNode, endNode, loadNode, unLoadNode)
        {
            // The type is kept apart from the base arguments and stored in CmdType once base
            // construction has finished.
            this.CmdType = type;
        }
    }
}

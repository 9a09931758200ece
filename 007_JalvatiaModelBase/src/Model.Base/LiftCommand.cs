namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Lift용 Command
    /// GUI에서 직접 생성할 수 없음
    /// CS에서 Lift Command Schedule 함수의 내부 로직으로 동작
    /// </summary>
    public class LiftCommand : VCommand
    {
        public LiftCommand(uint Id, MR mr, SubCS cs, Part part, Station startStation, Station endStation, TXNode loadNode, TXNode unLoadNode, COMMAND_TYPE type)
            : base(Id, mr, cs, part, startStation, endStation, loadNode, unLoadNode)
        {
                // VCommand's constructor receives no command type, so the type is stored here
                // after the base constructor has run.
                this.CmdType = type;
        }
    }
}

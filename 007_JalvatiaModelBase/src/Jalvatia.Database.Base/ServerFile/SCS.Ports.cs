using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public partial class SCS
    {
        // ARRIVE : 크레인이 내려놓는 노드에 보내는 TXNode ARRIVE, OUTSIL_INDICATION : MCS_GARDETRA 가 명령을 넣고 보내는 DATA_REQUEST
        public enum Port { ARRIVE = SimPort.PORT_TYPE.ARRIVE, CS_INPUT = 441, WAIT_LOADING_FIRST_FORK, WAIT_TRANSFER, OUTSIL_INDICATION = GARDETRA_PortType.DATA_REQUEST, AFTER_COMMAND = 445, COMPLETE_UNLOAD }
    }
}

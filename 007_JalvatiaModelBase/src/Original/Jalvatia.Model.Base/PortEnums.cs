using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    // Port types share one int space with SimPort.PORT_TYPE (0-3), the engine's PORT_INT/PORT_EXT,
    // and the literals 28, 105, 132, 174: each enum below takes its own range (below 256 where callers cast to byte).

    /// <summary>
    /// A conveyor hands a part on with the TXNode protocol: InPalletSend is ARRIVE at the next node, InPalletRequest the
    /// ENTER that answers its REQUEST; Move and LastIn are the conveyor's own arrival at a station.
    /// </summary>
    public enum EventPortTypes { InPalletSend = SimPort.PORT_TYPE.ARRIVE, InPalletRequest = SimPort.PORT_TYPE.ENTER, Move = 12, LastIn = Move }

    public enum ConveyorPortTypes { FAILURE = 20, RequestNext, REPAIR }

    /// <summary>
    /// A diverter hands a part on with the same protocol: turned to the node the part waits on, it asks for it (SimPortType's
    /// FINISHED_TURNING is the REQUEST); turned to the part's next node, it offers it there (ENTER is the ARRIVE), and the
    /// unloading that node's REQUEST starts ends with the hand-over (END_UNLOAD is the ENTER).
    /// </summary>
    public enum DefaultPortTypes { INTERNAL_MOVE = 30, ARRIVE_TO_LOAD, REQ_ENT, ENT_EXIT, ARRIVE_TO_UNLOAD, ARRIVE_TO_IDLE, END_UNLOAD = SimPort.PORT_TYPE.ENTER, ENTER = SimPort.PORT_TYPE.ARRIVE }

    /// <summary>
    /// Equipment and MES name their messages each their own way: MES's RESERVED_EQPSTEP lets the equipment take in the
    /// parts waiting at it, and the equipment asks MES to dispatch with it (DEQUEUEING_CHECK); its END_OF_PROCESS_STEPPING_PART
    /// and DONE_TRACK_OUT_PART_STEP are MES's COMPLETE_EQP_JOB and COMPLETE_TRANSPORT_JOB; REQUEST_TRANSPORT, which it sends
    /// itself as a finished part leaves the factory, is the TXNode LEAVE; DONE_PROCESS_STEPPING_PART, sent as a part enters it
    /// (the end of the part's MR), is MES's ALARM_REGIST_MR.
    /// </summary>
    public enum SimPortType
    {
        START_LOADINGnTURN = 40, COMPLETE_STEP, PRODUCT_TRANSFORM, TRACK_OUT_PART_STEP, END_LOADINGnTURN, END_UNLOADINGnTURN, FINISHED_TURNING = SimPort.PORT_TYPE.REQUEST,
        REQUEST_2_ENTER_ARRIVED_OBJECT = PORT_TYPE.RESERVED_EQPSTEP, END_OF_PROCESS_STEPPING_PART = PORT_TYPE.COMPLETE_EQP_JOB,
        DEQUEUEING_CHECK = PORT_TYPE.RESERVED_EQPSTEP, TRY_TRACK_OUT = 50, REQUEST_TRANSPORT = SimPort.PORT_TYPE.LEAVE,
        DONE_PROCESS_STEPPING_PART = PORT_TYPE.ALARM_REGIST_MR, DONE_TRACK_OUT_PART_STEP = PORT_TYPE.COMPLETE_TRANSPORT_JOB
    }

    public enum UserPortCase { REST_STATE_START = 60, PROCESSING_SAVE, GEN_PART, ENTER, RETURN, REST_STATE_END, RETURN_PART }

    /// <summary>
    /// A person (Person) hands a part over with the TXNode protocol: it asks the load node for the part (COMPLETE_UNLOAD is
    /// REQUEST), offers it to the unload node (DEFAULT_REQUEST is ARRIVE) and gives it on the node's request (VEHICLE_GET_ENTITY_REQUEST
    /// is ENTER) when its unloading is done (COMPLETE_LOAD, the INT_PORT.COMPLETE_UNLOAD it schedules); PCS's PATH_CALCULATED starts it (UNLOAD).
    /// </summary>
    public enum EVENT_CASE
    {
        DEFAULT_ENTER = 70, START_LOAD, VEHICLE_GET_ENTITY_REQUEST = SimPort.PORT_TYPE.ENTER, DEFAULT_REQUEST = SimPort.PORT_TYPE.ARRIVE, ROTATION_COMPLETE = 74,
        COMPLETE_UNLOAD = SimPort.PORT_TYPE.REQUEST, COMPLETE_LOAD = INT_PORT.COMPLETE_UNLOAD, UNLOAD = EXTERNAL_PORTTYPE.PATH_CALCULATED, ROTATION_REQEUST = 78
    }

    public static class OHT_EVT
    {
        public const int MOVE = 110;
        public const int CMD_ARRIVE = 111;
        public const int ZCU_ENTER_RESET = 112;
        public const int JUNCTION_ARRIVE = 113;
        public const int ZCU_ENTER = 114;
        public const int _MOVE = 115;
        public const int UNLOADED = 116;
        public const int LOADED = 117;
        public const int RESERVE_WAIT = 118;
        public const int LINE_START = 119;
    }

    public enum USER_EVENT_TYPE { INPUT_MAIN_PORT_SAVE = 140, SETMTBF_FUNC, FAILURE_FUNC, DEFAULT }

    public static class FB_SIGNAL
    {
        public const int FB_MTBF = 150;
        public const int FB_FAILURE = 151;
    }

    /// <summary>
    /// A shuttle (Shuttle) hands a part over with the TXNode protocol: it asks the load node for the part (EVT_PICKED_UP is
    /// REQUEST), offers it to the unload node (EXT_EVT_TYPE.EVT_ARRIVE is ARRIVE) and gives it on the node's request (EVT_LEAVED
    /// is ENTER); SHCS's START_SHUTTLE_MOVE starts it (RT_EVT_TYPE.EVT_ARRIVE).
    /// </summary>
    public enum INT_EVT_TYPE { EVT_UNLOAD = 160, EVT_STRIGHTENED, EVT_COMPLETE_LOAD, EVT_PICKED_UP = SimPort.PORT_TYPE.REQUEST }

    public enum RT_EVT_TYPE { EVT_LEAVED = SimPort.PORT_TYPE.ENTER, EVT_ARRIVE = SimPort.PORT_EXT.START_SHUTTLE_MOVE, EVT_READYTO_START = 167 }

    public enum EXT_EVT_TYPE { EVT_ARRIVE = SimPort.PORT_TYPE.ARRIVE }

    public enum StockerRailPortTypes { Request = 180 }

    /// <summary>A conveyor offers the part at its EQP port's station to the IROCV linked to it (Request is the ARRIVE): the IROCV asks for it and takes it in.</summary>
    public enum IROCV_PortType { Request = SimPort.PORT_TYPE.ARRIVE }

    public enum SystemPortType { SPT_LIFTER_MOVE = 185, SPT_LIFTER_COMMAND_FIN_CHECK }

    public static class GARDETRA_PortType
    {
        public const int DATA_REQUEST = 190;
        public const int GARDETRA_DATA_REQUEST = 191;
        public const int GARDETRA_CREATE_LOT = 192;
        public const int UTB_CMD = 193;
        public const int GARDETRA_STAGE_MR = 194;
    }

    public enum EXTERNAL_PORT { RESUME_MOVING = 200, ARRIVING_TO_SENSOR }

    public enum EXTERNAL_PORTTYPE { PATH_CALCULATED = 205, COMMAND_COMPLETED, SET_COMMANDS = GARDETRA_PortType.DATA_REQUEST } // SET_COMMANDS (PCS) : MCS_GARDETRA 가 명령을 넣고 보내는 DATA_REQUEST

    public enum INTERNAL_PORT { LEAVING = 210 }

    public enum INTERNAL_PORTTYPE { TRAFFIC_SAVE = 215, DISPATCH_COMMANDS }

    public enum VCS_INTERNAL_PORT { COST_UPDATE = 220, DISPATCHING, RESERVE_CMD, ADD_MHS_COMMAND }

    public enum EPort { enterEx = 230, stop }

    public static class HLDC_Port
    {
        public const int ENABLE_HLDC = 235;
        public const int DISABLE_HLDC = 236;
    }

    public static class EXTERNAL_RETURN_VOID
    {
        /// <summary>The route request MES sends as soon as it makes a part (its name there: PORT_TYPE.ALARM_MOVE_MR).</summary>
        public const int in_evt_EmptyReleased = (int)PORT_TYPE.ALARM_MOVE_MR;
    }
}

namespace Jalvatia.Model.Common
{
    /// <summary>
    /// A buffer hands a part on with the TXNode protocol: RequestExitPart is ARRIVE at the next node; RequestRelease asks
    /// MCS for the part's route on, as MES does for a new part (EXTERNAL_RETURN_VOID.in_evt_EmptyReleased).
    /// </summary>
    public enum NodeProcessPort
    {
        CheckTransportChange = 240, CheckTransportChangeFirst, InitializeLoading,
        RequestExitPart = (int)SimPort.PORT_TYPE.ARRIVE, RequestRelease = Jalvatia.Model.Base.EXTERNAL_RETURN_VOID.in_evt_EmptyReleased
    }
}

/*
 * Holds integer port numbers for internal events as public constants, laid out in blocks by
 * prefix. General movement, stocker and step events start at 0, lifter events take 55 to 63, and
 * rail line and OHT events run up to 90. Command and track-in/out events start at 91, CSC events
 * take 108 to 116, and the reservation schedules are 117 and 118. Several numbers are skipped, for
 * example 34, 50, 67, 69, 70 and 72.
 */
namespace Jalvatia.Model.Base
{
    public class INT_PORT
    {
        #region Empty

        /// <summary>
        /// As in EXT_PORT these are const, so callers compile the values in and must be rebuilt
        /// after any renumbering. The same name can carry a different number in EXT_PORT: ENTER is
        /// 0 here and 60 there, READY 2 here and 38 there.
        /// </summary>
        public const int ENTER = 0;
        public const int READY2LEAVE = 1;
        public const int READY = 2;
        public const int ERROR = 3;
        public const int LOAD = 4;
        public const int UNLOAD = 5;
        public const int GO_OUT = 6;
        public const int LEAVE = 7;
        public const int READY2ARRIVE = 8;
        public const int GO_IN = 9;
        public const int INIT = 10;
        public const int UPDATE = 11;
        public const int OHS_MOVE = 12;
        public const int COMPLETE_LOAD = 13;
        public const int COMPLETE_UNLOAD = 14;
        public const int ARRIVE_TO_LOAD = 15;
        public const int MOVE_TO_UNLOAD = 16;
        public const int ARRIVE_TO_UNLOAD = 17;
        public const int PART_OUT_FROM_SHELF = 18;
        public const int PART_OUT_FROM_PNP = 19;
        public const int RESERVE_SEARCH_SHELF_FOR_REPEAT = 20;
        public const int RESERVE_SEARCH_SHELF_FOR_VIRTUAL = 21;
        public const int RESERVE_SEARCH_SHELF_FOR_QSTEP = 22;
        public const int COMPLETE_VIRTUAL_PROCESS = 23;
        public const int SOURCE_GEN_PART = 24;
        public const int SOURCE_COMPLETE_TRANS = 25;
        public const int SENSOR_GEN_PART = 26;
        public const int MOVE = 27;
        public const int COMPLETE_PROCESSING = 28;
        public const int ARRIVE_TO_STATION = 29;
        public const int ARRIVE_TO_SENSOR = 30;
        public const int COMPLETE_SENSOR = 31;
        public const int ARRIVE_TO_END = 32;
        public const int CONVEYOR_DIVERTER_PROCESSING = 33;
        public const int STEP_END = 35;
        public const int LIFTER_COMPLETE = 36;
        public const int ASSEMBLY_COMPLETE = 37;
        public const int EQP_ARRIVE = 38;
        public const int EQP_ENTER = 39;
        public const int EQP_LOAD = 40;
        public const int EQP_UNLOAD = 41;
        public const int STK_ARRIVE_SHELF = 42;
        public const int STK_OUT = 43;
        public const int STK_OUT_TO_EQP = 44;
        public const int STK_RM_WORK_FROM_SHELF = 45;
        public const int STK_PASS_SHELF = 46;
        public const int PART_OUT = 47;
        public const int PART_OUT_TO_STK = 48;
        public const int COMPLETE_LFT = 49;
        public const int WORK_AFTER_WAIT = 51;
        public const int TM_LOAD = 52;
        public const int TM_UNLOAD = 53;
        public const int WAIT_FOR_FAILURE = 54;

        /// <summary>
        /// LIFTER_CONV_ entries take 55 to 57, LIFTER_RM_ entries 58 to 61, and the two remaining
        /// LIFTER_ entries 62 and 63.
        /// </summary>
        public const int LIFTER_CONV_READY = 55;
        public const int LIFTER_CONV_MOVE_TO_HP = 56;
        public const int LIFTER_CONV_MOVE_TO_OP = 57;
        public const int LIFTER_RM_MOVE_TO_LOAD = 58;
        public const int LIFTER_RM_MOVE_TO_UNLOAD = 59;
        public const int LIFTER_RM_LOADING = 60;
        public const int LIFTER_RM_UNLOADING = 61;
        public const int LIFTER_ARRIVE_FOUP_TO_OP = 62;
        public const int LIFTER_OHT_WAITING_CHECK = 63;

        public const int RAILLINE_INIT = 64;
        public const int ARRIVE_TO_IDLE = 65;
        public const int ARRIVE_TO_STAGE = 66;
        
        public const int RAILLINE_REVISE = 68;
        public const int PART_GENERATE = 71;
        /// <summary>
        /// The four CONVEYOR_*_INTERVAL_POINT_ entries run 73 to 76 in start/end, move/arrive
        /// order, followed by CONVEYOR_END_POINT at 77.
        /// </summary>
        public const int CONVEYOR_START_INTERVAL_POINT_MOVE = 73;
        public const int CONVEYOR_START_INTERVAL_POINT_ARRIVE = 74;
        public const int CONVEYOR_END_INTERVAL_POINT_MOVE = 75;
        public const int CONVEYOR_END_INTERVAL_POINT_ARRIVE = 76;

        public const int CONVEYOR_END_POINT = 77;
        public const int RAILLINE_OHT_INIT = 78;
        public const int RAILLINE_OHT_MOVE = 79;
        public const int RAILLINE_OHT_PASS_NEXTRAILLINE = 80;
        public const int RAILLINE_OHT_OUT_INTERVAL_AREA = 81;
        /// <summary>
        /// The OHT_ block 82 to 90 has the same nine suffixes in the same order as the CSC_ block,
        /// so each CSC_ value is its OHT_ counterpart plus 26 (OHT_IDLE 88, CSC_IDLE 114).
        /// </summary>
        public const int OHT_INIT = 82;
        public const int OHT_UNLOADING = 83;
        public const int OHT_LOADING = 84;
        public const int OHT_MOVE_AFTER_UNLOADING = 85;
        public const int OHT_MOVE_AFTER_LOADING = 86;
        public const int OHT_MOVE_TO_IDLE = 87;
        public const int OHT_IDLE = 88;
        public const int OHT_STAGE_ARRIVE = 89;
        public const int OHT_STAGE_END = 90;

        /// <summary>
        /// Command, reservation, track and port events take 91 to 101. 102 and 103 are skipped
        /// before UPDATE_ASSIGN and SETTING_ASSIGN at 104 and 105.
        /// </summary>
        public const int COMMAND_ASSIGN = 91;
        public const int COMMAND_SELECT = 92;
        public const int COMMAND_QUEUED = 93;
        public const int RESERVE = 94;
        public const int TRACK_IN = 95;
        public const int TRACK_OUT = 96;
        public const int TRY_RESERVE_PROCESSPORT = 97;
        public const int PORT_LOAD = 98;
        public const int PORT_UNLOAD = 99;
        public const int ARRIVE_EQP = 100;
        public const int WAIT_DEPART = 101;
        public const int UPDATE_ASSIGN = 104;
        public const int SETTING_ASSIGN = 105;

        public const int SENSOR_ARRIVE_TO_END = 106;
        public const int INPUT = 107;

        public const int ARRIVAL = 108;
        public const int TRANSPORT = 109;

        public const int DISPATCH = 100;
        public const int REFRESH = 101;

        public const int CSC_INIT = 108;
        public const int CSC_UNLOADING = 109;
        public const int CSC_LOADING = 110;
        public const int CSC_MOVE_AFTER_UNLOADING = 111;
        public const int CSC_MOVE_AFTER_LOADING = 112;
        public const int CSC_MOVE_TO_IDLE = 113;
        public const int CSC_IDLE = 114;
        public const int CSC_STAGE_ARRIVE = 115;
        public const int CSC_STAGE_END = 116;


        /// <summary>
        /// The two reservation schedule entries, 117 and 118, are the highest numbers in the table.
        /// </summary>
        public const int RESERVATION_PART_SCHEDULE = 117;
        public const int RESERVATION_COMMAND_SCHEDULE = 118;

        #endregion
    }
}

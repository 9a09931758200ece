/*
 * Holds integer port numbers for external events as public constants. The values are not
 * contiguous; for example 4, 13, 14 and 27 to 29 are not used.
 */
namespace Jalvatia.Model.Base
{
    public class EXT_PORT
    {
        #region Empty
        /// <summary>
        /// These are const fields, so their values are copied into every assembly that compiles
        /// against them; renumbering one takes effect elsewhere only after those assemblies are
        /// rebuilt.
        /// </summary>
        public const int ARRIVE = 0;
        public const int LEAVE = 1;
        public const int MOVE_TO_LOAD = 2;
        public const int MOVE_TO_UNLOAD = 3;
        public const int RESERVE_OHS_MOVE = 5;
        public const int RESERVE_SEARCH_SHELF_FOR_REPEAT = 6;
        public const int RESERVE_SEARCH_SHELF_FOR_VIRTUAL = 7;
        public const int RESERVE_SEARCH_SHELF_FOR_QSTEP = 8;
        public const int VIRTUAL_PART = 9;
        public const int PART_OUT_FROM_SHELF = 10;
        public const int PART = 11;
        public const int RESERV_PART_OUT = 12;
        public const int STOCKER_MOVE_TO_LOAD = 15;
        public const int REQUEST_ENTITY = 16;
        public const int STOCKER_ENTER_CHECK = 17;
        public const int REQUEST_OHT_UNLOADING = 18;
        public const int STOCKER_FOUP_TO_HP = 19;
        public const int REQUEST_PART = 20;
        public const int STOCKER_TRANSFER_QUE = 20;
        public const int LIFTER_ENTER_CHECK = 21;
        public const int LIFTER_FOUP_TO_HP = 22;
        public const int OHT_IN = 23;
        public const int OHT_OUT = 24;
        /// <summary>
        /// INT_PORT numbers its entries on its own, with some of the same names at other values
        /// (MOVE is 25 here and 27 there, LOAD 34 here and 4 there), so a port number means
        /// something only together with the table it came from.
        /// </summary>
        public const int MOVE = 25;
        public const int REQUEST_TO_ENTER = 26;
        public const int RAILLINE_OHT_ENTER = 30;
        public const int RAILLINE_OHT_START = 31;
        public const int RESERVE = 33;
        public const int LOAD = 34;
        public const int REFRESH = 35;
        public const int WORK_START = 36;
        public const int UNLOAD = 37;
        public const int READY = 38;
        public const int ARRIVE_EQP = 39;
        public const int PARKING = 40;
        public const int COMMAND = 41;
        public const int GO_OUT = 42;
        public const int GET_OUT = 43;
        public const int EQP_IN = 44;
        public const int EQP_OUT = 45;
        public const int SEND_FOUP_TO_NEXT = 48;
        public const int SEND_FOUP_TO_EQP = 49;
        public const int DETECT_BY_SENSOR = 50;
        public const int SENSOR_SCAN_VEHICLE = 51;
        public const int SOURCE_ARRIVE = 52;
        public const int ALARM_TRACK_IN = 53;
        public const int ALARM_STEP_ANOTHER = 54;
        public const int ALARM_TRACK_OUT = 56;
        public const int REQUEST_PATH = 57;
        public const int SEND_MR = 58;
        public const int DISPATCH = 59;
        public const int ENTER = 60;
        public const int ALARM_STEP_END = 61;
        public const int CSC_IN = 62;
        public const int CSC_OUT = 63;
        #endregion
    }
}

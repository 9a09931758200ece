/*
 * Nested enums give names to log kinds and to table columns; with no explicit values, each
 * member's number is its zero-based position, so inserting or reordering members shifts every
 * later number.
 */
namespace Jalvatia.Model.Base
{
    /// <summary>The log types and columns of the result tables the node classes write.</summary>
    public partial class SimResultDBManager
    {
        public enum EQP_UTIL_TYPE { IDLE, WORK, PROCESSING, FAILURE }

        public enum EQP_MTBF_TYPE { NONE, UP, DOWN }

        public enum UTIL_LOG_TYPE { IDLE, NORMAL, RETRIEVE, DELIVERY, REST, GOTOPARK }

        /// <summary>
        /// Cast to int, each column name gives its place in declared order: HEADER is 0, STARTTIME
        /// is 2 and VALUE is 4.
        /// </summary>
        public enum UTIL_LOG_COL { HEADER, LINE_IDX, STARTTIME, ENDTIME, VALUE }

        public enum OHT_LOG_TYPE { NONE, RETRIEVE, DELIVERY, GOTOPARK, Charged, REST }

        public enum LFT_LOG_TYPE { RETRIEVE, DELIVERY }

        public enum AGV_LOG_TYPE { NONE, Moving, Charged }

        /// <summary>Where an AGV's time went, for the AGV lead-time report (004 MultiReportForm).</summary>
        public enum AGV_LT_TYPE { Moving, Waiting, Charged }

        public enum TRAFFIC_LOG_COL { ID, NAME, CUR_TIME, IN_VALUE, OUT_VALUE, PARTTYPE, SMEMA_STATE }

        /// <summary>
        /// Sixteen columns: start and end coordinates, then X, Y, Z and SX, SY, SZ; cast to int, SZ
        /// is 15.
        /// </summary>
        public enum AGV_NETWORK_COL { ID, NAME, TYPE, VH_NO, START_X, START_Y, START_Z, END_X, END_Y, END_Z, X, Y, Z, SX, SY, SZ }

        public enum OHT_NETWORK_COL { NAME, START_X, START_Y, START_Z, END_X, END_Y, END_Z }

        public enum STK_LOAD_LOG_COL { ID, ZONE, CUR_TIME, CUR_VALUE, MAX_VALUE }

        public enum PART_LOG_COL { ID, TYPE, STATE, STEP_NO, X, Y, Z, ANGLE, SCALE }

        public enum AGV_DEADLOCK_LOG_COL { CUR_TIME, END_TIME, TOTAL_COUNT }

        public enum SIM_LOGTYPE_COL { LOG_TYPE, LogName, LogType, REUNTIME, SIMULA_OP }

        public enum OHT_WORK_LOG_COL { NAME, BAY }
    }
}

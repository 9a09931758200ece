/*
 * Port kinds, followed by a separate numeric range of movement, load, job and system event codes.
 */
namespace Jalvatia.Model.Base
{
    public enum PORT_TYPE
    {
        SINGLE,
        BOTH,
        /// <summary>
        /// MOVE is pinned at 300, so SINGLE and BOTH keep 0 and 1 while later members count on from
        /// 301, making ARRIVED 301 and IN 325.
        /// </summary>
        MOVE = 300,
        ARRIVED,
        ARRIVED_TO_IDLE,
        ARRIVED_TO_LOAD,
        ARRIVED_TO_STATION,
        ARRIVED_TO_UNLOAD,
        LOAD_ARRIVED,
        START_LOAD,
        COMPLETE_LOAD,
        LOADED,
        START_UNLOAD,
        COMPLETE_UNLOAD,
        UNLOADED,
        REQUEST_LOAD,
        CALL_BACK,
        COMPLETE_EQP_JOB,
        COMPLETE_TRANSPORT_JOB,
        GENERATE_PART,
        GENERATE_TRANSFORMED_PART,
        ALARM_MOVE_MR,
        ALARM_REGIST_MR,
        MES_PRODUCT_SCHEDULE_EVENT,
        RESERVED_EQPSTEP,
        STOCKER_IN,
        SYSTEM_EVENT,
        IN,
    }
}

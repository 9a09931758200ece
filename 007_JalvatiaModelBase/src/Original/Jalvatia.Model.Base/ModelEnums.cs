/*
 * Declares the enums and constant holders the model uses for part, station, vehicle, conveyor and
 * related kinds, plus a node's int port numbers and a few aliases to other enum values.
 */
namespace Jalvatia.Model.Base
{
    public enum PART_TYPE { NONE, ALL, WT, LOT }

    public enum STATION_TYPE { NONE, STANDBY, READY, CHARGER }

    /// <summary>
    /// Upper-case and mixed-case spellings are separate members with different values (AGV is 0,
    /// Agv is 7), so they do not compare equal.
    /// </summary>
    public enum VEHICLETYPE { AGV, DUAL_ARM_AGV, OHT, PERSON, SHUTTLE, CRANE, UNKNOWN, Agv, DualArmAgv, Oht, Person, Shuttle, Tug, DUALARMAGV }

    public enum CONVEYOR_TYPE { GENERAL, EQPPORT, HOMEPOSTION, DISPENSER, MAGAZINE, ASSEMBLY, PICKING, Basic, Dispenser, Magazine, Ramp, normal, S4M2Merge }

    public enum CONVEYOR_MOVE_TYPE { FIXED_INTERVAL, BELT, ROLL }

    public enum DIVERTER_TYPE { DEFAULT, Basic, InLine2, MultiToOne, GoodOnly, ErrorOnly, normal }

    public enum PartQuantityOptions { None, Empty, WholeNodeQuantityOK }

    public enum DOUBLEDEEP_TYPE { TIMING_COUNTING_STANDARD, LATE, EARLY }

    public enum RACK_USING { Floor, BOTH }

    public enum PART_ATTACHMENT { RIGID }

    public enum ANODE { N }

    public enum TimeConfigMode { Interval, Manual, Period }

    public enum TIME_TYPE { Second, Minute, Hour, Day }

    public enum PortType { INPUT, OUTPUT }

    /// <summary>In and out ports of a node (port types, as int).</summary>
    public static class Port_Type
    {
        /// <summary>
        /// These are plain int constants, apart from the PortType enum above, whose INPUT and
        /// OUTPUT are 0 and 1.
        /// </summary>
        public const int INPUT = 450;
        public const int OUTPUT = 451;
    }

    public enum ZCU_TYPE { NONE, NULL, STOP, FROM, TO, RESET, ZONE, LINE, POINT_F, POINT_T }

    public enum ZONE_LINE_TYPE { FROM, TO, INNER }

    public enum VEHICLE_BAYTYPE { SIMPLE }

    public enum StopReason { NO_REASON, OCU, SUBGOAL, MIN_DISTANCE, ERROR }

    public enum BATTERY_STATE { ONLY_CHARGE, ONLY_WORK, WORK_OR_CHARGE }

    /// <summary>Where a bay's vehicles run: ROAD, on the floor (AGVs).</summary>
    public static class VEHICLE_POSITION
    {
        /// <summary>
        /// ROAD is only another name for VEHICLETYPE.AGV, so a value of ROAD compares equal to AGV.
        /// </summary>
        public const VEHICLETYPE ROAD = VEHICLETYPE.AGV;
    }

    public enum PERSON_STATE { RUN_TO_START, RUN_TO_READY, RUN_TO_STANDBY, RUN_TO_CHARGER, LOAD2, RUN_TO_UNLOAD }

    public enum SIM_STATE { IDLE, D_WAITTING, D_PROCESSING, M_PROCESSING }

    public enum StockerState { IDLE, TO_BUFFER, PUTDOWN_CONV, PUTDOWN_BUFFER, TO_CONV, PICKUP, DROPOFF }

    public enum VehicleState { MOVE }

    public enum Status { IDLE, DEPOSIT, UPWARD }

    public enum EQP_PLAN_STATE { WIP, ASSIGNED }

    public enum MOVE_SPEC { MOVE }

    public static class ENUM
    {
        public static class ModelType
        {
            /// <summary>
            /// MHS is a constant alias of SIMULATION_TYPE.MHS_MODE, so the two compare equal.
            /// </summary>
            public const SIMULATION_TYPE MHS = SIMULATION_TYPE.MHS_MODE;
        }
    }

    public enum EventType { ProductionComplete }

    public enum AnimationType { Rotation, Translation }

    /// <summary>
    /// This enum and the other memberless enums below have no named values; only default, which is
    /// 0, or a cast can give them one.
    /// </summary>
    public enum ATTACHMENT { }

    public enum PortEquipmentType { }

    public enum EquipmentPartType { }

    public enum TURN { }

    public enum VEHICLEL_LOADLOGIC { }

    public enum DISPATCHING { }

    public enum ENTITY_TYPE { }

    public enum InferenceType { Retrieve, DNN }

    public enum PartType { }

    public enum DBType { }
}

namespace Jalvatia.Model.Base.Structure
{
    /// <summary>
    /// Declared in the Structure sub-namespace, so code that uses it needs that namespace in scope.
    /// </summary>
    public enum ReserveTypeList { Normal, Time, Plan, Interval }
}

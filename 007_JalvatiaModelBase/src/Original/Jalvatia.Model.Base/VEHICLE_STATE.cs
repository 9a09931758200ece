/*
 * Vehicle states covering idle, moving to load or unload, loading, unloading, staging, transfer
 * and stop, plus JAM, DOWN and BUMPING.
 */
namespace Jalvatia.Model.Base
{
    public enum VEHICLE_STATE
    {
        IDLE,
        MOVE_TO_LOAD,
        LOADING,
        MOVE_TO_UNLOAD,
        UNLOADING,
        STAGE,
        TRANSFER,
        STOP,
        READY,
        NORMAL,
        MEASURE,
        LOAD,
        JAM,
        DOWN,
        BUMPING,
    }
}

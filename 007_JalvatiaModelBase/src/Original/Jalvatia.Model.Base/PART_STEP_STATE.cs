/*
 * Part states within a step: INACTIVE, WIP, ASSIGNED, TRACK_IN, PROCESSING, STEP_END, TRACK_OUT.
 */
namespace Jalvatia.Model.Base
{
    public enum PART_STEP_STATE
    {
        INACTIVE,
        WIP,
        ASSIGNED,
        TRACK_IN,
        PROCESSING,
        STEP_END,
        TRACK_OUT,
    }
}

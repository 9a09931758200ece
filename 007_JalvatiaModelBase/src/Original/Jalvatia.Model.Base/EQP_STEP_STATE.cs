/*
 * Equipment step states, ordered INACTIVE, DISPATCHING, WAITING, PROCESSING, STEP_END.
 */
namespace Jalvatia.Model.Base
{
    public enum EQP_STEP_STATE
    {
        INACTIVE,
        DISPATCHING,
        WAITING,
        PROCESSING,
        STEP_END,
    }
}

/*
 * Command kinds: transfer, stage, lifter and job, plus ready, standby and charger.
 */
namespace Jalvatia.Model.Base
{    
    public enum COMMAND_TYPE
    {
        TRANSFER_COMMAND,
        TRANSFER_UPDATE_COMMAND,
        STAGE_COMMAND,
        LIFTER_COMMAND,
        JOB,
        READY,
        STANDBY,
        CHARGER,
        STAGE,
    }
}

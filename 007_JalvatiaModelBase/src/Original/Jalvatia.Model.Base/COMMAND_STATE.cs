/*
 * Command lifecycle states, ordered from INACTIVE through loading and transfer to COMPLETED.
 */
namespace Jalvatia.Model.Base
{
    public enum COMMAND_STATE
    {
        INACTIVE,
        QUEUED,
        RESERVATED,
        WAITING,
        LOADING,
        TRANSFERRING,
        UNLOADING,
        COMPLETED
    }
}

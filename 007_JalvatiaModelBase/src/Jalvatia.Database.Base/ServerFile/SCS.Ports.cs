namespace Jalvatia.Model.Base
{
    public partial class SCS
    {
        public enum Port { ARRIVE = 440, CS_INPUT, WAIT_LOADING_FIRST_FORK, WAIT_TRANSFER, OUTSIL_INDICATION, AFTER_COMMAND, COMPLETE_UNLOAD }
    }
}

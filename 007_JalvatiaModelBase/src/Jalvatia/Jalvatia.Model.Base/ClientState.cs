/*
 * Pairs a client's numeric ID with its current eClientState; both are settable, so a list can
 * update the state in place.
 */
namespace Jalvatia.Model.Base
{
    public class ClientState
    {
        public uint ID { get; set; }
        public eClientState eClientState { get; set; }

        public ClientState(uint iD, eClientState eClientState)
        {
            ID = iD;
            this.eClientState = eClientState;
        }
    }
}

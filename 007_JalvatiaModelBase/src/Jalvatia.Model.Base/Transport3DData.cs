/*
 * Declares a cost entry pairing an integer id with a float cost, a cost graph with a length,
 * current index and entry array, and client states.
 */
using Newtonsoft.Json;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public struct CostValue
    {
        public int id;
        public float cost;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public struct CostGraph
    {
        public int len;
        public int currentIndex;

        /// <summary>
        /// Marshalling treats this array as a fixed block of 50 entries.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 50)]
        public CostValue[] data_list;
    }

    public enum eClientState
    {
        Creation,
        Initilzie,
        SendBefore,
        Send_Line,
        Send_Vehicle,
        Send_Command,
        RecieveBefore,
        RecieveAfter,
        Recieve_LineCost,
    }
}

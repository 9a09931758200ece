using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public partial class MCS
    {
        /// <summary>The next free ID for a command made outside a control system.</summary>
        public uint NextCommandID { get; set; } = 1;

        /// <summary>The queued commands of every control system, by ID.</summary>
        public Dictionary<uint, Command> QueuedCommandList { get; } = new Dictionary<uint, Command>();

        /// <summary>The commands being transferred by any control system, by ID.</summary>
        public Dictionary<uint, Command> TransferringCommandList { get; } = new Dictionary<uint, Command>();
    }
}

using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public partial class ACS
    {
        public enum EX_PORT { TRAFFIC_SAVE = 400, TO_OUTPORT, CHECK_DEADLOCK, DISPATCH = GARDETRA_PortType.DATA_REQUEST } // DISPATCH : MCS_GARDETRA 가 명령을 넣고 보내는 DATA_REQUEST

        public enum IN_PORT { DISPATCH = 410 }

        /// <summary>The command log lines of each AGV, by AGV name.</summary>
        public Dictionary<string, List<string>> DicAGVCmdXml { get; } = new Dictionary<string, List<string>>();
    }
}

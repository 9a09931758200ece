/*
 * Holds dispatcher bookkeeping tables keyed by string. The constructor creates them empty, and
 * getter-only properties return the same dictionary instances, so other code reads and fills them
 * directly.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Channels;

namespace Jalvatia.Model.Base
{
    public class SCCS : VSubCS
    {
        #region DispatcherVariable
        private Dictionary<string, Dictionary<string, uint>> _dicPresentEQPCount;
        /// <summary>
        /// Per outer key, maps each inner key to a named pair of ongoing and total counts; because
        /// tuples are values, changing one count means writing back the whole pair.
        /// </summary>
        private Dictionary<string, Dictionary<string, (uint OngoingCount, uint TotalCount)>> _eqpbyPart_TotalCnt;
        private Dictionary<string, CraneInformation> _crane_Information;
        private Dictionary<string, bool> _occupiedEQP;

        public Dictionary<string, Dictionary<string, (uint OngoingCount, uint TotalCount)>> EQPByPart_TotalCount => _eqpbyPart_TotalCnt;
        public Dictionary<string, Dictionary<string, uint>> PresentEQPCount => _dicPresentEQPCount;
        public Dictionary<string, CraneInformation> Crane_Information => _crane_Information;
        public Dictionary<string, bool> OccupiedEQP => _occupiedEQP;
        #endregion
        bool _isRunning = true;
        /// <summary>
        /// Passes the MCS instance to the base class before the tables are allocated.
        /// </summary>
        public SCCS(MCS mcs) : base(mcs)
        {
            _dicPresentEQPCount = new Dictionary<string, Dictionary<string, uint>>();
            _occupiedEQP = new Dictionary<string, bool>();
            _crane_Information = new Dictionary<string, CraneInformation>();
            _eqpbyPart_TotalCnt = new Dictionary<string, Dictionary<string, (uint OngoingCount, uint TotalCount)>>();
        }
    }
}

using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>The vehicle rails (AGV, OHT, person, shuttle) are guided lines.</summary>
    public partial class GuidedLine
    {
        public GuidedLine(uint id, string name, TransportPoint start, TransportPoint end)
            : base(id, name, start, end)
        {
            _lstWaitingRailPort = new List<GuidedLineStation>();
        }

        /// <summary>The direction a vehicle runs on a two-way line: from the start point to the end point.</summary>
        public bool IsForward { get; set; } = true;

        /// <summary>Route cost of the line: its length times the weight.</summary>
        public void SetPathWeight(double weight)
        {
            Cost = Length * weight;
        }
    }
}

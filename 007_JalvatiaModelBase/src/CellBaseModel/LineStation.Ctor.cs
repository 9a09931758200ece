using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public partial class LineStation
    {
        public LineStation(uint id, string name, TransportLine line)
            : base(id, name)
        {
            Line = line;

            LeftSTBs = new SortedDictionary<double, LeftSTB>();
            RightSTBs = new SortedDictionary<double, RightSTB>();
        }
    }
}

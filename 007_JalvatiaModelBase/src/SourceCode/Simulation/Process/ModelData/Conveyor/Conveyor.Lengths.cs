using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public partial class Conveyor
    {
        /// <summary>The motion plan of each object on the conveyor, by object ID.</summary>
        public Dictionary<uint, List<PosData>> DicLengthData { get; } = new Dictionary<uint, List<PosData>>();

        /// <summary>Where each object started on the conveyor, by object ID.</summary>
        public Dictionary<uint, double> DicInitialLength { get; } = new Dictionary<uint, double>();
    }
}

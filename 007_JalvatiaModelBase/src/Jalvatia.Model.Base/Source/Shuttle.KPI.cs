namespace Jalvatia.Model.Base
{
    /// <summary>The shuttle's picks and places are those of its hoist.</summary>
    public partial class Shuttle
    {
        public int SumHoistPickCnt { get { return SumPickCnt; } }
        public double SumHoistPickTime { get { return SumPickTime; } }
        public int SumHoistPlaceCnt { get { return SumPlaceCnt; } }
        public double SumHoistPlaceTime { get { return SumPlaceTime; } }
    }
}

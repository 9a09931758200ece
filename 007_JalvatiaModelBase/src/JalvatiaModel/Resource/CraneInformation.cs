/*
 * Plain settable record of a crane group's name, count, cycle time and initial marker.
 */
namespace Jalvatia.Model.Base
{
    public class CraneInformation
    {
        public string Name { get; set; }
        public uint TotalCount { get; set; }
        public double TimePerCycle { get; set; }
        public string InitMarker { get; set; }
    }
}

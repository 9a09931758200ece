/*
 * Plain settable record of a job-steal switch and two integer lengths.
 */
namespace Jalvatia.Model.Base
{
    public class JobStealInfo
    {
        public bool BJobSteal { get; set; }
        public int SearchLen { get; set; }
        public int MinLen { get; set; }
    }
}

using System.Linq;

namespace Jalvatia.Model.Base
{
    public partial class Stocker
    {
        /// <summary>Mean wait (seconds) of the parts that waited in the stocker's racks.</summary>
        public double GetAvgWaitObjTime4Stk()
        {
            double count = LstRack.Sum(x => x.DicCompleteWaitPartCnt.Values.Sum());
            return count == 0 ? 0 : LstRack.Sum(x => x.DicSumWaitPartTime.Values.Sum()) / count;
        }
    }
}

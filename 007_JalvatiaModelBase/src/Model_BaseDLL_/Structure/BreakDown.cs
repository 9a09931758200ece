/*
 * Holds the maintenance settings of one breakdown entry. Its category, PM type and period are
 * fixed when it is built, and three Distribution values are filled in later through the Set
 * methods. Newtonsoft.Json serializes its fields, private ones included, rather than its
 * properties, so the read-only properties do not block a round trip.
 */
using Newtonsoft.Json;
using Jalvatia.Geometry;
using System;
using System.ComponentModel;

namespace Jalvatia.Model.Base.Structure
{
    [JsonObject(MemberSerialization.Fields)]
    public class BreakDown
    {
        public enum PMType
        {
            None = 0,
            TimeBased = 1,
            CounterBased = 2,
        }

        public enum PMCategory
        {
            None = 0,
            StepGroup = 1,
            StepType = 2,
            Step = 3,
            EqpGroup = 4,
            Eqp = 5
        }

        public enum PMPeriod
        {
            Weekly = 0,
            Monthly = 1,
            Quartely = 2
        }

        private PMCategory _category;
        public PMCategory Category
        {
            get { return _category; }
        }

        private PMType _type;
        [Browsable(false)]
        public PMType Type
        {
            get { return _type; }
        }

        private PMPeriod _period;
        [Browsable(false)]
        public PMPeriod Period
        {
            get { return _period; }
        }

        private Distribution _mtbpm;
        [Browsable(false)]
        public Distribution MTBPM
        {
            get { return _mtbpm; }
        }

        private Distribution _mttr;
        [Browsable(false)]
        public Distribution MTTR
        {
            get { return _mttr; }
        }

        private Distribution _foa;
        public Distribution FOA
        {
            get { return _foa; }
        }

        /// <summary>
        /// This is the only place that sets category, type and period, because none of the three
        /// properties has a setter.
        /// </summary>
        public BreakDown(PMCategory category, PMType pmType, PMPeriod pmPeriod)
        {
            _category = category;
            _type = pmType;
            _period = pmPeriod;
        }

        /// <summary>
        /// Leaves every enum at its zero member (None, None, Weekly). All three distributions stay
        /// null until SetMTBPM, SetMTTR and SetFOA are called.
        /// </summary>
        public BreakDown()
        {

        }

        public void SetMTBPM(Distribution distribution)
        {
            _mtbpm = distribution;
        }

        public void SetMTTR(Distribution distribution)
        {
            _mttr = distribution;
        }

        public void SetFOA(Distribution distribution)
        {
            _foa = distribution;
        }
    }
}

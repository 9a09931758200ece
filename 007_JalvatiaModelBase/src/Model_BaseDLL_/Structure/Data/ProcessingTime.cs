/*
 * Describes a processing time as a distribution type, a time unit, a mean and an offset. The
 * enum-typed properties are shown in a property grid. Their int-typed twins are marked Storable
 * and read and write the same two backing fields as plain integers. An instance can come from
 * defaults, from explicit values, from another ProcessingTime or from a geometry Distribution.
 * JSON serialization goes through the fields.
 */
using Newtonsoft.Json;
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.ComponentModel;

namespace Jalvatia.Model.Base.Structure
{
    [JsonObject(MemberSerialization.Fields)]
    public class ProcessingTime
    {
        protected Jalvatia.Geometry.DistributionType _procDistribution;
        protected PROCESSING_TIMEUNIT _procTimeUnit;
        protected double _procTimeMean;
        protected double _procTimeOffset;

        [Browsable(true)]
        [DisplayName("ProcTime Distribution")]
        [Description("ProcessingTime Distribution")]
        public DistributionType ProcTimeDistribution
        {
            get { return _procDistribution; }
            set { _procDistribution = value; }
        }

        [Browsable(true)]
        [DisplayName("ProcTime Unit")]
        [Description("ProcessingTime Unit")]
        public PROCESSING_TIMEUNIT ProcTimeUnit
        {
            get { return _procTimeUnit; }
            set { _procTimeUnit = value; }
        }

        [Browsable(false)]
        [StorableAttribute(true)]
        public int ProcTimeDistributionInt
        {
            // Both directions go through the enum property, so setting the int also changes
            // ProcTimeDistribution. The cast accepts any int, including one that has no named
            // member.
            get { return Convert.ToInt32(ProcTimeDistribution); }
            set { ProcTimeDistribution = (DistributionType)value; }
        }

        [Browsable(false)]
        [StorableAttribute(true)]
        public int ProcTimeUnitInt
        {
            get { return Convert.ToInt32(ProcTimeUnit); }
            set { ProcTimeUnit = (PROCESSING_TIMEUNIT)value; }
        }

        [Browsable(true)]
        [DisplayName("ProcTime Mean")]
        [Description("ProcessingTime Mean")]
        [StorableAttribute(true)]
        public double ProcTimeMean
        {
            get { return _procTimeMean; }
            set { _procTimeMean = value; }
        }

        [Browsable(true)]
        [DisplayName("ProcTime Offset")]
        [Description("ProcessingTime Offset")]
        [StorableAttribute(true)]
        public double ProcTimeOffset
        {
            get { return _procTimeOffset; }
            set { _procTimeOffset = value; }
        }

        /// <summary>
        /// The defaults are an exponential distribution measured in seconds, with mean 0 and offset
        /// 0.
        /// </summary>
        public ProcessingTime()
        {
            _procDistribution = DistributionType.EXPONENTIAL;
            _procTimeUnit = PROCESSING_TIMEUNIT.SECOND;
            _procTimeMean = 0;
            _procTimeOffset = 0;
        }

        public ProcessingTime(DistributionType procDistribution, PROCESSING_TIMEUNIT procTimeUnit, double procTimeMean, double procTimeOffset)
        {
            _procDistribution = procDistribution;
            _procTimeUnit = procTimeUnit;
            _procTimeMean = procTimeMean;
            _procTimeOffset = procTimeOffset;
        }

        /// <summary>
        /// Copies the four values. A null argument throws NullReferenceException before any field
        /// is set.
        /// </summary>
        public ProcessingTime(ProcessingTime processingTimeData)
        {
            _procDistribution = processingTimeData.ProcTimeDistribution;
            _procTimeUnit = processingTimeData.ProcTimeUnit;
            _procTimeMean = processingTimeData.ProcTimeMean;
            _procTimeOffset = processingTimeData.ProcTimeOffset;
        }

        public ProcessingTime(Distribution processingTimeData)
        {
            _procDistribution = processingTimeData.Type;
            // Enum.Parse on the decimal string of the unit number gives the enum value with that
            // number. For example, an input of 2 becomes "2" and then the member whose value is 2.
            _procTimeUnit = (PROCESSING_TIMEUNIT)Enum.Parse(typeof(PROCESSING_TIMEUNIT), processingTimeData.ProcessingTimeUnitInt.ToString());
            _procTimeMean = processingTimeData.Mean;
            _procTimeOffset = processingTimeData.Offset;
        }
    }
}

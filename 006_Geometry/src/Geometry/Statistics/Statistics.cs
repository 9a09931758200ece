/*
 * Builds Distribution objects from a type and numeric inputs, and keeps running means. The first
 * GetDistribution takes a mean and a symmetric offset, accepts several spellings of each type, and
 * stamps the processing time unit on the result. The second takes a raw parameter array and
 * recognises only the mixed-case names. Both start from a plain Distribution of the requested type
 * and replace it only when a case and its guard match. Unmatched types or rejected inputs
 * therefore come back as that plain object, and Normal throws in both.
 */
using System;
using Newtonsoft.Json;

namespace Jalvatia.Geometry
{
    public enum DistributionType
    {
        None,
        Constant,
        Uniform,
        Lognormal,
        Normal,
        Triangle,
        Exponential,
        Gamma,
        NONE,
        NORMAL,
        CONSTANT,
        EXPONENTIAL,
        UNIFORM,
        ERLANG,
        LOGNORM,
        TRIANGLE,
        WEIBULL,
        Deterministic,
        Exponetial,
        UnifiedReal,
        LogNormal,
        Triangular,
        Weibull,
        Fix
    }

    [JsonObject(MemberSerialization.Fields)]
    public static class Statistics
    {
        /// <summary>
        /// The offset spreads symmetrically around the mean: mean 10 with offset 2 gives
        /// Triangle(8, 12, 10) or Uniform(8, 12). Types without a case, such as ERLANG or Weibull,
        /// return the plain Distribution.
        /// </summary>
        public static Distribution GetDistribution(DistributionType type, int procTimeUnitInt, double mean, double offset = 0)
        {
            Distribution distr = new Distribution(type);
            switch (type)
            {
                case DistributionType.Constant:
                case DistributionType.CONSTANT:
                case DistributionType.Deterministic:
                case DistributionType.Fix:
                    distr = new Const(mean);
                    break;
                case DistributionType.Triangle:
                case DistributionType.TRIANGLE:
                case DistributionType.Triangular:
                    // A negative offset skips the assignment and keeps the plain Distribution.
                    if (offset >= 0)
                    {
                        distr = new Triangle(mean - offset, mean + offset, mean);
                    }
                    break;
                case DistributionType.Lognormal:
                case DistributionType.LOGNORM:
                case DistributionType.LogNormal:
                    // The offset goes straight in as the second argument, with no sign check.
                    distr = new LogNormal(mean, offset);
                    break;
                case DistributionType.Uniform:
                case DistributionType.UNIFORM:
                case DistributionType.UnifiedReal:
                    if (offset >= 0)
                    {
                        distr = new Uniform(mean - offset, mean + offset);
                    }
                    break;
                case DistributionType.Exponential:
                case DistributionType.EXPONENTIAL:
                case DistributionType.Exponetial:
                    // Exponential and Gamma use only the mean, so any nonzero offset keeps the
                    // plain Distribution.
                    if (offset == 0)
                    {
                        distr = new Exponential(mean);
                    }
                    break;
                case DistributionType.Gamma:
                    if (offset == 0)
                    {
                        distr = new Gamma(mean);
                    }
                    break;
                case DistributionType.None:
                case DistributionType.NONE:
                    // None is handled exactly like Constant, as a constant at the mean.
                    distr = new Const(mean); // const
                    break;
                case DistributionType.Normal:
                case DistributionType.NORMAL:
                    throw new NotImplementedException("Not Implemented Distribution '" + type.ToString() + "'");
            }
            // This is set after the switch, so it applies to whichever object is returned,
            // including the plain fallback.
            distr.ProcessingTimeUnitInt = procTimeUnitInt;
            return distr;
        }
        /// <summary>
        /// Parameters are read by position. An array shorter than a case needs keeps the plain
        /// Distribution. Upper-case and alternate names such as CONSTANT or Fix also fall through
        /// to that plain object. Unlike the overload above, this one does not set
        /// ProcessingTimeUnitInt.
        /// </summary>
        public static Distribution GetDistribution(DistributionType type, double[] parameters)
        {
            Distribution distr = new Distribution(type);
            switch (type)
            {
                case DistributionType.Constant:
                    if (parameters.Length >= 1)
                    {
                        distr = new Const(parameters[0]);
                    }
                    break;
                case DistributionType.Triangle:
                    if (parameters.Length >= 3)
                    {
                        distr = new Triangle(parameters[0], parameters[1], parameters[2]);
                    }
                    break;
                case DistributionType.Lognormal:
                    if (parameters.Length >= 2)
                    {
                        distr = new LogNormal(parameters[0], parameters[1]);
                    }
                    break;
                case DistributionType.Uniform:
                    if (parameters.Length >= 2)
                    {
                        distr = new Uniform(parameters[0], parameters[1]);
                    }
                    break;
                case DistributionType.Exponential:
                    if (parameters.Length >= 1)
                    {
                        distr = new Exponential(parameters[0]);
                    }
                    break;
                case DistributionType.Gamma:
                    if (parameters.Length >= 1)
                    {
                        distr = new Gamma(parameters[0]);
                    }
                    break;
                case DistributionType.Normal:
                    throw new NotImplementedException("Not Implemented Distribution '" + type.ToString() + "'");
            }
            return distr;
        }
        /// <summary>
        /// Rebuilds the old sum, adds the new value and divides by the new count. For example, mean
        /// 4 over 3 values plus a new value of 8 gives (12 + 8) / 4 = 5. A count of 0 returns the
        /// new value.
        /// </summary>
        public static double UpdateMean(double prevMean, int prevCount, double newValue)
        {
            return ((prevMean * prevCount) + newValue) / (prevCount + 1);
        }
    }
}

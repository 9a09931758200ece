/*
 * Checks two statistics helpers. Folding the value 6 into a mean of 3 over 2 values gives
 * (3*2+6)/3 = 4. Also, 200 uniform draws with mean 10 and offset 2 all land in [8, 12].
 */
using Jalvatia.Geometry;
using Xunit;

namespace Jalvatia.Tests.Geometry
{
    public class StatisticsTests
    {
        [Fact]
        public void UpdateMean_AddsOneValueToTheRunningMean()
        {
            Assert.Equal(4.0, Statistics.UpdateMean(3.0, 2, 6.0), 9);
        }

        [Fact]
        public void GetDistribution_UniformStaysWithinMeanAndOffset()
        {
            Distribution distr = Statistics.GetDistribution(DistributionType.Uniform, 0, 10.0, 2.0);
            Assert.Equal(0, distr.ProcessingTimeUnitInt);
            for (int i = 0; i < 200; i++)
            {
                double value = distr.GetNumber();
                Assert.InRange(value, 8.0, 12.0);
            }
        }
    }
}

/*
 * Random number sources for the simulation. Each subclass stores its own parameters and overrides
 * GetNumber with an inverse-transform or rejection sampler, and all of them draw from one shared,
 * locked Random through NextUniform and NextStandardNormal. Mean and Offset are filled per
 * subclass, and the base GetNumber returns Mean, which is what Const relies on.
 */
using System;
using Newtonsoft.Json;

namespace Jalvatia.Geometry
{
    // A random number source of one DistributionType; GetNumber draws the next value.
    [JsonObject(MemberSerialization.Fields)]
    public class Distribution
    {
        /// <summary>
        /// Static, so every distribution instance shares one generator; the lock in NextUniform
        /// serialises access because System.Random is not thread-safe.
        /// </summary>
        protected static Random _random = new Random();

        public DistributionType Type { get; protected set; }
        public int ProcessingTimeUnitInt { get; set; }
        public double Mean { get; protected set; }
        public double Offset { get; protected set; }

        public Distribution(DistributionType type)
        {
            Type = type;
        }

        public virtual double GetNumber()
        {
            return Mean;
        }

        protected static double NextUniform()
        {
            lock (_random)
            {
                return _random.NextDouble();
            }
        }

        protected static double NextStandardNormal()
        {
            // Box-Muller transform; it uses 1 - U because NextDouble lies in [0, 1), so the log
            // never receives 0.
            return Math.Sqrt(-2.0 * Math.Log(1.0 - NextUniform())) * Math.Cos(2.0 * Math.PI * NextUniform());
        }
    }

    public class Const : Distribution
    {
        public Const(double value) : base(DistributionType.Constant)
        {
            Mean = value;
        }
    }

    public class Uniform : Distribution
    {
        private double _min;
        private double _max;

        public Uniform(double min, double max) : base(DistributionType.Uniform)
        {
            _min = min;
            _max = max;
            Mean = (min + max) / 2;
            // Example: min 2 and max 6 give Mean 4 and Offset 2, the half-width.
            Offset = (max - min) / 2;
        }

        public override double GetNumber()
        {
            return _min + (_max - _min) * NextUniform();
        }
    }

    public class Triangle : Distribution
    {
        private double _min;
        private double _max;
        private double _mode;

        public Triangle(double min, double max, double mode) : base(DistributionType.Triangle)
        {
            _min = min;
            _max = max;
            _mode = mode;
            Mean = mode;
            Offset = (max - min) / 2;
        }

        public override double GetNumber()
        {
            double u = NextUniform();
            // A zero or inverted range returns the mode; the uniform draw above is consumed either
            // way.
            if (_max <= _min)
            {
                return _mode;
            }
            double c = (_mode - _min) / (_max - _min);
            // Inverse CDF split at c, the mode's fraction of the range; with min 0, max 10 and
            // mode 5, u = 0.25 gives sqrt(0.25*10*5), about 3.54.
            return u < c ? _min + Math.Sqrt(u * (_max - _min) * (_mode - _min))
                         : _max - Math.Sqrt((1 - u) * (_max - _min) * (_max - _mode));
        }
    }

    public class LogNormal : Distribution
    {
        public LogNormal(double mean, double stdDev) : base(DistributionType.Lognormal)
        {
            Mean = mean;
            Offset = stdDev;
        }

        public override double GetNumber()
        {
            if (Mean <= 0)
            {
                return 0;
            }
            // Converts the arithmetic mean and standard deviation into log-space parameters; for
            // example, mean 1 with stdDev 0 gives sigma2 0 and mu 0, so every draw is 1.
            double sigma2 = Math.Log(1 + (Offset * Offset) / (Mean * Mean));
            double mu = Math.Log(Mean) - sigma2 / 2;
            return Math.Exp(mu + Math.Sqrt(sigma2) * NextStandardNormal());
        }
    }

    public class Exponential : Distribution
    {
        public Exponential(double mean) : base(DistributionType.Exponential)
        {
            Mean = mean;
        }

        public override double GetNumber()
        {
            // Inverse CDF of the exponential with mean Mean; 1 - U keeps the log argument in (0,
            // 1].
            return -Mean * Math.Log(1.0 - NextUniform());
        }
    }

    // Gamma of shape = mean and scale 1, so that its mean is the given mean.
    public class Gamma : Distribution
    {
        public Gamma(double mean) : base(DistributionType.Gamma)
        {
            Mean = mean;
        }

        public override double GetNumber()
        {
            if (Mean <= 0)
            {
                return 0;
            }
            // The Marsaglia-Tsang sampler needs shape of at least 1, so a smaller shape is sampled
            // at shape + 1 and scaled by U^(1/shape) at the end.
            double shape = Mean < 1 ? Mean + 1 : Mean;
            double d = shape - 1.0 / 3, c = 1 / Math.Sqrt(9 * d);
            double v;
            while (true)
            {
                double x = NextStandardNormal();
                v = Math.Pow(1 + c * x, 3);
                // Draws repeat until v is positive and the log of a uniform passes the acceptance
                // test; d*v is then the sample.
                if (v > 0 && Math.Log(NextUniform()) < 0.5 * x * x + d - d * v + d * Math.Log(v))
                {
                    break;
                }
            }
            double value = d * v;
            return Mean < 1 ? value * Math.Pow(NextUniform(), 1 / Mean) : value;
        }
    }
}

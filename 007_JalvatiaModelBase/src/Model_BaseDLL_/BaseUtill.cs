/*
 * Four independent static helpers: turn colour text into a Color, draw a non-negative time from a
 * DistStruct, list the SimNode type names that fit given base types and interfaces, and test a
 * type's inheritance chain.
 */
using Jalvatia.Geometry;
using MathNet.Numerics.Distributions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Jalvatia.Model.Base
{
    public static class BaseUtill
    {
        /// <summary>"R,G,B", "A,R,G,B", "#RRGGBB", "0xRRGGBB", an ARGB number or a colour name; empty gives Color.Empty.</summary>
        public static Color ConvertStringToColor(string color)
        {
            if (string.IsNullOrWhiteSpace(color))
                return Color.Empty;

            // The comma form is tried first, so "255,0,0" is red and four parts put alpha first;
            // int.Parse throws on a part that is not a number.
            string[] parts = color.Split(',');
            if (parts.Length == 3)
                return Color.FromArgb(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
            if (parts.Length == 4)
                return Color.FromArgb(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));

            string hex = color.Trim();
            if (hex.StartsWith("#") || hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // "#FF0000" and "0xff0000" both leave "FF0000" here.
                hex = hex.StartsWith("#") ? hex.Substring(1) : hex.Substring(2);
                int argb = Convert.ToInt32(hex, 16);
                // Six or fewer digits get alpha 255, so "FF0000" is opaque red; eight digits such
                // as "80FF0000" keep their own alpha, parsed as a negative int that FromArgb reads
                // as raw ARGB bits.
                return hex.Length <= 6 ? Color.FromArgb(255, Color.FromArgb(argb)) : Color.FromArgb(argb);
            }

            int value;
            // A plain decimal is read as packed ARGB, so its top byte is the alpha: 255 gives blue
            // with alpha 0.
            if (int.TryParse(hex, out value))
                return Color.FromArgb(value);

            return Color.FromName(hex);
        }

        /// <summary>Draws one value (seconds, never below 0) from the distribution the DistStruct describes.</summary>
        public static double SetDist(DistStruct dist)
        {
            // Every draw takes from the one Random of FactoryManager.
            Random random = FactoryManager.Random;
            double value;
            switch (dist.DistriType)
            {
                case DistributionType.NORMAL:
                case DistributionType.Normal:
                    value = Normal.Sample(random, dist._value, dist._stddev);
                    break;
                case DistributionType.EXPONENTIAL:
                case DistributionType.Exponential:
                case DistributionType.Exponetial:
                    // MathNet's Exponential takes a rate, so the mean is inverted: _value 30 gives
                    // rate 1/30 and a mean of 30 s. A mean of zero or less gives 0 instead of
                    // dividing.
                    value = dist._value > 0 ? MathNet.Numerics.Distributions.Exponential.Sample(random, 1.0 / dist._value) : 0;
                    break;
                case DistributionType.UNIFORM:
                case DistributionType.Uniform:
                case DistributionType.UnifiedReal:
                    value = ContinuousUniform.Sample(random, dist._lower, dist._upper);
                    break;
                case DistributionType.ERLANG:
                    // The shape is cut to an int for the Erlang sample.
                    value = Erlang.Sample(random, (int)dist._shape, dist._rate);
                    break;
                case DistributionType.LOGNORM:
                case DistributionType.LogNormal:
                case DistributionType.Lognormal:
                    value = MathNet.Numerics.Distributions.LogNormal.Sample(random, dist._mu, dist._sigma);
                    break;
                case DistributionType.TRIANGLE:
                case DistributionType.Triangle:
                case DistributionType.Triangular:
                    value = Triangular.Sample(random, dist._lower, dist._upper, dist._mode);
                    break;
                case DistributionType.WEIBULL:
                case DistributionType.Weibull:
                    value = Weibull.Sample(random, dist._shape, dist._scale);
                    break;
                case DistributionType.NONE:
                case DistributionType.None:
                    value = 0;
                    break;
                default:
                    // Any other type yields _value as a fixed time.
                    value = dist._value;
                    break;
            }
            // Negative draws become 0: a Normal with mean 5 and stddev 10 can give -3, which
            // returns 0.
            return Math.Max(0, value);
        }

        /// <summary>
        /// Names of the SimNode types that are or derive from one of baseTypeNames; a type with an interface of
        /// interfaceConstraints that its base type lacks is left out (vehicles, track buffers: they have their own references).
        /// </summary>
        public static List<string> GetUsableSimNodeTypes(string[] baseTypeNames, string[] interfaceConstraints)
        {
            List<string> result = new List<string>();
            foreach (Type type in TypeDefine.SimNodeTypes)
            {
                Type baseType = type;
                // Climbs from the type itself until a base's name is listed; baseType ends null
                // when none is.
                while (baseType != null && !baseTypeNames.Contains(baseType.Name))
                    baseType = baseType.BaseType;
                // A type is dropped when it implements a listed interface that the matched base
                // does not, as well as when it is abstract or matches no listed base.
                if (baseType == null || type.IsAbstract || interfaceConstraints.Any(x => type.GetInterface(x) != null && baseType.GetInterface(x) == null))
                    continue;
                result.Add(type.Name);
            }
            return result;
        }

        /// <summary>True if the type is baseType or derives from it.</summary>
        public static bool IsSameBaseType(this Type type, Type baseType)
        {
            // The walk starts at the type itself, so a type counts as its own base.
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t == baseType)
                    return true;
            }
            return false;
        }
    }
}

/*
 * Holds the parameters of a configurable distribution (type, value, standard deviation, shape,
 * rate, mu, sigma, lower, upper, mode and scale) for editing in a property grid. Each double
 * property converts between the shown number and its stored field using the shared SettingList
 * TimeMatching factor: the getter divides and the setter multiplies. The public underscore fields
 * and every constructor skip that conversion, so they hold and take already-scaled numbers.
 * Distribution is an untyped slot that the grid does not show.
 */
using Simulation.Engine;
using System.ComponentModel;
using Jalvatia.Geometry;

namespace Jalvatia.Model.Base
{
    public class DistStruct
    {
        private DistributionType _distrType = DistributionType.NONE;
        /// <summary>
        /// Stored in scaled units. Code that reads or writes these fields directly must apply
        /// TimeMatching itself, or use the matching property.
        /// </summary>
        public double _value = 0.0;
        public double _stddev = 0.0;
        public double _shape = 0.0;
        public double _rate = 0.0;
        public double _mu = 0.0;
        public double _sigma = 0.0;
        public double _lower = 0.0;
        public double _upper = 0.0;
        public double _mode = 0.0;
        public double _scale = 0.0;
        private object _distribution;

        /// <summary>
        /// DistriType is a plain pass-through with no scaling, unlike the numeric properties.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.ReadOnly(false)]
        public DistributionType DistriType
        {
            get { return _distrType; }
            set
            {
                _distrType = value;
            }
        }

        [DisplayName("Value | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Value
        {
            // Example: with a factor of 10, setting Value to 3 stores 30 in _value, and reading
            // returns 30 / 10 = 3. If the factor changes after a set, the same stored number reads
            // back differently.
            get { return _value / SettingList.Instance.TimeMatching; }
            set
            {
                _value = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("Stddev | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Stddev
        {
            get { return _stddev / SettingList.Instance.TimeMatching; }
            set
            {
                _stddev = value * SettingList.Instance.TimeMatching;
            }
        }

        /// <summary>
        /// Shape has no display attributes, so the grid shows it under its own name without the
        /// seconds label. It is still scaled like the others.
        /// </summary>
        public double Shape
        {
            get { return _shape / SettingList.Instance.TimeMatching; }
            set
            {
                _shape = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("Rate | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Rate
        {
            get { return _rate / SettingList.Instance.TimeMatching; }
            set
            {
                _rate = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("MU | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double MU
        {
            get { return _mu / SettingList.Instance.TimeMatching; }
            set
            {
                _mu = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("Sigma | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Sigma
        {
            get { return _sigma / SettingList.Instance.TimeMatching; }
            set
            {
                _sigma = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("Lower | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Lower
        {
            get { return _lower / SettingList.Instance.TimeMatching; }
            set
            {
                _lower = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("Upper | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Upper
        {
            get { return _upper / SettingList.Instance.TimeMatching; }
            set
            {
                _upper = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("Mode | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Mode
        {
            get { return _mode / SettingList.Instance.TimeMatching; }
            set
            {
                _mode = value * SettingList.Instance.TimeMatching;
            }
        }

        [DisplayName("Scale | ( second )")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public double Scale
        {
            get { return _scale / SettingList.Instance.TimeMatching; }
            set
            {
                _scale = value * SettingList.Instance.TimeMatching;
            }
        }



        /// <summary>
        /// Hidden from the grid and marked read-only there. The setter can still replace it from
        /// code, and nothing in this class reads it.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public object Distribution
        {
            get
            {
                return _distribution;
            }
            set
            {
                _distribution = value;
            }
        }

        /// <summary>
        /// Writes every argument straight into the fields with no TimeMatching conversion, so
        /// callers must pass scaled values.
        /// </summary>
        public DistStruct(DistributionType distType, double value, double stddev, double shape, double rate, double mu, double sigma, double lower, double upper, double mode, double scale)
        {
            _distrType = distType;
            _value = value;
            _stddev = stddev;
            _shape = shape;
            _rate = rate;
            _mu = mu;
            _sigma = sigma;
            _lower = lower;
            _upper = upper;
            _mode = mode;
            _scale = scale;
        }

        /// <summary>
        /// Gives type NONE and all-zero parameters, the same state as the field initializers.
        /// </summary>
        public DistStruct()
        {
            // Default constructor
            _distrType = DistributionType.NONE;
            _value = 0.0;
            _stddev = 0.0;
            _shape = 0.0;
            _rate = 0.0;
            _mu = 0.0;
            _sigma = 0.0;
            _lower = 0.0;
            _upper = 0.0;
            _mode = 0.0;
            _scale = 0.0;
        }

        /// <summary>
        /// Copies the stored scaled numbers field by field, so values stay identical whatever the
        /// current factor is. Distribution is not copied, so the new instance starts with it null.
        /// </summary>
        public DistStruct(DistStruct other)
        {
            // Copy constructor
            _distrType = other.DistriType;
            _value = other._value;
            _stddev = other._stddev;
            _shape = other._shape;
            _rate = other._rate;
            _mu = other._mu;
            _sigma = other._sigma;
            _lower = other._lower;
            _upper = other._upper;
            _mode = other._mode;
            _scale = other._scale;
        }
    }
}

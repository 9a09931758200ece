/*
 * Holds precomputed box-plot statistics (min, max, quartiles, median, mean and outliers) for one
 * series, with no calculation of its own. DataPointViewModel keys a series by file, bay, log type
 * and argument. PTypeDataPointViewModel keys it by file and PType, and has two constructors that
 * differ only in whether LogType is set. DisplayName attributes give captions to components that
 * read System.ComponentModel metadata.
 */
using DevExpress.XtraGrid;
using System.ComponentModel;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public class DataPointViewModel
    {
        /// <summary>
        /// Stores every value as given, with no check that min &lt;= q1 &lt;= median &lt;= q3 &lt;=
        /// max.
        /// </summary>
        public DataPointViewModel(string filename, string bayname, string logType, string argument, double min, double max, double q1, double q3, double median, double mean, double[] outliers)
        {
            Filename = filename;
            Bayname = bayname;
            LogType = logType;
            Argument = argument;
            Min = min;
            Max = max;
            Quartile1 = q1;
            Quartile3 = q3;
            Median = median;
            Mean = mean;
            // The caller's array is kept by reference, so later changes to it show here.
            Outliers = outliers;
        }

        [DisplayName("FileName")]
        public string Filename { get; set; }
        [DisplayName("BayName")]
        public string Bayname { get; set; }
        /// <summary>
        /// The constructor never sets AGVName, so it stays null until assigned.
        /// </summary>
        [DisplayName("AGVName")]
        public string AGVName { get; set; }
        [DisplayName("LogType")]
        public string LogType { get; set; }
        /// <summary>
        /// Argument has no DisplayName, so metadata readers fall back to the property name.
        /// </summary>
        public string Argument { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public double Quartile1 { get; set; }
        public double Quartile3 { get; set; }
        public double Median { get; set; }
        public double Mean { get; set; }
        public double[] Outliers { get; set; }
    }

    public class PTypeDataPointViewModel
    {
        /// <summary>
        /// This overload leaves LogType null.
        /// </summary>
        public PTypeDataPointViewModel(string filename, string pType, string argument, double min, double max, double q1, double q3, double median, double mean, double[] outliers)
        {
            Filename = filename;
            PType = pType;
            Argument = argument;
            Min = min;
            Max = max;
            Quartile1 = q1;
            Quartile3 = q3;
            Median = median;
            Mean = mean;
            Outliers = outliers;
        }

        /// <summary>
        /// Both overloads repeat the same assignments, so a new property must be set in each of
        /// them.
        /// </summary>
        public PTypeDataPointViewModel(string filename, string pType, string logType, string argument, double min, double max, double q1, double q3, double median, double mean, double[] outliers)
        {
            Filename = filename;
            PType = pType;
            LogType = logType;
            Argument = argument;
            Min = min;
            Max = max;
            Quartile1 = q1;
            Quartile3 = q3;
            Median = median;
            Mean = mean;
            Outliers = outliers;
        }

        [DisplayName("FileName")]
        public string Filename { get; set; }
        [DisplayName("PType")]
        public string PType { get; set; }
        /// <summary>
        /// LogType has no DisplayName, unlike Filename and PType.
        /// </summary>
        public string LogType { get; set; }
        public string Argument { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
        public double Quartile1 { get; set; }
        public double Quartile3 { get; set; }
        public double Median { get; set; }
        public double Mean { get; set; }
        public double[] Outliers { get; set; }
    }
}

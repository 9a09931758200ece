/*
 * Holds the generation settings for one part: name, device type, start time, interval
 * distribution, return-empty flag, reservation type and an optional weighted list for ratio-based
 * generation. The *_Property and ReturnEmpty wrappers expose the public fields to a property grid
 * and convert the start time through SettingList.Instance.TimeMatching. SetRatioGenEntity draws
 * one entry of RatioGenLst according to its weight.
 */
using Jalvatia.Model.Base;
using Jalvatia.Model.Base.Structure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace Jalvatia.Model.Base
{
    public class PartInterval
    {
        private string _part;
        [Browsable(true)]
        public string Part 
        { 
            get { return _part; } 
            set { _part = value; }
        }

        private string _deviceType;
        [Browsable(true)]
        [ReadOnly(true)]
        public string DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        [Browsable(true)]
        [ReadOnly(true)]
        [TypeConverter(typeof(TimeStringConverter))]
        public double StartTime_Property { get { return StartTime / SettingList.Instance.TimeMatching; } set { StartTime = value * SettingList.Instance.TimeMatching; } }
        public double StartTime;

        [Browsable(true)]
        [ReadOnly(true)]
        [DisplayName("Return Empty")] 
        public bool ReturnEmpty {
            get { return BReturnEmptyPart; } set { BReturnEmptyPart = value; }
        }

        [Browsable(true)]
        [DisplayName("Interval")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DistStruct Interval_Property { get { return Interval; } set { Interval = value; } }
        public DistStruct Interval;


        private List<DateTime> _planList = new List<DateTime>();
        public List<DateTime> PlanList
        {
            get { return _planList; }
        }

        private Structure.ReserveTypeList _reserveType = Structure.ReserveTypeList.Interval;
        [ReadOnly(true)]
        public Structure.ReserveTypeList ReserveType { get { return _reserveType; } set { _reserveType = value; } }

        private Dictionary<double, uint> _timebyCnt = new Dictionary<double, uint>();
        public Dictionary<double, uint> TimeByCnt { get { return _timebyCnt; } }

        public bool BReturnEmptyPart;
        public bool BEnterEmpty;

        private bool _isRatioGenPart = false;
        [Category("Ratio Info")]
        [Browsable(true)]
        [ReadOnly(true)]
        public bool IsRatioGenPart { get { return _isRatioGenPart; } set { _isRatioGenPart = value; } }
        /// <summary>
        /// Serialises RatioGenLst as "a,b,ratio" entries joined by ';' with no trailing separator;
        /// an empty list gives an empty string.
        /// </summary>
        [Browsable(true)]
        [Category("Ratio Info")]
        public string RatioGenPartLst
        {
            get
            {
                string result = string.Empty;
                for (int i = 0; i < RatioGenLst.Count; i++)
                {
                    if (i == RatioGenLst.Count - 1)
                        result += RatioGenLst[i].Item1 + "," + RatioGenLst[i].Item2 + "," + RatioGenLst[i].Item3;
                    else result += RatioGenLst[i].Item1 + "," + RatioGenLst[i].Item2 + "," + RatioGenLst[i].Item3 + ";";
                }
                return result;
            }
        }

        /// <summary>
        /// The third item is a percentage weight, as SetRatioGenEntity reads it.
        /// </summary>
        public List<(string, string, double)> RatioGenLst = new List<(string, string, double)>();

        public PartInterval()
        {
            _part = "";
            StartTime = 0;
            Interval = new DistStruct();
        }

        /// <summary>
        /// Keeps the caller's ratio list itself, not a copy, so later changes to that list show
        /// here; BEnterEmpty is left false.
        /// </summary>
        public PartInterval(string part, int startTime, DistStruct interval, bool bReturnEmpty, string deviceType, bool isratiogenpart, List<(string, string, double)> ratioGenLst, Structure.ReserveTypeList reserveType)
        {
            _part = part;
            StartTime = startTime;
            Interval = interval;
            BReturnEmptyPart = bReturnEmpty;
            IsRatioGenPart = isratiogenpart;
            RatioGenLst = ratioGenLst;
            DeviceType = deviceType;
            ReserveType = reserveType;
        }

        /// <summary>
        /// Multiplies each weight by 100 and adds it to a running total, then returns the first
        /// entry whose total exceeds the draw from GetRandomValue(0, 10000). E.g. weights 30 and 70
        /// give thresholds of 3000 and 10000, so a draw of 2999 picks the first and 5000 the
        /// second. If the weights add up to less than 100, draws past their sum return ("", "",
        /// 0.0).
        /// </summary>
        public (string, string, double) SetRatioGenEntity()
        {
            double RatioSum = 0.0;
            int ranValue = FactoryManager.Instance.GetRandomValue(0, 10000);
            foreach ((string, string, double) itm in RatioGenLst)
            {
                RatioSum += (itm.Item3 * 100);
                if (ranValue < RatioSum)
                    return itm;
            }
            return ("", "", 0.0);
        }
    }
}

/*
 * Holds the display time and length units. On each assignment it derives the factor that converts
 * the display unit to the internal base unit, which is seconds for time and millimetres for
 * length.
 */
using System;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
	public partial class SettingList
	{
		private TIME_TYPE _time;                        // 표시용 시간 단위
		private UNIT_TYPE _unit;                        // 표시용 길이 단위

		private uint _timeMaching;                      // 실제 시간 -> 표시용 시간으로 변경시키기 위한 변수(내부계산을 위해 Second단위로 고정)
		private double _unitMaching;                    // 실제 길이 -> 표시용 길이로 변경시키기 위한 변수(내부계산을 위해 Millimeter단위로 고정)

		public TIME_TYPE Time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
				// The factor is seconds per display unit: Minute 60, Hour 3600, Day 86400; values
				// not listed fall back to 1.
				switch (_time)
				{
					case TIME_TYPE.Second:
						_timeMaching = 1;
						break;
					case TIME_TYPE.Minute:
						_timeMaching = 60;
						break;
					case TIME_TYPE.Hour:
						_timeMaching = (uint)Math.Pow(60, 2);
						break;
					case TIME_TYPE.Day:
						_timeMaching = (uint)Math.Pow(60, 2) * 24;
						break;
					default:
						_timeMaching = 1;
						break;
				}
			}
		}
		public UNIT_TYPE Unit
		{
			get
			{
				return _unit;
			}
			set
			{
				_unit = value;
				// The factor is millimetres per display unit, built from 25.4 mm per inch, so Feet
				// is 304.8 and Mile is 1,609,344; values not listed fall back to 1.
				switch (Unit)
				{
					case UNIT_TYPE.Millimeter:
						_unitMaching = 1;
						break;
					case UNIT_TYPE.Inch:
						_unitMaching = 25.4;
						break;
					case UNIT_TYPE.Feet:
						_unitMaching = 25.4 * 12;
						break;
					case UNIT_TYPE.Mile:
						_unitMaching = 25.4 * 12 * 5280;
						break;
					case UNIT_TYPE.Centimeter:
						_unitMaching = 10;
						break;
					case UNIT_TYPE.Micrometer:
						_unitMaching = 0.001;
						break;
					case UNIT_TYPE.Kilometer:
						_unitMaching = 1000000;
						break;
					case UNIT_TYPE.Meter:
						_unitMaching = 1000;
						break;
					default:
						_unitMaching = 1;
						break;
				}
			}
		}
		public uint TimeMatching
		{
			get
			{
				return _timeMaching;
			}
		}
		public double UnitMaching
		{
			get
			{
				return _unitMaching;
			}
		}
	}
}

/*
 * Simulation time as a double count of seconds. It converts implicitly to and from double, so
 * numbers mix freely with Time in arithmetic and comparison. Equality, ordering and hashing all
 * use the seconds value. ToString(format) renders the time as a date counted from the engine
 * instance's start.
 */
using System;

namespace Simulation.Engine
{
    /// <summary>
    /// 시뮬레이션 시간 (시작부터의 초)
    /// 숫자와 양방향으로 변환되므로 연산자는 (Time, Time) 형만 둔다: t + 5.0, t &lt; 5 는 숫자를 Time으로 바꿔 계산
    /// </summary>
    [Serializable]
    public struct Time : IComparable<Time>
    {
        /// <summary>
        /// Lowest double value, far below any real simulation time.
        /// </summary>
        public static readonly Time MinValue = new Time(double.MinValue);

        private double _seconds;

        public Time(double seconds)
        {
            _seconds = seconds;
        }

        public double TotalSeconds => _seconds;

        public double TotalMinutes => _seconds / 60;

        public double ToSecond()
        {
            return _seconds;
        }

        /// <summary>
        /// Because both conversions are implicit, t * 2 works on seconds; for example, 30 times 2
        /// gives a Time of 60.
        /// </summary>
        public static implicit operator Time(double seconds) => new Time(seconds);

        public static implicit operator double(Time time) => time._seconds;

        /// <summary>
        /// Explicit conversion; a span of 1 minute 30 seconds becomes 90.
        /// </summary>
        public static explicit operator Time(TimeSpan span) => new Time(span.TotalSeconds);

        public static Time operator +(Time a, Time b) => new Time(a._seconds + b._seconds);

        public static Time operator -(Time a, Time b) => new Time(a._seconds - b._seconds);

        public static Time operator *(Time a, Time b) => new Time(a._seconds * b._seconds);

        public static Time operator /(Time a, Time b) => new Time(a._seconds / b._seconds);

        /// <summary>
        /// Compares doubles, so a NaN time is never equal, not even to itself; Equals below behaves
        /// the same way.
        /// </summary>
        public static bool operator ==(Time a, Time b) => a._seconds == b._seconds;

        public static bool operator !=(Time a, Time b) => a._seconds != b._seconds;

        public static bool operator <(Time a, Time b) => a._seconds < b._seconds;

        public static bool operator >(Time a, Time b) => a._seconds > b._seconds;

        public static bool operator <=(Time a, Time b) => a._seconds <= b._seconds;

        public static bool operator >=(Time a, Time b) => a._seconds >= b._seconds;

        public int CompareTo(Time other)
        {
            // double.CompareTo puts NaN before every number, whereas the < and > operators are
            // false for NaN.
            return _seconds.CompareTo(other._seconds);
        }

        public override bool Equals(object obj)
        {
            return obj is Time && ((Time)obj)._seconds == _seconds;
        }

        public override int GetHashCode()
        {
            return _seconds.GetHashCode();
        }

        public override string ToString()
        {
            return _seconds.ToString();
        }

        /// <summary>
        /// 시뮬레이션 일시(시작 일시 + 시간)를 format으로
        /// </summary>
        public string ToString(string format)
        {
            // Reads the shared SimEngine start date, so the text follows whatever StartDateTime
            // the latest run set.
            return SimEngine.Instance.StartDateTime.AddSeconds(_seconds).ToString(format);
        }
    }
}

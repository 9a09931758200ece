/*
 * Tracks utilization and traffic of one rail line. Occupancy intervals (start, end) are buffered
 * and are closed by calling AddUtilData with no argument. Once more than _threshold are held, they
 * are written to OHTRAIL_UTIL, their busy seconds are added to a running total, and the list is
 * cleared. Traffic counts are stored per simulation time and flushed to OHTRAIL_TRAFFIC the same
 * way.
 */
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
	public class LineKPI : KPIRecoder
	{
		/// <summary>
		/// Busy seconds summed from flushed batches only; intervals still in the list are not
		/// included.
		/// </summary>
		private double _currentUtil;

		private List<Tuple<Time, Time>> _utilContainer = new List<Tuple<Time, Time>>();
		private Dictionary<Time, int> _trafficContainer = new Dictionary<Time, int>();

		public double CurrentUtil
		{
			get
			{
				// Returns 0 at simulation time zero so there is no division by zero.
				if (SimEngine.Instance.TimeNow.TotalSeconds != 0)
					return _currentUtil / SimEngine.Instance.TimeNow.TotalSeconds;

				return 0;
			}
		}

		public LineKPI(uint id) : base(id)
		{
		}

		/// <summary>
		/// 라인 KPI를 추가하는 메서드
		/// Threshold값이 넘어가면 이를 Old data로 간주하고 데이터베이스에 넣어줌
		/// Oht Arrive 할 떄 실행됨
		/// </summary>
		public void AddUtilData(Tuple<Time, Time> tuple = null)
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;

			// Sets the newest interval's end to now; if it was already closed, its end is moved to
			// now.
			if (tuple == null && _utilContainer.Count != 0)
				_utilContainer[_utilContainer.Count - 1] = new Tuple<Time, Time>(_utilContainer.Last().Item1, SimEngine.Instance.TimeNow);

			// Checked before the new entry is added, so a flushed batch never contains the
			// interval passed in this call.
			if (_utilContainer.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.OHTRAIL_UTIL);
				CalculateCurrentUtil();
				_utilContainer.Clear();
			}

			if (tuple != null)
				_utilContainer.Add(tuple);
		}

		private void CalculateCurrentUtil()
		{
			if (_utilContainer.Count == 0)
				return;

			double processingTime = 0;
			Time now = SimEngine.Instance.TimeNow;

			for (int i = 0; i < _utilContainer.Count; i++)
			{
				Time start = _utilContainer[i].Item1;
				Time end = _utilContainer[i].Item2;

				// Start equal to end marks an open interval; only the last one is counted up to
				// now.
				if (start != end)
					processingTime += (end - start).TotalSeconds;
				else if (i == _utilContainer.Count - 1)
					processingTime += (now - start).TotalSeconds;
			}

			_currentUtil += processingTime;
		}

		/// <summary>
		/// ohtTrail에서 Traffic을 추가하는 메서드
		/// </summary>
		public void AddTrafficData(int count)
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;

			// Keyed by the current time, so several calls at the same simulation time keep only
			// the last count.
			_trafficContainer[SimEngine.Instance.TimeNow] = count;
			if (_trafficContainer.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.OHTRAIL_TRAFFIC);
				_trafficContainer.Clear();
			}
		}

		protected override void Flush(Enum type)
		{
			if (type is KPI_TABLE_NAME)
			{
				switch ((KPI_TABLE_NAME)type)
				{
					case KPI_TABLE_NAME.OHTRAIL_UTIL:
						foreach (var tuple in _utilContainer)
						{
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, tuple.Item1.TotalSeconds, tuple.Item2.TotalSeconds };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
					case KPI_TABLE_NAME.OHTRAIL_TRAFFIC:
						foreach (var Traffic in _trafficContainer)
						{
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, Traffic.Key.TotalSeconds, Traffic.Value };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
				}
			}
		}
	}
}

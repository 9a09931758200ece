/*
 * Records (start, end) intervals for the node with this ID. When AddUtilData gets no argument, the
 * newest interval is closed at the current time. Once more than _threshold intervals are held,
 * they are written to ZCU_UTIL, their busy seconds are added to a running total, and the list is
 * cleared. CurrentUtil divides that total by elapsed seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
	public class ZcuKPI : KPIRecoder
	{
		private double _currentUtil;
		private List<Tuple<Time, Time>> _util = new List<Tuple<Time, Time>>();

		public double CurrentUtil
		{
			get
			{
				if (SimEngine.Instance.TimeNow.TotalSeconds != 0)
					return _currentUtil / SimEngine.Instance.TimeNow.TotalSeconds;

				return 0;
			}
		}

		public ZcuKPI(uint id) : base(id)
		{
		}

		public void AddUtilData(Tuple<Time, Time> tuple = null)
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;

			// Closes the newest interval by setting its end to now; with an empty list this step
			// does nothing.
			if (tuple == null && _util.Count != 0)
				_util[_util.Count - 1] = new Tuple<Time, Time>(_util.Last().Item1, SimEngine.Instance.TimeNow);

			// Checked before the new entry is added, so the interval passed in this call starts
			// the next batch.
			if (_util.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.ZCU_UTIL);
				CalculateCurrentUtil();
				_util.Clear();
			}

			if (tuple != null)
				_util.Add(tuple);
		}

		private void CalculateCurrentUtil()
		{
			if (_util.Count == 0)
				return;

			double processingTime = 0;
			Time now = SimEngine.Instance.TimeNow;

			for (int i = 0; i < _util.Count; i++)
			{
				Time start = _util[i].Item1;
				Time end = _util[i].Item2;

				// An open last interval counts up to now. Example: (10, 40) and an open (50, 50)
				// at now = 70 give 30 + 20 = 50 seconds.
				if (start != end)
					processingTime += (end - start).TotalSeconds;
				else if (i == _util.Count - 1)
					processingTime += (now - start).TotalSeconds;
			}

			_currentUtil += processingTime;
		}

		protected override void Flush(Enum type)
		{
			if (type is KPI_TABLE_NAME)
			{
				switch ((KPI_TABLE_NAME)type)
				{
					case KPI_TABLE_NAME.ZCU_UTIL:
						foreach (var tuple in _util)
						{
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, tuple.Item1.TotalSeconds, tuple.Item2.TotalSeconds };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
				}
			}
		}
	}
}

/*
 * Records OHT activity intervals (start, end, activity type, source, destination) and writes them
 * to the OHT_UTIL table in batches. Calling AddUtilData with no argument closes the newest
 * interval at the current time. It also passes that entry, as it was before closing, to
 * CalculateCurrentTime, which updates per-activity counts and accumulated times on the Oht node
 * with this ID. When more than _threshold intervals are held, they are flushed, their busy seconds
 * are added to the total behind CurrentUtil, and the list is cleared.
 */
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
	public class OhtKPI : KPIRecoder
	{
		/// <summary>
		/// Busy seconds accumulated from flushed batches only.
		/// </summary>
		private double _currentUtil;

		private List<Tuple<Time, Time, SimResultDBManager.OHT_LOG_TYPE, string, string>> _util
			= new List<Tuple<Time, Time, SimResultDBManager.OHT_LOG_TYPE, string, string>>(); // start, end, 구분타입, source, dest

		public double CurrentUtil
		{
			get
			{
				// Fraction of elapsed simulation time covered by flushed intervals; 0 at time
				// zero.
				if (SimEngine.Instance.TimeNow.TotalSeconds != 0)
					return _currentUtil / SimEngine.Instance.TimeNow.TotalSeconds;

				return 0;
			}
		}

		public OhtKPI(uint id) : base(id)
		{
		}

		/// <summary>
		/// Util 데이터를 같은 상태가 여러번 데이터베이스에 들어가는 것을 방지하고, 공간을 아끼기 위해 Threshold마다 한 번씩 데이터를 Flush해줌.
		/// OHT의 Utilization은 총 시간이 아니라 순수하게 동작하는 OHT의 Utilization을 구해서 이를 ProcessingTime으로 볼 수 있으므로, 
		/// 이에대한 CalculateCurrentUtil를 실행해 줌
		/// </summary>
		public void AddUtilData(Tuple<Time, Time, SimResultDBManager.OHT_LOG_TYPE, string, string> tuple = null)
		{
			if (!ModelManager.Instance.IsSaveKPI) return;

			if (tuple == null && _util.Count != 0)
			{
				Tuple<Time, Time, SimResultDBManager.OHT_LOG_TYPE, string, string> lastItem = _util[_util.Count - 1];
				_util[_util.Count - 1] = new Tuple<Time, Time, SimResultDBManager.OHT_LOG_TYPE, string, string>(lastItem.Item1, SimEngine.Instance.TimeNow, lastItem.Item3, lastItem.Item4, lastItem.Item5);
				// count 증가
				CalculateCurrentTime(lastItem);
			}
			// Checked before the new entry is added, so the list can reach threshold + 1 entries.
			if (_util.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.OHT_UTIL);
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

				// Start equal to end marks an open interval; only the last one is counted up to
				// the current time.
				if (start != end)
					processingTime += (end - start).TotalSeconds;
				else if (i == _util.Count - 1)
					processingTime += (now - start).TotalSeconds;
			}
			_currentUtil += processingTime;
		}

		/// <summary>
		/// AddUtilData를 실행시킬 떄 부수적으로 실행하는 메서드
		/// OHT에 대해 필요한 Info를 넣어주는 메서드
		/// </summary>
		private void CalculateCurrentTime(Tuple<Time, Time, SimResultDBManager.OHT_LOG_TYPE, string, string> tuple)
		{
			// Duration is the end minus the start of the tuple passed in, in seconds.
			double processingTime = (tuple.Item2 - tuple.Item1).TotalSeconds;

			// Applies only when the simulation node with this ID is an Oht; activity types not
			// listed leave the counters unchanged.
			if (ModelManager.Instance.SimNodes[ID] is Oht Oht)
			{
				switch (tuple.Item3)
				{
					case SimResultDBManager.OHT_LOG_TYPE.RETRIEVE:
						Oht.RetrieveNum++;
						Oht.RetrieveAccumTime += processingTime;
						break;

					case SimResultDBManager.OHT_LOG_TYPE.DELIVERY:
						Oht.DeliveryNum++;
						Oht.DeliveryAccumTime += processingTime;
						break;

					case SimResultDBManager.OHT_LOG_TYPE.REST:
						Oht.RestNum++;
						Oht.RestAccumTime += processingTime;
						break;

					case SimResultDBManager.OHT_LOG_TYPE.GOTOPARK:
						Oht.GoToParkNum++;
						Oht.GoToParkAccumTime += processingTime;
						break;
				}
			}
		}

		protected override void Flush(Enum type)
		{
			if (type is KPI_TABLE_NAME)
			{
				switch ((KPI_TABLE_NAME)type)
				{
					case KPI_TABLE_NAME.OHT_UTIL:
						foreach (var tuple in _util)
						{
							// The activity type is stored as its enum name; source and destination
							// strings are stored as given.
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, tuple.Item1.TotalSeconds, tuple.Item2.TotalSeconds, tuple.Item3.ToString(), tuple.Item4, tuple.Item5 };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
				}
			}
		}
	}
}

/*
 * Records equipment KPI samples during a simulation and writes them in batches to SQLite tables.
 * Utilization, part-processing and traffic records are held in lists. Each Add method returns at
 * once when ModelManager.Instance.IsSaveKPI is off. Once a list holds more than the base-class
 * _threshold entries, it is written out with Flush and cleared. Utilization and process records
 * are time intervals: a later Add call with no argument fills in the end of the newest entry with
 * the current simulation time. When the utilization list is flushed, the running processing, idle
 * and failure totals are updated before the batch is dropped.
 */
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalvatia.Model.Base
{
	/// <summary>
	/// 각 eqp별로 Util을 측정하고 데이터베이스에 저장
	/// </summary>
	public class EquipmentKPI : KPIRecoder
	{
		/// <summary>
		/// Ratio of processing seconds to elapsed simulation time, refreshed only when the
		/// utilization list is flushed.
		/// </summary>
		private double _currentUtil;
		/// <summary>
		/// Failure, processing and idle totals are in minutes, summed from utilization batches
		/// already flushed.
		/// </summary>
		private double _failureTime;
		private double _processingTime;
		private double _idleTime;
		/// <summary>
		/// Buffered utilization intervals as (state, start, end); an entry whose start equals its
		/// end is treated as still open.
		/// </summary>
		private List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>> _util;

		public double IdleTime
		{
			get { return _idleTime; }
		}

		public double ProcessingTime
		{
			get { return _processingTime; }
		}

		public double FailureTime
		{
			get { return _failureTime; }
		}

		public double Util
		{
			get { return _currentUtil; }
		}

		public List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>> UtilList
		{
			get { return _util; }
		}

		private List<Tuple<int, int, Time>> _traffic = new List<Tuple<int, int, Time>>();    // 아웃풋으로 유틸이 아닌 Traffic을 사용할 수 있으므로           
		/// <summary>
		/// Buffered part-processing intervals as (label, start, end), closed the same way as
		/// utilization entries.
		/// </summary>
		private List<Tuple<string, Time, Time>> _partProcess = new List<Tuple<string, Time, Time>>();

		public EquipmentKPI(uint id) : base(id)
		{
			this._currentUtil = 0;
			this._failureTime = 0;
			this._processingTime = 0;
			this._idleTime = 0;
			this._util = new List<Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>>();
		}

		/// <summary>
		/// EqpManager에서 ArriveProcess를 실행
		/// </summary>
		public void AddPartProcessData(Tuple<string, Time, Time> tuple = null)
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;

			// A null argument closes the newest interval by replacing its end with the current
			// time; with an empty list this step does nothing.
			if (tuple == null && _partProcess.Count != 0)
				_partProcess[_partProcess.Count - 1] = new Tuple<string, Time, Time>(_partProcess[_partProcess.Count - 1].Item1, _partProcess[_partProcess.Count - 1].Item2, SimEngine.Instance.TimeNow);

			// The size check runs before the new entry is added, so the list can hold threshold +
			// 1 entries until the next call writes them out.
			if (_partProcess.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.EQP_PROCESS);
				_partProcess.Clear();
			}

			if (tuple != null)
				_partProcess.Add(tuple);
		}

		/// <summary>
		/// non-inline(inter-bay)에서 eqp에 도착했을 때 Traffic을 1 증가시켜줌
		/// inline에서는 OhtArrive에서 Traffic을 1 증가시켜줌(아래 메서드 사용을 안함)
		/// </summary>
		public void AddTrafficData(Tuple<int, int, Time> tuple)
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;

			// Unlike the interval lists, the entry is added before the size check, so it belongs
			// to the batch it triggers.
			_traffic.Add(tuple);
			if (_traffic.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.EQP_TRAFFIC);
				_traffic.Clear();
			}
		}

		/// <summary>
		/// Adds this batch's interval lengths per state to the running minute totals. It must run
		/// after CalculateCurrentUtil, which reads _processingTime as the total from earlier
		/// batches only.
		/// </summary>
		private void CalculateEQPTypeTIme()
		{
			this._idleTime += _util.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.IDLE).Sum(x => (x.Item3 - x.Item2).TotalMinutes);
			this._processingTime += _util.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.PROCESSING).Sum(x => (x.Item3 - x.Item2).TotalMinutes);
			this._failureTime += _util.FindAll(x => x.Item1 == SimResultDBManager.EQP_UTIL_TYPE.FAILURE).Sum(x => (x.Item3 - x.Item2).TotalMinutes);
			double PtimeP = Math.Round(_processingTime / SimEngine.Instance.TimeNow.TotalMinutes * 100, 2);
			double PtimeF = Math.Round(_failureTime / SimEngine.Instance.TimeNow.TotalMinutes * 100, 2);
			double PtimeI = Math.Round(_idleTime / SimEngine.Instance.TimeNow.TotalMinutes * 100, 2);			
			Math.Round(100 - (PtimeP + PtimeF) + PtimeI, 2);
		}

		/// <summary>
		/// eqp utilization을 계산하는 메서드
		/// </summary>
		private void CalculateCurrentUtil()
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;
			
			// Converts the earlier-batch total from minutes to seconds so it can be added to this
			// batch's durations, which are in seconds.
			double processingTime = _processingTime * 60;

			for (int i = 0; i < _util.Count; i++)
			{
				if (_util[i].Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.PROCESSING))
				{
					// Closed intervals add their length; an open one counts up to now only when it
					// is last. Example: prior total 2 min, closed 100–160 s, open last at 200 s,
					// now 250 s gives 120 + 60 + 50 = 230 s.
					if (_util[i].Item2 != _util[i].Item3)
						processingTime += (_util[i].Item3 - _util[i].Item2).TotalSeconds;
					else if (_util[i].Item2 == _util[i].Item3 && i == _util.Count - 1)
						processingTime += (SimEngine.Instance.TimeNow - _util[i].Item2).TotalSeconds;
				}
			}

			_currentUtil = processingTime == 0 ? 0 : processingTime / SimEngine.Instance.TimeNow;
		}
		/// <summary>
		/// Get a Total amount of EQP FailureTime(min)
		/// </summary>		
		public double CalculateDownTime()
		{
			// Returns the seconds spent so far in a failure that is still open, meaning the newest
			// entry is FAILURE with start equal to end; otherwise returns 0.
			if (_util.Count > 0)
			{
				if (_util.Last().Item1.Equals(SimResultDBManager.EQP_UTIL_TYPE.FAILURE)
				   && _util.Last().Item2 == _util.Last().Item3)
				{
					return (SimEngine.Instance.TimeNow - _util.Last().Item2).TotalSeconds;
				}
			}
			return 0;
		}

		/// <summary>
		/// EqpManager의 failureUpdate에서 RegisterUtil(EQP_UTIL_TYPE)을 실행
		/// </summary>
		public void AddUtilData(Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time> tuple = null)
		{
			if (!ModelManager.Instance.IsSaveKPI) return;

			if (tuple == null && _util.Count != 0)
				_util[_util.Count - 1] = new Tuple<SimResultDBManager.EQP_UTIL_TYPE, Time, Time>(_util.Last().Item1, _util.Last().Item2, SimEngine.Instance.TimeNow);

			// On flush, rows are written first, then utilization and totals are recomputed from
			// the same batch, and only then is the list cleared; another order would lose or
			// double-count the batch.
			if (_util.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.EQP_UTIL);
				CalculateCurrentUtil();
				CalculateEQPTypeTIme();
				_util.Clear();
			}

			if (tuple != null)
				_util.Add(tuple);
		}

		/// <summary>
		/// Writes one row per buffered entry into the table named by the enum value, each row
		/// prefixed with the current time in seconds and this recorder's ID. Enum values of another
		/// type, or cases not listed, write nothing.
		/// </summary>
		protected override void Flush(Enum type)
		{
			if (type is KPI_TABLE_NAME)
			{
				switch ((KPI_TABLE_NAME)type)
				{
					case KPI_TABLE_NAME.EQP_PROCESS:
						foreach (var tuple in _partProcess)
						{
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, tuple.Item1, tuple.Item2.TotalSeconds, tuple.Item3.TotalSeconds };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
					case KPI_TABLE_NAME.EQP_TRAFFIC:
						foreach (var tuple in _traffic)
						{
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, tuple.Item1, tuple.Item2, tuple.Item3.TotalSeconds };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
					case KPI_TABLE_NAME.EQP_UTIL:
						foreach (var tuple in _util)
						{
							// Times are stored as total seconds and the state as its enum name.
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, tuple.Item1.ToString(), tuple.Item2.TotalSeconds, tuple.Item3.TotalSeconds };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
				}
			}
		}
	}
}

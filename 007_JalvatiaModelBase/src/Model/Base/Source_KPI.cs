/*
 * Buffers source traffic records (an integer and a time). Once more than _threshold are held, it
 * writes each one to the SOURCEPIN_TRAFFIC table with the current time and this recorder's ID,
 * then clears the list. Nothing is recorded while IsSaveKPI is off.
 */
using System;
using System.Collections.Generic;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
	public class SourceKPI : KPIRecoder
	{
		private List<Tuple<int, Time>> _traffic = new List<Tuple<int, Time>>();

		public SourceKPI(uint id) : base(id)
		{
		}
		public void AddTrafficData(Tuple<int, Time> tuple)
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;

			// The entry is added before the size check, so it is included in the batch it
			// triggers.
			_traffic.Add(tuple);
			if (_traffic.Count > _threshold)
			{
				Flush(KPI_TABLE_NAME.SOURCEPIN_TRAFFIC);
				_traffic.Clear();
			}
		}

		protected override void Flush(Enum type)
		{
			if (type is KPI_TABLE_NAME)
			{
				switch ((KPI_TABLE_NAME)type)
				{
					case KPI_TABLE_NAME.SOURCEPIN_TRAFFIC:
						foreach (var tuple in _traffic)
						{
							List<object> param = new List<object>() { SimEngine.Instance.TimeNow.TotalSeconds, ID, tuple.Item1, tuple.Item2.TotalSeconds };
							Database.SQLiteDB.Instance.Insert(type.ToString(), param);
						}
						break;
				}
			}
		}
	}
}

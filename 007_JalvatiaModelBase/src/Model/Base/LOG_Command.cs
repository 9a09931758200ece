/*
 * Collects completed OHT transport commands keyed by command ID. Once more than _threshold are
 * held, it writes them as rows of the COMMAND_LOG table and clears them. Nothing is recorded while
 * ModelManager.Instance.IsSaveKPI is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
	public class CommandLog : KPIRecoder
	{
		private Dictionary<uint, Command> _completedCommandDict = new Dictionary<uint, Command>();

		public Dictionary<uint, Command> CompletedCommand { get => _completedCommandDict; }

		public CommandLog(uint id) : base(id)
		{
		}

		public void AddCompletedCommand(Command command)
		{
			if (!ModelManager.Instance.IsSaveKPI)
				return;

			// A command ID already present is ignored. Only an OhtCommand in COMPLETED state with
			// a non-null MR and a positive TransferringTime is kept.
			if (_completedCommandDict.ContainsKey(command.Id) == false)
			{
				if (command is OhtCommand && (command as OhtCommand).State == COMMAND_STATE.COMPLETED
					&& (command as OhtCommand).MR != null && (command as OhtCommand).TransferringTime > 0)
				{
					_completedCommandDict.Add(command.Id, command);
				}
			}

			// The size check runs on every call, even when the command was not added.
			if (_completedCommandDict.Count > _threshold)
			{
				Flush(LOG_TABLE_NAME.COMMAND_LOG);
				_completedCommandDict.Clear();
			}
		}

		protected override void Flush(Enum type)
		{
			if (type is LOG_TABLE_NAME)
			{
				switch ((LOG_TABLE_NAME)type)
				{
					case LOG_TABLE_NAME.COMMAND_LOG:
						foreach (var value in _completedCommandDict)
						{
							OhtCommand command = value.Value as OhtCommand;

							if (command != null)
							{
								// The route is written as its node IDs joined with commas.
								List<object> param = new List<object>() {
										command.Id, command.AssignedTime, command.ActivatedTime,
										command.StartNode.ID, command.EndNode.ID, command.STBVector, command.TGVector, command.LoadingStartTime, command.LoadedTime,
										string.Join(",", command.MR?.Route.Select(n => n.ID)), command.UnloadingStartTime, command.UnloadingTime, command.QueuedTime,
										command.WaitingTime, command.TransferringTime
									};
								Database.SQLiteDB.Instance.Insert(type.ToString(), param);
							}
						}
						break;
				}
			}
		}
	}
}

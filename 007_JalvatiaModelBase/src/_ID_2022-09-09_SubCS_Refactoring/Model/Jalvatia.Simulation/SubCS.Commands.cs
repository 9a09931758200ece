using Simulation.Engine;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// SubCS members of the later version the controllers (VSubCS, ACS, SCS, PCS, SHCS, LCS, CCS) are written against:
    /// the transferring commands and the command alarms (their scripts are ScriptNode's).
    /// </summary>
    public partial class SubCS
    {
        private Dictionary<uint, Command> _dicTransferringCommand = new Dictionary<uint, Command>();

        public MCS Mcs { get { return _mcs; } }

        public Dictionary<uint, Command> DicTransferringCommand { get { return _dicTransferringCommand; } }

        public virtual void AddTransferringCommand(Time simTime, Command command)
        {
            SetTransferringCommand(simTime, command);
            if (!_dicTransferringCommand.ContainsKey(command.Id))
                _dicTransferringCommand.Add(command.Id, command);
            if (!Mcs.TransferringCommandList.ContainsKey(command.Id))
                Mcs.TransferringCommandList.Add(command.Id, command);
            VCommand vCommand = command as VCommand;
            if (vCommand != null && vCommand.GetVehicle != null)
                vCommand.GetVehicle.RecordPick(vCommand, simTime);
        }

        public virtual void AddCompletedCommand(Time simTime, Command command)
        {
            if (command.State == COMMAND_STATE.COMPLETED) // ACS, PCS, SHCS 는 이 알림 뒤에 다시 완료함
                return;
            _dicTransferringCommand.Remove(command.Id);
            Mcs.TransferringCommandList.Remove(command.Id);
            SetCompletedCommand(simTime, command);
        }

        /// <summary>The vehicle has finished the command.</summary>
        public virtual void AlarmCompleteCommand(Time simTime, Command command)
        {
            VCommand vCommand = command as VCommand;
            if (vCommand != null && vCommand.GetVehicle != null)
                vCommand.GetVehicle.RecordPlace(vCommand, simTime);
            AddCompletedCommand(simTime, command);
            UploadCommandLog_xml(command);
        }

        public virtual void ProcessCommand(Time simTime, Command command)
        {
        }

        /// <summary>Writes the finished command to the result log; the controllers that log commands override it.</summary>
        protected virtual void UploadCommandLog_xml(Command command)
        {
        }
    }
}

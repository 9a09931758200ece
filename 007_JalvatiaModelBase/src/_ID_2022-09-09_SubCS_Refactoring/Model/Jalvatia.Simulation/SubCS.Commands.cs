using CSScriptLib;
using Simulation.Engine;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// SubCS members of the later version the controllers (VSubCS, ACS, SCS, PCS, SHCS, LCS, CCS) are written against:
    /// the transferring commands, the command alarms, and the scripts that replace parts of their logic.
    /// </summary>
    public partial class SubCS
    {
        private Dictionary<uint, Command> _dicTransferringCommand = new Dictionary<uint, Command>();
        private Dictionary<string, object> _scriptFunctions = new Dictionary<string, object>();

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

        #region Scripts (used when ModelManager.IsScriptMode)
        public string ScriptCode_RouteCost { get; set; }
        public string ScriptCode_OCUControl { get; set; }
        public string ScriptCode_IdleAgvProcess { get; set; }
        public string ScriptCode_CmdScheduleCost { get; set; }
        public string ScriptCode_GetEmptyRack { get; set; }
        public string ScriptCode_DispatchCommands { get; set; }

        public dynamic ScriptFunction_RouteCost { get { return GetScriptFunction(ScriptCode_RouteCost); } }
        public dynamic ScriptFunction_OCUControl { get { return GetScriptFunction(ScriptCode_OCUControl); } }
        public dynamic ScriptFunction_IdleAgvProcess { get { return GetScriptFunction(ScriptCode_IdleAgvProcess); } }
        public dynamic ScriptFunction_CmdScheduleCost { get { return GetScriptFunction(ScriptCode_CmdScheduleCost); } }
        public dynamic ScriptFunction_GetEmptyRack { get { return GetScriptFunction(ScriptCode_GetEmptyRack); } }
        public dynamic ScriptFunction_DispatchCommands { get { return GetScriptFunction(ScriptCode_DispatchCommands); } }

        /// <summary>Compiles a script once (CS-Script) and keeps its delegate.</summary>
        private object GetScriptFunction(string scriptCode)
        {
            if (!_scriptFunctions.ContainsKey(scriptCode))
            {
                CSScript.Evaluator.Reset(true);
                _scriptFunctions.Add(scriptCode, CSScript.Evaluator.CreateDelegate(scriptCode));
            }
            return _scriptFunctions[scriptCode];
        }
        #endregion
    }
}

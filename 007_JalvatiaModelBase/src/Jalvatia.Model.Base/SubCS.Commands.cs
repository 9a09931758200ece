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

        /// <summary>
        /// This returns the live dictionary, so a caller's changes alter this SubCS's set.
        /// </summary>
        public Dictionary<uint, Command> DicTransferringCommand { get { return _dicTransferringCommand; } }

        public virtual void AddTransferringCommand(Time simTime, Command command)
        {
            // This runs first so LoadedTime is set to simTime. AddCompletedCommand later reads
            // that value as T2.
            SetTransferringCommand(simTime, command);
            // The ContainsKey checks make a repeated call for the same Id do nothing here, because
            // Dictionary.Add throws on a duplicate key.
            if (!_dicTransferringCommand.ContainsKey(command.Id))
                _dicTransferringCommand.Add(command.Id, command);
            if (!Mcs.TransferringCommandList.ContainsKey(command.Id))
                Mcs.TransferringCommandList.Add(command.Id, command);
            VCommand vCommand = command as VCommand;
            if (vCommand != null && vCommand.GetVehicle != null)
                vCommand.GetVehicle.RecordPick(vCommand, simTime);
            if (IsAITransfer(command))
                UpdateAIBayFlow(vCommand, 1); // 부품이 싣는 곳을 떠남
        }

        public virtual void AddCompletedCommand(Time simTime, Command command)
        {
            // The early return keeps the second pass from touching the dictionaries, the AI bay
            // flow or the counts again. Without it, UpdateCommandState would raise
            // CompletedCommandCount a second time for the same command.
            if (command.State == COMMAND_STATE.COMPLETED) // ACS, PCS, SHCS 는 이 알림 뒤에 다시 완료함
                return;
            _dicTransferringCommand.Remove(command.Id);
            Mcs.TransferringCommandList.Remove(command.Id);
            SetCompletedCommand(simTime, command);
            if (IsAITransfer(command)) // 내려놓는 곳에 닿음 : T2 = 실은 시각, T3 = 지금
            {
                // IsAITransfer is true only for a VCommand, so this cast holds.
                UpdateAIBayFlow((VCommand)command, -1);
                AIDataManager.Instance.PopT1Snapshot(command.Part.MR.Id, command.LoadedTime, simTime);
            }
        }

        /// <summary>Generate AI Data : 운반(부품의 MR 을 나르는 명령)이 요청된 시각 T1, 싣는 곳과 내려놓는 곳, 그 Bay</summary>
        protected void StoreAIData(Time simTime, VCommand command)
        {
            if (!IsAITransfer(command))
                return;
            AI_Data data = new AI_Data(simTime, (int)command.LoadNode.ID, (int)command.UnloadNode.ID, command.Part.MR.Id);
            data.SetBay((command.LoadNode as Buffer)?.Bay, (command.UnloadNode as Buffer)?.Bay);
            AIDataManager.Instance.StoreT1Data(data);
        }

        private static bool IsAITransfer(Command command)
        {
            VCommand vCommand = command as VCommand;
            // An AI transfer needs AI data generation turned on in the MES, a VCommand whose part
            // has an MR, and both a load node and an unload node.
            return FactoryManager.Instance.MES?.GenAIData == true && vCommand?.Part?.MR != null && vCommand.LoadNode != null && vCommand.UnloadNode != null;
        }

        /// <summary>Bay 사이 운반 수 (AIDataManager 가 Bay 를 준 포트 사이만; 장비(PortEquipment)의 Bay 가 아니면 오류 기록만)</summary>
        private static void UpdateAIBayFlow(VCommand command, int delta)
        {
            string fromBay = (command.LoadNode as Buffer)?.Bay, toBay = (command.UnloadNode as Buffer)?.Bay;
            // If either end is not a Buffer or has no Bay, the pair is left uncounted.
            if (string.IsNullOrEmpty(fromBay) || string.IsNullOrEmpty(toBay))
                return;
            try
            {
                AIDataManager.Instance.UpdateBayFlow(fromBay, toBay, delta);
            }
            catch (KeyNotFoundException ex)
            {
                // A bay pair unknown to AIDataManager is only logged, so the simulation keeps
                // running.
                Logger.ErrorLogger.SaveLog(ex);
            }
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

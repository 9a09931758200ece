/*
 * Controls one elevator running on one lifter. A command goes to the elevator only when it is
 * idle; the elevator moves to the pickup node, then to the drop node, and returns to the ready
 * list. ProcessCommand starts the retrieve leg, AlarmCompleteLoad the delivery leg, and
 * AlarmCompleteCommand frees the elevator and dispatches any queued command. A lifter
 * command-finished check port also triggers dispatch. Elevator and Lifter must be assigned before
 * InitializeNode, which registers the elevator as ready.
 */
using Jalvatia.Model.Base;
using Jalvatia.Geometry;
using Logger;
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    public class LCS : VSubCS
    {
        Elevator _elev;
        Lifter _lifter;

        public Elevator Elevator { get => _elev; set => _elev = value; }
        public Lifter Lifter { get => _lifter; set => _lifter = value; }

        public LCS(MCS mcs) : base(mcs)
        {

        }

        public override void InitializeNode(EventCalendar evtCal)
        {
            base.InitializeNode(evtCal);

            _lstReadyVehicle.Add(Elevator);
        }

        public override void ExternalFunction(Time simTime, SimPort port)
        {
            try
            {
                base.ExternalFunction(simTime, port);

                // Other port types are left to the base class; exceptions are logged, not
                // rethrown.
                if (port.PortType == (int)SystemPortType.SPT_LIFTER_COMMAND_FIN_CHECK)
                {
                    DispatchCommands(simTime);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
            }
        }

        public void AlarmArriveEntity(Time simTime, Station StartS, Part part, TXNode loadNode)
        {
            (Mcs as MCS_GARDETRA).AlarmArriveEntity(simTime, this, StartS, part, loadNode, false);
        }

        public override void AssignCommand(Time simTime, VCommand command, Vehicle vehicle)
        {
            base.AssignCommand(simTime, command, vehicle);
        }

        protected override Vehicle SelectOptimalVehicle(Time simTime, VCommand command)
        {
            // Returning null leaves the command undispatched while the elevator is busy.
            if (Elevator.IsBusy)
                return null;

            // The elevator always travels on the single lifter, heading first to the command's
            // start node.
            this.Elevator.CandidateRoute = new List<TransportLine> { Lifter };
            this.Elevator.Destination = command.StartNode;

            return this.Elevator;
        }

        public override void ProcessCommand(Time simTime, Command com)
        {
            // Requires a LiftCommand whose vehicle is an Elevator.
            Elevator elevator = (com as LiftCommand).GetVehicle as Elevator;
            elevator.IsBusy = true;
            elevator.State = VehicleState.MOVE;

            ModelManager.Instance.VehicleCommand((com as VCommand));
            elevator.StartWork(SimResultDBManager.LFT_LOG_TYPE.RETRIEVE);


            SimPort port = new SimPort((int)SystemPortType.SPT_LIFTER_MOVE);
            elevator.ExternalFunction(simTime, port);
        }

        public void AlarmCompleteLoad(Time simTime, Elevator elev)
        {
            // Second leg: after loading, the destination switches to the command's end node.
            elev.Destination = elev.Command.EndNode;
            elev.StartWork(SimResultDBManager.LFT_LOG_TYPE.DELIVERY);

            SimPort port = new SimPort((int)SystemPortType.SPT_LIFTER_MOVE);
            elev.ExternalFunction(simTime, port);
        }

        public override void AlarmCompleteCommand(Time time, Command com)
        {
            Elevator elev = (com as VCommand).GetVehicle as Elevator;

            elev.IsBusy = false;

            elev.EndWork();
            // The elevator is ready again before queued commands are dispatched, so one of them
            // can take it at once.
            _lstReadyVehicle.Add(elev);


            //보류중인 명령이 없는지 확인
            if (_dicQueuedCommand.Count > 0)
            {
                DispatchCommands(time);
            }
        }
    }
}

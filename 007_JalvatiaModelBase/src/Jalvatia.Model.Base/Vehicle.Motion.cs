/*
 * Gives a vehicle its kinematics, its failure cycle and its motion planning. A failure runs
 * through the event calendar. SetMTBF schedules an FB_MTBF event, and Failure then marks the
 * vehicle failed and schedules the repair. Any other port given to Failure completes the repair,
 * adds the down time and, when _useMTBF is set, schedules the next failure. GetTimeToArrive turns
 * a move along the current line into up to three PosData segments (accelerate, cruise,
 * decelerate), appends them to the caller's list and returns the arrival time.
 */
using Jalvatia.Geometry;
using Simulation.Engine;
using System;
using System.Collections.Generic;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Vehicle members of the later version Oht, Person, Shuttle and Agv are written against:
    /// the constructor with kinematics, the motion plan (LstPosData), failures (MTBF) and the busy flags.
    /// </summary>
    public partial class Vehicle
    {
        public enum eVehicleState { Idle, Move, Loading, Unloading }

        protected List<PosData> _lstPosData = new List<PosData>();
        protected double _angle;
        protected bool _useMTBF;
        protected DistStruct distMttf;
        protected DistStruct distMttr;

        public Vehicle(uint id, string name, double speed, double acceleration, double deceleration, double distance, GuidedLine curLine,
            double width, double depth, double height) : base(id, name)
        {
            InitVehicleInfo();
            _speed = speed;
            Acceleration = acceleration;
            Deceleration = deceleration;
            _distance = distance;
            // The start distance is kept in StartPos as well as in the current distance.
            StartPos = distance;
            Size = new PVector3(width, depth, height);
            Initialize();
            // A null line leaves the route empty; otherwise the route starts with that line.
            if (curLine != null)
                _route.Add(curLine);
        }

        /// <summary>Planned motion segments, in time order.</summary>
        public List<PosData> LstPosData { get { return _lstPosData; } set { _lstPosData = value; } }

        [Storable(true)]
        public double Acceleration { get; set; }

        public bool IsBusy { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsFailure { get; protected set; }

        protected double AngleInterval { get; set; }

        protected static bool IsEqual(double a, double b)
        {
            // Values are compared with a tolerance of 0.001, so 1.0004 and 1.0 count as equal.
            return Math.Abs(a - b) < 0.001;
        }

        /// <summary>Schedules the next failure, MTTF from now.</summary>
        protected void SetMTBF()
        {
            // The delay is drawn from distMttf on each call, so each failure gets its own
            // interval.
            EvtCalendar.AddEvent(SimEngine.Instance.TimeNow + BaseUtill.SetDist(distMttf), this, new SimPort((int)FB_SIGNAL.FB_MTBF, this));
        }

        /// <summary>Failure (FB_MTBF) stops the vehicle until the repair (FB_FAILURE, MTTR later) completes.</summary>
        protected void Failure(Time simTime, SimPort port)
        {
            // Only FB_MTBF starts a failure; every other port type given to Failure is taken as
            // the end of the repair.
            if (port.PortType == (int)FB_SIGNAL.FB_MTBF)
            {
                IsFailure = true;
                // RecordFailure keeps the failure start in _downStart, and the down time is
                // measured from it at repair.
                RecordFailure(simTime);
                EvtCalendar.AddEvent(simTime + BaseUtill.SetDist(distMttr), this, new SimPort((int)FB_SIGNAL.FB_FAILURE, this));
            }
            else
            {
                CompleteRepair(simTime);
            }
        }

        protected virtual void CompleteRepair(Time simTime)
        {
            IsFailure = false;
            // Down time is the repair time minus the failure start, e.g. a failure at 100 s
            // repaired at 160 s adds 60.
            SumDownTime += simTime - _downStart;
            // Without _useMTBF no next failure is scheduled, so the cycle ends after this repair.
            if (_useMTBF)
                SetMTBF();
        }

        /// <summary>
        /// Plans the move from startPos to destPos (accelerate to maxSpeed, cruise, decelerate to endSpeed)
        /// into lstPosData and returns the arrival time.
        /// </summary>
        protected Time GetTimeToArrive(Time simTime, double startPos, double destPos, double maxSpeed, double acc, double dec,
            double startSpeed, double endSpeed, out double arriveSpeed, ref List<PosData> lstPosData)
        {
            // sign makes the segments run toward destPos whichever way it lies, while the lengths
            // below stay positive.
            double sign = destPos >= startPos ? 1 : -1;
            double dist = Math.Abs(destPos - startPos);
            uint lineID = Line != null ? Line.ID : 0;
            arriveSpeed = endSpeed;
            // A zero-length move, or no speed, appends nothing and arrives at once, with endSpeed
            // reported.
            if (dist <= 0 || maxSpeed <= 0)
                return simTime;

            double peak = maxSpeed;
            // This is the distance to speed up from startSpeed to the peak, (v² - v0²) / 2a. It is
            // zero when acc is not positive or startSpeed already exceeds the peak.
            double accLen = acc > 0 ? Math.Max(0, (peak * peak - startSpeed * startSpeed) / (2 * acc)) : 0;
            double decLen = dec > 0 ? Math.Max(0, (peak * peak - endSpeed * endSpeed) / (2 * dec)) : 0;
            // When both ramps do not fit, the peak is lowered to where they meet. E.g. with
            // acc=dec=1, both speeds 0 and dist 4, peak = sqrt(2*1*1*4/2) = 2, so accLen is 2,
            // decLen is 2 and there is no cruise.
            if (acc > 0 && dec > 0 && accLen + decLen > dist)
            {
                peak = Math.Sqrt((2 * acc * dec * dist + dec * startSpeed * startSpeed + acc * endSpeed * endSpeed) / (acc + dec));
                accLen = Math.Max(0, (peak * peak - startSpeed * startSpeed) / (2 * acc));
                decLen = dist - accLen;
            }

            Time t = simTime;
            double pos = startPos;
            if (accLen > 0)
            {
                // This is the time to reach the peak at constant acc; in the example above, 2 s.
                double time = (peak - startSpeed) / acc;
                lstPosData.Add(new PosData(acc, startSpeed, pos, t, peak, pos + sign * accLen, t + time, lineID));
                t += time;
                pos += sign * accLen;
            }
            // The distance left between the ramps is run at the peak. E.g. maxSpeed 2 and
            // acc=dec=1 from rest over 10 give ramps of 2 each and a 6-unit cruise taking 3 s.
            double cruise = dist - accLen - decLen;
            if (cruise > 0)
            {
                double time = cruise / peak;
                lstPosData.Add(new PosData(0, peak, pos, t, peak, pos + sign * cruise, t + time, lineID));
                t += time;
                pos += sign * cruise;
            }
            if (decLen > 0)
            {
                double time = (peak - endSpeed) / dec;
                // The last segment ends exactly at destPos rather than at pos plus decLen, at
                // endSpeed.
                lstPosData.Add(new PosData(-dec, peak, pos, t, endSpeed, destPos, t + time, lineID));
                t += time;
            }
            // The arrival time is the sum of the segment times, 2+3+2 = 7 s after simTime in the
            // cruise example; arriveSpeed stays endSpeed as set at the start.
            return t;
        }
    }
}

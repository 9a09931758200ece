using Jalvatia.Geometry;
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// One kinematic segment of a moving object: from (_startTime, _startPos, _startSpeed) to
    /// (_endTime, _endPos, _endSpeed) with constant acceleration _celerate, on the line _lineid.
    /// Rotations use the positions as angles (radian).
    /// </summary>
    public class PosData
    {
        public Time _startTime;
        public Time _endTime;
        public double _startPos;
        public double _endPos;
        public double _startSpeed;
        public double _endSpeed;
        public double _celerate;
        public uint _lineid;
        public double _startAngle;
        public double _endAngle;
        public PVector3 _startVec;
        public PVector3 _endVec;

        /// <summary>
        /// Primary constructor, reached by every other overload. It sets all eight motion fields
        /// but leaves _startAngle, _endAngle, _startVec and _endVec at their defaults.
        /// </summary>
        public PosData(double celerate, double startSpeed, double startPos, Time startTime, double endSpeed, double endPos, Time endTime, uint lineid)
        {
            _celerate = celerate;
            _startSpeed = startSpeed;
            _startPos = startPos;
            _startTime = startTime;
            _endSpeed = endSpeed;
            _endPos = endPos;
            _endTime = endTime;
            _lineid = lineid;
        }

        public PosData(double speed, double startPos, Time startTime, double endPos, Time endTime, double startAngle, double endAngle)
            : this(0, speed, startPos, startTime, speed, endPos, endTime, 0)
        {
            _startAngle = startAngle;
            _endAngle = endAngle;
        }

        /// <summary>
        /// Builds on the angle overload and then stores the two vectors, so every field of the
        /// segment is set.
        /// </summary>
        public PosData(double speed, double startPos, Time startTime, double endPos, Time endTime, double startAngle, double endAngle, PVector3 startVec, PVector3 endVec)
            : this(speed, startPos, startTime, endPos, endTime, startAngle, endAngle)
        {
            _startVec = startVec;
            _endVec = endVec;
        }

        /// <summary>
        /// Argument order differs from the primary: the two times come before the two positions.
        /// End speed is set to speed, the same as start speed, whatever celerate is, and line is 0.
        /// </summary>
        public PosData(double celerate, double speed, Time startTime, Time endTime, double startPos, double endPos)
            : this(celerate, speed, startPos, startTime, speed, endPos, endTime, 0)
        {
        }

        /// <summary>
        /// Constant-speed segment with endPos last, after endTime. For speed 2 from position 0 to
        /// 10, acceleration is 0, both speeds are 2 and line is 0.
        /// </summary>
        public PosData(double speed, double startPos, Time startTime, Time endTime, double endPos)
            : this(0, speed, startPos, startTime, speed, endPos, endTime, 0)
        {
        }
    }
}

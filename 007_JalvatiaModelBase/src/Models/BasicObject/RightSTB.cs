/*
 * A track buffer drawn to the right of its line station, and the mirror of LeftSTB, which rotates
 * by +90 degrees instead of -90. The constructors set a height of -1 and a distance of 1000 from
 * the line, and set capacity 1 unless a capacity is passed in. UpdateAnimationPos works out the
 * buffer's position from the line station's position and the line's direction, turns the model to
 * face along the line, and then calls the base update.
 */
using Newtonsoft.Json;
using Jalvatia.Geometry;
using System;
using System.Windows.Forms;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Right Side Track Buffer
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class RightSTB : TrackBuffer, ILineStationComponent
    {
        #region Constructors
        public RightSTB()
        {
            this.Height = -1.0f;
            this.DistanceToLine = 1000.0f;
            Capa = 1;
        }

        /// <summary>
        /// Create a new instance of RightSTB class.
        /// </summary>
        public RightSTB(uint ID, string objName)
            : base(ID, objName)
        {
            this.Height = -1.0f;
            this.DistanceToLine = 1000.0f;
            Capa = 1;
        }

        /// <summary>
        /// The given capacity goes only to the base constructor, and Capa is not set again here.
        /// </summary>
        public RightSTB(uint ID, string objName, int capa)
            : base(ID, objName, capa)
        {
            this.Height = -1.0f;
            this.DistanceToLine = 1000.0f;
        }

        /// <summary>
        /// Create a new instance of RightSTB class.
        /// </summary>
        public RightSTB(string objName, int capa)
            : base(objName, capa)
        {
            this.Height = -1.0f;
            // Capa is assigned again after the base constructor has received the same value.
            this.Capa = capa;
            this.DistanceToLine = 1000.0f;
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// UpdateAnimationPos
        /// </summary>
        public override void UpdateAnimationPos()
        {
            // The offset is the line direction rotated by -90 degrees about Z and scaled by
            // DistanceToLine, plus Height along Z, all added to the station's position.
            // LineStation and its Line must therefore be set before this runs.
            this.PosVec3 = this.LineStation.PosVec3 + new PVector3(0, 0, this.Height)
                         + PVector3.RotateByDegree(LineStation.Line.Direction, -90, PVector3.Coordinate.Z) * this.DistanceToLine;

            PVector3 destination = new PVector3(LineStation.Line.Direction.X, LineStation.Line.Direction.Y, LineStation.Line.Direction.Z);

            Double angle;

            // The angle, about Z, is measured from +Y to the line direction. The rotation
            // therefore matches LeftSTB's even though the offset is on the other side.
            angle = PVector3.AngleRadian(new PVector3(0, 1, 0), destination, PVector3.Coordinate.Z);

            this.SetRotate(angle, PVector3.UnitZ);

            // The base update runs after PosVec3 and the rotation have been set.
            base.UpdateAnimationPos();
        }
        #endregion
    }
}

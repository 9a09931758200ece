namespace Jalvatia.Model.Base
{
    public partial class Oht
    {
        /// <summary>Tilt (degree, about X) the window gives the part the OHT carries.</summary>
        public double AttatchAngle { get; set; }
    }
}

/*
 * Holds one floor as a coupled simulation model with a number, a name and integer width, depth and
 * bottom values, each exposed under a display name and serialized field by field through Json.NET.
 */
namespace Jalvatia.Model.Base
{
    using System.ComponentModel;
    using Jalvatia.Geometry;
    using Simulation.Engine;

    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public class Floor : CoupledModel
   {
        /// <summary>
        /// The parameterless and name-only constructors draw a new ID from
        /// ModelManager.Instance.GetNodeAbleID, while only the full constructor takes an explicit
        /// ID and sets the three size values.
        /// </summary>
        public Floor()
            : base(ModelManager.Instance.GetNodeAbleID)
        {
        }

        public Floor(string name) : base(ModelManager.Instance.GetNodeAbleID, name)
        {
        }

        /// <summary>Constructor</summary>
        /// <param name="id">id</param>
        /// <param name="name">name</param>
        public Floor(uint id, string name, int floorWidth, int floorDepth, int floorBottom) : base(id, name) 
        {
            FloorWidth = floorWidth;
            FloorDepth = floorDepth;
            FloorBottom = floorBottom;
        }
        [DisplayName("Floor Number")]
        public int FloorNum { get; set; }
        [DisplayName("Floor Name")]
        public string FloorName { get; set; }
        [DisplayName("Floor Width")]
        public int FloorWidth { get; set; }
        [DisplayName("Floor Depth")]
        public int FloorDepth { get; set; }
        /// <summary>
        /// The display label reads Floor Height, but this holds the bottom value that the full
        /// constructor receives as floorBottom.
        /// </summary>
        [DisplayName("Floor Height")]
        public int FloorBottom { get; set; }
    }
}

/*
 * Wraps a Floor for display in a property grid, using the DisplayName labels. The five floor
 * properties read and write straight through to Floor, while the drawing scale, image size and
 * file path are stored here.
 */
using Jalvatia.Model.Base;
using System.ComponentModel;

namespace Jalvatia.Animation
{
    public class FloorPlan
    {
        [DisplayName("Floor Number")]
        public int FloorNum { get => Floor.FloorNum; set => Floor.FloorNum=value; }
        [DisplayName("Floor Name")]
        public string FloorName { get => Floor.FloorName; set => Floor.FloorName=value; }
        [DisplayName("Floor Width")]
        public int FloorWidth { get => Floor.FloorWidth; set => Floor.FloorWidth=value; }
        [DisplayName("Floor Depth")]
        public int FloorDepth { get => Floor.FloorDepth; set => Floor.FloorDepth= value; }
        [DisplayName("Floor Height")]
        public int FloorBottom { get => Floor.FloorBottom; set => Floor.FloorBottom= value; }

        [DisplayName("Drawing Scale")]
        public double ZoomRatio { get; set; }
        [DisplayName("Img Width")]
        public int ImgWidth { get; set; }
        [DisplayName("Img Height")]
        public int ImgHeight { get; set; }

        [DisplayName("Drawing File Path")]
        public string FloorPlanPath { get; set; }

        public Floor Floor { get; set; }

        /// <summary>
        /// Floor is created with an ID from ModelManager.Instance.GetNodeAbleID and registered
        /// before the setters run, because those setters write into it. FloorNum is not a Floor
        /// constructor argument, so the setter is what stores it.
        /// </summary>
        public FloorPlan(int floorNum, string floorName, int floorWidth, int floorDepth, int floorBottom)
        {
            Floor = new Floor(ModelManager.Instance.GetNodeAbleID , floorName, floorWidth, floorDepth, floorBottom);
            ModelManager.Instance.AddNode(Floor);
            FloorNum = floorNum;
            FloorName = floorName;
            FloorWidth = floorWidth;
            FloorDepth = floorDepth;
            FloorBottom = floorBottom;
            ZoomRatio = 1;
            FloorPlanPath = string.Empty;
        }

        /// <summary>
        /// Wraps an existing floor without registering it again. Assigning FloorName from
        /// floor.Name copies that name into floor.FloorName. ImgWidth and ImgHeight stay 0 in both
        /// constructors.
        /// </summary>
        public FloorPlan(Floor floor, int ZoomRatio, string path)
        {
            this.Floor = floor;
            FloorNum = floor.FloorNum;
            FloorName = floor.Name ;
            FloorWidth = floor.FloorWidth;
            FloorDepth = floor.FloorDepth;
            FloorBottom = floor.FloorBottom;
            this.ZoomRatio = ZoomRatio;
            FloorPlanPath = path;
        }
    }
}

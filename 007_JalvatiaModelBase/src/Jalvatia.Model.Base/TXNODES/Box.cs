/*
 * Holds a box's width, depth and height. The constructor sets them, and they stay publicly
 * settable afterward.
 */
namespace Jalvatia.Model.Base
{
    public class Box
    {
        public double Width { get; set; }
        public double Depth { get; set; }
        public double Height { get; set; }

        public Box(double width, double depth, double height)
        {
            Width = width;
            Depth = depth;
            Height = height;
        }
    }
}

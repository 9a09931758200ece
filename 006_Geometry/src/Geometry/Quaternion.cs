/*
 * Holds a rotation as four float components; the parameterless constructor leaves X, Y and Z at
 * zero and W at one, which is the identity.
 */
namespace Jalvatia.Geometry
{
    public class Quaternion
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float W { get; set; } = 1;

        public Quaternion()
        {
        }

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }
}

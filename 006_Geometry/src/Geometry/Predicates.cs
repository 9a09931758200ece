/*
 * Defines five orientation labels, including clockwise, counterclockwise and collinear cases.
 */
using Newtonsoft.Json;

namespace Jalvatia.Geometry
{
    public enum ORIENTATION_TYPE
    {
        ONE,
        BI,
        COUNTERCLOCKWISE,
        CLOCKWISE,
        COLLINEAR
    }
}

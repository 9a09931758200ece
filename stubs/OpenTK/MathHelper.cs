// Stands in for OpenTK 4's OpenTK.Mathematics.MathHelper (the constants the code uses) and names
// the root namespace OpenTK, which the code imports without using a type from it.
namespace OpenTK.Mathematics
{
    public static class MathHelper
    {
        public const float PiOver2 = (float)(System.Math.PI / 2);
    }
}

namespace OpenTK
{
    public static class Toolkit
    {
    }
}

// Stands in for OpenTK 4's OpenGL bindings (OpenTK.Graphics.OpenGL, OpenTK.Graphics.OpenGL4):
// there is no OpenGL context (see GLControl), so the calls do nothing.
namespace OpenTK.Graphics.OpenGL
{
    public static class GL
    {
        public static void Viewport(int x, int y, int width, int height)
        {
        }
    }
}

namespace OpenTK.Graphics.OpenGL4
{
    // The code imports this namespace without calling into it.
    public static class GL
    {
    }
}

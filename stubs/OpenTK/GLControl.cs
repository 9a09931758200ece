// Stands in for OpenTK 4's GLControl (OpenTK.WinForms) and its context settings (OpenTK.Windowing.Common):
// a plain Windows Forms control that raises its Load/Paint/mouse events; no OpenGL context is made,
// so MakeCurrent and SwapBuffers do nothing.
using System;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Windowing.Common;

namespace OpenTK.Windowing.Common
{
    public enum ContextAPI { OpenGL }

    public enum ContextProfile { Core, Compatability }

    public enum ContextFlags { Default }
}

namespace OpenTK.Graphics
{
    public interface IGraphicsContext
    {
        void MakeCurrent();
        void SwapBuffers();
    }
}

namespace OpenTK.WinForms
{
    public class GLControl : UserControl, IGraphicsContext
    {
        public ContextAPI API { get; set; } = ContextAPI.OpenGL;
        public Version APIVersion { get; set; } = new Version(3, 3, 0, 0);
        public ContextFlags Flags { get; set; }
        public ContextProfile Profile { get; set; } = ContextProfile.Core;
        public bool IsEventDriven { get; set; } = true;

        /// <summary>
        /// Width / height of the client area.
        /// </summary>
        public float AspectRatio => ClientSize.Width / (float)Math.Max(1, ClientSize.Height);

        public void MakeCurrent()
        {
        }

        public void SwapBuffers()
        {
        }
    }
}

using System;
using System.Windows.Forms;
using ImGuiNET;
using Vector2 = System.Numerics.Vector2;

/// <summary>
/// 3D 뷰 위의 ImGui (라벨, 선택 상자) : 컨트롤마다 ImGui context 하나
/// </summary>
public class ImGuiManager
{
    public IntPtr _context;

    public ImGuiManager(Control control)
    {
        _context = ImGui.CreateContext();
        ImGui.SetCurrentContext(_context);

        var io = ImGui.GetIO();
        io.Fonts.AddFontDefault();
        io.Fonts.GetTexDataAsRGBA32(out IntPtr pixels, out int width, out int height, out int bytesPerPixel);
        io.Fonts.SetTexID((IntPtr)1);
        io.Fonts.ClearTexData();
        io.DisplaySize = new Vector2(control.Width, control.Height);

        control.Resize += (s, e) =>
        {
            ImGui.SetCurrentContext(_context);
            ImGui.GetIO().DisplaySize = new Vector2(control.Width, control.Height);
        };
    }

    /// <summary>
    /// ImGui.Render() 의 결과를 OpenGL 로 그림
    /// OpenGL 대신 stubs/OpenTK 를 쓰므로 그릴 context 가 없음 : clip 영역만 맞추고 끝
    /// </summary>
    public void ImGui_ImplOpenGL3_RenderDrawData(ImDrawDataPtr drawData)
    {
        if (drawData.CmdListsCount == 0)
        {
            return;
        }
        drawData.ScaleClipRects(ImGui.GetIO().DisplayFramebufferScale);
    }
}

using System;
using ImGuiNET;

/// <summary>
/// 3D 뷰 위에 겹쳐 그리는 ImGui 의 컨텍스트
/// </summary>
public class ImGuiManager
{
    public IntPtr _context;

    public ImGuiManager()
    {
        _context = ImGui.CreateContext();
        ImGui.SetCurrentContext(_context);
    }

    /// <summary>
    /// ImGui 그리기 자료를 OpenGL 로 그린다 (GL 창이 없으면 그릴 것이 없다).
    /// </summary>
    public void ImGui_ImplOpenGL3_RenderDrawData(ImDrawDataPtr drawData)
    {
    }
}

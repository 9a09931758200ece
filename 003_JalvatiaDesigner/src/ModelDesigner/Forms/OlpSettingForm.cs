using System;
using DevExpress.XtraEditors;

namespace Jalvatia.Designer.UI
{
    /// <summary>
    /// OLP(로봇 동작) 창: 타임라인(TimelinePanel, TimelineHeaderPanel)이 쓰는 것만 둔다. 그 목록(ModelDesigner.OlpList)을 채우는 곳이 없어 메뉴에서 열지 않는다.
    /// </summary>
    public class OlpSettingForm : XtraForm
    {
        public class OlpStates
        {
            public uint ParentID { get; set; }
            public string ParentName { get; set; }
            public string Name { get; set; }
            public int FrameLength { get; set; }
        }

        public class OlpObject
        {
        }

        /// <summary>
        /// 타임라인 머리의 멈춤, 타임라인이 멈췄을 때 (이 창에는 재생 단추가 없으므로 할 일이 없다)
        /// </summary>
        public void PauseBtn_Click(object sender, EventArgs e)
        {
        }

        public void StopTimeLine()
        {
        }
    }
}

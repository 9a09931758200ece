namespace Jalvatia.Simulation.UI
{
    /// <summary>
    /// 결과 파일을 읽는 동안의 진행 표시 (SplashScreenManager 로 명령을 보냄)
    /// </summary>
    public class SplashScreenForm : DevExpress.XtraEditors.XtraForm
    {
        public enum SplashScreenCommand
        {
            XmlLoad,
            Complete,
        }
    }

    /// <summary>
    /// 진행률(%)과 표시할 글
    /// </summary>
    public class SplashCommandArgs
    {
        public int Progress { get; }
        public string Text { get; }

        public SplashCommandArgs(int progress, string text)
        {
            Progress = progress;
            Text = text;
        }
    }
}

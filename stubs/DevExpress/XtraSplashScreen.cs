// Stands in for DevExpress WinForms: namespace DevExpress.XtraSplashScreen. No splash form is shown, so
// commands to it are dropped and closing it does nothing.
using System;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager
    {
        public static SplashScreenManager Default { get; } = new SplashScreenManager();

        public static void CloseForm(bool throwExceptionIfAlreadyClosed, bool waitForClose) { }

        public void SendCommand(Enum cmd, object arg) { }
    }
}

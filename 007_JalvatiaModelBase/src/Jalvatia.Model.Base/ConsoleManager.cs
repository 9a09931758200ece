/*
 * A static holder for a single console window. Print prefixes its text with the engine's current
 * simulation time, formatted as DD:hh:mm:ss.
 */
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public static class ConsoleManager
    {
        public static ConsoleForm consoleForm;

        public static void ShowConsole()
        {
            // Opens a new window if none was ever made or the last one has been closed and
            // disposed.
            if (consoleForm == null || consoleForm.IsDisposed)
            {
                consoleForm = new ConsoleForm();
                consoleForm.Show();
            }
        }

        public static void Print(params object[] args)
        {
            // Print does nothing until ShowConsole has created a form.
            if (consoleForm == null) return;

            var concat = string.Join(" ", args);

            consoleForm?.WriteToConsole("[ " + ConvertSecondsToTimeFormat(SimEngine.Instance.TimeNow.TotalSeconds) + " ] " + concat);

        }

        /// <summary>
        /// 초를 DD:hh:mm:ss 형태로 변환하는 함수
        /// </summary>
        /// <param name="totalSeconds">변환할 초 단위 시간</param>
        /// <returns>DD:hh:mm:ss 형태의 시간 문자열</returns>
        public static string ConvertSecondsToTimeFormat(double totalSeconds)
        {
            // Example: 90061 seconds gives 1 day, 90061 % 86400 = 3661 so 1 hour, 90061 % 3600 =
            // 61 so 1 minute, and 61 % 60 = 1 second, shown as 01:01:01:01. D2 pads to two digits
            // but does not cut off larger counts.
            int days = (int)(totalSeconds / 86400);

            int hours = (int)(totalSeconds % 86400 / 3600);
            int minutes = (int)(totalSeconds % 3600 / 60);
            int seconds = (int)(totalSeconds % 60);
            return $"{days:D2}:{hours:D2}:{minutes:D2}:{seconds:D2}";
        }
    }
}

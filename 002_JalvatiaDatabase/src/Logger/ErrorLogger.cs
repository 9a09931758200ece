/*
 * Logs an exception or message as one line prefixed with a millisecond timestamp. The line always
 * goes to the console, then is appended under _lock to a daily file in the Log folder, which is
 * created if needed. IO and access errors while writing the file are ignored, so the caller is not
 * interrupted.
 */
using System;
using System.IO;

namespace Logger
{
    /// <summary>
    /// 오류를 콘솔과 로그 파일 (실행 폴더/Log/ErrorLog_yyyyMMdd.txt) 에 남긴다.
    /// </summary>
    public static class ErrorLogger
    {
        private static readonly object _lock = new object();

        public static void SaveLog(Exception ex)
        {
            SaveLog(ex.ToString());
        }

        public static void SaveLog(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message;
            Console.WriteLine(line);
            try
            {
                lock (_lock)
                {
                    string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "ErrorLog_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}

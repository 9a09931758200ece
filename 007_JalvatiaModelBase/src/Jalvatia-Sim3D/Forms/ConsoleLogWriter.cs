/*
 * Wraps a bound log list as a TextWriter: each line written becomes a LogItem stamped with the
 * simulation engine's current time. Calls from other threads are re-posted to the UI control's
 * thread before the list is touched.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

public class ConsoleLogWriter : TextWriter
{
    private readonly BindingList<LogItem> _logs;
    private readonly Control _ui;   // UI 컨트롤을 받음

    public ConsoleLogWriter(BindingList<LogItem> logs, Control ui)
    {
        _logs = logs;
        _ui = ui;
    }

    public override Encoding Encoding => Encoding.UTF8;

    public override void WriteLine(string value)
    {
        // 기본(오류) 레벨로 기록
        Append("ERROR", value);
    }

    // 레벨을 지정하는 오버로드
    public void WriteLine(string level, string message)
    {
        Append(level, message);
    }

    private void Append(string level, string message)
    {
        if (_ui.InvokeRequired)
        {
            // BeginInvoke queues the same call on the control's thread and returns at once, so a
            // background writer never waits; the add happens later on the UI thread.
            _ui.BeginInvoke(new Action(() => Append(level, message)));
            return;
        }

        // UI 스레드에서만 add
        _logs.Add(new LogItem
        {
            SimTime = Simulation.Engine.SimEngine.Instance.SimDateTime,
            Level = level,
            Message = message
        });
    }
}

/*
 * Drives one simulation run from a small dialog: the start and end times, the seed and the
 * animation switch and speed are pushed into the main frame, and three buttons start, pause and
 * stop the run. A System.Timers.Timer polls every 10 ms once the form is shown, marshalling to the
 * UI thread to show the current sim time and acceleration rate; when the engine reports ENGINE_END
 * it saves data and resets the controls. Only start is enabled at first; start enables pause only,
 * pause disables all three until the engine's pause event enables start and stop, and stop or the
 * end of a run restores the initial state. Closing is refused unless the engine is stopped.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Timers;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Jalvatia.Database;
using Jalvatia.Dock;
using Jalvatia.Model.Base;
using Jalvatia.Simulation;
using Jalvatia.UI.Forms;
using Simulation.Engine;

namespace Jalvatia.Simulation.UI;

public partial class SimControlForm : XtraForm
{
    /// <summary>
    /// Holds the simulation settings, times and run state that this form reads and writes.
    /// </summary>
    private MainFrame _mainFrame;
    /// <summary>
    /// Raises Elapsed on a pool thread, so every UI update from it has to be marshalled.
    /// </summary>
    private System.Timers.Timer timer;

    private delegate void TimerEventFiredDelegate();

    public SimControlForm(MainFrame mainFrame)
    {
        InitializeComponent();

        _mainFrame = mainFrame;
        Owner = mainFrame;

        // 10 ms interval; the Elapsed handler is attached only in SimControlForm_Shown, so nothing
        // is polled before the form appears.
        timer = new System.Timers.Timer();
        timer.Interval = (double)10.0;

        // Mask shows date and time down to milliseconds; the backslashes make '-', ' / ', ':' and
        // '.' literal characters.
        timeEdit1.Properties.Mask.EditMask = "yyyy\\-MM\\-dd\\ / HH\\:mm\\:ss\\.fff";
        timeEdit2.Properties.Mask.EditMask = "yyyy\\-MM\\-dd\\ / HH\\:mm\\:ss\\.fff";

        timeEdit1.Time = _mainFrame.SimStartTime;
        timeEdit2.Time = _mainFrame.SimEndTime;


        // Writes the editor values back so the main frame and the editors start from the same
        // times.
        _mainFrame.SimStartTime = timeEdit1.Time;
        _mainFrame.SimEndTime = timeEdit2.Time;

        // Completing a pause must re-enable start and stop, which CompleteEnginePause does.
        ModelManager.Instance.EnginePauseNode.PauseEvt += CompleteEnginePause;

        this.FormClosing += Form_Closing;
        this.FormClosed += Form_Closed;
        Shown += SimControlForm_Shown;

        simpleButton1.Enabled = true;
        simpleButton2.Enabled = false;
        simpleButton3.Enabled = false;

        // Same 1..1000 range as the track bar, so either control can set the other's value.
        numericUpDown1.Minimum = 1;
        numericUpDown1.Maximum = 1000;
    }


    void timer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // BeginInvoke queues updateTime on the UI thread without blocking the timer thread.
        simCon_curTime_textBox.BeginInvoke(new TimerEventFiredDelegate(updateTime));
    }

    private void updateTime()
    {
        simCon_curTime_textBox.Text = _mainFrame.SimTime;
        simCon_accel_textBox.Text = _mainFrame.AccelRate.ToString();

        // The end of a run is detected by polling here, so ProcessAfterSim runs on the UI thread.
        if (SimEngine.Instance.EngineState == ENGINE_STATE.ENGINE_END)
            ProcessAfterSim();
    }

    void ProcessAfterSim()
    {
        // Saves the results first, then clears pending events and the acceleration rate before
        // InitSim prepares the next run.
        _mainFrame.SaveData();

        SimEngine.Instance.EventCalender.DicEvt.Clear();
        ModelManager.Instance.AccelerationRate = 0;
        _mainFrame.InitSim();

        ModelManager.Instance.EnginePauseNode.PauseEvt += CompleteEnginePause;

        InitSingleSim();
        Refresh(); //It should be executed in main thread, not child threads
    }


    /// <summary>
    /// Returns the controls to the pre-run state: only start enabled, time and seed editable,
    /// animation on and acceleration shown as blank.
    /// </summary>
    public void InitSingleSim()
    {
        simpleButton1.Enabled = true;
        simpleButton2.Enabled = false;
        simpleButton3.Enabled = false;

        timeEdit1.Enabled = true;
        timeEdit2.Enabled = true;
        randomToggleSwitch.Enabled = true;
        randomEdit.Enabled = true;

        _mainFrame.SimTime = "0";
        ModelManager.Instance.AccelerationRate = 0;
        _mainFrame.AccelRate = ModelManager.Instance.AccelerationRate;
        simCon_accel_textBox.Text = String.Empty;

        toggleSwitchAnimationOnOff.IsOn = true;
        rangeTrackBarControl1.Value = 0;
    }

    private void Form_Closing(object? sender, FormClosingEventArgs e)
    {
        // Handlers are detached only when the close goes ahead; a cancelled close keeps them.
        if (SimEngine.Instance.EngineState == ENGINE_STATE.ENGINE_STOP)
        {
            ModelManager.Instance.EnginePauseNode.PauseEvt -= CompleteEnginePause;
            Simulator.Instance.SimEndEvt -= SimEndEventHandler;
            Simulator.Instance.ChangetoggleSwitchEvt -= ToggleSwitchEventHandler;
        }
        else
        {
            MessageBox.Show("Cannot close during simulation.");
            e.Cancel = true;
        }
    }

    public void Form_Closed(object? sender, FormClosedEventArgs e)
    {
        timer.Elapsed -= timer_Elapsed;
        // Lets the main frame release what it holds for this controller once the form is gone.
        _mainFrame.ControlDestructor();
    }

    private void timeEdit1_EditValueChanged(object sender, EventArgs e)
    {
        _mainFrame.SimStartTime = timeEdit1.Time;
    }

    private void timeEdit2_EditValueChanged(object sender, EventArgs e)
    {
        _mainFrame.SimEndTime = timeEdit2.Time;
    }

    /// <summary>
    /// Turning animation off calls OffEvent on the acceleration node; turning it on during a run
    /// first zeroes its queue and gives it a new stopwatch, then calls OnEvent and refreshes the
    /// data source and designer. Exceptions are only logged.
    /// </summary>
    private void toggleSwitch2_EditValueChanged(object sender, EventArgs e)
    {
        _mainFrame.ChangeAnimationOnOff(toggleSwitchAnimationOnOff.IsOn);

        try
        {
            if (SimEngine.Instance.EngineState != ENGINE_STATE.ENGINE_STOP)
            {
                _mainFrame.UpdateAnimation();
            }

            if (toggleSwitchAnimationOnOff.IsOn == false)
            {
                if (ModelManager.Instance.SetAccelerationTimeNode != null)
                    ModelManager.Instance.SetAccelerationTimeNode.OffEvent();
            }
            else
            {
                #region Update queue resource
                if (SimEngine.Instance.EngineState != ENGINE_STATE.ENGINE_STOP)
                {
                    if (ModelManager.Instance.SetAccelerationTimeNode != null)
                    {
                        ModelManager.Instance.SetAccelerationTimeNode.Queue = 0;
                        ModelManager.Instance.SetAccelerationTimeNode.stopwatch = new Stopwatch();
                    }
                }
                #endregion

                if (ModelManager.Instance.SetAccelerationTimeNode != null)
                    ModelManager.Instance.SetAccelerationTimeNode.OnEvent();
                _mainFrame.RefreshDataSource();
                _mainFrame.DESIGNER.EntityUpdate();
            }

        }
        catch (Exception ex)
        {
            Logger.ErrorLogger.SaveLog(ex);
        }
    }

    private void rangeTrackBarControl1_EditValueChanged(object sender, EventArgs e)
    {
        _mainFrame.ChangeAnimationSpeed(rangeTrackBarControl1.Value.ToString());
        // Setting numericUpDown1 raises its ValueChanged, which writes back only when the values
        // differ, so the two controls do not loop.
        numericUpDown1.Value = rangeTrackBarControl1.Value;
    }

    private void simpleButton1_Click(object sender, EventArgs e)
    {
        try
        {
            #region time

            // Run length is end minus start; zero or negative is rejected before anything starts.
            Time sim = (Time)(timeEdit2.Time - timeEdit1.Time);

            #endregion

            toggleSwitchAnimationOnOff.Enabled = false;

            if (sim <= (Time)0f)
            {
                MessageBox.Show("End time cannot be earlier than start time.");
                return;
            }


            // The seed text loses a trailing dot and thousands separators, e.g. "1,234." becomes
            // "1234" and parses to 1234; text beyond the int range throws and is reported by the
            // catch below.
            string randomEditText = string.Empty;
            if (randomEdit.Text.EndsWith("."))
            {
                randomEditText = randomEdit.Text.TrimEnd('.').Replace(",", "");
            }
            else
            {
                randomEditText = randomEdit.Text.Replace(",", "");
            }
            int seed = int.Parse(randomEditText);

            if (_mainFrame.GenAIData && !ModelManager.Instance.EnginePauseNode.IsPause) // 일시정지에서 다시 실행이면 이번 실행의 AI 데이터 파일에 이어 씀
            {
                AIDataManager.Instance.Initialize();

                SimDBManager.Instance.InitAIRecord();
                SQLiteDB.Instance.StartRecord();
            }

            //remove and then add event method for simulation end and toggle switch that calls the method to be executed at the end of the simulation.
            Simulator.Instance.SimEndEvt -= SimEndEventHandler;
            // Removing before adding keeps one subscription each when start is pressed again, for
            // example when resuming after a pause.
            Simulator.Instance.ChangetoggleSwitchEvt -= ToggleSwitchEventHandler;
            Simulator.Instance.SimEndEvt += SimEndEventHandler;
            Simulator.Instance.ChangetoggleSwitchEvt += ToggleSwitchEventHandler;

            _mainFrame.StartSimulation(randomToggleSwitch.IsOn, seed);

            _mainFrame.ChangeAnimationSpeed(rangeTrackBarControl1.Value.ToString());

            timeEdit1.Enabled = false;
            timeEdit2.Enabled = false;

            randomToggleSwitch.Enabled = false;
            randomEdit.Enabled = false;

            // SetButtonEnable is used so the same helper works from engine callbacks on other
            // threads.
            SetButtonEnable(simpleButton1, false);
            SetButtonEnable(simpleButton2, true);

            SetButtonEnable(simpleButton3, false);

            _mainFrame.SetGenAIDataUI(false);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            toggleSwitchAnimationOnOff.Enabled = true;
            MessageBox.Show(ex.Message);
        }
    }

    private void SimEndEventHandler(object? sender, EventArgs e)
    {
        // Speed is sim seconds over real seconds, e.g. 3600 s simulated in 12 s real gives 300.
        // The stopwatch is reset only after the message box closes.
        Stopwatch accelerationSw = ModelManager.Instance.EnginePauseNode.StopWatchSimTime;

        TimeSpan simTime = timeEdit2.Time - timeEdit1.Time;
        var simSec = simTime.TotalSeconds;
        accelerationSw.Stop();

        var realSec = System.Convert.ToDouble(accelerationSw.ElapsedMilliseconds) / 1000;

        var accel = Math.Round(simSec / realSec, 0);
        Invoke(() =>
        {
            MessageBox.Show(_mainFrame, "Simulation Complete \r\n" + "-Real Time: " + realSec.ToString() + "\r\n-Sim Time: " + simSec.ToString() + "\r\n-Speed: " + accel.ToString());
            accelerationSw.Reset();
        });
    }

    private void ToggleSwitchEventHandler(object? sender, EventArgs e)
    {
        // Re-enables the animation switch that start disabled; Invoke because the simulator may
        // raise this off the UI thread.
        Invoke(() =>
        {
            toggleSwitchAnimationOnOff.Enabled = true;
        });
    }
    private void simpleButton2_Click(object sender, EventArgs e)
    {
        try
        {
            // All buttons stay disabled until the engine raises PauseEvt and CompleteEnginePause
            // enables start and stop.
            SetButtonEnable(simpleButton1, false);
            SetButtonEnable(simpleButton2, false);
            SetButtonEnable(simpleButton3, false);

            _mainFrame.PauseSimulation();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    private void simpleButton3_Click(object sender, EventArgs e)
    {
        // Schedules the stop node at the current engine time, then marks the engine stopped and
        // clears the pause flag before resetting for the next run.
        SimPort simPort = new SimPort(105);

        SimEngine.Instance.EventCalender.AddEvent(SimEngine.Instance.TimeNow, ModelManager.Instance.EngineStopNode, simPort);
        SimEngine.Instance.EngineState = ENGINE_STATE.ENGINE_STOP;
        ModelManager.Instance.EnginePauseNode.IsPause = false;

        //Prepare for next iteration
        SimEngine.Instance.EventCalender.DicEvt.Clear();
        ModelManager.Instance.AccelerationRate = 0;

        _mainFrame.InitSim();

        ModelManager.Instance.EnginePauseNode.PauseEvt += CompleteEnginePause;
        InitSingleSim();

        _mainFrame.SetGenAIDataUI(true);

        Refresh();
    }

    /// <summary>
    /// Start resumes the paused run; stop ends it.
    /// </summary>
    private void CompleteEnginePause(object sender, EventArgs e)
    {
        SetButtonEnable(simpleButton1, true);
        SetButtonEnable(simpleButton2, false);

        SetButtonEnable(simpleButton3, true);
    }


    private void SimControlForm_Shown(object sender, EventArgs e)
    {
        timer.Elapsed += timer_Elapsed;
        timer.Start();
    }

    /// <summary>
    /// Change button view enable or not
    /// </summary>
    /// <param name="button">button</param>
    /// <param name="enable">boolean : enable</param>
    private void SetButtonEnable(SimpleButton button, bool enable)
	{
		// Marshals to the button's thread when called from a non-UI thread, otherwise sets it
		// directly.
		if (button.InvokeRequired)
		{
			button.Invoke(() =>
				{
					button.Enabled = enable;
				});

		}
		else
		{
			button.Enabled = enable;
		}
	}

	private void numericUpDown1_ValueChanged(object sender, EventArgs e)
	{
		// The decimal value is cast to int, and the comparison keeps the track bar's handler from
		// firing when nothing changed.
		var value = (int)numericUpDown1.Value;
		if(rangeTrackBarControl1.Value != value)
		{
			rangeTrackBarControl1.Value = value;
		}
	}

    private void toggleSwitch1_Toggled(object sender, EventArgs e)
    {
        // The seed can be edited only while the seed switch is on.
        if(randomToggleSwitch.IsOn)
		{
			randomEdit.Enabled = true;
		}
		else
		{
			randomEdit.Enabled = false;
		}
    }
}

using System;
using System.Diagnostics;

namespace Jalvatia.Model.Base
{
    public partial class EnginePauseNode
    {
        /// <summary>Raised when the pause takes effect (the PauseSetting event).</summary>
        public event EventHandler PauseEvt
        {
            // Handlers added to PauseEvt go onto PauseSetting itself, so both names raise the same
            // handlers.
            add { PauseSetting += value; }
            remove { PauseSetting -= value; }
        }

        /// <summary>The wall-clock time of the run (the window compares it with the simulated time).</summary>
        public Stopwatch StopWatchSimTime { get; } = new Stopwatch();
    }
}

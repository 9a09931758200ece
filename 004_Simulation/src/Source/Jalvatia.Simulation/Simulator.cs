using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Simulation.Engine;

namespace Jalvatia.Simulation.UI
{
    /// <summary>
    /// 시뮬레이션 한 번 실행 : 엔진을 시작하고, 종료 시간에 다다르면 SimEndEvt
    /// </summary>
    public class Simulator
    {
        private static Simulator _instance;

        public static Simulator Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Simulator();
                return _instance;
            }
        }

        /// <summary> 종료 시간까지 실행을 마침 (정지 버튼으로 멈춘 경우는 아님) </summary>
        public event EventHandler SimEndEvt;

        /// <summary> 실행이 시작되어 애니메이션 On/Off 를 바꿀 수 있음 </summary>
        public event EventHandler ChangetoggleSwitchEvt;

        public async Task Run(List<SimNode> nodes, DateTime startTime, DateTime endTime)
        {
            Task run = SimEngine.Instance.Start(nodes, startTime, endTime);
            ChangetoggleSwitchEvt?.Invoke(this, EventArgs.Empty);

            await run;
            if (SimEngine.Instance.TimeNow.TotalSeconds >= SimEngine.Instance.SimEndTime.TotalSeconds)
                SimEndEvt?.Invoke(this, EventArgs.Empty);
        }
    }
}

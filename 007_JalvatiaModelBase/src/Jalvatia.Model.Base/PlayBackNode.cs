/*
 * Update-driven node that holds playback counters, time and command byte buffers and a list of int
 * lists, and advances its time value by 100 on each update.
 */
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalvatia.Model.Base
{
    public class PlayBackNode : UpdateNode

    {

        //Stock이든 OHS이든 Command 및 상황별 이벤트에 따른 TRI 값들 저장
        public int OhsCount = 0;
        public int OHCVCount = 0;
        public int StockerCount = 0;
        public int SumPartCount = 0;
        public System.EventHandler eventHandler;

        private List<byte> _TimeByte = new List<byte>();
        private List<byte> _CommandByte = new List<byte>();
        private List<List<int>> _beforeData = new List<List<int>>();

        public List<byte> TimeByte { get => _TimeByte; set => _TimeByte = value; }
        public List<byte> CommandByte { get => _CommandByte; set => _CommandByte = value; }
        public List<List<int>> beforeData { get => _beforeData; set => _beforeData = value; }

        /// <summary>
        /// Starts at 100 and grows by 100 on each UpdatingFunc call, so after three calls it is
        /// 400.
        /// </summary>
        public uint time = 100;
        public int CommandTime = 5000;

        /// <summary>
        /// Both arguments go straight to UpdateNode; nothing else is set here.
        /// </summary>
        public PlayBackNode(double updateTime, bool isUse):base(updateTime, isUse)
        {

        }
        protected override void UpdatingFunc(Time simTime)
        {
            this.time = this.time + 100;
        }

    }

}

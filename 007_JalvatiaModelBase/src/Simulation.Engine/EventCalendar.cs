using System.Collections.Generic;

namespace Simulation.Engine
{
    /// <summary>
    /// 이벤트 달력: 10초 슬롯(DicEvt[(int)((float)time / 10)])마다 시간순(같은 시간은 등록순) 목록
    /// 빈 슬롯도 지우지 않음 (모델이 DicEvt[slot]을 직접 찾아 지움)
    /// </summary>
    public class EventCalendar
    {
        private Dictionary<int, List<Event>> _dicEvt = new Dictionary<int, List<Event>>();
        private uint _evtID;

        /// <summary>
        /// 이벤트가 있을 수 있는 슬롯 (DicEvt에서 직접 지운 슬롯은 NextEvent에서 정리)
        /// </summary>
        private SortedSet<int> _slots = new SortedSet<int>();

        public Dictionary<int, List<Event>> DicEvt => _dicEvt;

        private static int GetSlot(Time time)
        {
            return (int)((float)time / 10f);
        }

        /// <summary>
        /// 슬롯 번호가 int 범위를 넘는 시간 (NaN, 무한대 등): 어떤 종료 시간보다도 뒤이므로 실행하지 않음
        /// </summary>
        private static bool IsOutOfCalendar(Time time)
        {
            float slot = (float)time / 10f;
            return !(slot > int.MinValue && slot < int.MaxValue);
        }

        /// <summary>
        /// time(절대 시간)에 node.InternalFunction(time, port) 예약
        /// </summary>
        public void AddEvent(Time time, SimNode node, SimPort port)
        {
            AddEvent2(time, node, port);
        }

        /// <summary>
        /// AddEvent와 같고, RemoveEvent에 쓸 이벤트를 돌려줌
        /// </summary>
        public Event AddEvent2(Time time, SimNode node, SimPort port)
        {
            int slot = GetSlot(time);
            lock (_dicEvt)
            {
                Event evt = new Event(++_evtID, time, node, port);
                List<Event> lstEvt;
                if (!_dicEvt.TryGetValue(slot, out lstEvt))
                {
                    lstEvt = new List<Event>();
                    _dicEvt.Add(slot, lstEvt);
                }

                int idx = lstEvt.Count;
                while (idx > 0 && lstEvt[idx - 1].Time > time)
                    idx--;
                lstEvt.Insert(idx, evt);

                if (!IsOutOfCalendar(time))
                    _slots.Add(slot);

                return evt;
            }
        }

        public void RemoveEvent(Event evt)
        {
            if (evt == null)
                return;

            lock (_dicEvt)
            {
                List<Event> lstEvt;
                if (_dicEvt.TryGetValue(GetSlot(evt.Time), out lstEvt))
                    lstEvt.Remove(evt);
            }
        }

        internal void Clear()
        {
            lock (_dicEvt)
            {
                _dicEvt.Clear();
                _slots.Clear();
            }
        }

        /// <summary>
        /// 가장 이른 이벤트를 꺼냄; 없거나 endTime 이후면 null
        /// </summary>
        internal Event NextEvent(Time endTime)
        {
            lock (_dicEvt)
            {
                while (_slots.Count > 0)
                {
                    int slot = _slots.Min;
                    List<Event> lstEvt;
                    if (_dicEvt.TryGetValue(slot, out lstEvt) && lstEvt.Count > 0)
                    {
                        Event evt = lstEvt[0];
                        if (evt.Time > endTime)
                            return null;

                        lstEvt.RemoveAt(0);
                        return evt;
                    }

                    _slots.Remove(slot);
                }

                return null;
            }
        }
    }
}

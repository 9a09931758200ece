/*
 * A lazily created singleton that stores an inference type and hands out a fixed 5-second transfer
 * delay.
 */
using Simulation.Engine;

namespace Jalvatia.Model.Base
{
    public class InferenceManager
    {
        private static InferenceManager _instance;

        public static InferenceManager Instance
        {
            get
            {
                // The instance is created on the first read of Instance and reused afterwards.
                if (_instance == null)
                    _instance = new InferenceManager();
                return _instance;
            }
        }

        private InferenceType inferenceType;

        public void SetInferenceType(InferenceType type)
        {
            this.inferenceType = type;
        }

        /// <summary>
        /// 운반 시간 지연을 제공
        /// </summary>
        public Time GetTransferTime()
        {
            // Returns a new 5-second Time on every call.
            Time delay = new Time(5); // 기본 5초

            return delay;
        }
    }
}

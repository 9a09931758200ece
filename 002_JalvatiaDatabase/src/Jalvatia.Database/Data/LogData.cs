using System;

namespace Jalvatia.Database
{
    /// <summary>
    /// 모델 무결성 검사 (CheckInteGrity) 결과 한 줄
    /// </summary>
    public class LogData
    {
        public enum ERRORTYPE
        {
            Error,
            Deficit,
            Other
        }

        // LogData.ERRORTYPE 또는 호출하는 쪽의 ERRORTYPE
        public Enum ErrorType { get; set; }
        public uint ID { get; set; }
        public string Name { get; set; }
        public string LogDetail { get; set; }
        public string ParentNodeName { get; set; }
        public string Type { get; set; }
        public uint LayerName { get; set; }

        /// <summary>
        /// Leaves ErrorType null until it is set, for example by an object initializer using
        /// another ERRORTYPE enum.
        /// </summary>
        public LogData()
        {
        }

        public LogData(ERRORTYPE errorType)
        {
            ErrorType = errorType;
        }
    }
}

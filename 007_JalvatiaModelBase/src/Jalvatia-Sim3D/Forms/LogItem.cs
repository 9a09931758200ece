using System;

/// <summary>
/// One log row; SimTime holds the engine's simulated clock at the moment of recording.
/// </summary>
public class LogItem
{
    public DateTime SimTime { get; set; }   // 시뮬 시간으로 저장해도 됨.
    public string Level { get; set; }
    public string Message { get; set; }
}

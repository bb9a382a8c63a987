using UnityEngine;

/// <summary>
/// One forwarded log entry: its type and "condition\nstackTrace".
/// </summary>
public struct ConsoleLogData
{
    public LogType type;
    public string log;
}

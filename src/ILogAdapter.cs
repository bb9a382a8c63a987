/// <summary>
/// Starts and stops forwarding of log messages; LogUtils holds the installed one.
/// </summary>
public interface ILogAdapter
{
    void Init();
    void Clear();
}

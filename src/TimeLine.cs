/// <summary>
/// A timeline that module scripts pass to their callbacks.
/// </summary>
public class TimeLine
{
}

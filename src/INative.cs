/// <summary>
/// Calls a function of the native shell; NativeInterface forwards to the installed one.
/// </summary>
public interface INative
{
    string CallClientFunc(string funNmae, string methodName, params object[] args);
}

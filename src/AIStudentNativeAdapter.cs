/// <summary>
/// The native adapter that AIStudentManagerConstructor installs. No native shell runs on this
/// platform, so it builds and logs the call as DefaultNativeCallAdapter does.
/// </summary>
public class AIStudentNativeAdapter : DefaultNativeCallAdapter
{
}

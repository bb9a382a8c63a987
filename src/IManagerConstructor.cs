/// <summary>
/// Builds the managers of one module; ManagerCenter.Init finds it as "&lt;methodName&gt;ManagerConstructor".
/// </summary>
public interface IManagerConstructor
{
    void Init(string methodName, bool editorRun);
}

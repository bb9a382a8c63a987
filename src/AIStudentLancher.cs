using UnityEngine;

/// <summary>
/// The start that Unity calls: builds the AIStudent managers, loads the module and adds the
/// objects that serve it. An EditorRunScript beside it selects the editor path.
/// </summary>
public class AIStudentLancher : MonoBehaviour
{
    void Awake()
    {
        ManagerCenter.Singleton.Init("AIStudent", GetComponent<EditorRunScript>() != null);
        MethodManager.Singleton.Init();
        new GameObject("ClientMessageDisPatcher").AddComponent<ClientMessageDisPatcher>();
        new GameObject("ClientApp").AddComponent<ClientApp>();
    }
}

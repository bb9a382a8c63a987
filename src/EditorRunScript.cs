using UnityEngine;

/// <summary>
/// Editor code를 실행시키기 위해 필요한 스크립트
/// </summary>
public class EditorRunScript : MonoBehaviour
{
    
}

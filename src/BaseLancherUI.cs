using UnityEngine;

/// <summary>
/// Base of the launcher's panels.
/// </summary>
public class BaseLancherUI : MonoBehaviour
{
}

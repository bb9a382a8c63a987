using UnityEngine;

/// <summary>
/// A MonoBehaviour with one shared instance: the last one created, or a new GameObject holding one
/// when none is alive.
/// </summary>
public class SingletonMono<T> : MonoBehaviour where T : SingletonMono<T>
{
    static T s_Instance;
    public static T Singleton
    {
        get
        {
            if (s_Instance == null)
                new GameObject(typeof(T).Name).AddComponent<T>();
            return s_Instance;
        }
    }

    protected SingletonMono()
    {
        s_Instance = (T)this;
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}

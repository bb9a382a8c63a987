/*
 * Keeps one process-wide registry of IManager objects keyed by type name, created lazily through
 * its private constructor. Init creates a named IManagerConstructor once. Code such as
 * DownLoadManager.Singleton reads its manager back with Get<T>.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class ManagerCenter
{
    private static ManagerCenter s_Instance;
    private static object SyncRoot = new object();
    public static ManagerCenter Singleton
    {
        get
        {
            // Double-checked locking: the outer check skips the lock once the instance exists, and
            // the inner check stops two threads that both saw null from creating two instances.
            if (s_Instance == null)
            {
                lock (SyncRoot)
                {
                    if (s_Instance == null)
                    {
                        ConstructorInfo constructorInfo = typeof(ManagerCenter).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, EmptyTypes, null);
                        if (null == constructorInfo)
                            throw new InvalidOperationException("class must contain a private constructor");
                        s_Instance = (ManagerCenter)constructorInfo.Invoke(null);
                    }
                }
            }
            return s_Instance;
        }
    }

    #region ManagerConstructor
    private IManagerConstructor managerConstructor;
    public readonly static Type[] EmptyTypes = new Type[0];

    public void Init(string methodName, bool editorRun)
    {
        if (managerConstructor != null)
            return;

        // The type is looked up in the executing assembly by a name built from methodName and
        // ManagerConstructor, and it needs a private parameterless constructor. Once
        // managerConstructor is set, later Init calls return at once.
        ConstructorInfo constructorInfo = Assembly.GetExecutingAssembly().GetType(StringUtils.LinkText(methodName, "ManagerConstructor")).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, EmptyTypes, null);
        if (null == constructorInfo)
            throw new InvalidOperationException(StringUtils.LinkText("class ", methodName, "ManagerConstructor must contain a private constructor"));

        managerConstructor = (IManagerConstructor)constructorInfo.Invoke(null);

        if (managerConstructor == null)
            throw new InvalidOperationException(StringUtils.LinkText("class ", methodName, "ManagerConstructor instance is null"));

        managerConstructor.Init(methodName, editorRun);
    }
    #endregion

    #region Managers
    Dictionary<string, IManager> mManagers = new Dictionary<string, IManager>();
    public void Add(IManager manager)
    {
        if (manager == null)
            return;

        // Keys are the runtime type's simple name. A second manager with the same type name
        // replaces the first, and Get<T> finds it only when T has that exact name, not when T is a
        // base type.
        mManagers[manager.GetType().Name] = manager;
    }

    public T Get<T>() where T : class, IManager
    {
        var key = typeof(T).Name;

        if (mManagers.TryGetValue(key, out var value))
            return value as T;

        return null;
    }

    public void Remove<T>() where T : class, IManager
    {
        var key = typeof(T).Name;
        // Removing a type that was never added does nothing.
        if (mManagers.ContainsKey(key))
        {
            mManagers.Remove(key);
        }
    }

    #endregion

    private ManagerCenter() { }
}

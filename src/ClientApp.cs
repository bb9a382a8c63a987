/*
 * Bridges a Unity component to a script class running in the ILRuntime domain that MethodManager
 * holds. Awake creates the script object, gives it this GameObject and component, and then
 * forwards each Unity lifecycle call to it. Update also ticks TimerManager once per frame.
 * ExecuteHotFixFunction is a separate path that calls script methods by name through the same
 * domain.
 */
using System;
using ILRuntime.CLR.Method;
using UnityEngine;
using ILRuntime.CLR.TypeSystem;

public class ClientApp : SingletonMono<ClientApp>
{
    [HideInInspector]
    public static bool testFalg;

    HotFixAbsClass hotFixClass;
    void Awake()
    {
        MethodManager tmpServer = MethodManager.Singleton;
        if(tmpServer != null && tmpServer.AppDomain != null)
        {
            string name = "SharedLibary.ClientApp";
            // If this returns null, every lifecycle forward below is skipped and the component
            // does nothing.
            hotFixClass = tmpServer.AppDomain.Instantiate<HotFixAbsClass>(name);

            if(hotFixClass != null)
            {
                HotFixedObject.HotFixedData data = new HotFixedObject.HotFixedData();
                data.o = this.gameObject;
                data.compoent = this;

                HotFixedObject obj = new HotFixedObject();
                obj.hotFixedClassName = name;
                obj.datas = new HotFixedObject.HotFixedData[]
                {
                    data
                };

                // Instantiate runs before Awake, so the script side already holds the GameObject
                // and component when its own Awake runs.
                hotFixClass.Instantiate(obj);
                hotFixClass.Awake();
            }
        }
        else
        {
            LogUtils.LogError("Client App Init Error! method is null!");
        }
    }

    protected override void Start()
    {
        if(hotFixClass != null)
        {
            hotFixClass.Start();
        }
    }

    void Update()
    {
        if (hotFixClass != null)
            hotFixClass.Update();
        if(TimerManager.Singleton != null)
        {
            // TimerManager advances here once per frame, after the script's Update, and it keeps
            // ticking even when no script object was created.
            TimerManager.Singleton.Update();
        }
            
    }

    void LateUpdate()
    {
        if (hotFixClass != null)
            hotFixClass.LateUpdate();
    }

    protected override void OnDestroy()
    {
        if (hotFixClass != null)
            hotFixClass.OnDestory();
    }
    private object _hotFixObj;
    private IType _type;
    public void ExecuteHotFixFunction(string namespaceAndClass, string functionName, object[] objList)
    {
        if (_hotFixObj == null)
        {
            // The script object and its loaded type are created on the first call and stored in
            // these fields for later calls.
            _hotFixObj = MethodManager.Singleton.AppDomain.Instantiate(namespaceAndClass);
            _type = MethodManager.Singleton.AppDomain.LoadedTypes[namespaceAndClass];
        }   
        if (objList != null)
        {
            // The method is found by the type's name and invoked on the stored object; a null
            // objList calls it with no arguments.
            MethodManager.Singleton.AppDomain.Invoke(_type.ToString(), functionName, _hotFixObj, objList);
        }
        else
        {
            MethodManager.Singleton.AppDomain.Invoke(_type.ToString(), functionName, _hotFixObj);
        }
    }
}

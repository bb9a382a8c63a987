/*
 * Owns the ILRuntime AppDomain that runs the hotfix assembly and drives its start-up and teardown.
 * Init builds the AppDomain, loads the decrypted assembly, registers redirections, generated
 * bindings, delegates and cross-binding adaptors, and then initialises the NetWorkManager; a
 * repeated Init returns early. Clear stops the debug service, resets the proxy and drops the
 * AppDomain. OnExitMethod also cancels tweens and destroys the dispatcher and app objects.
 * Coroutines run on ClientApp's MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;

public class MethodManager : IManager
{
    private bool bInit = false;
    IMethodAdapter mMethodAdapter;
    NetWorkManager mNetWorkManager = new NetWorkManager();
    string methodName = string.Empty;
    public ILRuntime.Runtime.Enviorment.AppDomain AppDomain
    {
        get;
        private set;
    }

    /// <summary>
    /// A null adapter falls back to DefaultMethodAdapter. methodName chooses both the hotfix file
    /// name and the folders it is looked up in.
    /// </summary>
    public MethodManager(IMethodAdapter adapter, string methodName)
    {
        if (adapter == null)
            mMethodAdapter = new DefaultMethodAdapter();
        else
            mMethodAdapter = adapter;
        this.methodName = methodName;
    }
    public static MethodManager Singleton
    {
        get
        {
            return ManagerCenter.Singleton.Get<MethodManager>();
        }
    }
    public MethodManager Init()
    {
        if (bInit)
            return this;
        AppDomain = new ILRuntime.Runtime.Enviorment.AppDomain();
        LoadHotFixAssembly();
        mNetWorkManager.Init(AppDomain, methodName);
        bInit = true;
        return this;
    }

    public string GetMethodName()
    {
        return methodName;
    }

    /// <summary>
    /// Returns null before Init or after Clear has dropped the AppDomain, even though the
    /// NetWorkManager instance itself still exists.
    /// </summary>
    public NetWorkManager GetNetWrokManager()
    {
        if (AppDomain == null)
            return null;
        return mNetWorkManager;
    }

    public Coroutine DoCoroutine(IEnumerator coroutine)
    {
        return ClientApp.Singleton.StartCoroutine(coroutine);
    }

    public Coroutine DoCoroutine(string coroutine)
    {
        return ClientApp.Singleton.StartCoroutine(coroutine);
    }

    public void StopCoroutine(IEnumerator coroutine)
    {
        ClientApp.Singleton.StopCoroutine(coroutine);
    }

    public void StopCoroutine(Coroutine coroutine)
    {
        ClientApp.Singleton.StopCoroutine(coroutine);
    }

    public void StopCoroutine(string coroutine)
    {
        ClientApp.Singleton.StopCoroutine(coroutine);
    }

    public void Clear()
    {
        // The debug service is stopped while the AppDomain is still referenced, before
        // ClearAppDomain drops it.
        if (AppDomain != null)
            AppDomain.DebugService.StopDebugService();
        mNetWorkManager.Clear();
        methodName = string.Empty;
        ClearAppDomain();
        GC.Collect();
    }

    public void ClearAppDomain()
    {
        AppDomain = null;
    }
    public void OnExitMethod()
    {
        Clear();
        // Coroutines started through DoCoroutine live on ClientApp and stop when its object is
        // destroyed.
        LeanTween.cancelAll();
        GameObject.Destroy(ClientMessageDisPatcher.Singleton.gameObject);
        GameObject.Destroy(ClientApp.Singleton.gameObject);
    }

    void LoadHotFixAssembly()
    {
        // The assembly is read from the methodName ".bytes" file found by GetResPath and
        // AES-decrypted into memory before it is loaded.
        MemoryStream fs = ILRuntime.Runtime.Enviorment.AppDomain.AesDecrypt(GetResPath(StringUtils.LinkText(methodName, ".bytes")), "YOUR_32_CHAR_AES_KEY_PLACEHOLDER", "IV_PLACEHOLDER16");
        AppDomain.LoadAssembly(fs);
        InitializeILRuntime();
        OnHotFixLoaded();
    }

    public static string ResourcePath
    {
        get
        {
            return PathUtils.CombinePath(PathUtils.ArchivePath, Singleton.GetMethodName(), GameConfig.Singleton.LocalVersion);
        }
    }

    /// <summary>
    /// Prefers a downloaded copy under ArchivePath, the method name and LocalVersion, and falls
    /// back to the StreamingAssets copy under the method name and platform folder.
    /// </summary>
    public static string GetResPath(string name)
    {
        string localPath = PathUtils.CombinePath(ResourcePath, name);
        if (File.Exists(localPath))
            return localPath;
        return PathUtils.CombinePath(PathUtils.StreamingAssetsWWWPath, Singleton.GetMethodName(), Tools.GetPlatformDefines(), name);
    }

    /// <summary>
    /// 初始化ILRuntime的CLR绑定和注册
    /// </summary>
    unsafe void InitializeILRuntime()
    {
        CLRRedirection();
        // The generated bindings are found by type name through reflection and initialised with
        // this AppDomain; if that type is absent, GetType returns null and CreateInstance throws.
        Type clrBindingType = Assembly.GetExecutingAssembly().GetType("ILRuntime.Runtime.Generated.CLRBindings");
        object obj = Activator.CreateInstance(clrBindingType);
        clrBindingType.GetMethod("Initialize").Invoke(obj, new object[] { AppDomain });
        mMethodAdapter.DelegaterRegister(AppDomain);
        CrossBindingAdaptorRegister();
    }

    private void CrossBindingAdaptorRegister()
    {
        // Built-in adaptors cover the abstract hotfix base class, coroutines and the comparer
        // interfaces over ILTypeInstance; the adapter's own adaptors follow.
        AppDomain.RegisterCrossBindingAdaptor(new HotFixAbsClassAdapter());
        AppDomain.RegisterCrossBindingAdaptor(new CoroutineAdapter());
        AppDomain.RegisterCrossBindingAdaptor(new EqualityComparerAdapter<ILTypeInstance>());
        AppDomain.RegisterCrossBindingAdaptor(new IComparerAdapter<ILTypeInstance>());
        AppDomain.RegisterCrossBindingAdaptor(new IComparableAdapter<ILTypeInstance>());
        mMethodAdapter.CrossBindingAdaptorRegister(AppDomain);
    }

    private void CLRRedirection()
    {
        LitJson.JsonMapper.RegisterILRuntimeCLRRedirection(AppDomain);
        LogUtils.LogCLRRedirection(AppDomain);
    }

    private void OnHotFixLoaded()
    {
        ////这个是ILRuntime的调试代码，需要在IDE中进行调试才需要使用，发行版本可以注释掉
        if (Debug.isDebugBuild)
            AppDomain.DebugService.StartDebugService(56000);
        LogUtils.Log("Appdomain Loaded!");
    }
    public void UnInit()
    {

    }

}

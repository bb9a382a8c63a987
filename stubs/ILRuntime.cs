// Replacement for ILRuntime (not served): instead of interpreting the hot-update module, AppDomain loads it
// with the CLR's own loader and runs its code on the CLR, keeping ILRuntime's contract for the host:
// LoadedTypes, Instantiate (through a registered cross-binding adaptor), Invoke, IType/IMethod lookups,
// DelegateManager, CLR redirections and field accessors (stored: with no interpreter they are never
// executed), DebugService (start/stop recorded), and the stack helpers that generated bindings use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;

namespace ILRuntime.Runtime.Enviorment
{
    public unsafe delegate StackObject* CLRRedirectionDelegate(ILIntepreter intp, StackObject* esp, IList<object> mStack, CLRMethod method, bool isNewObj);
    public delegate object CLRFieldGetterDelegate(ref object target);
    public delegate void CLRFieldSetterDelegate(ref object target, object value);

    public class AppDomain
    {
        readonly Dictionary<Type, CrossBindingAdaptor> crossBindingAdaptors = new Dictionary<Type, CrossBindingAdaptor>();

        public Dictionary<string, IType> LoadedTypes { get; } = new Dictionary<string, IType>();
        public Dictionary<MethodBase, CLRRedirectionDelegate> RedirectMap { get; } = new Dictionary<MethodBase, CLRRedirectionDelegate>();
        public Dictionary<FieldInfo, CLRFieldGetterDelegate> FieldGetterMap { get; } = new Dictionary<FieldInfo, CLRFieldGetterDelegate>();
        public Dictionary<FieldInfo, CLRFieldSetterDelegate> FieldSetterMap { get; } = new Dictionary<FieldInfo, CLRFieldSetterDelegate>();
        public DelegateManager DelegateManager { get; } = new DelegateManager();
        public DebugService DebugService { get; } = new DebugService();
        public IType ObjectType { get; } = new CLRType(typeof(object));

        /// <summary>The module file format: AES-CBC with PKCS7 padding, key and IV given as UTF-8 text.</summary>
        public static MemoryStream AesDecrypt(string path, string key, string iv)
        {
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            return new MemoryStream(aes.DecryptCbc(File.ReadAllBytes(path), Encoding.UTF8.GetBytes(iv), PaddingMode.PKCS7));
        }

        public void LoadAssembly(Stream stream)
        {
            using var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            foreach (var type in Assembly.Load(bytes.ToArray()).GetTypes())
                LoadedTypes[type.FullName] = new ILType(type);
        }

        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor)
        {
            crossBindingAdaptors[adaptor.BaseCLRType] = adaptor;
            foreach (var type in adaptor.BaseCLRTypes ?? Type.EmptyTypes)
                crossBindingAdaptors[type] = adaptor;
        }

        public void RegisterCLRMethodRedirection(MethodBase method, CLRRedirectionDelegate func)
        {
            if (method != null) RedirectMap[method] = func;
        }
        public void RegisterCLRFieldGetter(FieldInfo field, CLRFieldGetterDelegate getter) => FieldGetterMap[field] = getter;
        public void RegisterCLRFieldSetter(FieldInfo field, CLRFieldSetterDelegate setter) => FieldSetterMap[field] = setter;

        /// <summary>Creates a script object; null when the type is not in the module.</summary>
        public ILTypeInstance Instantiate(string type, object[] args = null)
        {
            if (!LoadedTypes.TryGetValue(type, out var t)) return null;
            return new ILTypeInstance((ILType)t, Activator.CreateInstance(t.TypeForCLR, args));
        }

        /// <summary>For a base type with a registered adaptor, returns the adaptor wrapping the script object.</summary>
        public T Instantiate<T>(string type, object[] args = null)
        {
            var instance = Instantiate(type, args);
            if (instance == null) return default;
            if (crossBindingAdaptors.TryGetValue(typeof(T), out var adaptor))
                return (T)adaptor.CreateCLRInstance(this, instance);
            return (T)instance.Target;
        }

        public object Invoke(string type, string method, object instance, params object[] p) =>
            Invoke(LoadedTypes[type].GetMethod(method, p?.Length ?? 0), instance, p);

        public object Invoke(IMethod m, object instance, params object[] p) =>
            ((MethodWrapper)m).Method.Invoke(Unwrap(instance), BindingFlags.DoNotWrapExceptions, null, p?.Select(Unwrap).ToArray(), null);

        static object Unwrap(object o) => o is ILTypeInstance i ? i.Target : o is CrossBindingAdaptorType a ? a.ILInstance.Target : o;
    }

    public abstract class CrossBindingAdaptor
    {
        public abstract Type BaseCLRType { get; }
        public virtual Type[] BaseCLRTypes => null;
        public abstract Type AdaptorType { get; }
        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }

    public interface CrossBindingAdaptorType
    {
        ILTypeInstance ILInstance { get; }
    }

    /// <summary>Stores the delegate shapes and the convertors to library delegate types.</summary>
    public class DelegateManager
    {
        public HashSet<Type> Shapes { get; } = new HashSet<Type>();
        public Dictionary<Type, Func<Delegate, Delegate>> Convertors { get; } = new Dictionary<Type, Func<Delegate, Delegate>>();

        public void RegisterMethodDelegate<T1>() => Shapes.Add(typeof(Action<T1>));
        public void RegisterMethodDelegate<T1, T2>() => Shapes.Add(typeof(Action<T1, T2>));
        public void RegisterMethodDelegate<T1, T2, T3>() => Shapes.Add(typeof(Action<T1, T2, T3>));
        public void RegisterFunctionDelegate<TResult>() => Shapes.Add(typeof(Func<TResult>));
        public void RegisterFunctionDelegate<T1, TResult>() => Shapes.Add(typeof(Func<T1, TResult>));
        public void RegisterFunctionDelegate<T1, T2, TResult>() => Shapes.Add(typeof(Func<T1, T2, TResult>));
        public void RegisterDelegateConvertor<T>(Func<Delegate, Delegate> action) => Convertors[typeof(T)] = action;
    }

    public class DebugService
    {
        public bool IsStarted { get; private set; }
        /// <summary>
        /// The port is ignored and nothing listens, whereas ILRuntime starts its debugger server on
        /// it.
        /// </summary>
        public void StartDebugService(int port) => IsStarted = true;
        public void StopDebugService() => IsStarted = false;
    }
}

namespace ILRuntime.CLR.Method
{
    public interface IMethod
    {
        string Name { get; }
        int ParameterCount { get; }
    }

    public abstract class MethodWrapper : IMethod
    {
        internal MethodInfo Method;
        public string Name => Method.Name;
        public int ParameterCount => Method.GetParameters().Length;
    }
    /// <summary>A method declared by the module's own code.</summary>
    public class ILMethod : MethodWrapper { }
    /// <summary>A method of a CLR type outside the module.</summary>
    public class CLRMethod : MethodWrapper { }
}

namespace ILRuntime.CLR.TypeSystem
{
    public interface IType
    {
        string FullName { get; }
        Type TypeForCLR { get; }
        IMethod GetMethod(string name, int paramCount);
        IMethod GetVirtualMethod(IMethod method);
    }

    public class CLRType : IType
    {
        protected const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        public CLRType(Type type) { TypeForCLR = type; }
        public string FullName => TypeForCLR.FullName;
        public Type TypeForCLR { get; }
        public override string ToString() => FullName;

        public virtual IMethod GetMethod(string name, int paramCount)
        {
            var m = TypeForCLR.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount);
            return m == null ? null : new CLRMethod { Method = m };
        }
        public virtual IMethod GetVirtualMethod(IMethod method) => method;
    }

    /// <summary>A type of a loaded module: its lookups see only the methods that the module declares.</summary>
    public class ILType : CLRType
    {
        public ILType(Type type) : base(type) { }

        // Methods declared by the module's own types, from this type up to its first base outside the module.
        public override IMethod GetMethod(string name, int paramCount)
        {
            for (Type t = TypeForCLR; t != null && t.Assembly == TypeForCLR.Assembly; t = t.BaseType)
                foreach (var m in t.GetMethods(All | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount)
                        return new ILMethod { Method = m };
            return null;
        }

        public override IMethod GetVirtualMethod(IMethod method) => GetMethod(method.Name, method.ParameterCount) ?? method;
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    using ILRuntime.Runtime.Enviorment;

    /// <summary>A script object: here the module's CLR object and its type.</summary>
    public class ILTypeInstance
    {
        internal readonly object Target;
        public ILTypeInstance(ILType type, object target) { Type = type; Target = target; }
        public ILType Type { get; }
        public override string ToString() => Target.ToString();
    }

    public unsafe class ILIntepreter
    {
        public ILIntepreter(AppDomain domain) { AppDomain = domain; }
        public AppDomain AppDomain { get; }
        public static StackObject* Minus(StackObject* a, int b) => a - b;
        public void Free(StackObject* esp) { esp->ObjectType = ObjectTypes.Null; }

        public static StackObject* PushObject(StackObject* esp, IList<object> mStack, object obj, bool isBox = false)
        {
            if (obj == null)
                esp->ObjectType = ObjectTypes.Null;
            else
            {
                esp->ObjectType = ObjectTypes.Object;
                esp->Value = mStack.Count;
                mStack.Add(obj);
            }
            return esp + 1;
        }
    }
}

namespace ILRuntime.Runtime.Stack
{
    public enum ObjectTypes { Null, Integer, Long, Float, Double, Object }

    public unsafe struct StackObject
    {
        public ObjectTypes ObjectType;
        public int Value;

        /// <summary>
        /// Long, Float and Double slots give null here, where ILRuntime reads their values.
        /// </summary>
        public static object ToObject(StackObject* esp, Enviorment.AppDomain appdomain, IList<object> mStack) =>
            esp->ObjectType switch
            {
                ObjectTypes.Integer => esp->Value,
                ObjectTypes.Object => mStack[esp->Value],
                _ => null,
            };
    }
}

namespace ILRuntime.CLR.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Returns obj unchanged, whereas ILRuntime converts interpreter values such as ints to
        /// bool or enum types.
        /// </summary>
        public static object CheckCLRTypes(this Type type, object obj) => obj;
    }
}

namespace ILRuntime.Reflection
{
    /// <summary>ILRuntime's reflection wrappers are not needed when scripts run on the CLR.</summary>
    public static class ILRuntimeReflection { }
}

/*
 * Connects interpreted iterator objects to the CLR enumerator interfaces so the host can drive
 * them like native coroutines. The script domain calls CreateCLRInstance to wrap a script instance
 * in an Adaptor. Each Adaptor member looks up its script method on first use, caches the result, a
 * miss included, and invokes it through the app domain on every call after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;

/// <summary>
/// Lets script iterators run as Unity coroutines: MoveNext, Current, Reset and Dispose forward to the
/// script methods of the same name.
/// </summary>
public class CoroutineAdapter : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get
        {
            return typeof(IEnumerator<object>);
        }
    }

    public override Type[] BaseCLRTypes
    {
        get
        {
            // Extra interfaces this adaptor stands in for beside BaseCLRType, matching those that
            // Adaptor implements.
            return new Type[] { typeof(IEnumerator), typeof(IDisposable) };
        }
    }

    public override Type AdaptorType
    {
        get
        {
            return typeof(Adaptor);
        }
    }

    public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILTypeInstance instance)
    {
        return new Adaptor(appdomain, instance);
    }

    public class Adaptor : IEnumerator<object>, IEnumerator, IDisposable, CrossBindingAdaptorType
    {
        ILTypeInstance instance;
        ILRuntime.Runtime.Enviorment.AppDomain appdomain;

        public Adaptor()
        {

        }

        public Adaptor(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILTypeInstance instance)
        {
            this.appdomain = appdomain;
            this.instance = instance;
        }

        /// <summary>
        /// Gives the interpreter back the wrapped script object.
        /// </summary>
        public ILTypeInstance ILInstance { get { return instance; } }

        /// <summary>
        /// Compiler-made iterators implement these explicitly, so the interface-qualified name is
        /// tried when the plain one is missing.
        /// </summary>
        IMethod Find(string name, string explicitName)
        {
            // The 0 is the parameter count, so only parameterless methods match.
            IMethod method = instance.Type.GetMethod(name, 0);
            if (method == null)
                method = instance.Type.GetMethod(explicitName, 0);
            return method;
        }

        IMethod mCurrentMethod;
        bool mCurrentMethodGot;
        public object Current
        {
            get
            {
                // The Got flag caches a failed lookup as well, so a missing getter is searched for
                // only once per adaptor.
                if (!mCurrentMethodGot)
                {
                    mCurrentMethod = Find("get_Current", "System.Collections.Generic.IEnumerator<System.Object>.get_Current");
                    mCurrentMethodGot = true;
                }
                if (mCurrentMethod != null)
                    return appdomain.Invoke(mCurrentMethod, instance, null);
                else
                    return null;
            }
        }

        IMethod mMoveNextMethod;
        bool mMoveNextMethodGot;
        public bool MoveNext()
        {
            if (!mMoveNextMethodGot)
            {
                mMoveNextMethod = Find("MoveNext", "System.Collections.IEnumerator.MoveNext");
                mMoveNextMethodGot = true;
            }
            if (mMoveNextMethod != null)
                return (bool)appdomain.Invoke(mMoveNextMethod, instance, null);
            else
                return false;
        }

        IMethod mResetMethod;
        bool mResetMethodGot;
        public void Reset()
        {
            if (!mResetMethodGot)
            {
                mResetMethod = Find("Reset", "System.Collections.IEnumerator.Reset");
                mResetMethodGot = true;
            }
            // Reset and Dispose are optional: when the script lacks them the call does nothing.
            if (mResetMethod != null)
                appdomain.Invoke(mResetMethod, instance, null);
        }

        IMethod mDisposeMethod;
        bool mDisposeMethodGot;
        public void Dispose()
        {
            if (!mDisposeMethodGot)
            {
                mDisposeMethod = Find("Dispose", "System.IDisposable.Dispose");
                mDisposeMethodGot = true;
            }
            if (mDisposeMethod != null)
                appdomain.Invoke(mDisposeMethod, instance, null);
        }
    }
}

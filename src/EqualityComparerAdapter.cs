/*
 * Lets a script class loaded in ILRuntime act as a CLR IEqualityComparer<T>. BaseCLRType and
 * AdaptorType tell the domain which interface this adaptor stands for. Adaptor wraps the script
 * instance, and each interface call finds the script method with the same name and parameter count
 * once, then invokes it through the AppDomain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using ILRuntime.Reflection;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Utils;
using System.Collections;

public class EqualityComparerAdapter<T> : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get
        {
            return typeof(System.Collections.Generic.IEqualityComparer<T>);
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
        // Wraps the script instance so CLR code can hold it as IEqualityComparer<T>.
        return new Adaptor(appdomain, instance);
    }

    public class Adaptor : System.Collections.Generic.IEqualityComparer<T>, CrossBindingAdaptorType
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

        public ILTypeInstance ILInstance { get { return instance; } }

        IMethod mEqual;
        bool mEqualGot;
        object[] param0 = new object[2];
        public bool Equals(T x, T y)
        {
            if (!mEqualGot)
            {
                // The Got flag caches a failed lookup too. A script type without a two-parameter
                // Equals is searched once, and after that every pair compares as unequal.
                mEqual = instance.Type.GetMethod("Equals", 2);
                mEqualGot = true;
            }
            if (mEqual != null)
            {
                param0[0] = x;
                param0[1] = y;
                return (bool)appdomain.Invoke(mEqual, instance, param0[0], param0[1]);
            }
            else
                return false;
        }
        IMethod mHashCode;
        bool mHashCodeGot;
        public int GetHashCode(T obj)
        {
            if (!mHashCodeGot)
            {
                // This matches by name and one parameter. If no such method exists, every object
                // hashes to 0, so all keys land in the same hash bucket.
                mHashCode = instance.Type.GetMethod("GetHashCode", 1);
                mHashCodeGot = true;
            }
            if (mHashCode != null)
            {
                param0[0] = obj;
                return (int)appdomain.Invoke(mHashCode, instance, param0[0]);
            }
            else
                return 0;
        }

    }
}

/*
 * Lets a script class in ILRuntime serve as a CLR IComparer<T>, so CLR sorting or ordering code
 * can call a comparer written in script. Adaptor finds the script's two-parameter Compare once and
 * invokes it through the AppDomain.
 */
using System;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;

public class IComparerAdapter<T> : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get
        {
            return typeof(System.Collections.Generic.IComparer<T>);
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

    public class Adaptor : System.Collections.Generic.IComparer<T>, CrossBindingAdaptorType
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

        IMethod mCompare;
        bool mCompareGot;
        object[] param0 = new object[2];
        public int Compare(T x, T y)
        {
            if (!mCompareGot)
            {
                // The lookup result is kept whether or not a method was found. A script type
                // without Compare(x, y) makes every pair compare as equal, returning 0.
                mCompare = instance.Type.GetMethod("Compare", 2);
                mCompareGot = true;
            }
            if (mCompare != null)
            {
                param0[0] = x;
                param0[1] = y;
                return (int)appdomain.Invoke(mCompare, instance, param0[0], param0[1]);
            }
            else
                return 0;
        }
    }
}

/*
 * Lets a script class in ILRuntime be passed to CLR code as IComparable<T>. Adaptor forwards
 * CompareTo to the script's one-parameter CompareTo. It also exposes Equals(x, y) and
 * GetHashCode(obj). Each is found by name and parameter count once and invoked through the
 * AppDomain.
 */
using System;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;

public class IComparableAdapter<T> : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get
        {
            return typeof(System.IComparable<T>);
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

    public class Adaptor : System.IComparable<T>, CrossBindingAdaptorType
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

        IMethod mCompareTo;
        bool mCompareToGot;
        object[] param0 = new object[2];
        public int CompareTo(T x)
        {
            if (!mCompareToGot)
            {
                // The flag caches a missing method too. Without a script CompareTo, every
                // comparison returns 0, so all values sort as equal.
                mCompareTo = instance.Type.GetMethod("CompareTo", 1);
                mCompareToGot = true;
            }
            if (mCompareTo != null)
            {
                param0[0] = x;
                return (int)appdomain.Invoke(mCompareTo, instance, param0[0]);
            }
            else
                return 0;
        }

        IMethod mEqual;
        bool mEqualGot;
        /// <summary>
        /// Equals(T, T) and GetHashCode(T) are not part of IComparable&lt;T&gt;, so they are
        /// reachable only through the Adaptor type itself. They return false and 0 when the script
        /// lacks them.
        /// </summary>
        public bool Equals(T x, T y)
        {
            if (!mEqualGot)
            {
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

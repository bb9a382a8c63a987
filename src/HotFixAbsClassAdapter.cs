/*
 * Lets ILRuntime script classes derive from HotFixAbsClass. Adaptor overrides each virtual
 * lifecycle method and forwards it to the script method with the same name and no parameters,
 * falling back to the base implementation. ClientApp holds the result as a HotFixAbsClass and
 * calls Instantiate, Awake, Start, Update, LateUpdate and OnDestory on it; FixedUpdate is
 * forwarded the same way. Each lookup is kept in a field once it succeeds.
 */
using System;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;

public class HotFixAbsClassAdapter : CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get
        {
            return typeof(HotFixAbsClass);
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

    public class Adaptor : HotFixAbsClass, CrossBindingAdaptorType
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

        IMethod mAwakeVirtual;
        bool isAwakeVirtualInvoking;
        public override void Awake()
        {
            // Null means "not looked up yet". When the script has no Awake, the lookup repeats on
            // every call and base.Awake runs instead.
            if (mAwakeVirtual == null)
                mAwakeVirtual = instance.Type.GetMethod("Awake", 0);
            // The flag sends a re-entrant call to base.Awake. When the script's Awake calls
            // base.Awake(), the call comes back here, and without the flag it would invoke the
            // script method again endlessly.
            if (mAwakeVirtual != null && !isAwakeVirtualInvoking)
            {
                isAwakeVirtualInvoking = true;
                appdomain.Invoke(mAwakeVirtual, instance, null);
                isAwakeVirtualInvoking = false;
            }
            else
                base.Awake();
        }

        IMethod mInstantiateAbs;
        public override void Instantiate(HotFixedObject obj)
        {
            // Instantiate has no base fallback. If the script type has no one-parameter
            // Instantiate, the call does nothing.
            if (mInstantiateAbs == null)
                mInstantiateAbs = instance.Type.GetMethod("Instantiate", 1);
            if (mInstantiateAbs != null)
                appdomain.Invoke(mInstantiateAbs, instance, obj);
        }

        IMethod mStartVirtual;
        bool isStartVirtualInvoking;
        /// <summary>
        /// Start, Update, OnDestory, LateUpdate and FixedUpdate follow the Awake pattern: a cached
        /// lookup, a re-entry flag and a base fallback.
        /// </summary>
        public override void Start()
        {
            if (mStartVirtual == null)
                mStartVirtual = instance.Type.GetMethod("Start", 0);
            if (mStartVirtual != null && !isStartVirtualInvoking)
            {
                isStartVirtualInvoking = true;
                appdomain.Invoke(mStartVirtual, instance, null);
                isStartVirtualInvoking = false;
            }
            else
                base.Start();
        }

        IMethod mUpdateVirtual;
        bool isUpdateVirtualInvoking;
        public override void Update()
        {
            if (mUpdateVirtual == null)
                mUpdateVirtual = instance.Type.GetMethod("Update", 0);
            if (mUpdateVirtual != null && !isUpdateVirtualInvoking)
            {
                isUpdateVirtualInvoking = true;
                appdomain.Invoke(mUpdateVirtual, instance, null);
                isUpdateVirtualInvoking = false;
            }
            else
                base.Update();
        }

        IMethod mOnDestoryVirtual;
        bool isOnDestoryVirtualInvoking;
        public override void OnDestory()
        {
            if (mOnDestoryVirtual == null)
                mOnDestoryVirtual = instance.Type.GetMethod("OnDestory", 0);
            if (mOnDestoryVirtual != null && !isOnDestoryVirtualInvoking)
            {
                isOnDestoryVirtualInvoking = true;
                appdomain.Invoke(mOnDestoryVirtual, instance, null);
                isOnDestoryVirtualInvoking = false;
            }
            else
                base.OnDestory();
        }

        IMethod mLateUpdateVirtual;
        bool isLateUpdateVirtualInvoking;
        public override void LateUpdate()
        {
            if (mLateUpdateVirtual == null)
                mLateUpdateVirtual = instance.Type.GetMethod("LateUpdate", 0);
            if (mLateUpdateVirtual != null && !isLateUpdateVirtualInvoking)
            {
                isLateUpdateVirtualInvoking = true;
                appdomain.Invoke(mLateUpdateVirtual, instance, null);
                isLateUpdateVirtualInvoking = false;
            }
            else
                base.LateUpdate();
        }

        IMethod mFixedUpdateVirtual;
        bool isFixedUpdateVirtualInvoking;
        public override void FixedUpdate()
        {
            if (mFixedUpdateVirtual == null)
                mFixedUpdateVirtual = instance.Type.GetMethod("FixedUpdate", 0);
            if (mFixedUpdateVirtual != null && !isFixedUpdateVirtualInvoking)
            {
                isFixedUpdateVirtualInvoking = true;
                appdomain.Invoke(mFixedUpdateVirtual, instance, null);
                isFixedUpdateVirtualInvoking = false;
            }
            else
                base.FixedUpdate();
        }

        /// <summary>
        /// The object's ToString is resolved against the script type. When there is no override, or
        /// the override is a script ILMethod, instance.ToString() is returned; any other resolved
        /// method yields the type's full name.
        /// </summary>
        public override string ToString()
        {
            IMethod toStringMethod = appdomain.ObjectType.GetMethod("ToString", 0);
            toStringMethod = instance.Type.GetVirtualMethod(toStringMethod);
            if (toStringMethod == null || toStringMethod is ILMethod)
            {
                return instance.ToString();
            }
            else
                return instance.Type.FullName;
        }
    }
}

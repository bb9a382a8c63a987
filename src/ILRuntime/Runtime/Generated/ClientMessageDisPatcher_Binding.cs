/*
 * Connects the interpreter to the compiled ClientMessageDisPatcher type so interpreted code can
 * use it directly instead of going through reflection each time. Register must run on the
 * AppDomain first: it finds the ClientCallBackAction getter and the static Singleton field, then
 * links each one to a handler below.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using ILRuntime.Reflection;
using ILRuntime.CLR.Utils;

namespace ILRuntime.Runtime.Generated
{
    unsafe class ClientMessageDisPatcher_Binding
    {
        public static void Register(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
            BindingFlags flag = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            MethodBase method;
            FieldInfo field;
            Type[] args;
            Type type = typeof(global::ClientMessageDisPatcher);

            args = new Type[]{};
            // The empty args array matches only the overload of this getter that takes no
            // parameters.
            method = type.GetMethod("get_ClientCallBackAction", flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, get_ClientCallBackAction_0);

            field = type.GetField("Singleton", flag);
            app.RegisterCLRFieldGetter(field, get_Singleton_0);
            app.RegisterCLRFieldSetter(field, set_Singleton_0);
        }


        static StackObject* get_ClientCallBackAction_0(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            StackObject* ptr_of_this_method;
            // The result goes into the slot that held the instance, so the call pops one value and
            // pushes one back.
            StackObject* __ret = ILIntepreter.Minus(__esp, 1);


            ptr_of_this_method = ILIntepreter.Minus(__esp, 1);
            global::ClientMessageDisPatcher instance_of_this_method = (global::ClientMessageDisPatcher)typeof(global::ClientMessageDisPatcher).CheckCLRTypes(StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            // The slot is freed before the result is pushed into that same slot.
            __intp.Free(ptr_of_this_method);

            var result_of_this_method = instance_of_this_method.ClientCallBackAction;

            return ILIntepreter.PushObject(__ret, __mStack, result_of_this_method);
        }

        static object get_Singleton_0(ref object o)
        {
            // The ref argument is ignored because Singleton is static.
            return global::ClientMessageDisPatcher.Singleton;
        }

        static void set_Singleton_0(ref object o, object v)
        {
            // The cast throws InvalidCastException if v is not a ClientMessageDisPatcher.
            global::ClientMessageDisPatcher.Singleton = (global::ClientMessageDisPatcher)v;
        }
    }
}

/*
 * Lets scripts run by the ILRuntime interpreter call GameConfig's property accessors directly
 * instead of through reflection. Register finds each accessor by name and parameter types and maps
 * it to a static handler. Each handler reads its arguments from the interpreter stack, using
 * TakeInstance for the target object, calls the real property and writes any result back onto the
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.Utils;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;

namespace ILRuntime.Runtime.Generated
{
    unsafe class GameConfig_Binding
    {
        public static void Register(ILRuntime.Runtime.Enviorment.AppDomain app)
        {
            // Both static and instance members are included so the static Singleton getter and the
            // instance accessors resolve with one flag set; DeclaredOnly limits matches to members
            // declared on GameConfig itself.
            BindingFlags flag = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            Type type = typeof(GameConfig);
            Type[] noArgs = new Type[0];

            Redirect(app, type, flag, "get_Singleton", noArgs, get_Singleton_0);
            Redirect(app, type, flag, "get_ShowLogFlag", noArgs, get_ShowLogFlag_1);
            Redirect(app, type, flag, "get_Version", noArgs, get_Version_2);
            Redirect(app, type, flag, "get_Environment", noArgs, get_Environment_3);
            // Property setters compile to set_Name methods taking the value, so this one is
            // matched by its single string parameter.
            Redirect(app, type, flag, "set_Environment", new Type[] { typeof(string) }, set_Environment_4);
            Redirect(app, type, flag, "get_LocalVersion", noArgs, get_LocalVersion_5);
        }

        static void Redirect(ILRuntime.Runtime.Enviorment.AppDomain app, Type type, BindingFlags flag, string name, Type[] args, CLRRedirectionDelegate redirection)
        {
            // With null binder and modifiers, the default binder picks the method whose parameter
            // types match args exactly.
            MethodBase method = type.GetMethod(name, flag, null, args, null);
            app.RegisterCLRMethodRedirection(method, redirection);
        }

        /// <summary>
        /// Converts the object in the given stack slot to a GameConfig and frees that slot, so each
        /// instance handler calls it once for the slot holding its target.
        /// </summary>
        static GameConfig TakeInstance(ILIntepreter __intp, StackObject* ptr_of_this_method, IList<object> __mStack)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            GameConfig instance_of_this_method = (GameConfig)Extensions.CheckCLRTypes(typeof(GameConfig), StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);
            return instance_of_this_method;
        }

        static StackObject* get_Singleton_0(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            // The getter is static and takes no arguments, so nothing is popped: Minus(__esp, 0)
            // is the current top and the result is pushed there, growing the stack by one.
            StackObject* __ret = ILIntepreter.Minus(__esp, 0);
            GameConfig result_of_this_method = GameConfig.Singleton;
            return ILIntepreter.PushObject(__ret, __mStack, result_of_this_method, false);
        }

        static StackObject* get_ShowLogFlag_1(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            // The target sits in the top slot at esp - 1; the result overwrites that same slot, so
            // stack depth is unchanged after the call.
            StackObject* __ret = ILIntepreter.Minus(__esp, 1);
            GameConfig instance_of_this_method = TakeInstance(__intp, ILIntepreter.Minus(__esp, 1), __mStack);

            bool result_of_this_method = instance_of_this_method.ShowLogFlag;

            // The bool is stored as an integer, 1 for true and 0 for false; returning __ret + 1
            // marks that one slot as filled.
            __ret->ObjectType = ObjectTypes.Integer;
            __ret->Value = result_of_this_method ? 1 : 0;
            return __ret + 1;
        }

        static StackObject* get_Version_2(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            StackObject* __ret = ILIntepreter.Minus(__esp, 1);
            GameConfig instance_of_this_method = TakeInstance(__intp, ILIntepreter.Minus(__esp, 1), __mStack);

            string result_of_this_method = instance_of_this_method.Version;
            return ILIntepreter.PushObject(__ret, __mStack, result_of_this_method, false);
        }

        static StackObject* get_Environment_3(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            StackObject* __ret = ILIntepreter.Minus(__esp, 1);
            GameConfig instance_of_this_method = TakeInstance(__intp, ILIntepreter.Minus(__esp, 1), __mStack);

            string result_of_this_method = instance_of_this_method.Environment;
            return ILIntepreter.PushObject(__ret, __mStack, result_of_this_method, false);
        }

        static StackObject* set_Environment_4(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            ILRuntime.Runtime.Enviorment.AppDomain __domain = __intp.AppDomain;
            // Two slots are consumed, the target at esp - 2 and the value at esp - 1; with no
            // return value the handler returns esp - 2, leaving the stack two entries shorter.
            StackObject* __ret = ILIntepreter.Minus(__esp, 2);

            StackObject* ptr_of_this_method = ILIntepreter.Minus(__esp, 1);
            string value = (string)Extensions.CheckCLRTypes(typeof(string), StackObject.ToObject(ptr_of_this_method, __domain, __mStack));
            __intp.Free(ptr_of_this_method);

            GameConfig instance_of_this_method = TakeInstance(__intp, ILIntepreter.Minus(__esp, 2), __mStack);

            instance_of_this_method.Environment = value;
            return __ret;
        }

        static StackObject* get_LocalVersion_5(ILIntepreter __intp, StackObject* __esp, IList<object> __mStack, CLRMethod __method, bool isNewObj)
        {
            StackObject* __ret = ILIntepreter.Minus(__esp, 1);
            GameConfig instance_of_this_method = TakeInstance(__intp, ILIntepreter.Minus(__esp, 1), __mStack);

            string result_of_this_method = instance_of_this_method.LocalVersion;
            return ILIntepreter.PushObject(__ret, __mStack, result_of_this_method, false);
        }
    }
}

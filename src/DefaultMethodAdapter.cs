/*
 * Registers with an ILRuntime AppDomain the delegate shapes that interpreted hotfix code needs
 * when it passes callbacks to native libraries such as SuperScrollView, LitJson, BestHTTP, Spine,
 * LeanTouch and UnityEngine events. Each RegisterMethodDelegate or RegisterFunctionDelegate call
 * lets ILRuntime build a generic Action or Func of those argument types around an interpreted
 * method. Each RegisterDelegateConvertor then wraps such an Action or Func in a library's own
 * delegate type, because a hotfix lambda cannot be assigned to that type directly. MethodManager
 * calls DelegaterRegister after the generated CLR bindings are initialised, and calls
 * CrossBindingAdaptorRegister after its own built-in adaptors.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SuperScrollView;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using BestHTTP;
using Spine;
using Spine.Unity;
using Lean.Touch;

public class DefaultMethodAdapter : IMethodAdapter
{
    /// <summary>
    /// Empty hook for a subclass to add its own cross-binding adaptors. MethodManager calls it
    /// last, after its built-in adaptors, so those are already registered when it runs.
    /// </summary>
    public virtual void CrossBindingAdaptorRegister(ILRuntime.Runtime.Enviorment.AppDomain appDomain)
    {
    }

    /// <summary>
    /// Virtual so that a subclass handed to MethodManager can extend it; an override that does not
    /// call the base loses every registration below.
    /// </summary>
    public virtual void DelegaterRegister(ILRuntime.Runtime.Enviorment.AppDomain appDomain)
    {
        // Type arguments are the parameter types in order. The (item, Object) and (item, view)
        // shapes here are separate registrations, and the (view, item) shape further down is a
        // third.
        appDomain.DelegateManager.RegisterMethodDelegate<LoopListViewItem2, System.Object >();
        appDomain.DelegateManager.RegisterMethodDelegate<SuperScrollView.LoopListViewItem2, SuperScrollView.LoopListView2>();
        // For function delegates the last type argument is the return type, so these two shapes
        // take a view and an int index and return an item.
        appDomain.DelegateManager.RegisterFunctionDelegate<SuperScrollView.LoopListView2, System.Int32, SuperScrollView.LoopListViewItem2>();
        appDomain.DelegateManager.RegisterFunctionDelegate<SuperScrollView.LoopStaggeredGridView, System.Int32, SuperScrollView.LoopStaggeredGridViewItem>();
        // The Func returning IJsonWrapper must be registered so that the convertor below has a
        // delegate of that type to cast and wrap in a WrapperFactory.
        appDomain.DelegateManager.RegisterFunctionDelegate<LitJson.IJsonWrapper>();
        appDomain.DelegateManager.RegisterDelegateConvertor<WrapperFactory>((act) =>
        {
            return new WrapperFactory(() =>
            {
                return ((System.Func<LitJson.IJsonWrapper>)act)();
            });
        });
        // Plain Action shapes with no convertor are enough when the native parameter is itself an
        // Action of these types. Several of them also serve as the cast targets of the UnityAction
        // convertors further down.
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Networking.UnityWebRequest>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Single>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Single, System.Single>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Object>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Color>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Color, System.Object>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Vector2>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Vector3>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Single, System.Object>();
        appDomain.DelegateManager.RegisterMethodDelegate<LTEvent>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Int32>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Int32, System.Int32>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Int32, System.Object>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.String>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Boolean>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.String, System.String>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.String, System.Byte[]>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.String, System.Boolean>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.String, System.Object>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Object, System.Object>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.AudioClip>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.GameObject>();
        appDomain.DelegateManager.RegisterMethodDelegate<LeanFinger>();
        appDomain.DelegateManager.RegisterMethodDelegate<List<LeanFinger>>();
        appDomain.DelegateManager.RegisterMethodDelegate<TimeLine>();
        // The finished-request callback needs both steps: the Action of request and response is
        // registered here, and the next call wraps that Action in BestHTTP's
        // OnRequestFinishedDelegate.
        appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.HTTPRequest, BestHTTP.HTTPResponse>();
        appDomain.DelegateManager.RegisterDelegateConvertor<BestHTTP.OnRequestFinishedDelegate>((act) =>
        {
            return new BestHTTP.OnRequestFinishedDelegate((BestHTTP.HTTPRequest originalRequest, BestHTTP.HTTPResponse response) =>
            {
                ((Action<BestHTTP.HTTPRequest, BestHTTP.HTTPResponse>)act)(originalRequest, response);
            });
        });
        // Download progress follows the same pattern, and the two long arguments are passed
        // unchanged to the wrapped Action.
        appDomain.DelegateManager.RegisterMethodDelegate<BestHTTP.HTTPRequest, System.Int64, System.Int64>();
        appDomain.DelegateManager.RegisterDelegateConvertor<BestHTTP.OnDownloadProgressDelegate>((act) =>
        {
            return new BestHTTP.OnDownloadProgressDelegate((BestHTTP.HTTPRequest originalRequest, long downloaded, long downloadLength) =>
            {
                ((Action<BestHTTP.HTTPRequest, long, long>)act)(originalRequest, downloaded, downloadLength);
            });
        });
        appDomain.DelegateManager.RegisterFunctionDelegate<string, bool>();
        // Lets hotfix lambdas be passed where a Predicate<string> is required, such as
        // List<string>.Find. The lambda arrives as the Func of string to bool registered just
        // above.
        appDomain.DelegateManager.RegisterDelegateConvertor<Predicate<string>>((action) =>
        {
            return new Predicate<string>((a) =>
            {
                return ((Func<string, bool>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<Spine.AnimationState.TrackEntryDelegate>();
        // Spine track callbacks take a TrackEntry; the cast relies on the Action of TrackEntry
        // registered further down.
        appDomain.DelegateManager.RegisterDelegateConvertor<Spine.AnimationState.TrackEntryDelegate>((action) =>
        {
            return new Spine.AnimationState.TrackEntryDelegate((a) =>
            {
                ((Action<TrackEntry>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<Spine.AnimationState.TrackEntryEventDelegate>();
        appDomain.DelegateManager.RegisterDelegateConvertor<Spine.AnimationState.TrackEntryEventDelegate>((action) =>
        {
            return new Spine.AnimationState.TrackEntryEventDelegate((a, b) =>
            {
                ((Action<TrackEntry, Spine.Event>)action)(a, b);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<ISkeletonAnimation>();
        // The UpdateBonesDelegate wrapper casts to the Action of ISkeletonAnimation registered on
        // the previous line.
        appDomain.DelegateManager.RegisterDelegateConvertor<UpdateBonesDelegate>((action) =>
        {
            return new UpdateBonesDelegate((a) =>
            {
                ((Action<ISkeletonAnimation>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<TrackEntry>();
        // A Func and convertor pair for predicates over HotFixAbsClassAdapter.Adaptor, the adaptor
        // type of the cross-binding adaptor that MethodManager registers.
        appDomain.DelegateManager.RegisterFunctionDelegate<HotFixAbsClassAdapter.Adaptor, System.Boolean>();
        appDomain.DelegateManager.RegisterDelegateConvertor<System.Predicate<HotFixAbsClassAdapter.Adaptor>>((action) =>
        {
            return new System.Predicate<HotFixAbsClassAdapter.Adaptor>((a) =>
            {
                return ((Func<HotFixAbsClassAdapter.Adaptor, bool>)action)(a);
            });
        });
        // This registers an Action that takes a UnityAction argument, while the convertor below
        // casts to the parameterless Action, a shape ILRuntime builds without registration. Each
        // typed UnityAction pair that follows casts to a one-argument Action registered among the
        // plain shapes earlier; for example, UnityAction of Vector2 wraps the Action of Vector2.
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction>((action) =>
        {
            return new UnityEngine.Events.UnityAction(() =>
            {
                ((Action)action)();
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction<UnityEngine.Vector2>>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<UnityEngine.Vector2>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<UnityEngine.Vector2>((a) =>
            {
                ((Action<UnityEngine.Vector2>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction<UnityEngine.Vector3>>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<UnityEngine.Vector3>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<UnityEngine.Vector3>((a) =>
            {
                ((Action<UnityEngine.Vector3>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction<System.Boolean>>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<System.Boolean>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<System.Boolean>((a) =>
            {
                ((Action<System.Boolean>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction<System.Int32>>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<System.Int32>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<System.Int32>((a) =>
            {
                ((Action<System.Int32>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction<System.Single>>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<System.Single>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<System.Single>((a) =>
            {
                ((Action<System.Single>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction<System.String>>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<System.String>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<System.String>((a) =>
            {
                ((Action<System.String>)action)(a);
            });
        });
        // BaseEventData gets its own plain Action registration here because it was not among the
        // earlier shapes, and the convertor below casts to it.
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.EventSystems.BaseEventData>();
        appDomain.DelegateManager.RegisterMethodDelegate<UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData>>();
        appDomain.DelegateManager.RegisterDelegateConvertor<UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData>>((action) =>
        {
            return new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.BaseEventData>((a) =>
            {
                ((Action<UnityEngine.EventSystems.BaseEventData>)action)(a);
            });
        });
        appDomain.DelegateManager.RegisterFunctionDelegate<ILTypeInstance, System.Boolean>();
        // Interpreted objects reach native generic code as ILTypeInstance, so predicates over
        // lists of hotfix objects need this Func and convertor pair.
        appDomain.DelegateManager.RegisterDelegateConvertor<System.Predicate<ILRuntime.Runtime.Intepreter.ILTypeInstance>>((act) =>
        {
            return new System.Predicate<ILRuntime.Runtime.Intepreter.ILTypeInstance>((obj) =>
            {
                return ((System.Func<ILRuntime.Runtime.Intepreter.ILTypeInstance, System.Boolean>)act)(obj);
            });
        });
        appDomain.DelegateManager.RegisterMethodDelegate<LoopListView2, LoopListViewItem2>();
        appDomain.DelegateManager.RegisterFunctionDelegate<UnityEngine.EventSystems.RaycastResult, System.Boolean>();
        // RaycastResult predicates follow the same Func-then-convertor pattern as the string and
        // ILTypeInstance ones.
        appDomain.DelegateManager.RegisterDelegateConvertor<System.Predicate<UnityEngine.EventSystems.RaycastResult>>((act) =>
        {
            return new System.Predicate<UnityEngine.EventSystems.RaycastResult>((obj) =>
            {
                return ((System.Func<UnityEngine.EventSystems.RaycastResult, System.Boolean>)act)(obj);
            });
        });
        // Trailing plain shapes with no convertor, usable wherever the native parameter is an
        // Action of exactly these types.
        appDomain.DelegateManager.RegisterMethodDelegate<System.Boolean, System.Object>();
        appDomain.DelegateManager.RegisterMethodDelegate<System.Int64, System.Int64>();
    }
}

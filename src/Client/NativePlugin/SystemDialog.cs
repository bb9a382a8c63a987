/*
 * Shows system dialogs with up to three buttons and routes the user's choice to the matching
 * action. A caller packs the actions into MessageParams, first button in Param0, and calls
 * ShowRateUsPopUP, ShowDialog or ShowMessage; the base versions only keep those actions in
 * mMsgParam and log the texts. The answer then arrives as a numeric string on OnSystemCallback,
 * which maps CallBackType values onto Param0, Param1 or Param2. Subclasses can instead show a
 * dialog and run the action directly.
 */
using System;
using UnityEngine;


namespace Client.NativePlugin
{
    public class SystemDialog : MonoBehaviour
    {
        /// <summary>
        /// The numeric values are the codes OnSystemCallback expects: 0 to 2 for the rate-us
        /// buttons, 3 and 4 for yes and no, 5 for ok.
        /// </summary>
        public enum CallBackType
        {
            RateUs_Rate = 0,
            RateUs_Remind,
            RateUs_Declined,

            Dialog_Yes,
            Dialog_No,

            Message_Ok,
        }
        

        public class MessageParams
        {
            /// <summary>
            /// Each read returns a new, empty instance, making it a starting point for AddParam
            /// chains rather than a shared object.
            /// </summary>
            public static MessageParams Params
            {
                get { return new MessageParams(); }
            }

            public System.Action Param0 { get; private set; } //Button0
            public System.Action Param1 { get; private set; } //Button1
            public System.Action Param2 { get; private set; } //Button2
            public MessageParams()
            {
                
            }
            public MessageParams(System.Action action)
            {
                Param0 = action;
                Param1 = null;
                Param2 = null;
            }
            public MessageParams(System.Action action0, System.Action action1)
            {
                Param0 = action0;
                Param1 = action1;
                Param2 = null;
            }
            public MessageParams(System.Action action0, System.Action action1, System.Action action2)
            {
                Param0 = action0;
                Param1 = action1;
                Param2 = action2;
            }
            public void Clear()
            {
                Param0 = null;
                Param1 = null;
                Param2 = null;
            }
            /// <summary>
            /// Fills the first empty slot and returns this for chaining:
            /// Params.AddParam(a).AddParam(b) gives Param0 = a, Param1 = b. Once all three are set
            /// a further action is dropped, and a null action leaves its slot empty, so the next
            /// call fills the same slot.
            /// </summary>
            public MessageParams AddParam(System.Action action)
            {
                if (Param0 == null)
                {
                    Param0 = action;
                }
                else if (Param1 == null)
                {
                    Param1 = action;
                }
                else if (Param2 == null)
                {
                    Param2 = action;
                }
                return this;
            }
        }
        /// <summary>
        /// Actions of the dialog awaiting an answer; each Show call replaces them, so only the most
        /// recent dialog's answer is delivered.
        /// </summary>
        protected MessageParams mMsgParam;

        public virtual void ShowRateUsPopUP(string title, string message, string rate, string remind, string declined, MessageParams callback)
        {
            mMsgParam = callback;
            LogUtils.Log("ShowRateUsPopUP" + "title=" + title + "message=" + message + "rate=" + rate + "remind=" + remind + "declined" + declined);
        }
        public virtual void ShowDialog(string title, string message, string yes, string no, MessageParams callback)
        {
            mMsgParam = callback;
            LogUtils.Log("ShowDialog" + "title=" + title + "message=" + message + "yes=" + yes + "no=" + no);
        }
        public virtual void ShowMessage(string title, string message, string ok, MessageParams callback)
        {
            mMsgParam = callback;
            LogUtils.Log("ShowMessage" + "title=" + title + "message=" + message + "ok=" + ok);
        }

        public void OnSystemCallback(string code)
        {
            if (mMsgParam == null)
            {
                return;
            }
            // The callbacks are cleared before one runs, so each dialog fires at most once and a repeated
            // code is ignored, while a dialog that the callback opens keeps its own. Codes outside the enum
            // match no case but still clear them.
            MessageParams msgParam = mMsgParam;
            mMsgParam = null;
            // Example: code "4" becomes Dialog_No and runs Param1, the second button's action.
            switch ((CallBackType)StringUtils.StringToInt(code))
            {
                case CallBackType.RateUs_Rate:
                case CallBackType.Dialog_Yes:
                case CallBackType.Message_Ok:
                    if (msgParam.Param0 != null)
                        msgParam.Param0();
                    break;
                case CallBackType.RateUs_Remind:
                case CallBackType.Dialog_No:
                    if (msgParam.Param1 != null)
                        msgParam.Param1();
                    break;
                case CallBackType.RateUs_Declined:
                    if (msgParam.Param2 != null)
                        msgParam.Param2();
                    break;
                default:
                    break;
            }
        }

    }
}

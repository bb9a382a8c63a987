/*
 * macOS version of SystemDialog that calls alert functions in the ASimplePlugin native library,
 * passing no image, and acts within the same call on the button index they return. Because the
 * answer comes back directly, mMsgParam is never set and OnSystemCallback plays no part.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Client.NativePlugin
{
    public class SystemDialogOSX : SystemDialog
    {
        [DllImport("ASimplePlugin")]
        private static extern int alertBoxWithOneButton(String title, String message, String buttonOneName, byte[] imageData, int size);

        [DllImport("ASimplePlugin")]
        private static extern int alertBoxWithTwoButtons(String title, String message, String buttonOneName, String buttonTwoName, byte[] imageData, int size);

        [DllImport("ASimplePlugin")]
        private static extern int alertBoxWithThreeButtons(String title, String message, String buttonOneName, String buttonTwoName, String buttonThreeName, byte[] imageData, int size);


        public override void ShowRateUsPopUP(string title, string message, string rate, string remind, string declined, MessageParams callback)
        {
            // Index 0 runs Param0 and 1 runs Param1; every other value, including the third
            // button's, runs Param2.
            int ret = alertBoxWithThreeButtons(title, message, rate, remind, declined, null, 0);
            switch (ret)
            {
                case 0:
                    if (callback.Param0 != null) callback.Param0();
                    break;
                case 1:
                    if (callback.Param1 != null) callback.Param1();
                    break;
                default:
                    if (callback.Param2 != null) callback.Param2();
                    break;
            }
        }

        public override void ShowDialog(string title, string message, string yes, string no, MessageParams callback)
        {
            // Only indexes 0 and 1 map to actions; any other return runs nothing.
            int ret = alertBoxWithTwoButtons(title, message, yes, no, null, 0);
            switch (ret)
            {
                case 0:
                    if (callback.Param0 != null) callback.Param0();
                    break;
                case 1:
                    if (callback.Param1 != null) callback.Param1();
                    break;
                default:
                    break;
            }
        }
        public override void ShowMessage(string title, string message, string ok, MessageParams callback)
        {
            // Only index 0 runs Param0; any other return is ignored.
            int ret = alertBoxWithOneButton(title, message, ok, null, 0);
            switch (ret)
            {
                case 0:
                    if (callback.Param0 != null) callback.Param0();
                    break;
                default:
                    break;
            }
        }
    }
}

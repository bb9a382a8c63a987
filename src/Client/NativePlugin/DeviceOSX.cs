/*
 * Device variant whose only change is reporting the "PC_OSX" channel.
 */
using UnityEngine;

namespace Client.NativePlugin
{
    public class DeviceOSX : Device
    {
        

        public override string GetChannel()
        {
            return "PC_OSX";
        }

    }
}

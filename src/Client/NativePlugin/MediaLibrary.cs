/*
 * Result codes and callback shapes for picking an image from, and saving one to, the device
 * gallery.
 */
using UnityEngine;

namespace Client.NativePlugin.MediaLibrary
{
    public enum ePickImageFinishReason
    {
        NONE,
        CANCELLED,
        SELECTED,
        FAILED
    }

    public delegate void PickImageCompletion(ePickImageFinishReason _reason, Texture2D _image);

    public delegate void SaveImageToGalleryCompletion(bool _success);
}

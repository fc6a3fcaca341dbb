/*
 * Native ad load result; success passes a Unity AndroidJavaObject alongside the NativeAd.
 */
using UnityEngine;

namespace ByteDance.Union
{
    public interface INativeAdListener
    {
        void OnError(int code, string message);

        void OnNativeAdLoad(AndroidJavaObject list,NativeAd ad);
    }
}

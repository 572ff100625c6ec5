using UnityEngine;

namespace TapjoyUnity.Internal
{
    /// <summary>
    /// Required initialization component to install the TapjoyUnity bindings
    /// </summary>
    public sealed class TapjoyUnityInit  : MonoBehaviour
    {
        void Awake()
        {
            #if UNITY_IOS && !UNITY_EDITOR
            ApiBindingIOS.Install();
            #elif UNITY_ANDROID && !UNITY_EDITOR
            ApiBindingAndroid.Install();
            #endif
        }
    }
}

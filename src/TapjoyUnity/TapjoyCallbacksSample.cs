/*
 * Subclasses the Tapjoy runtime callbacks, answering the user-id callback with an empty string.
 */
using UnityEngine;
using TapjoyUnity;

namespace TapjoyUnity
{
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        public override string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}

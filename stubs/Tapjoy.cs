// Stand-in for the Tapjoy SDK (TapjoyUnity, ads and analytics): there is no ad network, so no content is
// ever available and events go nowhere.
using System;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static void TrackEvent(string category, string name, string parameter1, string parameter2) { }
        public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value) { }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;

        public static TJPlacement CreatePlacement(string placementName) => new TJPlacement();

        public void RequestContent() => OnRequestSuccess?.Invoke(this);
        public bool IsContentAvailable() => false;
        public bool IsContentReady() => false;
        public void ShowContent() { }
    }

    public abstract class TapjoyRuntimeCallbacks
    {
        public abstract string GetFyberUserId();
    }
}

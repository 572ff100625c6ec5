using UnityEngine;
using TapjoyUnity;

/// <summary>
///  게임 씬의 동영상 광고
/// </summary>
public class AdController : Singleton<AdController> {

    /// <summary>
	///  동영상을 보면 받는 몫
	/// </summary>
    public const int AdReward = 100;

    private TJPlacement adPlacement;

    public void RequestAd() {
        adPlacement = TJPlacement.CreatePlacement("video");
        adPlacement.RequestContent();
    }

    public void ShowAd() {
        if(adPlacement.IsContentReady()) {
            adPlacement.ShowContent();
        }
    }
}

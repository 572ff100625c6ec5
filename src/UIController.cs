using UnityEngine;

/// <summary>
///  로비 화면(씬 1)을 담당
/// </summary>
public class UIController : Singleton<UIController> {

    /// <summary>
	///  새 헌터를 여는 데 드는 몫
	/// </summary>
    public const int OPEN_CHARACTER_FARE = 3000;

    /// <summary>
	///  uiIndex 순서의 화면: 1 메인, 2 강화, 3 상점
	/// </summary>
    public GameObject[] panels;
    public UILabel coinLabel;
    public UIUpgradeItem[] upgradeItems;

    void Start() {
        // Exit saves 1, ExitToUpgrade 2 and ExitToShop 3; with nothing saved the main screen opens.
        int uiIndex = Mathf.Max(PlayerPrefs.GetInt("uiIndex", 0), 1);
        for(int i = 0;i < panels.Length;i++) {
            NGUITools.SetActive(panels[i], i == uiIndex - 1);
        }
        // Exit takes 0 as "nothing chosen".
        PlayerPrefs.SetInt("uiIndex", 0);
        Validate();
    }

    /// <summary>
	///  보유 몫과 모든 강화 항목을 갱신
	/// </summary>
    public void Validate() {
        coinLabel.text = SecurePlayerPrefs.GetInt("coinAmount", 0).ToString();
        for(int i = 0;i < upgradeItems.Length;i++) {
            upgradeItems[i].Validate();
        }
    }
}

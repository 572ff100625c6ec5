using UnityEngine;
using TapjoyUnity;

public class UIUpgradeItem : MonoBehaviour {

	//button for adding upgrade
	public UIButton upgradeBtn;
	//icon of the item
	public UISprite icon;
	//label for upgrade level
	public UILabel levelLabel;
	//icon shows only when max upgrade level is hit
	public GameObject maxIcon;
	//index of upgrade
	public int index; 
	//the title of upgrade item
	public UILabel subjectLabel;
	//description label to show item effect
	public UILabel descLabel;
	//our progress bar to visualize how much upgrade is done
	public UIProgressBar levelBar;
	//button to buy upgrade with coins
	public GameObject buyBtn;
	//button to buy more coins when we dont have enough coins
	public GameObject moreBtn;
	//cost label to show item needed coins
	public UILabel costLabel;
	//label to show more coins needed warning
	public UILabel moreCostLabel;
	//desc label format
	private string descFormat;

	//curent level of item in play prefs
	private int level;

	/// <summary>
	/// Level is read once here, so index must already be set in the inspector.
	/// </summary>
	void Awake(){
		//get level from play prefs
		level = SecurePlayerPrefs.GetInt("upgrade_" + index, 0);
		// Caches the label's authored text as the format before Validate overwrites it; reading
		// descLabel.text later would lose the placeholders.
		descFormat = descLabel.text;
	}

	public void Validate () {
		if(level < 10){
			//icon is 0 to 9 which determines items are locked/unlocked
			if(level == 0){
				levelLabel.text = "LOCKED";
				levelBar.value = 0;
				//if item is locked, icon will be gray
				icon.color = Color.gray;
			}else{
				levelLabel.text = "LV." + level;
				// Level 3 fills the bar to 0.3; level 0 takes the LOCKED branch above instead.
				levelBar.value = (float)level / 10;
				//if item is unlocked, icon will be white
				icon.color = Color.white;
			}
			//get item cos based on its index
			costLabel.text = ItemManager.GetItemCost ((Item.TYPE)index).ToString ();
			moreCostLabel.text = costLabel.text;
			//get coin amount for our player
			int myCoin = SecurePlayerPrefs.GetInt("coinAmount", 0);
			//if we have more or eqal amount of coin we need for the upgrade
			if(myCoin >= ItemManager.GetItemCost((Item.TYPE)index)){
				//buy button should be active
				NGUITools.SetActive(buyBtn, true);
				//more button should be deactive
				NGUITools.SetActive(moreBtn, false);
			}else{
				//buy button should be deactive
				NGUITools.SetActive(buyBtn, false);
				//more button should be active
				NGUITools.SetActive(moreBtn, true);
			}
			//max icon should be deactive unless item upgrade didnt reach its max yet
			NGUITools.SetActive(maxIcon, false);
		}else{
			//level shows "MAX" string
			levelLabel.text = "LV." + "MAX";
			//level bar fully filled
			levelBar.value = 1;
			//icon should be white
			icon.color = Color.white;
			//max icon should be active
			NGUITools.SetActive(maxIcon, true);
			//buy button should be deactive
			NGUITools.SetActive(buyBtn, false);
			//more button should be deactive
			NGUITools.SetActive(moreBtn, false);
		}
		// Each case passes the arguments its own format string expects; any other index leaves the
		// text unchanged.
		switch(index){
		case 0:
			descLabel.text = string.Format(descFormat, ItemManager.GetItemEffectTime((Item.TYPE)index));
			break;
		case 1:
			descLabel.text = string.Format(descFormat, ItemManager.GetItemNextEffect((Item.TYPE)index) * 100, ItemManager.GetItemEffectTime((Item.TYPE)index));
			break;
		case 2:
			descLabel.text = string.Format(descFormat, ItemManager.GetItemNextEffect((Item.TYPE)index) * 100, ItemManager.GetItemEffectTime((Item.TYPE)index));
			break;
		case 3:
			descLabel.text = string.Format(descFormat, ItemManager.GetItemEffectTime((Item.TYPE)index));
			break;
		case 4:
			descLabel.text = string.Format(descFormat, ItemManager.GetItemNextEffect((Item.TYPE)index) * 100);
			break;
		case 5://bonus
			// Bonus grows by 40 per level: level 2 shows 100 + 80 = 180.
			descLabel.text = string.Format(descFormat, 100 + (40 * SecurePlayerPrefs.GetInt("upgrade_" + index, 0)));
			break;
		}
	}

	public void Upgrade(){
		//get coin amount
		int myCoin = SecurePlayerPrefs.GetInt("coinAmount", 0);
		// Coin check comes before the max check, so either shortfall returns without charging or
		// saving.
		if (myCoin < ItemManager.GetItemCost ((Item.TYPE)index)){
			//we dont have enough coin
			return;
		}else{
			if(level >= 10){
				//item has been maxed
				return;
			}else{
				//good! buy the item
				//sound effect
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("buy_item");
				//release the coins we put
				SecurePlayerPrefs.SetInt("coinAmount", myCoin - ItemManager.GetItemCost((Item.TYPE)index));
				//icrease item level
				level++;
				//save the item level on the play prefs
				SecurePlayerPrefs.SetInt("upgrade_" + index, level);
				//refresh our ui to show now values
				Singleton<UIController>.Instance.Validate();

				// Fires only on the purchase that reaches 10, since level >= 10 blocks further
				// purchases.
				if(level == 10){
					//unlock achievement if item has been fully upgraded
					SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement("upgrade"+index, 100);
				}
				//log for statistics
				Tapjoy.TrackEvent("upgrade", "upgrade_item", "upgrade"+index, level.ToString());
			}
		}
	}
}

using UnityEngine;

/// <summary>
///  Enemy가 떨어뜨리는 아이템. Player가 가까이 오면 획득
/// </summary>
public class Item : MonoBehaviour {

    /// <summary>
	///  강화 항목 upgrade_0 ~ upgrade_5와 같은 순서
	/// </summary>
    public enum TYPE {
        POWER,
        MOVE_SPEED,
        SPIN_SPEED,
        MAGNET,
        HEALTH,
        MAX_HP,
    }

    public TYPE type;

    public void SetItem(Vector3 position) {
        gameObject.SetActive(true);
        transform.localPosition = position;
    }

    public void Tick() {
        // The magnet range is compared with the squared distance, as Enemy.Repath does.
        Vector3 diff = Singleton<GameController>.Instance.player.localTrans.localPosition - transform.localPosition;
        if(diff.sqrMagnitude < Singleton<ItemManager>.Instance.GetItemEffect(TYPE.MAGNET)) {
            gameObject.SetActive(false);
            Singleton<ItemManager>.Instance.GetItem(type);
        }
    }
}

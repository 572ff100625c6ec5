/*
 * Moves and arms the player. Tick steers by the move pad's direction, scaled by move speed and the
 * MOVE_SPEED item effect, puts the player back on the PolyNav2D border if it leaves the walkable
 * area, and spins the weapon child. Reset places the player and recomputes max life from the
 * upgrade level. Touching a moving enemy or a bullet subtracts its atk from life.
 */
using UnityEngine;

/// <summary>
///  플레이어. 무브패드로 움직이고 무기(자식 1)를 돌림
/// </summary>
public class Player : MonoBehaviour {

    /// <summary>
	///  캐릭터 번호 0 ~ 2
	/// </summary>
    public int index;
    public float maxLife;
    public float life;
    public float atk = 1f;
    public float moveSpeed;
    public float spinSpeed;

    [HideInInspector]
    public Transform localTrans;

    private Transform weaponTrans;

    /// <summary>
	///  Prefab의 최대 체력. 강화 보너스는 여기에 매번 새로 곱함
	/// </summary>
    private float baseMaxLife;

    void Awake() {
        localTrans = transform;
        // Child 1 must be the weapon; the prefab adds the body as child 0 first.
        weaponTrans = transform.GetChild(1);
        baseMaxLife = maxLife;
    }

    public void Reset(Transform startPoint) {
        localTrans.position = startPoint.position;
        // Each MAX_HP level adds 40%, the bonus the upgrade screen shows for item 5.
        maxLife = baseMaxLife * (100 + 40 * SecurePlayerPrefs.GetInt("upgrade_5", 0)) / 100;
        life = maxLife;
    }

    public bool IsAlive() {
        return life > 0;
    }

    public float GetDamage() {
        return atk + Singleton<ItemManager>.Instance.GetItemEffect(Item.TYPE.POWER);
    }

    public void Tick() {
        if(!IsAlive())
            return;

        localTrans.localPosition += Singleton<GameController>.Instance.movePad.direction * moveSpeed * Singleton<ItemManager>.Instance.GetItemEffect(Item.TYPE.MOVE_SPEED) * Time.deltaTime;
        if(!PolyNav2D.current.PointIsValid(localTrans.localPosition))
            localTrans.localPosition = PolyNav2D.current.GetCloserEdgePoint(localTrans.localPosition);

        weaponTrans.Rotate(new Vector3(0, 0, spinSpeed * Singleton<ItemManager>.Instance.GetItemEffect(Item.TYPE.SPIN_SPEED) * Time.deltaTime));
    }

    void OnTriggerEnter2D(Collider2D coll) {
        if(coll.CompareTag("Enemy")) {
            Enemy enemy = coll.GetComponent<Enemy>();
            // Only enemies in eMOVE do damage, so contact during spawn, attack or other states
            // costs nothing.
            if(enemy.state == Enemy.STATE.eMOVE)
                life -= enemy.atk;
        } else if(coll.CompareTag("Bullet")) {
            life -= coll.GetComponent<Bullet>().atk;
            // The bullet is disabled so the same contact cannot hit again, and the pool can reuse
            // it.
            coll.gameObject.SetActive(false);
        }
    }
}

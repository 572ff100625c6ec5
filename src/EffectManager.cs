/*
 * Pools effects and enemy shots by prefab path. Get reuses an inactive instance for a path, or
 * instantiates the prefab as a child of this object and adds it to that path's list. Tick advances
 * each active instance, and Reset deactivates them all. Every visual effect uses the EffectHit
 * prefab, scaled and given one sprite list; the coin and POL effects also report to the
 * GameController.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  이펙트와 총알을 만들고 다시 사용함
/// </summary>
public class EffectManager : Singleton<EffectManager> {

    public List<Sprite> atkSprites;
    public List<Sprite> hitBulletSprites;
    public List<Sprite> polBombSprites;
    public List<Sprite> coinSprites;
    public List<Sprite> polFlySprites;

    /// <summary>
	///  총알이 날아가는 시간
	/// </summary>
    public float bulletTime = 3f;

    /// <summary>
	///  Prefab 경로당 만들어진 이펙트
	/// </summary>
    private Dictionary<string, List<Effect>> pools = new Dictionary<string, List<Effect>>();

    /// <summary>
    /// Inactive entries are skipped but stay in their list, so a Bullet that switches itself off in
    /// its own Tick is ready for reuse.
    /// </summary>
    public void Tick() {
        foreach(List<Effect> pool in pools.Values) {
            for(int i = 0;i < pool.Count;i++) {
                if(pool[i].isActiveAndEnabled) {
                    pool[i].Tick();
                }
            }
        }
    }

    public void Reset() {
        foreach(List<Effect> pool in pools.Values) {
            for(int i = 0;i < pool.Count;i++) {
                pool[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
	///  꺼진 이펙트를 다시 쓰고, 없으면 Prefab에서 새로 만듦
	/// </summary>
    private T Get<T>(string path) where T : Effect {
        if(!pools.ContainsKey(path)) {
            pools[path] = new List<Effect>();
        }
        List<Effect> pool = pools[path];
        for(int i = 0;i < pool.Count;i++) {
            // The instance is returned still inactive, and the caller activates it (SetBullet
            // calls SetActive(true)); until then the same instance would be handed out again.
            if(!pool[i].gameObject.activeSelf) {
                // Each path must always be requested with the same T: the list stores Effect, and
                // a cast to another type would throw.
                return (T)pool[i];
            }
        }
        GameObject obj = Instantiate(Resources.Load<GameObject>(path));
        obj.transform.SetParent(transform, false);
        T effect = obj.GetComponent<T>();
        pool.Add(effect);
        return effect;
    }

    private void PlayEffect(Vector3 position, List<Sprite> sprites, float size) {
        EffectHit effect = Get<EffectHit>("Prefab/EffectHit");
        // The size scales x and y equally, so POLBombEffect with size 2 doubles the effect.
        effect.transform.localScale = new Vector3(size, size, 1);
        effect.SetEffect(position, sprites);
    }

    public void AtkEffect(Vector3 position) {
        PlayEffect(position, atkSprites, 1);
    }

    public void HitBullet(Vector3 position, Bullet.TYPE type) {
        PlayEffect(position, hitBulletSprites, 1);
    }

    public void POLBombEffect(Vector3 position, int size) {
        PlayEffect(position, polBombSprites, size);
    }

    public void CoinDropEffect(Vector3 position, int count) {
        PlayEffect(position, coinSprites, 1);
        Singleton<GameController>.Instance.AddCoin(count);
    }

    public void POLFlyEffect(Vector3 position) {
        PlayEffect(position, polFlySprites, 1);
        Singleton<GameController>.Instance.POLGet(1);
    }

    public void FireBullet(Vector3 position, Vector2 dir, Bullet.TYPE type, float atk) {
        Bullet bullet = Get<Bullet>("Prefab/Bullet");
        bullet.SetBullet(position, dir, bulletTime);
        // Set after SetBullet, so a fired bullet deals the enemy's atk rather than the prefab's;
        // traps from SetTrap keep the prefab value.
        bullet.atk = atk;
    }

    public void SetTrap(Vector3 position, Bullet.TYPE type, float time) {
        Get<Bullet>("Prefab/Trap").SetBullet(position, Vector3.zero, time);
    }
}

using UnityEngine;

/// <summary>
///  Enemy가 쏘는 총알과 설치하는 함정. Player에 닿으면 atk만큼 피해를 줌
/// </summary>
public class Bullet : Effect {

    public enum TYPE {NORMAL};

    public float atk = 1f;

    private Vector3 velocity;
    private float timer;

    /// <summary>
	///  position에서 velocity로 움직이다 time초 후에 사라짐. 함정은 velocity가 0
	/// </summary>
    public void SetBullet(Vector3 position, Vector3 _velocity, float time) {
        gameObject.SetActive(true);
        transform.localPosition = position;
        velocity = _velocity;
        timer = time;
    }

    public override void Tick() {
        transform.localPosition += velocity * Time.deltaTime;
        timer -= Time.deltaTime;
        if(timer <= 0) {
            gameObject.SetActive(false);
        }
    }
}

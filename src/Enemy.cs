/*
 * Runs pooled enemies that chase the player over a PolyNav2D mesh. Reset parks an enemy inactive
 * in eREADY, and SetEnemy places it at random and plays the spawn clip. The AfterSpawn animation
 * event then switches it to eMOVE, the only state in which hits count. Each per-frame Tick keeps
 * the enemy on the mesh, applies decaying knockback and keeps at most one path request to the
 * player in flight. Subclasses override Tick to steer along activePath, and use SpawnEvent and
 * ResetData for their own sounds and timers. Dead plays the death clip and hands out score and
 * drops, but the object stays active until AfterDead.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class Enemy : MonoBehaviour {

	/// <summary>
	/// Lifecycle order: eREADY after Reset, eSPAWN while the spawn clip plays, eMOVE, eDEAD after
	/// Dead, eEND after AfterDead.
	/// </summary>
	public enum STATE {eSPAWN, eMOVE, eDEAD, eEND, eREADY};

	public STATE state;

	public float maxLife;
	public float life;
	public float atk = 1f;

	public float spinSpeed;
	public float moveSpeed;

	public int size;

	public int dropCoin;
	public int score;

	protected Transform posTrans;
	protected Transform rotTrans;
	protected Animator animator;

	private List<Vector2> _activePath = new List<Vector2>();

	SpriteRenderer spriteRenderer;

	/// <summary>
	/// Per-tick knockback offset, shrunk to 70% after each use.
	/// </summary>
	Vector3 nbForce;

	/// <summary>
	/// Number of path requests sent to PolyNav2D that have not yet called back; Repath sends a new
	/// one only at zero.
	/// </summary>
	int requests;

	public void Reset(){
		this.gameObject.SetActive(false);
		state = STATE.eREADY;

		life = 0;
		ResetData();
	}

	protected virtual void ResetData(){ }

	/// <summary>
	/// Activates first so the animator can play. Life is restored last, after the spawn setup.
	/// </summary>
	public void SetEnemy(){
		this.gameObject.SetActive(true);

		Vector3 initPos = new Vector2(Random.Range(-1.3f, 1.3f), Random.Range(-2.2f, 1f));

		posTrans.localPosition = initPos;
		// The int overload of Random.Range gives a whole-degree start heading from 0 to 359.
		rotTrans.localRotation = Quaternion.Euler(new Vector3(0,0,Random.Range(0,360)));

		animator.SetBool("isAtk", false);

		Spawn();

		life = maxLife;
	}

	/// <summary>
	/// Expects child 0 to carry the SpriteRenderer. The root transform is moved while the child is
	/// rotated, so facing and position are separate.
	/// </summary>
	public void Awake(){
		animator = GetComponent<Animator>();

		posTrans = transform;
		rotTrans = transform.GetChild(0).transform;

		spriteRenderer = rotTrans.GetComponent<SpriteRenderer>();
	}
	
	virtual public void Tick() {
		// An enemy pushed off the walkable area, for example by knockback, snaps back to the
		// nearest edge point.
		if (!PolyNav2D.current.PointIsValid (posTrans.localPosition))
			posTrans.localPosition = PolyNav2D.current.GetCloserEdgePoint(posTrans.localPosition);

		// The force stops below a magnitude of about 0.00316. A 0.05 push is applied 8 times:
		// 0.05, 0.035, 0.0245, and so on.
		if (nbForce.sqrMagnitude > 0.00001f) {
			posTrans.localPosition += nbForce;
			nbForce = nbForce * 0.7f;
		}

		Repath ();
	}

	public void RotateTo(Vector3 target){

		Vector3 dir = target - posTrans.localPosition;

		// Facing is the sprite's local up, which is the z angle plus 90 degrees from the x axis.
		Vector2 forwardDir = new Vector2 (Mathf.Cos((rotTrans.eulerAngles.z + 90) * Mathf.Deg2Rad), 
		                                 Mathf.Sin((rotTrans.eulerAngles.z + 90) * Mathf.Deg2Rad));

		float angle1 = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg;
		float angle2 = Mathf.Atan2 (forwardDir.y, forwardDir.x) * Mathf.Rad2Deg;
		float angle = angle1 - angle2;

		// Wraps the difference into -180..180 so the turn takes the short way. Example: 170 -
		// (-170) = 340 becomes -20, a small clockwise turn.
		if (angle > 180)
			angle -= 360;
		if (angle < -180)
			angle += 360;;

		// Turns at most spinSpeed*deltaTime per call. When the remaining angle is smaller, it does
		// not rotate, so the facing never overshoots.
		if(Mathf.Abs(angle) > spinSpeed * Time.deltaTime)
			rotTrans.Rotate (new Vector3(0,0,angle > 0 ? spinSpeed * Time.deltaTime: -spinSpeed * Time.deltaTime));
	}

	public void Foward(float speed){

		Vector3 forwardDir = new Vector2 (Mathf.Cos((rotTrans.eulerAngles.z + 90) * Mathf.Deg2Rad), 
		                                 Mathf.Sin((rotTrans.eulerAngles.z + 90) * Mathf.Deg2Rad));
		
		// Outside ±360 on x or ±420 on y, only the outward component is zeroed. Normalizing then
		// gives the other axis full speed, and if both are zeroed the enemy stays put.
		if (posTrans.localPosition.x > 360 && forwardDir.x > 0) {
			forwardDir.x = 0;		
		}
		
		if (posTrans.localPosition.x < -360 && forwardDir.x < 0) {
			forwardDir.x = 0;		
		}
		
		if (posTrans.localPosition.y > 420 && forwardDir.y > 0) {
			forwardDir.y = 0;		
		}
		
		if (posTrans.localPosition.y < -420 && forwardDir.y < 0) {
			forwardDir.y = 0;		
		}

		posTrans.localPosition += forwardDir.normalized * speed * Time.deltaTime;
	}

	void OnTriggerEnter2D(Collider2D coll){
		// Hits are ignored during spawn and death, which also keeps Dead from firing twice.
		if(state != STATE.eMOVE) return;

		if(GameController.Instance.state != GameController.STATE.ePLAY) return;

		if(coll.CompareTag("Weapon")){
			life -= GameController.Instance.player.GetDamage();
			EffectManager.Instance.AtkEffect(posTrans.localPosition);

			if(life > 0){
				Hit();
				// The minus sign points the push away from the player. Tick applies it over the
				// next frames.
				nbForce = (GameController.Instance.player.localTrans.localPosition - posTrans.localPosition).normalized * -0.05f;
			}
			else 
				Dead();
		}
		else if(coll.CompareTag("WeaponB")){
			// A bullet hit lowers life without knockback; at zero life or below the enemy dies.
			coll.gameObject.SetActive(false);
			life -= GameController.Instance.player.GetDamage();
			EffectManager.Instance.HitBullet(coll.transform.localPosition, Bullet.TYPE.NORMAL);
			if(life <= 0)
				Dead();
		}
		else if(coll.CompareTag("Player")){
			// isAtk stays set until OnTriggerExit2D sees the Player leave.
			animator.SetBool("isAtk", true);
		}
	}

	void OnTriggerExit2D(Collider2D coll){
		if(coll.CompareTag("Player")){
			animator.SetBool("isAtk", false);
		}
	}

	void Spawn(){
		// Drawn below other sprites while spawning. AfterSpawn raises it to 2.
		spriteRenderer.sortingOrder = -1;
		animator.Play("spawn", 0, 0);
		state = STATE.eSPAWN;

		SpawnEvent();
	}

	protected virtual void SpawnEvent(){
		
	}
	


	/// <summary>
	/// Called by an animation event at the end of the spawn clip: eMOVE depends on the spawn
	/// animation firing it.
	/// </summary>
	void AfterSpawn(){
		spriteRenderer.sortingOrder = 2;
		state = STATE.eMOVE;
	}

	/// <summary>
	/// Can also be called directly. Outside ePLAY it gives no item; in ePOL it triggers a bomb
	/// effect sized by size instead.
	/// </summary>
	public void Dead(){
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("monster_death");

		state = STATE.eDEAD;
		animator.Play("death", 0, 0);
		GameController.Instance.AddScore(score);

		EffectManager.Instance.CoinDropEffect(posTrans.localPosition, dropCoin);

		if(GameController.Instance.state == GameController.STATE.ePLAY){
			EffectManager.Instance.POLFlyEffect(posTrans.localPosition);
			ItemManager.Instance.DropItem(posTrans.localPosition);
		}
		else if(GameController.Instance.state == GameController.STATE.ePOL){
			EffectManager.Instance.POLBombEffect(posTrans.localPosition, size);
		}
	}

	/// <summary>
	/// The only place the object is deactivated after death.
	/// </summary>
	protected void AfterDead(){
		state = STATE.eEND;
		this.gameObject.SetActive(false);
	}

	protected void Hit(){
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("PC_atk");

		animator.Play("hit", 0, 0);
	}

	/// <summary>
	/// The setter keeps the given list itself and drops its first point, so steering starts at the
	/// next waypoint.
	/// </summary>
	public List<Vector2> activePath {
		get { return _activePath; }
		set {
			_activePath = value;
			if (_activePath.Count > 0) _activePath.RemoveAt(0);
		}
	}
	
	/// <summary>
	/// Skips a new request while one is pending, or while the path's end is within about 0.224
	/// units of the player (sqrMagnitude 0.05).
	/// </summary>
	void Repath () {
		if (requests > 0) return;
		if (activePath.Count > 0) {
			Vector2 diff = new Vector2(GameController.Instance.player.localTrans.localPosition.x, 
			                           GameController.Instance.player.localTrans.localPosition.y) - activePath[activePath.Count - 1];
			if (diff.sqrMagnitude < 0.05f) return;
		}
		requests++;
		PolyNav2D.current.FindPath (posTrans.localPosition, GameController.Instance.player.localTrans.localPosition, SetPath);
	}
	
	/// <summary>
	/// Ignores callbacks when nothing is pending. A null or empty result keeps the current path.
	/// </summary>
	void SetPath (Vector2[] path) {
		if (requests == 0) return;
		requests--;
		if (path == null || path.Length == 0) return;
		activePath = path.ToList ();
	}

}

public class EnemyType101 : Enemy{

	/// <summary>
	/// Heads for the next waypoint while more than one remains, or straight at the player
	/// otherwise. It always moves forward. A waypoint counts as reached within 0.1 units.
	/// </summary>
	public override void Tick ( ){
		base.Tick();

		if(state == STATE.eMOVE){
			if(activePath.Count > 1){
				RotateTo(activePath[0]);
				
				if(Vector3.Distance(posTrans.localPosition, activePath[0]) < 0.1f)
					activePath.RemoveAt(0);
			}
			else {
				RotateTo(GameController.Instance.player.localTrans.localPosition);
			}

			Foward(moveSpeed);
		}
	}

	protected override void SpawnEvent(){
		// Only sizes 1 to 3 play a spawn sound.
		switch(size){
		case 1 : DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m_spawn01"); break;
		case 2 : DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m_spawn03"); break;
		case 3 : DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m_spawn06"); break;
		}
	}

}

public class EnemyType102 : Enemy{

	public Bullet.TYPE trapType;

	/// <summary>
	/// Same steering as EnemyType101.
	/// </summary>
	public override void Tick ( ){
		base.Tick();
		
		if(state == STATE.eMOVE){
			if(activePath.Count > 1){
				RotateTo(activePath[0]);
				
				if(Vector3.Distance(posTrans.localPosition, activePath[0]) < 0.1f)
					activePath.RemoveAt(0);			
			}
			else {
				RotateTo(GameController.Instance.player.localTrans.localPosition);
			}

			Foward(moveSpeed);
		}
	}

	/// <summary>
	/// Leaves a trap of trapType at the enemy's spot, then ends the enemy through AfterDead rather
	/// than Dead, so no score or drops are given.
	/// </summary>
	void SetTrap(){
		EffectManager.Instance.SetTrap(posTrans.localPosition, trapType, 5);

		AfterDead();
	}

	protected override void SpawnEvent(){
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m_spawn02");
	}

}

public class EnemyType202 : Enemy{

	public Bullet.TYPE bulletType;

	public float bulletSpeed;
	public float bulletAtk = 1;
	
	public float bulletCool = 2;
	public float bulletDelay = 0.5f;

	float bulletTimer;
	bool readyAction;

	/// <summary>
	/// Cycle: follow the path while it has more than one point. Near the end, it stands facing the
	/// player until bulletTimer reaches bulletCool (for example 2 s), then winds up for bulletDelay
	/// (0.5 s) and fires. bulletTimer does not advance while following the path.
	/// </summary>
	public override void Tick ( ){
		base.Tick();
		
		if(state == STATE.eMOVE){
			if(readyAction){

				if(animator.GetCurrentAnimatorStateInfo(0).IsName("move") ){
					// If the animator fell back to move, the ready clip restarts with bulletTimer
					// as its normalized time.
					animator.Play("ready", 0 , bulletTimer);
				}
								
				RotateTo(GameController.Instance.player.localTrans.localPosition);

				bulletTimer += Time.deltaTime;

				if(bulletTimer >= bulletDelay){
					bulletTimer = 0;

					readyAction = false;

					Fire();
				}
			}
			else if(activePath.Count > 1){
				Foward(moveSpeed);
				RotateTo(activePath[0]);
				
				if(Vector3.Distance(posTrans.localPosition, activePath[0]) < 0.1f)
					activePath.RemoveAt(0);
			}
			else {
				RotateTo(GameController.Instance.player.localTrans.localPosition);

				bulletTimer += Time.deltaTime;

				if(bulletTimer >= bulletCool){
					bulletTimer = 0;
					readyAction = true;

					animator.Play("ready");
				}
			}
		}
	}

	void Fire(){
		if(bulletType == Bullet.TYPE.NORMAL){
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("obj_shoot01");
		}
		else {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("obj_shoot02");
		}

		animator.Play("go");

		// The shot travels along the current facing at bulletSpeed.
		Vector2 forwardDir = new Vector2 (Mathf.Cos((rotTrans.eulerAngles.z + 90) * Mathf.Deg2Rad), 
		                                  Mathf.Sin((rotTrans.eulerAngles.z + 90) * Mathf.Deg2Rad)).normalized * bulletSpeed;
		EffectManager.Instance.FireBullet(posTrans.localPosition, forwardDir, bulletType, bulletAtk);
	}

	protected override void SpawnEvent(){
		if(bulletType == Bullet.TYPE.NORMAL){
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m_spawn04");
		}
		else {
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m_spawn05");
		}
	}

	/// <summary>
	/// Clears the fire cycle so a reused enemy does not start mid wind-up.
	/// </summary>
	protected override void ResetData(){
		bulletTimer = 0;
		readyAction = false;
	}
}

public class EnemyType302 : Enemy{

	public float dashCool = 2;
	public float dashDelay = 0.5f;
	public float dashSpeed;

	float dashTimer;
	float moveTime;

	int actionState;

	/// <summary>
	/// actionState 0 moves, 1 aims and winds up, and 2 dashes. dashTimer runs in every phase,
	/// including while following the path.
	/// </summary>
	public override void Tick (){
		base.Tick();

		if(state == STATE.eMOVE){
			dashTimer += Time.deltaTime;

			switch(actionState){
			case 0 : //Move
				if(activePath.Count > 1){
					Foward(moveSpeed);
					RotateTo(activePath[0]);
					
					if(Vector3.Distance(posTrans.localPosition, activePath[0]) < 0.1f)
						activePath.RemoveAt(0);
				}
				else if(dashTimer < dashCool){
					Foward(moveSpeed);
					RotateTo(GameController.Instance.player.localTrans.localPosition);
				}
				else {
					actionState = 1;
					animator.Play("ready");
				}
				break;
			case 1 : //Ready
				// Winds up until dashCool + dashDelay, for example 2 + 0.5 s, while still turning
				// toward the player.
				if(dashTimer < dashCool + dashDelay){
					if(animator.GetCurrentAnimatorStateInfo(0).IsName("move") ){
						animator.Play("ready", 0 , dashTimer);
					}

					RotateTo(GameController.Instance.player.localTrans.localPosition);
				}
				else {
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m302_dash");
					actionState = 2;

					Vector3 dir = GameController.Instance.player.localTrans.localPosition - posTrans.localPosition;
					// Dash time is the distance to the player over dashSpeed, plus up to ±0.1 s.
					// Example: 3 units at speed 6 gives 0.4 to 0.6 s.
					moveTime = dir.magnitude / dashSpeed + Random.Range(-0.1f, 0.1f);
					animator.Play("go");
				}
				break;
			case 2 : //Dash
				if(moveTime > 0){
					moveTime -= Time.deltaTime;
					// No turning during the dash, so it keeps the heading it had at launch.
					Foward(dashSpeed);
				}
				else {
					// Back to moving, with a fresh cooldown.
					actionState = 0;
					dashTimer = 0;
					animator.Play("move");
				}
				break;
			}


		}
	}

	protected override void SpawnEvent(){
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("m_spawn06");
	}

	protected override void ResetData(){
		dashTimer = 0;
		actionState = 0;
	}

}

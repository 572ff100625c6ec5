/*
 * When Tick is called, moves this animated object onto the player's position; Play starts the POL
 * state. Bomb and Finish only forward to GameController.
 */
using UnityEngine;

public class POLAnimator : MonoBehaviour
{
	private Transform localTrans;

	private Animator animator;

	private void Awake()
	{
		localTrans = transform;
		animator = GetComponent<Animator>();
	}

	public void Tick()
	{
		localTrans.localPosition = Singleton<GameController>.Instance.player.localTrans.localPosition;
	}

	public void Play()
	{
		animator.Play("POL");
	}

	public void Bomb()
	{
		Singleton<GameController>.Instance.POLBomb();
	}

	public void Finish()
	{
		Singleton<GameController>.Instance.POLFinish();
	}
}

/*
 * Virtual joystick: drag callbacks set a direction of length at most 1 from the touch point.
 * Update draws the stick offset by that direction, or recenters it and zeroes the direction once
 * released.
 */
using UnityEngine;

public class MovePad : MonoBehaviour
{
	public Camera eventCamera;

	public Transform pad;

	public Transform stick;

	public bool isTouch;

	public Vector3 direction;

	private Vector3 lastPos;

	private void Awake()
	{
		isTouch = false;
	}

	private void Update()
	{
		if (isTouch)
		{
			stick.position = pad.position + direction * 0.1f;
		}
		else
		{
			stick.localPosition = pad.localPosition;
			direction = Vector3.zero;
		}
	}

	public void onDragStart()
	{
		isTouch = true;
	}

	public void onDragEnd()
	{
		isTouch = false;
	}

	public void onDrag()
	{
		lastPos = UICamera.lastWorldPosition;
		direction = Vector2.ClampMagnitude(lastPos - pad.position, 0.1f) * 10f;
	}
}

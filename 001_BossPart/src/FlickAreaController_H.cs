/*
 * Turns an NGUI press and release into a horizontal flick or a tap. The press position is stored;
 * on release, a horizontal move larger than FlickDistance raises a flick event, and anything
 * smaller raises Tap.
 */
using System;
using UnityEngine;

public class FlickAreaController_H : MonoBehaviour
{
	private Vector2 m_vTouchPos;

	public float FlickDistance = 10f;

	public event Action LeftFlick;

	public event Action RightFlick;

	public event Action Tap;

	private void Start()
	{
		this.m_vTouchPos = Vector2.zero;
	}

	private void OnPress(bool isDown)
	{
		Vector2 lastTouchPosition = UICamera.lastTouchPosition;
		if (isDown)
		{
			// Vector2.zero means no press is recorded, so only the first press of a gesture sets
			// the start point.
			if (this.m_vTouchPos == Vector2.zero)
			{
				this.m_vTouchPos = lastTouchPosition;
			}
		}
		else
		{
			// The delta is start minus end, so a leftward drag is positive and raises RightFlick:
			// start x 300 and end 250 give 50, which exceeds 10.
			float deltaX = this.m_vTouchPos.x - lastTouchPosition.x;
			if (Mathf.Abs(deltaX) > this.FlickDistance)
			{
				if (deltaX > 0f)
				{
					if (this.RightFlick != null)
					{
						this.RightFlick();
					}
				}
				else if (deltaX < 0f && this.LeftFlick != null)
				{
					this.LeftFlick();
				}
			}
			else if (this.Tap != null)
			{
				this.Tap();
			}
			// Cleared after every release so the next press starts a new gesture.
			this.m_vTouchPos = Vector2.zero;
		}
	}
}

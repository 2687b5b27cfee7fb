/*
 * Keeps a HUD hint over a world-space target each frame, projecting the target through the camera
 * for its layer and back through the UI camera. Its widgets are disabled while the target is off
 * screen, and the object destroys itself once the target is gone. Pause and resume game events
 * switch between a fade tween and a pulsing colour tween.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TweenAlpha), typeof(TweenColor))]
public class HintItemInHUD : MonoBehaviour
{
	private TweenAlpha m_showTween;

	private TweenColor m_pulseTween;

	private Transform m_target;

	private Transform m_trans;

	private Camera m_gameCam;

	private Camera m_uiCam;

	private Vector3 m_pos;

	private bool m_visible = true;

	public Transform Target
	{
		get
		{
			return this.m_target;
		}
		set
		{
			this.m_target = value;
		}
	}

	public HintItemInHUD()
	{
	}

	private void LateUpdate()
	{
		if (this.m_target == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		this.m_pos = this.m_gameCam.WorldToViewportPoint(this.m_target.position);
		// Visible only when in front of the camera (z > 0) and strictly inside the 0 to 1 viewport
		// range; for example, (0.5, 1.0, 3) is hidden because y must be below 1.
		bool visible = (this.m_pos.z <= 0f || this.m_pos.x <= 0f || this.m_pos.x >= 1f || this.m_pos.y <= 0f ? false : this.m_pos.y < 1f);
		// Widgets are toggled only when visibility changes, not every frame.
		if (this.m_visible != visible)
		{
			this.m_visible = visible;
			UIWidget[] widgets = base.gameObject.GetComponentsInChildren<UIWidget>();
			for (int i = 0; i < widgets.Length; i++)
			{
				widgets[i].enabled = this.m_visible;
			}
		}
		if (this.m_visible)
		{
			this.m_pos = this.m_uiCam.ViewportToWorldPoint(this.m_pos);
			// z is zeroed so the hint sits on the UI plane.
			this.m_pos.z = 0f;
			this.m_trans.position = this.m_pos;
		}
	}

	private void OnDestroy()
	{
		GameEventManager.Instance.Unsubscribe(new OnGameEventFn(this.OnGamePause), GameEvent.GamePause);
		GameEventManager.Instance.Unsubscribe(new OnGameEventFn(this.OnGameResume), GameEvent.GameResume);
	}

	private void OnGamePause(GameEvent evt, GameObject instigator, GameEventArgs args)
	{
		this.m_pulseTween.enabled = false;
		this.m_showTween.enabled = true;
		this.m_showTween.PlayReverse();
	}

	private void OnGameResume(GameEvent evt, GameObject instigator, GameEventArgs args)
	{
		this.m_showTween.enabled = false;
		this.m_pulseTween.enabled = true;
		this.m_pulseTween.PlayForward();
	}

	private void Start()
	{
		// Target must be assigned before Start runs, or the object is destroyed without finding
		// cameras or subscribing.
		if (this.m_target == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		this.m_trans = base.transform;
		this.m_gameCam = NGUITools.FindCameraForLayer(this.m_target.gameObject.layer);
		this.m_uiCam = NGUITools.FindCameraForLayer(base.gameObject.layer);
		this.m_showTween = base.GetComponent<TweenAlpha>();
		this.m_pulseTween = base.GetComponent<TweenColor>();
		GameEventManager.Instance.Subscribe(new OnGameEventFn(this.OnGamePause), GameEvent.GamePause);
		GameEventManager.Instance.Subscribe(new OnGameEventFn(this.OnGameResume), GameEvent.GameResume);
	}
}

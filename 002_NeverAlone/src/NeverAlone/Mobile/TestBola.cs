/*
 * Debug harness that feeds fake input to the VirtualGamepad to replay bola throw sequences. OnGUI
 * draws four buttons while no sequence is running, and each button starts a coroutine. Each
 * coroutine sets m_isRunning and finds the gamepad on first use. It then holds Right, taps
 * Horizontal2, presses the screen, drags over time, releases, and finally clears m_isRunning.
 * FakePress and FakeRelease deliver actions by broadcasting messages to the gamepad's object tree.
 */
using UnityEngine;
using System.Collections;

namespace NeverAlone.Mobile {
public class TestBola : MonoBehaviour {
	
	/// <summary>
	/// This is found with FindObjectOfType on the first run and cached; if no VirtualGamepad
	/// exists, the first call on it throws a NullReferenceException.
	/// </summary>
	private VirtualGamepad m_virtualGamepad = null;
	/// <summary>
	/// While true, OnGUI draws no buttons, so only one sequence runs at a time.
	/// </summary>
	private bool m_isRunning = false;
	private void OnGUI()
	{
		if (!m_isRunning) {
			// Buttons are 250 by 100 with 10-pixel gaps, placed at x = 10, 270, 530 and 790.
			Rect buttonRect = new Rect (10.0f, 10.0f, 250.0f, 100.0f);
			bool buttonState;
			buttonState = GUI.Button (buttonRect, "RUN/AIM/THROW/RESUME");
			if (buttonState == true) {
				StartCoroutine (TestRunAimThrowResumeRunning ());
			}
			buttonRect.x += buttonRect.width + 10.0f;
			buttonState = GUI.Button (buttonRect, "RUN/STOP/AIM/THROW/RESUME");
			if (buttonState == true) {
				StartCoroutine (TestRunStopAimThrowResumeRunning ());
			}
			buttonRect.x += buttonRect.width + 10.0f;
			buttonState = GUI.Button (buttonRect, "RUN/AIM/CANCEL/RESUME");
			if (buttonState == true) {
				StartCoroutine (TestRunAimCancelResumeRunning ());
			}
			buttonRect.x += buttonRect.width + 10.0f;
			buttonState = GUI.Button (buttonRect, "RUN/AIM/STOP/THROW/RESUME");
			if (buttonState == true) {
				StartCoroutine (TestRunAimStopThrowResumeRunning ());
			}
		}
	}
	
	private IEnumerator TestTapScreenImmediatelyAfterThrow()
	{
		m_isRunning = true;
		if (m_virtualGamepad == null) {
			m_virtualGamepad = (VirtualGamepad)FindObjectOfType (typeof(VirtualGamepad));
		}
		m_virtualGamepad.OnButtonBolaPress ();
		yield return new WaitForEndOfFrame ();
		// The tap point is 95% of the screen width at half the screen height.
		Vector2 tapPos = new Vector2 (Screen.width * 0.95f, Screen.height * 0.5f);
		m_virtualGamepad.FakeScreenPress (tapPos);
		yield return new WaitForEndOfFrame ();
		m_virtualGamepad.OnButtonBolaRelease ();
		yield return new WaitForEndOfFrame ();
		m_virtualGamepad.FakeScreenRelease (tapPos);
		m_isRunning = false;
	}
	
	private IEnumerator TestRunAimThrowResumeRunning()
	{
		m_isRunning = true;
		if (m_virtualGamepad == null) {
			m_virtualGamepad = (VirtualGamepad)FindObjectOfType (typeof(VirtualGamepad));
		}
		FakePress (InputAction.Action.Right);
		yield return new WaitForSeconds (1.0f);
		FakePress (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (0.1f);
		FakeRelease (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (1.0f);
		
		// startPos is 98% of the screen size, so on 1920x1080 it is (1881.6, 1058.4).
		Vector2 startPos = new Vector2 ((float)Screen.width, (float)Screen.height) * 0.98f;
		// Dividing by 0.5 doubles the height, so on 1920x1080 throwPos is (1881.6, 2116.8).
		Vector2 throwPos = new Vector2 ((float)Screen.width, Screen.height / 0.5f) * 0.98f;
		m_virtualGamepad.FakeScreenPress (startPos);
		float aimDur = 1.0f;
		float aimTimer = aimDur;
		// The Lerp weight aimTimer/aimDur falls from 1 toward 0, so the drag moves from startPos
		// toward throwPos; after 0.5 s of a 1 s aim it sits at the midpoint.
		while (aimTimer > 0.0f)
		{
			m_virtualGamepad.FakeScreenDrag (Vector2.Lerp (throwPos, startPos, Mathf.Clamp01 (aimTimer / aimDur)));
			yield return new WaitForEndOfFrame();
			aimTimer -= Time.deltaTime;
		}
		// The release is sent at throwPos, past the last drag point, which stops just short of it.
		m_virtualGamepad.FakeScreenRelease (throwPos);
		yield return new WaitForSeconds (2.0f);

		// Right stays held through the whole throw and is released 2 seconds after it.
		FakeRelease (InputAction.Action.Right);
		m_isRunning = false;
	}

	private IEnumerator TestRunStopAimThrowResumeRunning()
	{
		m_isRunning = true;
		if (m_virtualGamepad == null) {
			m_virtualGamepad = (VirtualGamepad)FindObjectOfType (typeof(VirtualGamepad));
		}
		FakePress (InputAction.Action.Right);
		yield return new WaitForSeconds (1.0f);
		// In this sequence the character stops before aiming, and Right is pressed again 0.3
		// seconds after the throw.
		FakeRelease (InputAction.Action.Right);
		FakePress (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (0.1f);
		FakeRelease (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (1.0f);
		
		Vector2 startPos = new Vector2 ((float)Screen.width, (float)Screen.height) * 0.98f;
		Vector2 throwPos = new Vector2 ((float)Screen.width, Screen.height / 0.5f) * 0.98f;
		m_virtualGamepad.FakeScreenPress (startPos);
		float aimDur = 1.0f;
		float aimTimer = aimDur;
		while (aimTimer > 0.0f)
		{
			m_virtualGamepad.FakeScreenDrag (Vector2.Lerp (throwPos, startPos, Mathf.Clamp01 (aimTimer / aimDur)));
			yield return new WaitForEndOfFrame();
			aimTimer -= Time.deltaTime;
		}
		m_virtualGamepad.FakeScreenRelease (throwPos);
		yield return new WaitForSeconds (0.3f);

		FakePress (InputAction.Action.Right);
		yield return new WaitForSeconds (2.0f);
		FakeRelease (InputAction.Action.Right);
		m_isRunning = false;
	}
	
	private IEnumerator TestRunAimCancelResumeRunning()
	{
		m_isRunning = true;
		if (m_virtualGamepad == null) {
			m_virtualGamepad = (VirtualGamepad)FindObjectOfType (typeof(VirtualGamepad));
		}
		FakePress (InputAction.Action.Right);
		yield return new WaitForSeconds (1.0f);
		FakePress (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (0.1f);
		FakeRelease (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (1.0f);
		
		Vector2 startPos = new Vector2 ((float)Screen.width, (float)Screen.height) * 0.98f;
		Vector2 throwPos = new Vector2 ((float)Screen.width, Screen.height / 0.5f) * 0.98f;
		m_virtualGamepad.FakeScreenPress (startPos);
		float aimDur = 1.0f;
		float aimTimer = aimDur;
		while (aimTimer > 0.0f)
		{
			m_virtualGamepad.FakeScreenDrag (Vector2.Lerp (throwPos, startPos, Mathf.Clamp01 (aimTimer / aimDur)));
			yield return new WaitForEndOfFrame();
			aimTimer -= Time.deltaTime;
		}
		// The release point (0, 0.5) is far from the drag path, which is the case labelled CANCEL
		// on its button.
		m_virtualGamepad.FakeScreenRelease (new Vector2(0.0f, 0.5f));
		yield return new WaitForSeconds (2.0f);

		FakeRelease (InputAction.Action.Right);
		m_isRunning = false;
	}
	
	private IEnumerator TestRunAimStopThrowResumeRunning()
	{
		m_isRunning = true;
		if (m_virtualGamepad == null) {
			m_virtualGamepad = (VirtualGamepad)FindObjectOfType (typeof(VirtualGamepad));
		}
		FakePress (InputAction.Action.Right);
		yield return new WaitForSeconds (1.0f);
		FakePress (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (0.1f);
		FakeRelease (InputAction.Action.Horizontal2);
		yield return new WaitForSeconds (1.0f);
		
		Vector2 startPos = new Vector2 ((float)Screen.width, (float)Screen.height) * 0.98f;
		Vector2 throwPos = new Vector2 ((float)Screen.width, Screen.height / 0.5f) * 0.98f;
		m_virtualGamepad.FakeScreenPress (startPos);
		// The aim lasts 3 seconds, and Right is released once the timer drops below 1.5 seconds,
		// halfway through the drag.
		float aimDur = 3.0f;
		float aimTimer = aimDur;
		bool hasStopped = false;
		while (aimTimer > 0.0f)
		{
			m_virtualGamepad.FakeScreenDrag (Vector2.Lerp (throwPos, startPos, Mathf.Clamp01 (aimTimer / aimDur)));
			yield return new WaitForEndOfFrame();
			aimTimer -= Time.deltaTime;
			// hasStopped makes sure the Right release is sent only once during the loop.
			if (!hasStopped && aimTimer < aimDur / 2.0f) {
				FakeRelease (InputAction.Action.Right);
				hasStopped = true;
			}
		}
		m_virtualGamepad.FakeScreenRelease (throwPos);
		yield return new WaitForSeconds (3.0f);

		FakePress (InputAction.Action.Right);
		yield return new WaitForSeconds (2.0f);
		FakeRelease (InputAction.Action.Right);
		m_isRunning = false;
		
	}

	private void FakePress(InputAction.Action a)
	{
		// BroadcastMessage calls OnFakePress on every script on the gamepad's GameObject and its
		// children; by default Unity logs an error when no script receives it.
		m_virtualGamepad.BroadcastMessage ("OnFakePress", a);
	}
	
	private void FakeRelease(InputAction.Action a)
	{
		m_virtualGamepad.BroadcastMessage ("OnFakeRelease", a);
	}
	
};

}

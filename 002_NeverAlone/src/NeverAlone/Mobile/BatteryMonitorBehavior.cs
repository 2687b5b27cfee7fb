/*
 * Listens to a Java battery-level monitor and raises the DeviceBatteryLow game event when the
 * battery turns low. Awake builds the monitor with a listener proxy, and enabling or disabling the
 * component starts or stops it. The Java callbacks only record the latest state, and Update turns
 * a change of state into at most one event per frame.
 */
using UnityEngine;
using System;

namespace NeverAlone.Mobile {

public class BatteryMonitorBehavior : MonoBehaviour {

	public enum BatteryState {
		Low,
		Okay
	}

	AndroidJavaObject m_monitorObject;
	BatteryState m_curState = BatteryState.Okay;
	BatteryState m_prevState = BatteryState.Okay;

	/// <summary>
	/// Java invokes OnBatteryLow and OnBatteryOkay by name through the monitor's Listener
	/// interface.
	/// </summary>
	private class BatteryListenerProxy : AndroidJavaProxy {
		Action m_onBatteryLow;
		Action m_onBatteryOkay;

		public BatteryListenerProxy(Action onBatteryLow, Action onBatteryOkay)
			: base("com.albedor.unityplugins.BatteryLevelMonitor$Listener" ) {

			m_onBatteryLow = onBatteryLow;
			m_onBatteryOkay = onBatteryOkay;
		}

		public void OnBatteryLow() {
			if( m_onBatteryLow != null ) {
				m_onBatteryLow();
			}
		}

		public void OnBatteryOkay() {
			if( m_onBatteryOkay != null ) {
				m_onBatteryOkay();
			}
		}
	}

	public BatteryState CurrentState {
		get { return m_curState; }
	}

	void Awake() {
		var playerClass =  new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		var activity = playerClass.GetStatic<AndroidJavaObject>( "currentActivity" );

		m_monitorObject = new AndroidJavaObject( "com.albedor.unityplugins.BatteryLevelMonitor",
			activity,
			new BatteryListenerProxy( OnBatteryLow, OnBatteryOkay ));
	}

	void OnEnable() {
		m_monitorObject.Call( "Start" );
	}

	void OnDisable() {
		m_monitorObject.Call( "Stop" );
	}

	void Update() {
		if( m_curState != m_prevState ) {

			// Only a change to Low fires an event, and a change back to Okay just updates
			// m_prevState.
			switch( m_curState ) {
				case BatteryState.Low:
					GameEventManager.Instance.FireEvent( GameEvent.DeviceBatteryLow, gameObject, null );
					break;
			}

			m_prevState = m_curState;
		}
	}

	void OnBatteryLow() {
		Debug.Log("LorneTra - LowBatteryEventReceiver.OnBatteryLow" );
		m_curState = BatteryState.Low;
	}

	void OnBatteryOkay() {
		Debug.Log("LorneTra - LowBatteryEventReceiver.OnBatteryOkay" );
		m_curState = BatteryState.Okay;
	}
}

} // namespace NeverAlone.Mobile

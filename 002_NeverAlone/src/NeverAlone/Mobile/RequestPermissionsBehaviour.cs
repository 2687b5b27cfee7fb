/*
 * Makes sure the app holds the external-storage write permission before invoking OnRequestGranted.
 * Awake creates the RuntimePermissions wrapper that Start needs, and Start requests the permission
 * if it is missing. The permission callbacks only set m_status, and Update reacts to that status
 * each frame by hiding or showing the two popup pages.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using MIVIRO;

namespace NeverAlone.Mobile {
	public class RequestPermissionsBehaviour : MonoBehaviour {
		[Serializable] public class RequestGrantedEvent : UnityEvent {}

		private enum Status {
			PermissionGranted,
			PermissionDenied,
			PermissionDeniedForever,
			RequestPending,
			RequestPolling,
			RequestCompleted
		}

		RuntimePermissions m_permissions;

		[SerializeField] private UI.PermissionsPopupUIPage m_appSettingsPromptPage;
		[SerializeField] private UI.PermissionsPopupUIPage m_requiresPermissionPage;
		[SerializeField] private RequestGrantedEvent m_onRequestGranted = new RequestGrantedEvent();

		public RequestGrantedEvent OnRequestGranted { 
			get {return m_onRequestGranted;} 
			set { m_onRequestGranted = value; } 
		}

		Status m_status = Status.RequestPending;

		public void RequestPermissions() {
			string[] permissions = { RuntimePermissions.c_writePermissionString };
			m_permissions.RequestPermissions(permissions, OnPermissionAccepted, OnPermissionDenied);
			m_status = Status.RequestPending;
		}

		public void OpenAppSettings() {
			m_permissions.OpenPermissionsSettings();
		}

		/// <summary>
		/// Callbacks for any other permission string leave the status unchanged.
		/// </summary>
		void OnPermissionAccepted(string permission) {
			if (permission == RuntimePermissions.c_writePermissionString) {
				m_status = Status.PermissionGranted;
			}
		}

		void OnPermissionDenied(string permission, bool neverAskAgain) {
			if (permission == RuntimePermissions.c_writePermissionString) {
				if (neverAskAgain) {
					m_status = Status.PermissionDeniedForever;
				} else {
					m_status = Status.PermissionDenied;
				}
			}
		}

		void Awake() {
			m_permissions = new RuntimePermissions();
		}

		void Start() {
			m_status = Status.PermissionGranted;

			if (m_permissions.HasPermission(RuntimePermissions.c_writePermissionString)) {
				m_status = Status.PermissionGranted;
			} else {
				RequestPermissions();
			}
		}

		/// <summary>
		/// Granted hides both pages, fires OnRequestGranted and moves to RequestCompleted, so the
		/// event fires once per grant. A plain denial shows the explanation page and waits in
		/// RequestPending until another callback sets a new status, such as after
		/// RequestPermissions is called again. A permanent denial shows the settings prompt and
		/// moves to RequestPolling, which checks the permission every frame so a grant made in app
		/// settings is picked up.
		/// </summary>
		void Update() {
			switch (m_status) {
			case Status.PermissionGranted:
				if (m_appSettingsPromptPage.Active) {
					m_appSettingsPromptPage.OnHide(true);
				}

				if (m_requiresPermissionPage.Active) {
					m_requiresPermissionPage.OnHide(true);
				}
				OnRequestGranted.Invoke ();
				m_status = Status.RequestCompleted;
				break;
			case Status.PermissionDenied:
				m_requiresPermissionPage.OnShow(true);
				m_status = Status.RequestPending;
				break;
			case Status.PermissionDeniedForever:
				m_appSettingsPromptPage.OnShow(true);
				m_status = Status.RequestPolling;
				break;
			case Status.RequestPolling:
				if (m_permissions.HasPermission(RuntimePermissions.c_writePermissionString)) {
					m_status = Status.PermissionGranted;
				}
				break;
			default:
				break;
			}
		}
	}
}

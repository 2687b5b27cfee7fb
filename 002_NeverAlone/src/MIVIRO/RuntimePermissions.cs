/*
 * Wraps Java plugin calls for Android runtime permissions on the current Unity activity. The
 * constructor looks up the activity and the plugin class once. Permission checks and the settings
 * shortcut are direct static calls. Requests are posted to the Android UI thread and answered
 * later through a PermissionRequestProxy, which forwards the outcome to the caller's delegates.
 */
using System;
using UnityEngine;

namespace MIVIRO {
	public class RuntimePermissions {

		public static readonly string c_writePermissionString = "android.permission.WRITE_EXTERNAL_STORAGE";
		public static readonly string c_readPhoneStatePermissionString = "android.permission.READ_PHONE_STATE";

		AndroidJavaClass m_unityPlayerClass;
		AndroidJavaObject m_activityObject;
		AndroidJavaClass m_permissionsClass;

		public RuntimePermissions() {
			m_unityPlayerClass =  new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			// currentActivity is the static field through which Unity's player exposes its running
			// Android activity, and every call below passes it to the plugin.
			m_activityObject = m_unityPlayerClass.GetStatic<AndroidJavaObject>( "currentActivity" );
			m_permissionsClass = new AndroidJavaClass("com.albedor.unityplugins.Permissions");
		}

		public bool HasPermission( string permission ) {
			return m_permissionsClass.CallStatic<bool>(
				"HasPermission",
				m_activityObject,
				permission);
		}

		public bool ShouldShowRequestPermissionRationale( string permission ) {
			return m_permissionsClass.CallStatic<bool>(
				"ShouldShowRequestPermissionRationale",
				m_activityObject,
				permission);
		}

		public void RequestPermission(string permission, Action<string> onPermissionAccepted, Action<string, bool> onPermissionDenied) {
			// The request object is built inside runOnUiThread, so this method returns before any
			// callback, and results arrive only through the proxy.
			m_activityObject.Call("runOnUiThread", new AndroidJavaRunnable( () => {
					var source = new AndroidJavaObject(
						"com.albedor.unityplugins.RuntimePermissionsRequest", // Android class name
						m_activityObject, // Constructor parameters
						permission, // Requested permission
						new PermissionRequestProxy( // Handles request results
							onPermissionAccepted,
							onPermissionDenied ));
				}));
		}

		/// <summary>
		/// Takes the same path as RequestPermission but passes the whole array to the plugin in one
		/// request.
		/// </summary>
		public void RequestPermissions(string[] permissions, Action<string> onPermissionAccepted, Action<string, bool> onPermissionDenied) {
			m_activityObject.Call("runOnUiThread", new AndroidJavaRunnable( () => {
				var source = new AndroidJavaObject(
					"com.albedor.unityplugins.RuntimePermissionsRequest", // Android class name
					m_activityObject, // Constructor parameters
					permissions, // Requested permissions
					new PermissionRequestProxy( // Handles request results
						onPermissionAccepted,
						onPermissionDenied ));
			}));
		}

		public void OpenPermissionsSettings() {
			m_permissionsClass.CallStatic("OpenAppSettings", m_activityObject);
		}

		/// <summary>
		/// Java calls OnRequestAccepted and OnRequestDenied by name through the Listener interface,
		/// so their names and parameter lists must match it. Null delegates are skipped.
		/// </summary>
		private sealed class PermissionRequestProxy : AndroidJavaProxy {
			Action<string> m_onAcceptAction;
			Action<string, bool> m_onDenyAction;

			public PermissionRequestProxy(Action<string> onAcceptAction, Action<string, bool> onDenyAction) : base("com.albedor.unityplugins.RuntimePermissionsRequest$Listener") {
				this.m_onAcceptAction = onAcceptAction;
				this.m_onDenyAction = onDenyAction;
			}

			public void OnRequestAccepted(string permission) {
				if (this.m_onAcceptAction != null) {
					this.m_onAcceptAction(permission);
				}
			}

			public void OnRequestDenied(string permission, bool neverAskAgain) {
				if (this.m_onDenyAction != null) {
					this.m_onDenyAction(permission, neverAskAgain);
				}
			}
		}
	}

}

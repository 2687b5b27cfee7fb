/*
 * Picks rendering quality and screen resolution for mobile devices, and loads resources meant for
 * phone-sized or tablet-sized screens. Screen size and device category are measured once on first
 * use and cached in static fields. OnLateStart sets the quality flags and camera modes, fixes the
 * quality level and then shrinks the render resolution. The current quality level decides which
 * optimization each Optimizable object receives, and ForceFogDisabled re-applies that choice
 * across a Zone.
 */
using UnityEngine;

namespace NeverAlone {
	public class QualityManager : IAgent {
		// devices whose screen is at least this many inches wide count as tablets
		const float TABLET_SIZE_THRESHOLD_INCHES = 7.0f;
		/// <summary>
		/// Physical screen size (width, height) in inches, filled by EnsureDeviceInfoInit.
		/// </summary>
		static Vector2 m_deviceDimsInches = Vector2.zero;

		enum DeviceCategory {
			Phone,
			Tablet
		}
		static DeviceCategory m_category;
		static bool m_deviceInfoInit;

		public enum QualityLevel {
			FAST = 0,
			NORMAL = 1,
			BEAUTIFUL = 2
		}

		static bool m_qualityHigh;

		public QualityManager() {
		}

		public static bool qualityHigh {
			get {
				return m_qualityHigh;
			}
		}

		public static QualityLevel qualityLevel {
			get {
				EnsureQualityLevelConfigured();
				int typecast = (int)QualitySettings.GetQualityLevel();
				return (QualityLevel)typecast;
			}
		}

		static DeviceCategory deviceCategory {
			get {
				EnsureDeviceInfoInit();
				return m_category;
			}
		}

		static Vector2 deviceDimsInches {
			get {
				EnsureDeviceInfoInit();
				return m_deviceDimsInches;
			}
		}

		static string deviceCategoryResourceSuffix {
			get {
				switch(deviceCategory) {
				case DeviceCategory.Tablet:
					return "Tablet";
				default:
					return "Mobile";
				}
			}
		}

		public static bool forceFogDisabled { get; private set; }
		public static void ForceFogDisabled(bool disabled) {
			forceFogDisabled = disabled;
			QualityManager qm = Game.Acquire<QualityManager>();
			Zone zone = Object.FindObjectOfType<Zone>();
			// Re-applies the current quality optimization to every multiplexing optimizer in the
			// first Zone found, so the new fog flag takes effect; this needs a Zone in the scene.
			zone.VisitAll<OptimizeByMultiplexing>((OptimizeByMultiplexing o) => {
				qm.ApplyOptimization(o);
			});
		}

		public static T LoadDeviceSpecificResource<T>(bool addTabletSizeSuffix = false) where T : Object {
			EnsureDeviceInfoInit();

			// For example, a Texture2D on a 9-inch-wide tablet with the suffix requested resolves
			// to "Mobile/Texture2DTablet_medium".
			string res = "Mobile/" + typeof(T).Name + deviceCategoryResourceSuffix;
			if(deviceCategory == DeviceCategory.Tablet && addTabletSizeSuffix) {
				float inches = deviceDimsInches.x;

				if(inches < 8.0f) {
					res += "_small";
				} else if (inches < 10.0f) {
					res += "_medium";
				} else {
					res += "_large";
				}
			}

			return Resources.Load<T>(res);
		}

		static void EnsureDeviceInfoInit() {
			if(m_deviceInfoInit) {
				return;
			}

			// The flag is set before measuring, so the values are only computed once for the whole
			// session.
			m_deviceInfoInit = true;

			// For example, 1536 pixels at 192 dpi gives 8 inches.
			m_deviceDimsInches = new Vector2(Screen.width / Screen.dpi, Screen.height / Screen.dpi);

			float aspectRatio = (float) Screen.width / Screen.height;

			// A screen this square or squarer counts as a tablet whatever its size; only wider
			// aspects fall back to the inch threshold.
			if (aspectRatio <= 1.3793103f)
				m_category = DeviceCategory.Tablet;
			else if (m_deviceDimsInches.x < TABLET_SIZE_THRESHOLD_INCHES)
				m_category = DeviceCategory.Phone;
			else
				m_category = DeviceCategory.Tablet;

		}
		public void OnLateStart () {
			bool really_high_quality = false;
			// Not every high end device is capable of high end quality settings.
			if(SystemInfo.deviceModel == "LGE Nexus 6") {
				really_high_quality = true;
			}
			// High quality is enabled only for one exact device model string; every other device
			// gets false.
			SetQuality(really_high_quality);
			EnsureQualityLevelConfigured();
			EnsureScreenConfigured();
		}
		public static void SetQuality(bool high_quality) {
			m_qualityHigh = high_quality;
			// Each quality change also clears any forced fog override.
			ForceFogDisabled(false);
			OptimizeCameras.SetVignetteMode(OptimizeCameras.VignetteMode.GEOMETRY);
			OptimizeCameras.SetDepthMode(OptimizeCameras.DepthMode.SOFT_FOG);
			ColorCorrectionCamera.OverrideMode(ColorCorrectionCamera.Mode.LinearToGamma);
		}

		public bool disableOutlineGlow {
			get {
				return true;
			}
		}

		public void ApplyOptimization(Optimizable o) {
            // A Unity quality level outside 0 to 2 matches no case, so the object is left
            // unchanged.
            switch (qualityLevel)
            {
                case QualityLevel.FAST: o.OptimizeForLowQualityDevice(); break;
                case QualityLevel.NORMAL: o.OptimizeForMidQualityDevice(); break;
                case QualityLevel.BEAUTIFUL: o.OptimizeForHighQualityDevice(); break;
            }
		}
		
		bool hasConfiguredScreen { get; set; }
		public void EnsureScreenConfigured() {
			EnsureDeviceInfoInit();
			if(hasConfiguredScreen) {
				return;
			}
			ConfigureScreen();
		}

		static bool hasConfiguredQualityLevel { get; set; }
		static void EnsureQualityLevelConfigured() {
			if(hasConfiguredQualityLevel) {
				return;
			}
			ConfigureQualityLevel();
			hasConfiguredQualityLevel = true;
		}

		static void ConfigureQualityLevel() {

			QualityLevel quality;

            quality = QualityLevel.BEAUTIFUL;

			QualitySettings.SetQualityLevel((int) quality);
		}

		public Vector2 renderScreenSize { get; set; }
		void ConfigureScreen() {
			renderScreenSize = new Vector2(Screen.width, Screen.height);

			hasConfiguredScreen = true;

			// Max texture size for the TRILOGY FIVE Android tablet is showing
			// as 2048 but it has a larger width than height
			if(Screen.width > 1024) {
				// Keeps the aspect ratio, so 2048x1536 becomes 1024x768.
				ResizeScreenTo(1024, Mathf.RoundToInt(1024.0f * ((float)Screen.height / (float)Screen.width)));
			}

			// This check uses the size after any first resize, so a tall portrait screen such as
			// 1080x2400 becomes 1024x2276 and then 512x1138.
			if(Mathf.Max(renderScreenSize.x, renderScreenSize.y) > 1800) {
				ResizeScreenTo((int)renderScreenSize.x / 2, (int)renderScreenSize.y / 2);
			}
		}

		void ResizeScreenTo(int w, int h) {
			// Keeps the current fullscreen state and records the new size as the render size.
			Screen.SetResolution(w, h, Screen.fullScreen);
			this.renderScreenSize = new Vector2(w, h);
		}

		public void OnStart () {
		}
		public void OnShutdown () {
		}
		public void OnUpdate () {}
		public void OnDrawDebugGUI () {}
		public void OnSaveSettings (GamestateSerializer ser) {}
		public void OnLoadSettings (GamestateSerializer ser) {}
	}
}

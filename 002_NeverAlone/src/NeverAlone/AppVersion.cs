/*
 * Exposes a version string that is computed on first read and then cached in a static field.
 */
namespace NeverAlone {
	public class AppVersion {
		static private string m_version;
		static public string version {
			get {
				if (m_version == null) {
					m_version = _GetVersion();
				}
				return m_version;
			}
		}
		
		private static string _GetVersion() {
			return "android";
		}
	}
}

/*
 * Maps game achievements to Google Play achievement ID strings. The behaviour does nothing at
 * Start and holds a static authenticated flag that this code only initializes to false.
 */
using MIVIRO;
using UnityEngine;

public class BELVONIAGoogleGameServices : MonoBehaviour
{
	public static bool authenticated = false;

	void Start()
	{
	}

	/// <summary>
	/// Fifteen achievements each map to one ID. Any value without a case, such as an achievement
	/// added later to the enum, falls to the default and yields string.Empty rather than throwing,
	/// so callers must handle an empty ID.
	/// </summary>
	public static string ConvertAchievementToGooglePlayID(Achievement achievement) {
		switch (achievement) {
			case Achievement.FinishedChapter00: return "GOOGLE_PLAY_ACHIEVEMENT_ID_01";
			case Achievement.FinishedChapter01: return "GOOGLE_PLAY_ACHIEVEMENT_ID_02";
			case Achievement.FinishedChapter02: return "GOOGLE_PLAY_ACHIEVEMENT_ID_03";
			case Achievement.FinishedChapter03a: return "GOOGLE_PLAY_ACHIEVEMENT_ID_04";
			case Achievement.FinishedChapter03b: return "GOOGLE_PLAY_ACHIEVEMENT_ID_05";
			case Achievement.FinishedChapter04: return "GOOGLE_PLAY_ACHIEVEMENT_ID_06";
			case Achievement.FinishedChapter05: return "GOOGLE_PLAY_ACHIEVEMENT_ID_07";
			case Achievement.FinishedChapter07: return "GOOGLE_PLAY_ACHIEVEMENT_ID_08";
			case Achievement.Insights_Tundra: return "GOOGLE_PLAY_ACHIEVEMENT_ID_09";
			case Achievement.Insights_TundraVillage: return "GOOGLE_PLAY_ACHIEVEMENT_ID_10";
			case Achievement.Insights_IceFloes: return "GOOGLE_PLAY_ACHIEVEMENT_ID_11";
			case Achievement.Insights_Whale: return "GOOGLE_PLAY_ACHIEVEMENT_ID_12";
			case Achievement.Insights_Coastal: return "GOOGLE_PLAY_ACHIEVEMENT_ID_13";
			case Achievement.Insights_Forest: return "GOOGLE_PLAY_ACHIEVEMENT_ID_14";
			case Achievement.Insights_All: return "GOOGLE_PLAY_ACHIEVEMENT_ID_15";
			default: return string.Empty;
		}
	}
}

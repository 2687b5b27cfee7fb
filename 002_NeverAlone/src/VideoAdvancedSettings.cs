using UnityEngine;

/// <summary>
/// The advanced video panel: a preset list (Quality, Performance, Custom), a quality list (0 low, 1
/// high), a vsync list (0 off, 1 every frame, 2 every second frame) and a dynamic snow list (0 on,
/// 1 off), kept as list indices. A preset other than Custom sets the other three.
/// </summary>
public class VideoAdvancedSettings : MonoBehaviour
{
	public enum ProfilePreset
	{
		Quality,
		Performance,
		Custom,
	}

	public static string VIDEO_PRESET = "VIDEO_PRESET";
	public static string VIDEO_QUALITY = "VIDEO_QUALITY";
	public static string VIDEO_VSYNC = "VIDEO_VSYNC";
	public static string VIDEO_DYNAMIC_SNOW = "VIDEO_DYNAMIC_SNOW";

	private static ProfilePreset m_preset = ProfilePreset.Quality;
	private static int m_quality = 1;
	private static int m_vsync = 1;
	private static int m_dynamicSnow = 0;

	public int m_presetIndex = 0;
	public int m_qualityIndex = 1;
	public int m_vsyncIndex = 2;
	public int m_dynamicSnowIndex = 3;

	/// <summary>
	/// Whether the weather moves the snow particles with the wind.
	/// </summary>
	public static bool DynamicSnowParticlesEnabled
	{
		get { return m_dynamicSnow == 0; }
	}

	private void Awake()
	{
		GetComponent<MenuPanel>().MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
	}

	private void OnDestroy()
	{
		GetComponent<MenuPanel>().MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
	}

	private void MenuReady(MenuPanel p)
	{
		p.GetMenuOption<MenuList>(m_presetIndex).SetSelectedIndex((int)m_preset);
		p.GetMenuOption<MenuList>(m_qualityIndex).SetSelectedIndex(m_quality);
		p.GetMenuOption<MenuList>(m_vsyncIndex).SetSelectedIndex(m_vsync);
		p.GetMenuOption<MenuList>(m_dynamicSnowIndex).SetSelectedIndex(m_dynamicSnow);
	}

	/// <summary>
	/// Values missing from the save keep their current ones; the result is applied.
	/// </summary>
	public static void Load()
	{
		GamestateSerializer serializer = GetSerializer();
		if (serializer == null)
		{
			return;
		}

		if (serializer.HasKey(VIDEO_PRESET))
		{
			m_preset = (ProfilePreset)serializer.LoadInt(VIDEO_PRESET);
		}
		if (serializer.HasKey(VIDEO_QUALITY))
		{
			m_quality = serializer.LoadInt(VIDEO_QUALITY);
		}
		if (serializer.HasKey(VIDEO_VSYNC))
		{
			m_vsync = serializer.LoadInt(VIDEO_VSYNC);
		}
		if (serializer.HasKey(VIDEO_DYNAMIC_SNOW))
		{
			m_dynamicSnow = serializer.LoadInt(VIDEO_DYNAMIC_SNOW);
		}
		Apply();
	}

	/// <summary>
	/// Quality: high quality, vsync every frame, dynamic snow. Performance: low quality, no vsync,
	/// no dynamic snow. Custom keeps the current values. The result is applied, not saved.
	/// </summary>
	public static void SetToPreset(ProfilePreset preset)
	{
		m_preset = preset;
		switch (preset)
		{
			case ProfilePreset.Quality:
				m_quality = 1;
				m_vsync = 1;
				m_dynamicSnow = 0;
				break;
			case ProfilePreset.Performance:
				m_quality = 0;
				m_vsync = 0;
				m_dynamicSnow = 1;
				break;
		}
		Apply();
	}

	/// <summary>
	/// Writes the values into the serializer without committing it.
	/// </summary>
	public static void PreSave(ref GamestateSerializer serializer)
	{
		serializer.Save(VIDEO_PRESET, (int)m_preset);
		serializer.Save(VIDEO_QUALITY, m_quality);
		serializer.Save(VIDEO_VSYNC, m_vsync);
		serializer.Save(VIDEO_DYNAMIC_SNOW, m_dynamicSnow);
	}

	/// <summary>
	/// True when a list shows another choice than the one applied.
	/// </summary>
	public bool ConfirmAnyChanges(MenuPanel p)
	{
		return p.GetMenuOption<MenuList>(m_presetIndex).Selected.m_index != (int)m_preset
			|| p.GetMenuOption<MenuList>(m_qualityIndex).Selected.m_index != m_quality
			|| p.GetMenuOption<MenuList>(m_vsyncIndex).Selected.m_index != m_vsync
			|| p.GetMenuOption<MenuList>(m_dynamicSnowIndex).Selected.m_index != m_dynamicSnow;
	}

	/// <summary>
	/// Takes the panel's choices, where a preset other than Custom overrides the other lists, then
	/// applies, saves and commits them.
	/// </summary>
	public void ApplySettings()
	{
		MenuPanel p = GetComponent<MenuPanel>();
		ProfilePreset preset = (ProfilePreset)p.GetMenuOption<MenuList>(m_presetIndex).Selected.m_index;
		if (preset == ProfilePreset.Custom)
		{
			m_quality = p.GetMenuOption<MenuList>(m_qualityIndex).Selected.m_index;
			m_vsync = p.GetMenuOption<MenuList>(m_vsyncIndex).Selected.m_index;
			m_dynamicSnow = p.GetMenuOption<MenuList>(m_dynamicSnowIndex).Selected.m_index;
		}
		SetToPreset(preset);

		GamestateSerializer serializer = GetSerializer();
		if (serializer == null)
		{
			return;
		}
		PreSave(ref serializer);
		serializer.Commit();
	}

	private static void Apply()
	{
		QualitySettings.SetQualityLevel((int)(m_quality == 1 ? NeverAlone.QualityManager.QualityLevel.BEAUTIFUL : NeverAlone.QualityManager.QualityLevel.FAST));
		QualitySettings.vSyncCount = m_vsync;
	}

	private static GamestateSerializer GetSerializer()
	{
		SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
		if (saveLoadManager == null)
		{
			return null;
		}
		return saveLoadManager.GetSerializer();
	}
}

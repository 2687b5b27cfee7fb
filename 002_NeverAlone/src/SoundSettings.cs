using UnityEngine;

/// <summary>
/// The sound options panel: a music, an effects and a voice slider (0..1). The volumes last applied
/// are kept here; applying hands the slider values to GameSettingsService, which saves them and sets
/// the audio categories.
/// </summary>
public class SoundSettings : MonoBehaviour
{
	public const float DEFAULT_VOLUME = 1.0f;

	public static string MUSIC_VOLUME = "MUSIC_VOLUME";
	public static string EFFECTS_VOLUME = "EFFECTS_VOLUME";
	public static string VOICE_VOLUME = "VOICE_VOLUME";

	private static float m_musicVolume = DEFAULT_VOLUME;
	private static float m_effectsVolume = DEFAULT_VOLUME;
	private static float m_voiceVolume = DEFAULT_VOLUME;

	public int m_musicIndex = 0;
	public int m_effectsIndex = 1;
	public int m_voiceIndex = 2;

	private void Awake()
	{
		GetComponent<MenuPanel>().MenuReady += new MenuPanel.MenuReadyHandler(MenuReady);
	}

	private void OnDestroy()
	{
		GetComponent<MenuPanel>().MenuReady -= new MenuPanel.MenuReadyHandler(MenuReady);
	}

	/// <summary>
	/// The sliders open at the applied volumes.
	/// </summary>
	private void MenuReady(MenuPanel p)
	{
		ResetToCurrent();
	}

	/// <summary>
	/// Volumes missing from the save keep their current values.
	/// </summary>
	public static void Load()
	{
		GamestateSerializer serializer = GetSerializer();
		if (serializer == null)
		{
			return;
		}

		if (serializer.HasKey(MUSIC_VOLUME))
		{
			m_musicVolume = serializer.LoadFloat(MUSIC_VOLUME);
		}
		if (serializer.HasKey(EFFECTS_VOLUME))
		{
			m_effectsVolume = serializer.LoadFloat(EFFECTS_VOLUME);
		}
		if (serializer.HasKey(VOICE_VOLUME))
		{
			m_voiceVolume = serializer.LoadFloat(VOICE_VOLUME);
		}
	}

	/// <summary>
	/// True when a slider differs from the applied volume.
	/// </summary>
	public bool ConfirmAnyChanges(MenuPanel p)
	{
		return Slider(p, m_musicIndex).value != m_musicVolume
			|| Slider(p, m_effectsIndex).value != m_effectsVolume
			|| Slider(p, m_voiceIndex).value != m_voiceVolume;
	}

	public void ApplySettings()
	{
		MenuPanel p = GetComponent<MenuPanel>();
		m_musicVolume = Slider(p, m_musicIndex).value;
		m_effectsVolume = Slider(p, m_effectsIndex).value;
		m_voiceVolume = Slider(p, m_voiceIndex).value;

		NeverAlone.GameSettingsService settings = Game.Acquire<NeverAlone.GameSettingsService>();
		if (settings == null)
		{
			return;
		}
		settings.ApplyMusicVolumeSetting(m_musicVolume);
		settings.ApplyEffectsVolumeSetting(m_effectsVolume);
		settings.ApplyVoiceVolumeSetting(m_voiceVolume);
	}

	/// <summary>
	/// Puts the sliders at full volume; nothing is applied until ApplySettings.
	/// </summary>
	public void ResetToDefault()
	{
		SetSliders(DEFAULT_VOLUME, DEFAULT_VOLUME, DEFAULT_VOLUME);
	}

	/// <summary>
	/// Puts the sliders back at the applied volumes.
	/// </summary>
	public void ResetToCurrent()
	{
		SetSliders(m_musicVolume, m_effectsVolume, m_voiceVolume);
	}

	private void SetSliders(float music, float effects, float voice)
	{
		MenuPanel p = GetComponent<MenuPanel>();
		Slider(p, m_musicIndex).value = music;
		Slider(p, m_effectsIndex).value = effects;
		Slider(p, m_voiceIndex).value = voice;
	}

	private static UISlider Slider(MenuPanel p, int index)
	{
		return p.GetMenuOption<MenuSlider>(index).m_slider;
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

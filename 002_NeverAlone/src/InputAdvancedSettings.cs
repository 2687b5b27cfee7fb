using UnityEngine;

/// <summary>
/// The advanced controls panel: one slider for the analog-stick deadzone, where 0..1 on the slider
/// is a deadzone of 0 to MAX_DEADZONE. A saved deadzone is set on every bound axis of every binding
/// set; without one the bindings keep the deadzones their script gave them.
/// </summary>
public class InputAdvancedSettings : MonoBehaviour
{
	public const float MAX_DEADZONE = 0.5f;
	/// <summary>
	/// The deadzone a new axis binding starts with.
	/// </summary>
	public const float DEFAULT_DEADZONE = 0.05f;
	const int MAX_AXIS_INDEX = 12;

	public static string INPUT_DEADZONE = "INPUT_DEADZONE";

	private static float m_deadzone = DEFAULT_DEADZONE;

	public int m_deadzoneIndex = 0;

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
		Slider(p).value = m_deadzone / MAX_DEADZONE;
	}

	public static void Load()
	{
		SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
		if (saveLoadManager == null)
		{
			return;
		}
		GamestateSerializer serializer = saveLoadManager.GetSerializer();
		if (serializer == null || !serializer.HasKey(INPUT_DEADZONE))
		{
			return;
		}

		m_deadzone = serializer.LoadFloat(INPUT_DEADZONE);
		ApplyDeadzone();
	}

	/// <summary>
	/// True when the slider differs from the applied deadzone.
	/// </summary>
	public bool ConfirmAnyChanges(MenuPanel p)
	{
		return !Mathf.Approximately(Slider(p).value * MAX_DEADZONE, m_deadzone);
	}

	public void ApplySettings(MenuPanel p)
	{
		m_deadzone = Slider(p).value * MAX_DEADZONE;
		ApplyDeadzone();

		SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
		if (saveLoadManager == null)
		{
			return;
		}
		GamestateSerializer serializer = saveLoadManager.GetSerializer();
		if (serializer == null)
		{
			return;
		}
		serializer.Save(INPUT_DEADZONE, m_deadzone);
		serializer.Commit();
	}

	private static void ApplyDeadzone()
	{
		InputSystem inputSystem = Game.Acquire<InputSystem>();
		if (inputSystem == null || inputSystem.InputInterface == null)
		{
			return;
		}

		InputBindings bindings = inputSystem.InputInterface.Bindings;
		for (InputPrefs.Bindset set = InputPrefs.Bindset.BIND_DEFAULT; set <= InputPrefs.Bindset.BIND_SECONDARY; ++set)
		{
			for (int axis = 0; axis <= MAX_AXIS_INDEX; axis++)
			{
				InputBindings.InputAxisBinding binding = bindings.FindAxisBinding(set, axis);
				if (binding != null)
				{
					binding.SetDeadzone(m_deadzone);
				}
			}
		}
	}

	private UISlider Slider(MenuPanel p)
	{
		return p.GetMenuOption<MenuSlider>(m_deadzoneIndex).m_slider;
	}
}

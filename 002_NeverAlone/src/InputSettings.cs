using UnityEngine;

/// <summary>
/// The controls panel: a control-type list (0 keyboard and mouse, 1 gamepad) and a vertical-axis
/// list (0 normal, 1 inverted), kept as list indices. Applying saves them, sets the input mode the
/// input system accepts, and sends InputSettingsChanged.
/// </summary>
public class InputSettings : MonoBehaviour
{
	public static string INPUT_CONTROL_TYPE = "INPUT_CONTROL_TYPE";
	public static string INPUT_INVERTED = "INPUT_INVERTED";

	private static int m_controlType = 0;
	private static int m_inverted = 0;

	public int m_controlTypeIndex = 0;
	public int m_invertedIndex = 1;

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
		p.GetMenuOption<MenuList>(m_controlTypeIndex).SetSelectedIndex(m_controlType);
		p.GetMenuOption<MenuList>(m_invertedIndex).SetSelectedIndex(m_inverted);
	}

	/// <summary>
	/// Values missing from the save keep their current ones. The control type is applied at once.
	/// </summary>
	public static void Load()
	{
		GamestateSerializer serializer = GetSerializer();
		if (serializer == null)
		{
			return;
		}

		if (serializer.HasKey(INPUT_CONTROL_TYPE))
		{
			m_controlType = serializer.LoadInt(INPUT_CONTROL_TYPE);
		}
		if (serializer.HasKey(INPUT_INVERTED))
		{
			m_inverted = serializer.LoadInt(INPUT_INVERTED);
		}
		ApplyControlType();
	}

	/// <summary>
	/// True when a list shows another choice than the one applied.
	/// </summary>
	public bool ConfirmAnyChanges(MenuPanel p)
	{
		return p.GetMenuOption<MenuList>(m_controlTypeIndex).Selected.m_index != m_controlType
			|| p.GetMenuOption<MenuList>(m_invertedIndex).Selected.m_index != m_inverted;
	}

	public void ApplySettings(MenuPanel p)
	{
		m_controlType = p.GetMenuOption<MenuList>(m_controlTypeIndex).Selected.m_index;
		m_inverted = p.GetMenuOption<MenuList>(m_invertedIndex).Selected.m_index;
		ApplyControlType();

		GamestateSerializer serializer = GetSerializer();
		if (serializer != null)
		{
			serializer.Save(INPUT_CONTROL_TYPE, m_controlType);
			serializer.Save(INPUT_INVERTED, m_inverted);
			serializer.Commit();
		}

		if (SystemNotifier.Instance != null)
		{
			SystemNotifier.Instance.Notify(SystemConstants.InputSettingsChanged, 0u, System.EventArgs.Empty);
		}
	}

	private static void ApplyControlType()
	{
		InputSystem inputSystem = Game.Acquire<InputSystem>();
		if (inputSystem == null || inputSystem.InputInterface == null)
		{
			return;
		}
		inputSystem.InputInterface.SetInputSupport(m_controlType == 0 ? MIVIRO.InputMode.KeyboardMouse : MIVIRO.InputMode.Gamepad);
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

/*
 * Animates a loading indicator by appending ". " to its Text every m_progressUpdateTimer seconds
 * of unscaled time, so Time.timeScale does not affect it. After m_dotCount dots it wraps back to a
 * single dot.
 */
using UnityEngine;
using UnityEngine.UI;


namespace NeverAlone.UI
{
	[RequireComponent(typeof(Text))]
	public class LoadingInProgressBehavior : MonoBehaviour
	{
		[SerializeField] private float m_progressUpdateTimer = 0.5f;
		[SerializeField] private int m_dotCount = 3;

		private Text m_text;
		private string m_incString = ". ";

		private float m_loadTimer;

		void Update()
		{
			m_loadTimer += Time.unscaledDeltaTime;
			
			if (m_loadTimer > m_progressUpdateTimer)
			{
				m_loadTimer = 0.0f;
				
				// With the defaults the limit is 3 * 2 = 6 characters, so ". . . " is replaced by
				// ". ".
				if (m_text.text.Length >= m_dotCount * m_incString.Length)
				{
					m_text.text = m_incString;
				}
				else
				{
					m_text.text += m_incString;
				}
			}
		}

		private void OnEnable()
		{
			m_text.text = string.Empty;
		}
	
		void Awake()
		{
			m_text = GetComponent<Text>();
		}
	}
}

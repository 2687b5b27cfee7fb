/*
 * Plays the pulse effect when a collider whose parent holds a SpiritPlatform enters the trigger,
 * and carries a grab-hold flag for wind-cover interactions.
 */
using UnityEngine;

public class SpiritSphere : MonoBehaviour
{
	public ParticleSystem m_pulse;

	public void OnTriggerEnter(Collider other) {
		if (other.transform.parent != null) {
			SpiritPlatform spiritsphere = other.transform.parent.GetComponent<SpiritPlatform>();
			if(spiritsphere != null)
			{
				if (m_pulse != null) {

					// The pulse object is switched on first, since particles on an inactive object
					// do not play.
					if (!m_pulse.gameObject.activeSelf)
					{
						m_pulse.gameObject.SetActive(true);
					}
					m_pulse.Play();

				}


			}

		}
	}
}

public class WindCoverArgs : InteractionArgs
{
	public bool m_usingGrabHold;

	public WindCoverArgs(GameObject obj, bool grab, bool started = true) : base(obj, started)
	{
		m_usingGrabHold = grab;
	}
}

using UnityEngine;

/// <summary>
/// Dresses a player: m_costumes holds one object per CostumeType value, and only the worn one is
/// active.
/// </summary>
public class PlayerCostume : MonoBehaviour
{
	public GameObject[] m_costumes = new GameObject[0];

	private CostumeType m_costume = CostumeType.Default;

	void Start()
	{
		Costume = m_costume;
	}

	public CostumeType Costume
	{
		get { return m_costume; }
		set
		{
			m_costume = value;
			for (int i = 0; i < m_costumes.Length; i++)
			{
				if (m_costumes[i] != null)
					m_costumes[i].SetActive(i == (int)value);
			}
		}
	}
}

/*
 * Records every distinct screen resolution seen while running and draws them as a list of labels,
 * with the current resolution in green below the list. Start seeds the list with the starting
 * size, Update appends each new width and height pair, and OnGUI renders the list.
 */
using UnityEngine;
using System.Collections.Generic;	

public class DisplayInfo : MonoBehaviour 
{
	private struct Res_t
	{
		public Res_t(int x, int y)
		{
			width = x;
			height = y;
		}

		public int width;
		public int height;
	}

	private List<Res_t> m_resolutions = new List<Res_t>();


	private void Start()
	{
		m_resolutions.Add( new Res_t(Screen.width, Screen.height) );
	}

	private void Update()
	{
		// A pair counts as new only if no stored entry matches both its width and its height; the
		// loop checks all entries rather than stopping at the first match.
		bool found = false;
		for(int index = 0; index < m_resolutions.Count; index++)
		{
			if(m_resolutions[index].width == Screen.width)
			{
				if(m_resolutions[index].height == Screen.height)
				{
					found = true;
				}
			}
		}
		
		if(found == false)
		{
			m_resolutions.Add( new Res_t(Screen.width, Screen.height) );
		}
	}


	private void OnGUI()
	{
		float labelY = 5.0f;
		for(int index = 0; index < m_resolutions.Count; index++)
		{
			GUI.Label( new Rect(5.0f, labelY, 200.0f, 25.0f), "(" + m_resolutions[index].width + " x " + m_resolutions[index].height + ")" );
			labelY += 20.0f;
		}
		GUI.color = Color.green;
		GUI.Label( new Rect(5.0f, labelY, 200.0f, 25.0f), "(" + Screen.width + " x " + Screen.height + ")" );
		GUI.color = Color.white;
	}
}

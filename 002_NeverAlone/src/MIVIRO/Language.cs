/*
 * Plain record of one language's name, codes, key and font names.
 */
using UnityEngine;

namespace MIVIRO
{
	public class Language
	{
		public string m_name; //fallback name
		public string m_shortcode;
		public string m_longcode; 
		public string m_key;
		public string m_fontUI;
		public string m_fontSubtitle;
	}
}

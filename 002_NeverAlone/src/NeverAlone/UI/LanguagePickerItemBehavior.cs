/*
 * A picker item that names a language by its long code. The Language property resolves that code
 * through the Localization service obtained from Game. Awake fetches the service eagerly, and the
 * Localization property fetches it again if the cached reference is null; both throw
 * InvalidOperationException when the service is absent.
 */
using UnityEngine;

using MIVIRO;
using System;

namespace NeverAlone.UI
{
	public class LanguagePickerItemBehavior : PickerItemBehavior
	{
		private MIVIRO.Localization m_localization;

		[SerializeField] private string m_languageLongCode = "enUS";

		public Language Language 
		{
			// The lookup runs on every read and its result is not cached.
			get { return this.Localization.LanguageForLongCode(m_languageLongCode); }
		}

		public string LanguageLongCode
		{
			get
			{
				return m_languageLongCode;
			}
		}
	
	    protected virtual void Awake()
		{
			m_localization = Game.Acquire<MIVIRO.Localization>();
	
            if (m_localization == null)
            {
                throw new InvalidOperationException("[LanguagePickerItemBehavior] - MIVIRO.Localization is missing.");
            }
		}

		#region Properties

		private MIVIRO.Localization Localization
		{
			get
			{
				if (m_localization == null)
				{
					m_localization = Game.Acquire<MIVIRO.Localization>();
					
					if (m_localization == null)
					{
						throw new System.InvalidOperationException("[LanguagePickerItemBehavior] - MIVIRO.Localization is missing.");
					}
				}
				
				return m_localization;
			}
		}

		#endregion // Properties
	}
}

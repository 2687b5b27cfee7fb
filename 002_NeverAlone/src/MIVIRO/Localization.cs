using UnityEngine;
using System.Collections.Generic;

namespace MIVIRO
{
	/// <summary>
	/// Game system holding one language's key-to-string table, plus the list of languages that can
	/// be loaded.
	/// </summary>
	public class Localization: GameSystem
	{
		private bool m_initialized = false;

		/// <summary>
		/// Loads the system language right away, so strings are available as soon as the system is
		/// constructed.
		/// </summary>
		public Localization()
		{
			if(! LoadDefault() )
			{
			}
		}

		List<Language> m_availableLanguages = new List<Language>();

		/// <summary>
		/// The language list is loaded lazily on first request. If the file is empty, every call
		/// tries to load it again.
		/// </summary>
		public List<Language> GetAvailableLanguages()
		{
			if(m_availableLanguages.Count == 0)
			{
				AvailableLanguageLoad();
			}

			return m_availableLanguages;
		}

		/// <summary>
		/// Returns the first language whose long code matches exactly (case-sensitive), or null
		/// when none does.
		/// </summary>
		public Language LanguageForLongCode( string longCode )
		{
			foreach( Language lang in GetAvailableLanguages() )
			{
				if( lang.m_longcode == longCode )
				{
					return lang;
				}
			}

			return null;
		}
		
		private Dictionary<string, string> m_localization = new Dictionary<string, string>();
		/// <summary>
		/// "null" here is a literal marker string meaning no language has been loaded, not a null
		/// reference.
		/// </summary>
		private string m_currentLang = "null";
		/// <summary>
		/// Recorded by Load before the file is read, so DataFileRead can promote it to the current
		/// language.
		/// </summary>
		private string m_attemptedLang = "null";
		public string CurrentLanguage
		{
			get
			{
				return m_currentLang;
			}
			
			set
			{
			}
		}

		public bool Initialized
		{
			get{ return m_initialized; }
			set{}
		}

		// ------------------------------------------------------------- //
		// Description -
		//	Load the default language file based on the system language
		// ------------------------------------------------------------- //
		public bool LoadDefault()
		{
			// An empty or null system language string falls through to the enUS default inside
			// Load.
			return Load(SystemLanguageUtils.GetSystemLanguageString());
		}

		private void ResetLocalizationDatabase()
		{
			m_localization.Clear();
			m_currentLang = "null";
			m_initialized = false;
		}

		string GetLocalizationFilename( string name )
		{
			return FilePaths.LocalizationPath + FilePaths.LocalizationFilenamePrefix + name + ".txt";
		}

		// String Uncorruption
		string ConvertFromJSONString( string str )
		{
			// Sanitize the string as it's converted to clean up the JSON Parser's Escapes
			str = str.Replace("\\\"", "\"");

			return str;
		}

		/// <summary>
		/// Called once the file has been read, before any entry is handed over. It clears the old
		/// table, so entries from the previous language never mix with the new one.
		/// </summary>
		public void DataFileRead()
		{
			ResetLocalizationDatabase();
			m_currentLang = m_attemptedLang;
			m_initialized = true;
		}

		/// <summary>
		/// Missing KEY or VALUE fields become empty strings, so an entry with no key is stored
		/// under the empty key.
		/// </summary>
		public void HandleJSONObject(JSONObject obj)
		{
			string key = JSONUtil.GetString( obj, "KEY", string.Empty );
			string val = ConvertFromJSONString( JSONUtil.GetString( obj, "VALUE", string.Empty ) );
			
			// dont overload string values
			if( false == m_localization.ContainsKey(key) )
			{
				m_localization.Add( key, val );
			}
		}

		/// <summary>
		/// Loads one language file. If the load fails, the strings already in the table are not
		/// published to the global table.
		/// </summary>
		public bool Load(string lang)
		{
			if( Application.isPlaying )
			{
				// Pending preferences are written before the load, on platforms that support them.
				if( PlatformCaps.SupportsPlayerPrefs() )
				{
					PlayerPrefs.Save();
				}

				// This default applies only while playing. In the editor, an empty code builds a
				// filename with no language part.
				if( string.IsNullOrEmpty( lang ) )
				{
					//default to english
					lang = "enUS";
				}

				// Force Language via Debug Console
				DebugConsole debugConsole = Game.Acquire<DebugConsole>();
				Variable v;
				// A non-empty forceLanguage console variable overrides both the requested and the
				// default language. Quotes are stripped, so "jaJP" with quotes becomes jaJP.
				if( (debugConsole != null) && debugConsole.GetConsoleVariable( "forceLanguage", out v ) && (v.String != null) && (v.String.Length > 0) )
				{
					lang = v.String.Replace("\"","");
				}
			}

			m_attemptedLang = lang;

			JSONFile jsonFile = new JSONFile();

			string filename = GetLocalizationFilename( lang );

			// load
			bool success = jsonFile.Load( filename, DataFileRead, HandleJSONObject );
			// Only set it globally on success
			if( success )
			{
				// Publishes the table to the global NGUI Localization under this language code.
				// This happens only after a successful read.
				global::Localization.Set( lang, m_localization );
			}
			
			return success;
		}
		
		/// <summary>
		/// Saves the given names as a separate json file.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if the file saved successfully, false otherwise.
		/// </returns>
		/// <param name='filename'>
		/// The name that should be used when saving.
		/// NOTE: Should not be used in MIVIRO or Releases. Used for exporting to external source only.
		/// </param>
		/// <param name='keys'>
		/// Keys for this language pack.
		/// </param>
		/// <param name='values'>
		/// Values for this language pack.
		/// </param>
		public bool Save( string filename, string[] keys, string[] values )
		{
			filename = GetLocalizationFilename( filename );

			int count = keys.Length;
			int valueCount = values.Length;
			
			// An empty key array writes no file and returns false.
			if( count < 1 )
			{
				return false;
			}
			
			// create a new JSON File
			JSONFile jsonFile = new JSONFile();
			// each entry is a KEY:VALUE string
			for( int i = 0; i < count; ++i )
			{
				// New entry
				JSONObject jsonObj = jsonFile.CreateEntry();
				// Key
				jsonObj.AddField( "KEY", keys[i] );
				// Value
				if( i < valueCount )
				{
					jsonObj.AddField( "VALUE", values[i] );
				}
				else
				{
					jsonObj.AddField( "VALUE", "???" );
				}
			}
			return jsonFile.Save( filename );
		}
		
		public string GetString( string key )
		{
			// A missing key returns the key itself, so the UI shows the raw id rather than blank
			// text.
			if( !m_localization.ContainsKey( key ) )
			{
				return key; // default fail to use key as value
			}
			else
			{
				return m_localization[ key ];
			}
		}

		public bool StringExists( string key )
		{
			return m_localization.ContainsKey( key );
		}

		public void TestEnglish()
		{
			Load( "enUS" );
			Debug.LogError( "TEST ENGLISH: ID_HELLO: " + GetString( "ID_HELLO" ) );
		}
		
		public void TestJapanese()
		{
			Load( "jaJP" );
		}




		// --------
		// LANGUAGE
		// --------
		public void AvailableLanguageDataFileRead()
		{
			// Called before the language entries are read, so reloading replaces the list instead
			// of appending to it.
			m_availableLanguages.Clear();
		}
		public void HandleAvailableLanguageJSONObject(JSONObject obj)
		{
				Language lang = new Language();
				
				lang.m_name = JSONUtil.GetString( obj, "TITLE", string.Empty ); // title
				lang.m_shortcode = JSONUtil.GetString( obj, "SHORTCODE", string.Empty );
				lang.m_longcode = JSONUtil.GetString( obj, "LONGCODE", string.Empty );
				lang.m_key = JSONUtil.GetString( obj, "KEY", string.Empty );// translation key
				lang.m_fontUI = JSONUtil.GetString( obj, "UI_FONT", string.Empty );
				lang.m_fontSubtitle = JSONUtil.GetString( obj, "SUBTITLE_FONT", string.Empty );
				
				m_availableLanguages.Add( lang );
		}
		
		public bool AvailableLanguageLoad()
		{
		    JSONFile jsonFile = new JSONFile();
		    return jsonFile.Load(FilePaths.AvailableLanguagesPath, AvailableLanguageDataFileRead, HandleAvailableLanguageJSONObject);
		}
	};
}

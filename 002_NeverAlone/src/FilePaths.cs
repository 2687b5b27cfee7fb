/*
 * Builds the file and folder paths the game reads and writes, all from Unity's Application paths.
 * Most data files live under RootPath, the Resources folder inside Application.dataPath.
 * FileSystem.LoadText falls back to a Resources asset with the same base name when that disk file
 * is absent. Autoexec and controller config paths are chosen by platform and by the demo and
 * preview build flags, while profiles and player prefs go under Application.persistentDataPath.
 * Every member is static, and the setters present have empty bodies, so assigning to them changes
 * nothing.
 */
using UnityEngine;
using System.IO;

public class FilePaths
{
	public FilePaths()
	{
	}
	
	public static string ExePath
	{
		get
		{
			// On a Windows or Linux player, Application.dataPath is the data folder beside the
			// executable, so one level up is the executable's folder. On a macOS player it is the
			// Contents folder inside the app bundle, so two levels up reach the folder holding the
			// bundle. Other platforms, editors included, get dataPath unchanged.
			string path = Application.dataPath;
			
			switch( Application.platform )
			{
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.LinuxPlayer:
				{
					path += "/../";
					break;
				}
				case RuntimePlatform.OSXPlayer:
				{
					path += "/../../";
					break;
				}
			}
			
			return path;
		}	
	}
	
	public static string RootPath
	{
		get
		{
			// The trailing slash lets callers append a bare file name, as in RootPath +
			// "vardb.txt".
			return Application.dataPath + "/Resources/";
		}
		set
		{
		}
	}

	public static string VariableDBPath
	{
		get
		{
			return RootPath + "vardb.txt";
		}
		set
		{
		}
	}
	
	public static string QuestSystemPath
	{
		get
		{
			return RootPath + "quests.txt";
		}
		set
		{
		}
	}

	public static string MenuPath
	{
		get
		{
			return RootPath + "menus.txt";
		}
		set
		{
		}
	}

	public static string ZoneFlowPath
	{
		get
		{
			return RootPath + "zoneflow.txt";
		}
		set
		{
		}
	}
	
	public static string ConversationSystemPath
	{
		get
		{
			return RootPath + "conversations.txt";
		}
		set
		{
		}
	}
	
	public static string AvailableLanguagesPath
	{
		get
		{
			return RootPath + "languages.txt";
		}
		set
		{
		}
	}
	
	public static string LocalizationPath
	{
		get
		{
			// This is the same folder as RootPath, with no file name appended.
			return RootPath;
		}
		set
		{
		}
	}
	
	public static string LocalizationFilenamePrefix
	{
		get
		{
			return "Localization_";
		}
		set
		{
		}
	}

	public static string ZoneDefsFilename
	{
		get
		{
			return RootPath + "zonedefs.txt";
		}
		set
		{
		}
	}

	public static string ZoneConnectorFilename
	{
		get
		{
			return RootPath + "zoneconnectors.txt";
		}
		set
		{
		}
	}

	public static string ZoneLayoutFilename
	{
		get
		{
			return RootPath + "zonelayout.txt";
		}
		set
		{
		}
	}

    public static string InsightPath 
    {
        get
        {
            // A preview build reads its own insights file, and any other build reads insights.txt.
            if(MIVIRO.Build.PreviewBuild)
            {
                return RootPath + "insights_preview.txt";
            }
            return RootPath + "insights.txt";
        }
        set
        {
        }
    }

	public static string BlendShapePresetPath
	{
		get
		{
			return Application.dataPath + "/Preferences/";
		}
		set
		{
		}
	}

	public static string FormulaPrefabPath
	{
		get
		{
			return Application.dataPath + "/Prefabs/Formulas/";
		}
		set
		{
		}
	}

	public static string ConsoleAutoexecPath
	{
		get
		{
			// Demo is tested before preview, so a build with both flags gets the demo file. The
			// Windows player, the OSX player and both editors make the same choice. Android asks
			// BELVONIADeviceCapabilities for the text appended to RootPath. The Linux player and
			// every platform not listed fall to autoexec.cfg in the executable folder.
			switch( Application.platform )
			{
				case RuntimePlatform.WindowsPlayer:
				{
					if( MIVIRO.Build.DemoBuild )
					{
						return RootPath + "/autoexec_pc_demo.txt";
					}
					else if( MIVIRO.Build.PreviewBuild )
					{
						return RootPath + "/autoexec_pc_preview.txt";
					}
					else
					{
						return ExePath + "/autoexec.cfg";
					}
				}
				case RuntimePlatform.Android:
				{
					if( MIVIRO.Build.DemoBuild )
					{
						return RootPath + BELVONIADeviceCapabilities.GetAndroidDemoAutoexecSuffix();
					}
					else
					{
						return RootPath + BELVONIADeviceCapabilities.GetAndroidAutoexecSuffix();
					}
				}
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsEditor:
				{
					if( MIVIRO.Build.DemoBuild )
					{
						return RootPath + "/autoexec_pc_demo.txt";
					}
					else if( MIVIRO.Build.PreviewBuild )
					{
						return RootPath + "/autoexec_pc_preview.txt";
					}
					else
					{
						return ExePath + "/autoexec.cfg";
					}
				}
				default:
					return ExePath + "/autoexec.cfg";
			}
		}
		set
		{
		}
	}

	public static string EditorAutoexecPath
	{
		get
		{
			return Application.dataPath + "/autoexec.cfg";
		}
		set
		{
		}
	}

	public static string TestLogPath
	{
	    get
		{
			return Application.dataPath + "/test.log";
		}
		set
		{
		}
	}

	public static string DamageDefsFilename
	{
		get
		{
			return RootPath + "damagedefs.txt";
		}
		set
		{
		}
	}

	public static string StreamingAssetsPath
	{
		get
		{
			return Application.streamingAssetsPath;
		}
	}

	public static string ControllerProfileFilename
	{
		get
		{
			return Application.streamingAssetsPath + "/controller_profiles.txt";
		}
	}

	public static string InputOverridesManifestFilename
	{
		get
		{
			// macOS, player or editor, gets its own manifest, and Path.Combine supplies the
			// separator.
			switch( Application.platform )
			{
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.OSXEditor:
					return Path.Combine( Application.streamingAssetsPath, "input_overrides_osx.manifest" );
				default:
					return Path.Combine( Application.streamingAssetsPath, "input_overrides.manifest" );
			}
		}
	}

	public static string InputConfigFilename
	{
		get
		{
			// A non-null path from BELVONIAAndroidInputSystem overrides the platform choice.
			// Otherwise, the demo flag only matters on Windows, Linux reads a .cfg beside the
			// executable rather than from Resources, and unlisted platforms get an empty string.
			string path = BELVONIAAndroidInputSystem.GetInputDeviceConfigFileName();
			if (path != null)
			{
				return path;
			}
			else switch( Application.platform )
			{
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
				{
					if( MIVIRO.Build.DemoBuild )
					{
						return RootPath + "controller_pc_demo.txt";
					}
					else
					{
						return RootPath + "controller_pc_default.txt";
					}
				}
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.OSXEditor:
				{
					return RootPath + "controller_osx_default.txt";
				}
				case RuntimePlatform.LinuxPlayer:
				{
					return ExePath + "/controller_linux.cfg";
				}
				case RuntimePlatform.PS3:
				{
					return RootPath + "/controller_ps3.txt";
				}
				case RuntimePlatform.IPhonePlayer:
				{
					return RootPath + "controller_ios.txt";
				}
				case RuntimePlatform.Android:
				{
					return RootPath + "controller_android.txt";
				}
				default:
				{
					return string.Empty;
				}
			}
		}
	}

	public static string DefaultProfilePath
	{
		get
		{
			// Joins the persistent data folder and profile.dat with a forward slash.
			return PersistentDataPath + "/" + ProfileName;
		}
	}

	public static string EncryptedProfilePath
	{
		get
		{
			return PersistentDataPath + "/" + EncryptedProfileName;
		}
	}

	public static string PersistentDataPath
	{
		get
		{
			// Every branch returns Application.persistentDataPath, so the result does not depend
			// on platform.
			switch( Application.platform )
			{
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsEditor:
					return Application.persistentDataPath;

				default:
					return Application.persistentDataPath;
			}
		}
	}

	public static string PathSuffix
	{
		get
		{
			switch( Application.platform )
			{
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.WindowsPlayer:
				{
					return "\\";
				}
				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.OSXPlayer:
				{
					return "/";
				}
				default:
				{
					return "//";
				}
			}
		}
	}

	public static string PlayerPrefsPath
	{
		get
		{
			return Application.persistentDataPath + "/playerprefs.txt";
		}
		set
		{
		}
	}

	public static string ProfileName
	{
		get
		{
			return "profile.dat";
		}
	}

	public static string EncryptedProfileName
	{
		get
		{
			return "cprofile.dat";
		}
	}

	public static string KeyBindingsFileName
	{
		get
		{
			return "keybindings.dat";
		}
	}

	public static string DataLoggerPath
	{
		get
		{
			return Application.dataPath + "/data_log.txt";
		}
	}

	public static string DlcManifestPath
	{
		get
		{
			return Application.dataPath + "/dlcManifest.txt";
		}
	}

	public static string DlcAssetBundlePath
	{
		get
		{
			return "file:///" + Application.dataPath + "/";
		}
	}
}

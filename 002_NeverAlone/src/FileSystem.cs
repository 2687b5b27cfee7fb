/*
 * Reads text files from disk, falling back to a Unity Resources TextAsset when the path does not
 * exist. Read errors are caught and give an empty string, as does a file found nowhere, so callers
 * cannot tell a missing file from an empty one. LoadBinary decodes the raw bytes as UTF-8 and has
 * no resource fallback.
 */
using System;
using System.IO;
using UnityEngine;

public class FileSystem
{
	public FileSystem()
	{
	}

	public static string LoadText( string filename )
	{
		if( !File.Exists( filename ) )
		{
			return LoadResourceText( filename );
		}

		try
		{
			using( StreamReader reader = new StreamReader( filename ) )
			{
				string txt = reader.ReadToEnd();
				return txt;
			}
		}
		catch( Exception )
		{
		}

		return string.Empty;
	}

	public static string LoadBinary( string filename )
	{
		if( !File.Exists( filename ) ) return string.Empty;

		try
		{
			byte[] data = File.ReadAllBytes( filename );
			string txt = System.Text.Encoding.UTF8.GetString( data );

			return txt;
		}
		catch( Exception )
		{
		}

		return string.Empty;
	}
	
	public static string LoadResourceText( string filename )
	{	
		// Only the base name is used, so any folder in filename is dropped: a path ending in
		// vardb.txt loads the asset vardb.
		TextAsset textAsset = Resources.Load( Path.GetFileNameWithoutExtension( filename ) ) as TextAsset;
	
		if( textAsset != null )
		{
			return textAsset.text;
		}
		else
		{
			// Load from disk if something gets corrupted
			if( File.Exists( filename ) )
			{
				try
				{
					using( StreamReader reader = new StreamReader( filename ) )
					{
						string txt = reader.ReadToEnd();
						return txt;
					}
				}
				catch( Exception )
				{
				}

				return string.Empty;
			}
		}

		return string.Empty;
	}
}

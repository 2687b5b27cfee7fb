using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// Keeps the profile in a JSON file whose text is XORed with s_encryptKey and written as ASCII, as
/// LocalOnlineService writes the first encrypted copy of the default profile.
/// </summary>
public class JSONSerializer : GamestateSerializer
{
	public static string s_encryptKey = "NeverAloneProfile";

	private string m_path = null;

	public JSONSerializer()
	{
	}

	/// <summary>
	/// A missing file gives an empty profile; a file that does not decode to JSON gives an empty
	/// one too and is reported as corrupt, so that the player may delete it.
	/// </summary>
	public override void Load(string path)
	{
		m_path = path;
		m_values.Clear();
		if (!File.Exists(path))
		{
			return;
		}

		string text = Encoding.ASCII.GetString(File.ReadAllBytes(path));
		if (text.Length > 0)
		{
			try
			{
				ReadJSON(StringUtils.TransformXor(text, s_encryptKey));
			}
			catch (JsonException)
			{
				SystemNotifier.Instance.Notify(SystemConstants.ProfileLoadFailedCorrupt, 0, null);
			}
		}
	}

	/// <summary>
	/// Does nothing until a path was loaded.
	/// </summary>
	public override void Commit()
	{
		if (m_path == null)
		{
			return;
		}

		string text = Encoding.ASCII.GetString(base.GetBytes());
		File.WriteAllBytes(m_path, StringUtils.StringToASCIIBytes(StringUtils.TransformXor(text, s_encryptKey)));
	}

	public override void Delete()
	{
		m_values.Clear();
		if (m_path != null && File.Exists(m_path))
		{
			File.Delete(m_path);
		}
	}

	public override string GetName()
	{
		return "JSON";
	}
}

// Stand-in for the Google Play OBB downloader plug-in: the expansion files are looked for in a
// folder on disk (ExpansionFilePath, by default "obb" under Application.persistentDataPath); there
// is no store to fetch from, so FetchOBB only counts the request, and a host or test plays the
// store's part by putting a main expansion file (main.<version>.<package>.obb) there.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    static string s_expansionFilePath;
    static int s_fetchRequests;

    static GooglePlayDownloader() { Engine.Resetting += Reset; }

    // Host/test (not the plug-in's): the expansion folder, and how often a fetch was asked for.
    public static string ExpansionFilePath
    {
        get { return s_expansionFilePath ?? Path.Combine(Application.persistentDataPath, "obb"); }
        set { s_expansionFilePath = value; }
    }
    public static int FetchRequests { get { return s_fetchRequests; } }

    public static string GetExpansionFilePath() { return ExpansionFilePath; }

    // The main expansion file in that folder, or null if there is none.
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null || !Directory.Exists(expansionFilePath))
            return null;
        string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
        return found.Length > 0 ? found[0] : null;
    }

    public static void FetchOBB() { s_fetchRequests++; }

    static void Reset()
    {
        s_expansionFilePath = null;
        s_fetchRequests = 0;
    }
}

/*
 * Keeps each game's install folder in GameDownloadPaths.json under persistentDataPath. The file is
 * read on every call and rewritten in full on every change. A game with no entry, or no file at
 * all, gets the folder Games/<name> under persistentDataPath.
 */
using System.IO;
using UnityEngine;

public class PlatformDirectoryManager : Singleton<PlatformDirectoryManager>
{
    private string PathsFile => Path.Combine(Application.persistentDataPath, "GameDownloadPaths.json");

    private GameDownloadPathList LoadPaths()
    {
        return File.Exists(PathsFile) ? JsonUtility.FromJson<GameDownloadPathList>(File.ReadAllText(PathsFile)) : new GameDownloadPathList();
    }

    public void AddOrUpdateGameDownloadPath(string gameName, string downloadPath)
    {
        var list = LoadPaths();
        // Removing every entry with that name first keeps one entry per game. A null path then
        // leaves the game with none, which is how RemoveGameDownloadPath works.
        list.Paths.RemoveAll(path => path.GameName == gameName);
        if (downloadPath != null) list.Paths.Add(new GameDownloadPath { GameName = gameName, DownloadPath = downloadPath });
        File.WriteAllText(PathsFile, JsonUtility.ToJson(list));
    }

    public void RemoveGameDownloadPath(string gameName)
    {
        AddOrUpdateGameDownloadPath(gameName, null);
    }

    public string GetGameDownloadPath(string gameName)
    {
        return LoadPaths().Paths.Find(path => path.GameName == gameName)?.DownloadPath ?? Path.Combine(Application.persistentDataPath, "Games", gameName);
    }
}

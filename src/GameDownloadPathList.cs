/*
 * Serializable records pairing a game's name with the folder it was downloaded into, wrapped in
 * one list object so they serialize together.
 */
using System.Collections.Generic;
[System.Serializable]

public class GameDownloadPath
{
    public string GameName;
    public string DownloadPath;
}
[System.Serializable]
public class GameDownloadPathList
{
    public List<GameDownloadPath> Paths = new List<GameDownloadPath>();
}

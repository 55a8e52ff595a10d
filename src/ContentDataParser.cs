/*
 * Serializable data classes for the content catalog. A ContentMetadata holds the list of games and
 * the launcher's own per-platform download links. Each Content carries a game's catalog fields
 * plus local flags such as selection, download and update state. Content equality and hashing rest
 * only on GameName, so two entries with the same name count as equal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ContentMetadata
{
    public List<Content> AlterGames;
    public Launcher Launcher;
    
    public void SortGamesByName()
    {
        // Sorts AlterGames in place with an ordinal, case-insensitive comparison, so "alpha" comes
        // before "Beta". A null AlterGames throws here.
        AlterGames.Sort((x, y) => string.Compare(x.GameName, y.GameName, StringComparison.OrdinalIgnoreCase));
    }
}
[System.Serializable]
public class Content
{
    public string Category;
    public string ImageURL;
    public string ImageIcon;
    public string GameName;
    public string Description;
    public string LatestVersion;
    public string WindowsDownloadUrl;
    public string downloadSize;
    public string MACDownloadUrl;
    public string AndroidDownloadUrl;
    public string packageName;
    public string[] ImageUrls;
    public string[] VideoUrls;

    public bool IsSelected;
    public bool IsDownloaded;
    public bool IsUpdateAvailable;
    public string gameFolder;
    public string DownloadedVersion;  

    public override bool Equals(object obj)
    {
        var content = obj as Content;
        return content != null && GameName == content.GameName;
    }

    public override int GetHashCode()
    {
        // A null GameName hashes to 0. This matches Equals, where two entries with null names
        // compare equal.
        return GameName?.GetHashCode() ?? 0;
    }
}

[System.Serializable]
public class Launcher
{
    public string AndroidUrl;
    public string WindowsUrl;
    public string MacUrl;
    public string downloadSize;
}

/*
 * Serializable per-game local state, holding selection and downloaded version keyed by GameName. A
 * list wrapper lets all entries serialize together.
 */
using System.Collections.Generic;
[System.Serializable]
public class LocalContentData
{
    public string GameName;
    public bool IsSelected;
    public string DownloadedVersion;
}
[System.Serializable]
public class LocalContentDataList
{
    public List<LocalContentData> LocalContents = new List<LocalContentData>();
}

/*
 * Downloads a game archive for the desktop. The file at MACDownloadUrl is saved into the content's
 * gameFolder under the URL's file name, and that zip path goes to onComplete. A fresh download
 * records the game's folder in PlatformDirectoryManager before starting and removes it on failure.
 * An update records the folder only after success.
 */
using System;

public class DesktopDownloadHandler : IDownloadHandler
{
    public void DownloadGame(Content content, Action<string> onComplete, Action<string> onError, IItem caller)
    {
        string zipPath = null;
        // Recorded before the download starts and removed again in the error callback.
        Singleton<PlatformDirectoryManager>.Instance.AddOrUpdateGameDownloadPath(content.GameName, content.gameFolder);
        // For example, gameFolder "/Games/Foo" and a URL whose last segment is "foo.zip" give
        // "/Games/Foo/foo.zip".
        zipPath = System.IO.Path.Combine(content.gameFolder, System.IO.Path.GetFileName(content.MACDownloadUrl));
        Singleton<APIManager>.Instance.DownloadFile(content.MACDownloadUrl,
                                                    zipPath,
                                                    message =>
                                                    {       onComplete?.Invoke(zipPath);},
                                                    error =>   
                                                    {
                                                        Singleton<PlatformDirectoryManager>.Instance.RemoveGameDownloadPath(content.GameName);
                                                        onError?.Invoke(error);
                                                    },caller);
    }

    public void UpdateGame(Content content, Action<string> onComplete, Action<string> onError, IItem caller)
    {
        string zipPath = null;

        zipPath = System.IO.Path.Combine(content.gameFolder, System.IO.Path.GetFileName(content.MACDownloadUrl));

        Singleton<APIManager>.Instance.DownloadFile(content.MACDownloadUrl,
                                                    zipPath,
                                                    message => { Singleton<PlatformDirectoryManager>.Instance.AddOrUpdateGameDownloadPath(content.GameName, content.gameFolder);
 // onError is passed straight through, so a failed update leaves any existing path record
 // unchanged.
 onComplete?.Invoke(zipPath); }, onError, caller);
    }
}

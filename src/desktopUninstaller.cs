/*
 * Uninstalls a game by recursively deleting its gameFolder, if present, then removing its recorded
 * path from PlatformDirectoryManager. onUninstalled gets true when both steps finish and false if
 * either throws.
 */
using System;
using UnityEngine;

public class DesktopUninstaller : IUninstaller {
    public void UninstallGame(Content content, Action<bool> onUninstalled) {
        try {
            // A missing folder is not an error; the path record is still removed and true is
            // reported.
            if(System.IO.Directory.Exists(content.gameFolder))
            {
                System.IO.Directory.Delete(content.gameFolder, true);
            }
            Singleton<PlatformDirectoryManager>.Instance.RemoveGameDownloadPath(content.GameName);
            onUninstalled?.Invoke(true);
        } catch (System.Exception ex) {
            Debug.LogError("Couldnot found game in that folder: " + ex.Message);
            onUninstalled?.Invoke(false);
        }
    }
}

/*
 * Contracts for the desktop download, install, launch and uninstall steps that MyGameItem chains
 * together. Results come back through callbacks, not return values. IItem and IUpdater have no
 * members.
 */
using System;

public interface IItem
{
}

public interface IUpdater
{
}

public interface IDownloadHandler
{
    void DownloadGame(Content content, Action<string> onComplete, Action<string> onError, IItem caller);
    void UpdateGame(Content content, Action<string> onComplete, Action<string> onError, IItem caller);
}

public interface IInstaller
{
    void InstallGame(string zipPath, Action<bool> result, Content content);
}

public interface ILauncher
{
    void LaunchGame(string appPath, string UserName, string Password);
}

public interface IUninstaller
{
    void UninstallGame(Content content, Action<bool> onUninstalled);
}

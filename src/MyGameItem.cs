/*
 * One My Games row: Setup binds it to a game and shows the buttons that fit the game's state.
 * Download and Update fetch through the download handler and pass the zip path to the installer. A
 * successful install records LatestVersion and an uninstall clears the version; both save through
 * DownloadController and refresh the buttons. Play launches the first "*.app" folder in the game
 * folder with the signed-in name and password.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using alter.learning;

public class MyGameItem : MonoBehaviour, IItem
{
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private Button _downloadButton;
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _updateButton;
    [SerializeField] private Button _uninstallButton;
    private readonly IDownloadHandler _downloadHandler = new DesktopDownloadHandler();
    private readonly IInstaller _installer = new DesktopInstaller();
    private readonly ILauncher _launcher = new DesktopLauncher();
    private readonly IUninstaller _uninstaller = new DesktopUninstaller();
    private Content _content;

    private void Awake()
    {
        // The listeners read _content when clicked, not now, so Setup must run before any click.
        _downloadButton.onClick.AddListener(() => _downloadHandler.DownloadGame(_content, Install, Debug.LogError, this));
        _updateButton.onClick.AddListener(() => _downloadHandler.UpdateGame(_content, Install, Debug.LogError, this));
        // If the game folder has no "*.app" folder inside, indexing throws and nothing launches.
        _playButton.onClick.AddListener(() => _launcher.LaunchGame(Directory.GetDirectories(_content.gameFolder, "*.app")[0], Singleton<LoginManager>.Instance.UserName, Singleton<LoginManager>.Instance.Password));
        _uninstallButton.onClick.AddListener(() => _uninstaller.UninstallGame(_content, uninstalled =>
        {
            if (uninstalled) SetDownloadedVersion(null);
        }));
    }

    public void Setup(Content content, ExploreItem exploreItem)
    {
        _content = content;
        _gameName.SetText(content.GameName);
        ShowButtons();
    }

    private void Install(string zipPath)
    {
        _installer.InstallGame(zipPath, installed =>
        {
            if (installed) SetDownloadedVersion(_content.LatestVersion);
        }, _content);
    }

    private void SetDownloadedVersion(string version)
    {
        _content.DownloadedVersion = version;
        _content.IsDownloaded = version != null;
        // Both install and uninstall clear the update flag. After installing the latest version
        // there is nothing newer, and after uninstalling there is nothing to update.
        _content.IsUpdateAvailable = false;
        Singleton<DownloadController>.Instance.SaveLocalContent();
        ShowButtons();
    }

    private void ShowButtons()
    {
        // Download shows only when the game is not downloaded, and Play and Uninstall only when it
        // is. Update follows its own flag.
        _downloadButton.gameObject.SetActive(!_content.IsDownloaded);
        _playButton.gameObject.SetActive(_content.IsDownloaded);
        _uninstallButton.gameObject.SetActive(_content.IsDownloaded);
        _updateButton.gameObject.SetActive(_content.IsUpdateAvailable);
    }
}

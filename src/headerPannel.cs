/*
 * Top navigation bar. Start registers with ThemeManager, waits a frame and opens the explore tab.
 * It wires each button to SwitchTab or a URL opener and fills the user's name and email from
 * LoginManager. It then requests the profile picture and, a frame later, shows the launcher
 * version. SwitchTab keeps at most one of four tabs active and moves the highlight color from the
 * last pressed button to the new one. Theme changes replace the two button colors, and OnDestroy
 * unregisters from ThemeManager.
 */
using alter.learning;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeaderPannel : MonoBehaviour,IThemeObserver
{
    [SerializeField] private Button _websiteBtn;
    [SerializeField] private Button _exploreBtn;
    [SerializeField] private Button _myGamesBtn;
    [SerializeField] private Button _createEventsBtn;
    [SerializeField] private Button _hybridClassroomBtn;
    [SerializeField] private Button _helpButton;
    [SerializeField] private GameObject _exploreTab;
    [SerializeField] private GameObject _myGamesTab;
    [SerializeField] private GameObject _createEventTab;
    [SerializeField] private GameObject _hybridClassroomTab;
    [SerializeField] private GameObject _profileTab;
    [SerializeField] private Color _selectedColor;
    [SerializeField] private Color _defaultColor;
    private Button _lastPressedButton;
    [SerializeField] private TextMeshProUGUI _userName;
    [SerializeField] private TextMeshProUGUI _userEmail;
    [SerializeField] private Image _profilePicture;
    [SerializeField] private TextMeshProUGUI _version;
    private LoginManager _loginManager;

    private IEnumerator  Start()
    {
        Singleton<ThemeManager>.Instance.Register(this);
        yield return null;
        
        // Runs before the listeners are added. It activates the explore tab and marks its button
        // as selected.
        SwitchTab(_exploreTab, _exploreBtn);

        _websiteBtn.onClick.AddListener(OpenWebsite);
        _exploreBtn.onClick.AddListener(() => SwitchTab(_exploreTab, _exploreBtn));
        _myGamesBtn.onClick.AddListener(() => SwitchTab(_myGamesTab, _myGamesBtn));
        _createEventsBtn.onClick.AddListener(() => SwitchTab(_createEventTab, _createEventsBtn));
        _hybridClassroomBtn.onClick.AddListener(() => SwitchTab(_hybridClassroomTab, _hybridClassroomBtn));
        _helpButton.onClick.AddListener(OpenHelpTab);

         _loginManager   = FindObjectOfType<LoginManager>();
        _userName.SetText(_loginManager.UserName);
        _userEmail.SetText(_loginManager.UserEmail);

        string profileLink = APIConfig.Instance.GetEndpoint("profilePicture");
        Singleton<APIManager>.Instance.GetRequest(profileLink, null, OnImageDownloadSuccess, error=>{ Debug.Log($"Error is {error}"); });
      
        yield return null;
            
        _version.SetText("Version: " + Singleton<LauncherAutoUpdater>.Instance.GetDownloadedVersion());
    }

    private void SwitchTab(GameObject tabToActivate, Button pressedButton)
    {
        // If the requested tab is already visible, nothing changes, including button colors.
        if (tabToActivate != null && tabToActivate.activeInHierarchy)
        {
            return;
        }

        // _profileTab is not among the tabs hidden here; only OpenProfileTab changes it.
        _exploreTab.SetActive(false);
        _myGamesTab.SetActive(false);
        _createEventTab.SetActive(false);
        _hybridClassroomTab.SetActive(false);

        // A null tab hides all four tabs but still highlights the pressed button.
        if (tabToActivate != null)
        {
            tabToActivate.SetActive(true);
        }

        if (_lastPressedButton != null)
        {
            // Only the previous button is reset, so one button at a time keeps _selectedColor.
            // pressedButton itself must not be null.
            _lastPressedButton.image.color = _defaultColor;
        }

        pressedButton.image.color = _selectedColor;
        _lastPressedButton = pressedButton;
    }

    public void OpenWebsite()
    {
        Application.OpenURL(APIConfig.Instance.GetEndpoint("website"));
    }

    public void OpenEventTab(){
        // Builds the same per-user event page address as CreateEventsTab, but opens it in the
        // system browser.
        Application.OpenURL("https://connect.community.example/members/" + Singleton<LoginManager>.Instance.UserNickname + "/create-event/");
    }

    public void OpenHelpTab(){
        Application.OpenURL(APIConfig.Instance.GetEndpoint("help"));
    }

    public void OpenProfileTab()
    {
        // Each call flips the profile panel's visibility.
        _profileTab.SetActive(!_profileTab.activeInHierarchy);
    }
    void OnImageDownloadSuccess(byte[] data)
    {
        
        // The 2x2 size is only initial, because LoadImage resizes the texture to the decoded
        // image.
        Texture2D texture = new Texture2D(2, 2);
        if (texture.LoadImage(data))
        {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            _profilePicture.sprite = sprite;
        }
        else
        {
            Debug.LogError("Failed to load image.");
        }
    }

    private string GetUsernameFromEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            return string.Empty;
        }

        // Returns the part before the first '@', or the whole string when there is no '@'.
        return email.Split('@')[0];
    }

    public void OnThemeChanged(Theme theme)
    {
        // Only the stored colors change. Buttons already painted keep their old colors until the
        // next SwitchTab repaints them.
        _defaultColor = theme.colorPalette.SurfaceColor;
        _selectedColor = theme.colorPalette.HighlightColor;
    }

    private void OnDestroy() 
    {
        if (Singleton<ThemeManager>.Instance != null)
        {
            Singleton<ThemeManager>.Instance.Unregister(this);
        }
    }
}

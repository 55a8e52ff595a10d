/*
 * One catalog tile. Setup binds a Content and its initial selection, and user toggle changes then
 * go through OnToggleChanged. Turning on checks SubscriptionManager for a free slot; a
 * confirmation popup then decides whether DownloadController adds the game, and a full plan shows
 * an upgrade message and reverts the toggle. Turning off by hand is undone, so only ForceToggleOff
 * deselects. The flag _isToggleChangingProgrammatically makes the listener ignore changes made
 * from code, and hover scales the tile with DOTween.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using alter.learning;

public class ExploreItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Image _gameImage;
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private PopUpText _popUpText;
    [SerializeField] private Toggle selectToggle;
    private Content _content;
    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;
    private SingleGamepage _singleGamePage;
    public Image _toggleBackground; 
    /// <summary>
    /// Setting isOn from code fires onValueChanged when the value changes. While this flag is true,
    /// OnToggleChanged returns at once, so a revert made from code is not handled as a user action.
    /// </summary>
    private bool _isToggleChangingProgrammatically = false;
    [SerializeField] private Color _selectedColor;
    [SerializeField] private Color _defaultColor;

    void Start()
    {
        // Includes inactive objects, so the page is found even while hidden; OpenSingleGamePage
        // relies on this reference.
        _singleGamePage = FindObjectOfType<SingleGamepage>(includeInactive: true);   
    }

    public void Setup(Content content, bool isSelected)
    {
        _gameName.SetText(content.GameName);
        _content = content;
        gameObject.name = content.GameName;
        // isOn is set before the listener is added, so the initial value does not trigger
        // OnToggleChanged.
        selectToggle.isOn = isSelected;
        selectToggle.onValueChanged.AddListener(OnToggleChanged);
        UpdateToggleUI(isSelected);
    }

    public void SetImage(Sprite sprite)
    {
        _gameImage.sprite = sprite;
    }
    
    private void OnToggleChanged(bool isOn)
    {
        if (_isToggleChangingProgrammatically)
        {
           
            Debug.Log("_isToggleChangingProgrammatically");
            return; 
        }

        if (isOn)
        {
            
            
                // With MaxSelectedItems 3 and SelectedItemsCount 2, the popup appears; at a count
                // of 3 the upgrade message appears instead.
                if (Singleton<SubscriptionManager>.Instance.SelectedItemsCount < Singleton<SubscriptionManager>.Instance.MaxSelectedItems)
                {
                    ShowConfirmationPopup($"Do you want to add {_content.GameName} to your subscription?.","Note: Games can't be changed until the subscription renews.",
                        onConfirm: () =>
                        {
                            Singleton<DownloadController>.Instance.AddSelectedGame(_content);
                            Debug.Log("Add selected game");
                            // The background changes only after confirmation; until then the
                            // toggle is on but the tile keeps its default look.
                            UpdateToggleUI(true);
                        },
                        onCancel: () =>
                        {
                            // Cancel turns the toggle back off under the guard flag, so this
                            // handler is not entered again.
                            _isToggleChangingProgrammatically = true;
                            selectToggle.isOn = false;
                            _isToggleChangingProgrammatically = false;
                            UpdateToggleUI(false);
                        });
                }
                else
                {
                    var topParent = GetTopParent(transform);
                    // The message is created under the hierarchy root found by GetTopParent rather
                    // than under the tile.
                    Instantiate(_popUpText, topParent).Show("To select more games please upgrade your subscription", -350);
                    _isToggleChangingProgrammatically = true;
                    selectToggle.isOn = false;
                    _isToggleChangingProgrammatically = false;
                    Debug.LogWarning("Cannot select more items. Maximum limit reached.");
                }
            

        }
        else
        {
            _isToggleChangingProgrammatically = true;
            // Manual deselection is reverted to on, and the game stays selected.
            selectToggle.isOn = true;
            _isToggleChangingProgrammatically = false;
            Debug.Log("Prevent manual turn off");
            UpdateToggleUI(selectToggle.isOn);
        }
    }

    /// <summary>
    /// Deselects from code without any popup and tells DownloadController to drop the game.
    /// ExplorePage.ClearAllExploreItemSelections calls this on every tile.
    /// </summary>
    public void ForceToggleOff()
    {
        _isToggleChangingProgrammatically = true; 
        selectToggle.isOn = false; 
        Singleton<DownloadController>.Instance.RemoveSelectedGame(_content);
        _isToggleChangingProgrammatically = false;
        UpdateToggleUI(false);
    }

    /// <summary>
    /// Selects from code and adds the game to DownloadController, skipping the subscription limit
    /// check and the popup.
    /// </summary>
    public void ForceToggleOn()
    {
        _isToggleChangingProgrammatically = true; 
        selectToggle.isOn = true; 
        Singleton<DownloadController>.Instance.AddSelectedGame(_content);
        _isToggleChangingProgrammatically = false;
        UpdateToggleUI(true);
    }

    public Content GetContent(){
        return _content;
    }

    /// <summary>
    /// Selected uses _selectedColor with the image center filled; unselected uses _defaultColor
    /// with center fill off.
    /// </summary>
    public void UpdateToggleUI(bool isOn)
    {
        if (isOn)
        {
            _toggleBackground.color = _selectedColor;
            _toggleBackground.fillCenter = true;
        }
        else
        {
            _toggleBackground.color = _defaultColor;
            _toggleBackground.fillCenter = false;
        }
    }

    /// <summary>
    /// Follows parent links up to the root; a transform with no parent returns itself.
    /// </summary>
    public Transform GetTopParent(Transform child)
    {
        Transform currentParent = child.transform;

        while (currentParent.parent != null)
        {
            currentParent = currentParent.parent;
        }

        return currentParent;
    }
    public void OpenSingleGamePage(){
       // Passes this tile along with its content, so the single-game page can refer back to it.
       _singleGamePage.Setup(_content,this);
    }

    private void ShowConfirmationPopup(string message1, string message2, Action onConfirm, Action onCancel)
    {
        // Created without a parent. The popup animates itself in and destroys itself after a
        // button press.
        var popup = Instantiate(_confirmationPopupPrefab);
        popup.Show(message1,message2, onConfirm, onCancel);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Tweens to 110% size over 0.2 seconds; OnPointerExit tweens back to normal size over the
        // same time.
        transform.DOScale(Vector3.one * 1.1f, 0.2f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.DOScale(Vector3.one, 0.2f);
    }
}

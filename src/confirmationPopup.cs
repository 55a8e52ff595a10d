/*
 * A self-animating yes/no dialog. Awake scales the panel up from zero with an overshoot ease, and
 * Show sets the text and stores the two callbacks. OnConfirm or OnCancel runs the matching
 * callback, then Hide shrinks the panel and destroys the GameObject when the tween completes.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _messageText1; 
    [SerializeField] private TextMeshProUGUI _messageText2; 
    [SerializeField] private Button _confirmButton;
    [SerializeField] private Button _cancelButton;
    [SerializeField] private Transform _pannel;

    private Action onConfirmAction;
    private Action onCancelAction;

    private void Awake() {
        _pannel.transform.localScale = Vector3.zero;
        _pannel.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }

    public void Show(string message, Action onConfirm, Action onCancel = null) 
    {
        _messageText1.text = message;
        onConfirmAction = onConfirm;
        onCancelAction = onCancel;
    }

    /// <summary>
    /// This overload also activates the second text element; the one-message overload leaves it as
    /// it is.
    /// </summary>
    public void Show(string message, string message2, Action onConfirm, Action onCancel = null) 
    {
        _messageText1.text = message;
        _messageText2.text = message2;
		_messageText2.gameObject.SetActive(true);
        onConfirmAction = onConfirm;
        onCancelAction = onCancel;
    }

    public void OnConfirm() {
        // The callback runs first, and a null one is skipped. The panel then shrinks over 0.5
        // seconds before the object is destroyed.
        onConfirmAction?.Invoke();
        Hide();
    }

    public void OnCancel() {
        onCancelAction?.Invoke();
        Hide();
    }

    private void Hide() {
        _pannel.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() => {Destroy(gameObject);});
    }
}

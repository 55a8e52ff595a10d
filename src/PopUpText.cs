/*
 * Shows a message at a vertical offset within its parent and destroys the popup three seconds
 * later.
 */
using TMPro;
using UnityEngine;

public class PopUpText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _text;

    public void Show(string message, int height)
    {
        _text.SetText(message);
        transform.localPosition = new Vector3(0, height, 0);
        Destroy(gameObject, 3);
    }
}

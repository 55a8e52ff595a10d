/*
 * Fills the game page with a game's name and description, then makes the page visible.
 */
using TMPro;
using UnityEngine;

public class SingleGamepage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private TextMeshProUGUI _description;

    public void Setup(Content content, ExploreItem exploreItem)
    {
        _gameName.SetText(content.GameName);
        _description.SetText(content.Description);
        gameObject.SetActive(true);
    }
}

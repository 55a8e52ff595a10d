/*
 * Shows a single game. AddGame stores its Content, sets up a MyGameItem and fills the description
 * text. Each time the page is enabled, a coroutine fills the media carousel from the stored
 * content.
 */
using TMPro;
using UnityEngine;

public class HybridClassroomPage : MonoBehaviour
{
    [SerializeField] private MyGameItem _Item;
    [SerializeField] private MediaCarouselExample _carouselDataFiller;
    [SerializeField] private GameObject _arrow;
    [SerializeField] private TextMeshProUGUI _gameDescription;
    private Content _content;
    public float interval = 2f;

    public void AddGame(Content content , ExploreItem exploreItem)
    {
        _content = content;
        _Item.Setup(content,exploreItem);
        _gameDescription.text = content.Description;
    }

    void OnEnable(){
        // Runs on every enable with whatever Content the last AddGame stored; before any AddGame,
        // it passes null.
        StartCoroutine(_carouselDataFiller.FillMediaItemsRandomly(null, _content));
    }
}

/*
 * Builds the explore grid. SpawnItems instantiates a tile for each Content, requests its image
 * through APIManager and keeps every tile in _exploreItems. That list lets later calls find a tile
 * by content, force all selections off, or reorder tiles by name. The page also shows an
 * information line, either a remaining-count text or free text.
 */
using System.Collections.Generic;
using System.Linq;
using alter.learning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExplorePage : MonoBehaviour 
{
    [SerializeField] private ExploreItem _exploreItemPrefab; 
    [SerializeField] private Transform _parent;
    [SerializeField] private TextMeshProUGUI _informationUI;
    [SerializeField] private string _information;
    private List<ExploreItem> _exploreItems =  new List<ExploreItem>();
    
    public ExploreItem SpawnItems(Content content, bool isSelected)
    {
        ExploreItem item = Instantiate(_exploreItemPrefab, _parent);

        // The image request starts before Setup; the tile gets its sprite whenever the download
        // callback runs. The error callback is null.
        Singleton<APIManager>.Instance.GetRequest(content.ImageURL, null, data => OnImageDownloadSuccess(data, item, content.GameName),null);

        item.Setup(content,isSelected);
        _exploreItems.Add(item);
        return item;
    }
    
    
    
    void OnImageDownloadSuccess(byte[] data, ExploreItem item, string name)
    {
        
        // The 2x2 size is only initial, because LoadImage resizes the texture to the decoded
        // image. The sprite uses a centered pivot and 100 pixels per unit.
        Texture2D texture = new Texture2D(2, 2);
        if (texture.LoadImage(data))
        {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            item.SetImage(sprite);
        }
        else
        {
            Debug.LogError("Failed to load image.");
        }
    }

    public ExploreItem GetExploreItemByContent(Content content)
    {
        foreach(ExploreItem e in _exploreItems)
        {
            // Content overrides Equals but not ==, so this matches only the same instance, not
            // another entry with the same GameName.
            if (e.GetContent() == content)
            {
                return e;
            }
        }
        return null;
    }
    public void ClearAllExploreItemSelections()
    { 
        Debug.Log("Clear all Items Selection");
        foreach (var item in _exploreItems)
        {
            item.ForceToggleOff();
        }
    }
        public void UpdateInformation(int maxvalue,int value){
        // For example, maxvalue 5 and value 2 shows "<_information> 3 of 5".
        _informationUI.SetText($"{_information} {maxvalue -value} of {maxvalue}");
    }
    public void UpdateInformation(string text){
        _informationUI.SetText(text);
    }
    
    public void SortExploreItems()
    {
        // Sorts by GameObject name, which Setup set to GameName. SetSiblingIndex then moves each
        // tile to its list position, so the layout shows the same order.
        _exploreItems = _exploreItems.OrderBy(item => item.gameObject.name).ToList();
        
        for (int i = 0; i < _exploreItems.Count; i++)
        {
            _exploreItems[i].transform.SetSiblingIndex(i);
        }
    }
}

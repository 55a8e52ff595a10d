/*
 * A coroutine empties the carousel, then adds one child per image or video address of a game, in
 * shuffled order and one per frame, and finally calls onFilled. An image item appears at once and
 * gets its picture when the download ends and decodes. A video item only gets its address.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class MediaCarouselExample : MonoBehaviour
{
    [SerializeField] private Image _imageItemPrefab;
    [SerializeField] private VideoPlayer _videoItemPrefab;

    public IEnumerator FillMediaItemsRandomly(Action onFilled, Content content)
    {
        foreach (Transform item in transform)
        {
            Destroy(item.gameObject);
        }
        // A null game leaves the carousel cleared and ends without calling onFilled.
        if (content == null)
        {
            yield break;
        }
        foreach (var url in content.ImageUrls.Concat(content.VideoUrls).OrderBy(_ => System.Random.Shared.Next()))
        {
            // An address found in both lists comes up twice, and both times it is shown as an
            // image.
            if (content.ImageUrls.Contains(url))
            {
                var image = Instantiate(_imageItemPrefab, transform);
                Singleton<APIManager>.Instance.GetRequest(url, null, data =>
                {
                    var texture = new Texture2D(2, 2);
                    if (texture.LoadImage(data)) image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
                }, Debug.LogError);
            }
            else
            {
                Instantiate(_videoItemPrefab, transform).url = url;
            }
            yield return null;
        }
        onFilled?.Invoke();
    }
}

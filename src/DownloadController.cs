/*
 * Fetches the content catalogue from the "content" endpoint at start and sorts it by name. Each
 * game is merged with what was saved on disk, its selected flag and downloaded version, and its
 * explore item is spawned. Selected games also get a My Games row, and games in the "Hybrid
 * Classroom" category are added to that page. AddSelectedGame and RemoveSelectedGame keep the rows
 * in step with the flag and rewrite the saved file. Every save recounts the selected games into
 * SubscriptionManager and refreshes the explore page's counter.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace alter.learning
{
    public class DownloadController : Singleton<DownloadController>
    {
        [SerializeField] private ExplorePage _explorePage;
        [SerializeField] private HybridClassroomPage _hybridClassroomPage;
        [SerializeField] private MyGameItem _myGameItemPrefab;
        [SerializeField] private Transform _myGamesParent;
        /// <summary>
        /// Holds every game from the latest catalogue. The save writes exactly these, so a saved
        /// game that the catalogue no longer lists drops out of the file on the next save.
        /// </summary>
        private readonly List<Content> _games = new List<Content>();
        /// <summary>
        /// At most one row per game: AddSelectedGame checks this map before making a row, and
        /// RemoveSelectedGame destroys the row it finds here.
        /// </summary>
        private readonly Dictionary<Content, MyGameItem> _myGames = new Dictionary<Content, MyGameItem>();

        private string LocalContentPath => Path.Combine(Application.persistentDataPath, "LocalContentData.json");

        private void Start()
        {
            Singleton<APIManager>.Instance.GetRequest(APIConfig.Instance.GetEndpoint("content"), null, OnContentDownloaded, error => Debug.LogError(error));
        }

        private void OnContentDownloaded(byte[] data)
        {
            var metadata = JsonUtility.FromJson<ContentMetadata>(Encoding.UTF8.GetString(data));
            metadata.SortGamesByName();
            // A missing save file counts as no saved games, so every game starts unselected and
            // not downloaded.
            var saved = File.Exists(LocalContentPath) ? JsonUtility.FromJson<LocalContentDataList>(File.ReadAllText(LocalContentPath)).LocalContents : new List<LocalContentData>();
            foreach (var content in metadata.AlterGames)
            {
                // Saved entries are matched by game name; if a name repeats, Find takes the first.
                var local = saved.Find(game => game.GameName == content.GameName);
                content.gameFolder = Singleton<PlatformDirectoryManager>.Instance.GetGameDownloadPath(content.GameName);
                content.IsSelected = local != null && local.IsSelected;
                content.DownloadedVersion = local?.DownloadedVersion;
                content.IsDownloaded = content.DownloadedVersion != null;
                // An update is offered only for a downloaded game whose saved version string
                // differs from LatestVersion. For example, a saved "1.0" against a latest "1.1"
                // shows Update. Any difference counts, not only a newer one.
                content.IsUpdateAvailable = content.IsDownloaded && content.DownloadedVersion != content.LatestVersion;
                _games.Add(content);
                // The explore item is spawned first because the My Games row and the hybrid
                // classroom entry both receive it.
                var exploreItem = _explorePage.SpawnItems(content, content.IsSelected);
                if (content.IsSelected)
                {
                    AddToMyGames(content, exploreItem);
                }
                if (content.Category == "Hybrid Classroom")
                {
                    _hybridClassroomPage.AddGame(content, exploreItem);
                }
            }
            _explorePage.SortExploreItems();
            UpdateInformation();
        }

        private void AddToMyGames(Content content, ExploreItem exploreItem)
        {
            var item = Instantiate(_myGameItemPrefab, _myGamesParent);
            item.Setup(content, exploreItem);
            _myGames[content] = item;
        }

        public void AddSelectedGame(Content content)
        {
            content.IsSelected = true;
            // A game that already has a row keeps it, so selecting twice makes no duplicate; the
            // file is still rewritten.
            if (!_myGames.ContainsKey(content))
            {
                AddToMyGames(content, _explorePage.GetExploreItemByContent(content));
            }
            SaveLocalContent();
        }

        public void RemoveSelectedGame(Content content)
        {
            content.IsSelected = false;
            if (_myGames.Remove(content, out var item))
            {
                Destroy(item.gameObject);
            }
            SaveLocalContent();
        }

        public void SaveLocalContent()
        {
            var list = new LocalContentDataList();
            list.LocalContents.AddRange(_games.Select(game => new LocalContentData { GameName = game.GameName, IsSelected = game.IsSelected, DownloadedVersion = game.DownloadedVersion }));
            File.WriteAllText(LocalContentPath, JsonUtility.ToJson(list));
            UpdateInformation();
        }

        private void UpdateInformation()
        {
            var subscription = Singleton<SubscriptionManager>.Instance;
            // The count is recomputed from the flags on every call, not kept as a running total.
            subscription.SelectedItemsCount = _games.Count(game => game.IsSelected);
            _explorePage.UpdateInformation(subscription.MaxSelectedItems, subscription.SelectedItemsCount);
        }
    }
}

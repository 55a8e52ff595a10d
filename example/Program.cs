// The start: plays the Unity engine's part. It builds the scene that Unity would load, signs the user in from its
// arguments (name, email, nickname, password: the sign-in service's stand-in) and runs the player on standard input.
using System;
using System.Reflection;
using alter.learning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Program
{
    /// <summary>
    /// Shared colours: every button is painted with SurfaceColor, and explore items get
    /// SurfaceColor as their default colour and HighlightColor as their selected colour.
    /// ThemeManager also receives this theme.
    /// </summary>
    public static readonly Theme Theme = new Theme { colorPalette = new ColorPalette { SurfaceColor = new Color(0.2f, 0.2f, 0.2f), HighlightColor = new Color(0.1f, 0.5f, 0.9f) } };

    public static void Main(string[] args)
    {
        // Build must finish before Run. Run's Load activates the scene roots, and that sends
        // Awake, OnEnable and then Start to everything built here.
        Build(args);
        Player.Run(Console.In);
    }

    public static void Build(params string[] args)
    {
        var managers = Make("Managers");
        var login = managers.AddComponent<LoginManager>();
        (login.UserName, login.UserEmail, login.UserNickname, login.Password) = (args[0], args[1], args[2], args[3]);
        managers.AddComponent<APIManager>();
        managers.AddComponent<SubscriptionManager>();
        managers.AddComponent<PlatformDirectoryManager>();
        managers.AddComponent<LauncherAutoUpdater>();
        // ThemeManager keeps its theme in a private field, so it is written by reflection, as the
        // inspector would do.
        Set(managers.AddComponent<ThemeManager>(), "_theme", Theme);
        managers.AddComponent<DebugUI>().msg = Text("Debug", managers);

        var header = Add<HeaderPannel>("Header");
        var tabs = Make("Tabs");
        var explore = Add<ExplorePage>("Explore Tab", tabs);
        var myGames = Make("My Games Tab", tabs);
        var createEvents = Add<CreateEventsTab>("Create Events Tab", tabs);
        var hybridClassroom = Add<HybridClassroomPage>("Hybrid Classroom Tab", tabs);
        var profile = Make("Profile Tab", tabs);
        var h = header.gameObject;
        // All header buttons are children of the header object. The name and email texts live in
        // the profile tab, so they show only when that tab is active. Only the profile picture
        // gets a listener here, and it opens the profile tab.
        Set(header, "_websiteBtn", Button("Website", h), "_exploreBtn", Button("Explore", h), "_myGamesBtn", Button("My Games", h),
            "_createEventsBtn", Button("Create Events", h), "_hybridClassroomBtn", Button("Hybrid Classroom", h), "_helpButton", Button("Help", h),
            "_profilePicture", Button("Profile", h, header.OpenProfileTab).image, "_version", Text("Version", h),
            "_userName", Text("Name", profile), "_userEmail", Text("Email", profile), "_exploreTab", explore.gameObject, "_myGamesTab", myGames,
            "_createEventTab", createEvents.gameObject, "_hybridClassroomTab", hybridClassroom.gameObject, "_profileTab", profile);

        // Each prefab is built once now and taken out of the scene. Later Instantiate calls run
        // the same lambda again to make fresh copies.
        var popUpText = Player.Prefab(() =>
        {
            var popUp = Add<PopUpText>("PopUpText");
            return Set(popUp, "_text", Text("Text", popUp.gameObject));
        });
        var confirmationPopup = Player.Prefab(() =>
        {
            var popup = Add<ConfirmationPopup>("ConfirmationPopup");
            var panel = Make("Panel", popup.gameObject);
            var note = Text("Note", panel);
            // The second message line starts hidden.
            note.gameObject.SetActive(false);
            return Set(popup, "_messageText1", Text("Message", panel), "_messageText2", note, "_confirmButton", Button("Confirm", panel, popup.OnConfirm),
                "_cancelButton", Button("Cancel", panel, popup.OnCancel), "_pannel", panel.transform);
        });
        var exploreItem = Player.Prefab(() =>
        {
            var item = Add<ExploreItem>("ExploreItem");
            // The toggle sits on a child of the item and gets its own Image. That Image is passed
            // as _toggleBackground, the image whose colour switches between the selected and
            // default colours.
            var toggle = Add<Toggle>("Toggle", item.gameObject);
            Button("Open", item.gameObject, item.OpenSingleGamePage);
            return Set(item, "_gameImage", Add<Image>("Image", item.gameObject), "_gameName", Text("Name", item.gameObject), "_popUpText", popUpText,
                "selectToggle", toggle, "_confirmationPopupPrefab", confirmationPopup, "_toggleBackground", toggle.gameObject.AddComponent<Image>(),
                "_selectedColor", Theme.colorPalette.HighlightColor, "_defaultColor", Theme.colorPalette.SurfaceColor);
        });

        Set(explore, "_exploreItemPrefab", exploreItem, "_parent", Make("Items", explore.gameObject).transform,
            "_informationUI", Text("Information", explore.gameObject), "_information", "Games remaining:");
        var gamePage = Add<SingleGamepage>("Game Page", explore.gameObject);
        Set(gamePage, "_gameName", Text("Name", gamePage.gameObject), "_description", Text("Description", gamePage.gameObject));
        // Closing only hides the page. It stays under the explore tab, and SingleGamepage.Setup
        // shows it again for the next game.
        Button("Close", gamePage.gameObject, () => gamePage.gameObject.SetActive(false));
        gamePage.gameObject.SetActive(false);

        ((RectTransform)createEvents.transform).sizeDelta = new Vector2(800, 600);
        Set(createEvents, "_webUI", createEvents.transform);
        Button("Open in Browser", createEvents.gameObject, header.OpenEventTab);

        var carousel = Add<MediaCarouselExample>("Carousel", hybridClassroom.gameObject);
        Set(carousel, "_imageItemPrefab", Player.Prefab(() => Add<Image>("Picture")), "_videoItemPrefab", Player.Prefab(() => Add<VideoPlayer>("Video")));
        // The hybrid classroom page gets a MyGameItem row built in place, not instantiated from a
        // prefab.
        Set(hybridClassroom, "_Item", MyGameItem(hybridClassroom.gameObject), "_carouselDataFiller", carousel, "_gameDescription", Text("Description", hybridClassroom.gameObject));

        // DownloadController is added after the pages and prefabs it uses exist. Its Start fetches
        // the catalogue once Run loads the scene.
        Set(managers.AddComponent<DownloadController>(), "_explorePage", explore, "_hybridClassroomPage", hybridClassroom,
            "_myGameItemPrefab", Player.Prefab(() => MyGameItem(null)), "_myGamesParent", myGames.transform);
        // All tabs start hidden. Load then skips them and their children, so their Awake and Start
        // wait until a tab is first activated.
        foreach (Transform tab in tabs.transform)
        {
            tab.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds a row with named buttons but no listeners; MyGameItem's Awake attaches them. With a
    /// null parent the row sits at the scene root, which Prefab then removes it from.
    /// </summary>
    private static MyGameItem MyGameItem(GameObject parent)
    {
        var item = Add<MyGameItem>("MyGameItem", parent);
        var row = item.gameObject;
        return Set(item, "_gameName", Text("Name", row), "_downloadButton", Button("Download", row), "_playButton", Button("Play", row),
            "_updateButton", Button("Update", row), "_uninstallButton", Button("Uninstall", row));
    }

    /// <summary>
    /// With a null parent the new object stays at the scene root.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        return gameObject;
    }

    private static T Add<T>(string name, GameObject parent = null) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    private static TextMeshProUGUI Text(string name, GameObject parent)
    {
        return Add<TextMeshProUGUI>(name, parent);
    }

    /// <summary>
    /// Every button gets an Image in the surface colour. Button.image returns that Image, and the
    /// profile picture field uses it.
    /// </summary>
    private static Button Button(string name, GameObject parent, Action onClick = null)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>().color = Theme.colorPalette.SurfaceColor;
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    // The inspector's part: sets the serialized fields of a component.
    private static T Set<T>(T target, params object[] fields)
    {
        // Arguments alternate field name and value: Set(x, "_a", 1, "_b", 2) writes _a = 1 and
        // then _b = 2. Fields are looked up on the target's runtime type, public or not. An
        // unknown name makes GetField return null and the call throws, and an odd count throws on
        // the missing value.
        for (var i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        }
        return target;
    }
}

/*
 * Drives the launcher's scene from start to finish and checks the results on screen, in saved JSON
 * and in the captured console. The constructor gives each test its own temporary
 * persistentDataPath and log, puts the stub executables first on PATH, and refills the shared
 * Files map. A static HttpListener on loopback serves that map, and APIConfig endpoints are
 * redirected to it once per run. Start rebuilds content.json and reloads the program; tests then
 * drive the UI through Player.Send and look objects up with GameObject.Find.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using Microsoft.MixedReality.WebView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the start's scene on its own data folder, the catalogue served on loopback.
public class LauncherTests
{
    /// <summary>
    /// Keys are absolute URL paths with a leading slash, such as "/Classroom.zip". The map is
    /// shared by every test instance, and tests edit it, so the constructor refills it.
    /// </summary>
    private static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    /// <summary>
    /// Static initializers run in textual order, so Files already exists when StartServer runs, and
    /// the server starts once per test run.
    /// </summary>
    private static readonly string Server = StartServer();
    private readonly StringWriter _log = new StringWriter();
    /// <summary>
    /// xunit creates a new instance for each fact, so every test gets a fresh, empty data folder.
    /// </summary>
    private readonly string _data = Directory.CreateTempSubdirectory().FullName;

    public LauncherTests()
    {
        // The writer is synchronized so that output written from background work, such as
        // downloads polled by Until, does not interleave badly in the shared StringWriter.
        Console.SetOut(TextWriter.Synchronized(_log));
        Application.persistentDataPath = _data;
        // The stubs directory is prepended with a Unix ':' separator, so its executables win over
        // same-named commands found later on PATH.
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("../../../../stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        // Refilling on every construction brings back any file that an earlier test removed from
        // the map.
        foreach (var file in Directory.GetFiles("../../../../stubs/server")) Files["/" + Path.GetFileName(file)] = File.ReadAllBytes(file);
        // The zip comes from another relative folder and overrides any stub with the same name.
        Files["/Classroom.zip"] = File.ReadAllBytes("../../../Classroom.zip");
    }

    // Serves Files on a free loopback port and points APIConfig's endpoints there.
    private static string StartServer()
    {
        // Binding port 0 lets the OS pick a free port. The probe is then stopped so the
        // HttpListener can claim that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix + "/");
        listener.Start();
        // Serves requests forever on a background task. A known path returns 200 with its bytes;
        // an unknown path returns 404 with an empty body.
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                // AbsolutePath excludes the query string, so "/Classroom.zip?x=1" still matches
                // the "/Classroom.zip" entry.
                var found = Files.TryGetValue(context.Request.Url.AbsolutePath, out var bytes);
                context.Response.StatusCode = found ? 200 : 404;
                if (found) await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });
        // Only URLs that contain the default loopback address are rewritten; endpoints on other
        // hosts are left as they are.
        APIConfig.Instance.Endpoints.ForEach(endpoint => endpoint.Url = endpoint.Url.Replace("http://127.0.0.1:8000", prefix));
        return prefix;
    }

    private void Start(string version = "1.0")
    {
        // Every "1.0" in the stub catalogue is replaced, so Start("2.0") makes each entry
        // advertise version 2.0 while anything already installed keeps its old version.
        Files["/content.json"] = Encoding.UTF8.GetBytes(File.ReadAllText("../../../../stubs/server/content.json").Replace("http://127.0.0.1:8000", Server).Replace("1.0", version));
        Player.Reset();
        // A second Start in the same test reuses _data, which simulates a restart that keeps the
        // saved state.
        Program.Build("Ada Lovelace", "ada@example.com", "ada", "secret");
        Player.Load();
    }

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so this helper throws instead
    /// of returning text.
    /// </summary>
    private static string Text(string path) => GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;

    private static bool Toggle(string game) => GameObject.Find(game + "/Toggle").GetComponent<Toggle>().isOn;

    /// <summary>
    /// Enumerating a Transform yields only its direct children, in hierarchy order.
    /// </summary>
    private static string[] Children(string path) => GameObject.Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray();

    private string Saved(string file) => File.ReadAllText(Path.Combine(_data, file));

    private static void Until(Func<bool> done)
    {
        // Polls up to 200 times at 50 ms, about ten seconds in all. The final assert re-checks the
        // condition so that a late success still passes.
        for (var i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
        Assert.True(done());
    }

    private void Download(string row)
    {
        Player.Send($"click {row}/Download");
        // Checked straight after the click, this proves the install has not finished when Send
        // returns, so the download runs asynchronously.
        Assert.False(Directory.Exists(_data + "/Games/Classroom/Classroom.app/Contents/MacOS"));
        // The Play button appearing marks a finished install.
        Until(() => GameObject.Find(row + "/Play") != null);
    }

    private void StartAndInstallTheClassroom()
    {
        Start();
        Player.Send("click Hybrid Classroom");
        Download("MyGameItem");
    }

    [Fact]
    public void ExploreListsTheCatalogueInNameOrderWithPictures()
    {
        Start();
        // The expected list is in name order, whatever order the catalogue serves.
        Assert.Equal(new[] { "Classroom", "Math Maze", "Word Garden" }, Children("Explore Tab/Items"));
        Assert.Equal(64, GameObject.Find("Word Garden/Image").GetComponent<Image>().sprite.texture.width);
        // At least one catalogue picture fails to load, and the launcher logs that failure instead
        // of throwing.
        Assert.Contains("Failed to load image.", _log.ToString());
        // With no subscription limit set, both the limit and the remaining count are 0.
        Assert.Equal("Games remaining: 0 of 0", Text("Information"));
    }

    [Fact]
    public void HeaderSwitchesTabsOpensLinksAndShowsTheUser()
    {
        Start();
        var colors = Program.Theme.colorPalette;
        var buttons = new[] { "Explore", "My Games", "Create Events", "Hybrid Classroom" };
        foreach (var pressed in buttons.Reverse())
        {
            Player.Send("click " + pressed);
            // Because GameObject.Find sees only active objects, this filter leaves exactly the one
            // visible tab.
            Assert.Equal(new[] { pressed + " Tab" }, Children("Tabs").Where(tab => GameObject.Find(tab) != null));
            Assert.All(buttons, b => Assert.Equal(b == pressed ? colors.HighlightColor : colors.SurfaceColor, GameObject.Find(b).GetComponent<Image>().color));
        }
        Player.Send("click Website");
        Player.Send("click Help");
        // Both URLs must appear consecutively, in click order, separated by a newline.
        Assert.Contains("Open URL: https://community.example/\nOpen URL: https://community.example/help/", _log.ToString());
        Player.Send("click Profile");
        Assert.Equal(("Ada Lovelace", "ada@example.com"), (Text("Profile Tab/Name"), Text("Profile Tab/Email")));
        // A second click on Profile closes the tab it opened.
        Player.Send("click Profile");
        Assert.Null(GameObject.Find("Profile Tab"));
        Assert.Equal("Version: " + Application.version, Text("Version"));
        Assert.Equal(32, GameObject.Find("Profile").GetComponent<Image>().sprite.texture.width);
    }

    [Fact]
    public void CreateEventsShowsTheMembersPageInAWebViewWhileOpen()
    {
        Start();
        Player.Send("click Create Events");
        var webView = UnityEngine.Object.FindObjectOfType<WebView>();
        Assert.Equal(("https://connect.community.example/members/ada/create-event/", 1600, 1200), (webView.Url, webView.Width, webView.Height));
        Player.Send("click Open in Browser");
        Assert.Contains("Open URL: https://connect.community.example/members/ada/create-event/", _log.ToString());
        Player.Send("click Explore");
        Assert.Null(UnityEngine.Object.FindObjectOfType<WebView>());
    }

    [Fact]
    public void DebugLineAddsEachMessage()
    {
        Start();
        Singleton<DebugUI>.Instance.SetUp("one ");
        Singleton<DebugUI>.Instance.SetUp("two");
        Assert.Equal("one two", Text("Debug"));
    }

    [Fact]
    public void ChoosingAGameAsksAddsItAndKeepsItAfterARestart()
    {
        Start();
        // The limit is raised after Start, so after one confirmed choice the label reads "1 of 2".
        Singleton<SubscriptionManager>.Instance.MaxSelectedItems = 2;
        Player.Send("click Word Garden/Toggle");
        Assert.Equal(("Do you want to add Word Garden to your subscription?.", "Note: Games can't be changed until the subscription renews."), (Text("Message"), Text("Note")));
        Player.Send("click Cancel");
        Assert.False(Toggle("Word Garden"));
        Player.Send("click Word Garden/Toggle");
        Player.Send("click Confirm");
        Assert.Equal(Program.Theme.colorPalette.HighlightColor, GameObject.Find("Word Garden/Toggle").GetComponent<Image>().color);
        Assert.Equal("Games remaining: 1 of 2", Text("Information"));
        // The restart reloads the choice from the saved data in the same folder.
        Start();
        Assert.True(Toggle("Word Garden"));
        Player.Send("click My Games");
        Assert.Equal("Word Garden", Text("MyGameItem(Clone)/Name"));
    }

    [Fact]
    public void AtTheLimitNoGameCanBeAddedOrDroppedByHandAndRenewalClearsTheChoice()
    {
        Start();
        // The default limit is 0, as the "0 of 0" check above shows, so any selection is refused
        // with the upgrade popup.
        Player.Send("click Word Garden/Toggle");
        Assert.Equal("To select more games please upgrade your subscription", Text("PopUpText(Clone)/Text"));
        Assert.False(Toggle("Word Garden"));
        // ForceToggleOn bypasses the limit. The click that follows then shows that, at the limit,
        // a chosen game can't be deselected by hand either.
        GameObject.Find("Math Maze").GetComponent<ExploreItem>().ForceToggleOn();
        Player.Send("click Math Maze/Toggle");
        Assert.True(Toggle("Math Maze"));
        Player.Send("click My Games");
        Assert.Single(Children("My Games Tab"));
        // Passing true to FindObjectOfType includes inactive objects, and the Explore page is
        // hidden while My Games is shown.
        UnityEngine.Object.FindObjectOfType<ExplorePage>(true).ClearAllExploreItemSelections();
        Player.Send("click My Games");
        Assert.Empty(Children("My Games Tab"));
        // No "true" in the saved file means no item is still stored as selected.
        Assert.DoesNotContain("true", Saved("LocalContentData.json"));
        Player.Send("click Explore");
        Assert.False(Toggle("Math Maze"));
    }

    [Fact]
    public void OpenShowsTheGamePageAndCloseHidesIt()
    {
        Start();
        Player.Send("click Word Garden/Open");
        Assert.Equal(("Word Garden", "Grow words from letters."), (Text("Game Page/Name"), Text("Game Page/Description")));
        Player.Send("click Game Page/Close");
        Assert.Null(GameObject.Find("Game Page"));
    }

    [Fact]
    public void HoverScalesATileUpAndLeaveScalesItBack()
    {
        Start();
        Player.Send("hover Word Garden");
        Assert.Equal(1.1f, GameObject.Find("Word Garden").transform.localScale.x, 3);
        Player.Send("leave Word Garden");
        Assert.Equal(1f, GameObject.Find("Word Garden").transform.localScale.x);
    }

    [Fact]
    public void DownloadInstallsAChosenGameAndAMissingZipLeavesDownloadOffered()
    {
        Start();
        Singleton<SubscriptionManager>.Instance.MaxSelectedItems = 1;
        Player.Send("click Classroom/Toggle");
        Player.Send("click Confirm");
        Player.Send("click My Games");
        // The zip is removed so the download gets a 404, then put back below for the successful
        // retry.
        Files.Remove("/Classroom.zip", out var zip);
        Player.Send("click MyGameItem(Clone)/Download");
        Assert.Contains("404", _log.ToString());
        Assert.DoesNotContain("Classroom", Saved("GameDownloadPaths.json"));
        Assert.NotNull(GameObject.Find("MyGameItem(Clone)/Download"));
        Files["/Classroom.zip"] = zip;
        Download("MyGameItem(Clone)");
        var folder = _data + "/Games/Classroom";
        // Only the extracted app is left in the folder, so the downloaded archive is not kept.
        Assert.Equal(new[] { folder + "/Classroom.app" }, Directory.GetFileSystemEntries(folder));
        Assert.Contains(folder, Saved("GameDownloadPaths.json"));
        Assert.Null(GameObject.Find("MyGameItem(Clone)/Download"));
    }

    [Fact]
    public void PlayStartsTheGameAsTheSignedInUser()
    {
        StartAndInstallTheClassroom();
        Player.Send("click MyGameItem/Play");
        // Waiting for the trailing newline avoids reading the arguments file while it is still
        // being written.
        Until(() => File.Exists(_data + "/Games/Classroom/arguments.txt") && Saved("Games/Classroom/arguments.txt").EndsWith("\n"));
        Assert.Equal("--username Ada Lovelace --password secret\n", Saved("Games/Classroom/arguments.txt"));
        Assert.Contains("Launcher minimized.", _log.ToString());
    }

    [Fact]
    public void UpdateIsOfferedForANewVersionAndInstallsIt()
    {
        StartAndInstallTheClassroom();
        // The catalogue now advertises 2.0 while 1.0 is installed, which is the condition that
        // shows the Update button.
        Start("2.0");
        Player.Send("click Hybrid Classroom");
        Player.Send("click MyGameItem/Update");
        Until(() => GameObject.Find("MyGameItem/Update") == null);
        Assert.Contains("\"DownloadedVersion\":\"2.0\"", Saved("LocalContentData.json"));
    }

    [Fact]
    public void UninstallDeletesTheGameAndOffersDownloadAgain()
    {
        StartAndInstallTheClassroom();
        Player.Send("click MyGameItem/Uninstall");
        Assert.False(Directory.Exists(_data + "/Games/Classroom"));
        Assert.DoesNotContain("Classroom", Saved("GameDownloadPaths.json"));
        Assert.NotNull(GameObject.Find("MyGameItem/Download"));
    }

    [Fact]
    public void HybridClassroomShowsItsGameAndFillsTheCarouselAnew()
    {
        Start();
        Player.Send("click Hybrid Classroom");
        Player.Send("click Explore");
        Player.Send("click Hybrid Classroom");
        Assert.Equal(("Learn together, in the room and online.", "Classroom"), (Text("Hybrid Classroom Tab/Description"), Text("Hybrid Classroom Tab/MyGameItem/Name")));
        // Sorting makes the check independent of child order. Seeing two pictures and one video
        // after opening the tab twice shows the carousel is rebuilt, not appended to.
        Assert.Equal(new[] { "Picture(Clone)", "Picture(Clone)", "Video(Clone)" }, Children("Carousel").Order());
        Assert.NotNull(GameObject.Find("Picture(Clone)").GetComponent<Image>().sprite);
    }
}

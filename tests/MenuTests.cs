/*
 * Drives the host's main menu (scene 0) and level list (scene 1) through Harness, then checks the
 * Screen text, the files in the data folder and what Worlds.Load reads back. The field initializer
 * calls Harness.Fresh, so each test gets a new data folder and preferences, and the server is
 * started again after a test has stopped it. Most steps load a scene, run engine time so requests
 * and downloads can finish, click an element by its visible name and read the screen again.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The main menu and the level list, through the host's scenes and the server stand-in.</summary>
public class MenuTests
{
    private readonly string data = Harness.Fresh();

    private static string Screen => Harness.Screen;

    [Fact]
    public void TheListComesFromTheServerIsSavedAndMergedWithTheSavedProgress()
    {
        Harness.Load(0, 2f);
        Assert.Contains("Basics", Screen);
        Assert.Contains("[Download]", Screen);
        Assert.DoesNotContain("Expert", Screen);
        Assert.True(File.Exists(Path.Combine(data, "basics.png")));
        var saved = Worlds.Load();
        // The second world is expected to wait for a purchase, which is why the Free tab does not
        // show it.
        Assert.Equal(new[] { Status.Download, Status.Purchase }, saved.List.Select(w => w.Status));

        // Score comes from the saved progress, while HelpSteps, zeroed here, comes back as 10 on
        // reload, so user data is expected to be merged into the fresh list rather than replace
        // it.
        saved.List[0].UserData[0].Score = 50f;
        saved.List[0].HelpSteps = 0;
        saved.Save();
        Harness.Load(0, 2f);
        Assert.Contains("Score: 50.00", Screen);
        Assert.Equal(10, Worlds.Load().List[0].HelpSteps);

        // Progress that cannot be parsed must not block the menu: the file is expected to be set
        // aside as data.dat.bak with its text intact.
        File.WriteAllText(Path.Combine(data, "data.dat"), "unreadable progress");
        Harness.Load(0, 2f);
        Assert.Contains("[Download]", Screen);
        Assert.Equal("unreadable progress", File.ReadAllText(Path.Combine(data, "data.dat.bak")));
    }

    [Fact]
    public void WithNoSavedListAndNoServerTheErrorShows()
    {
        // The folder is fresh, so with the server stopped no saved list exists to fall back on.
        Harness.StopServer();
        Harness.Load(0, 2f);
        Assert.Contains("Error of getting the list of worlds.", Screen);
        Assert.Contains("Please, check your internet connection.", Screen);
        Assert.DoesNotContain("Basics", Screen);
    }

    [Fact]
    public void TabsFilterTheWorldsAndTheLastListsTheSettings()
    {
        Harness.Load(0, 2f);
        Harness.Click("Paid");
        Assert.Contains("Expert", Screen);
        Assert.DoesNotContain("Basics", Screen);
        Harness.Click("Free");
        Assert.Contains("Basics", Screen);
        Assert.DoesNotContain("Expert", Screen);
        Harness.Click("Settings");
        Assert.Contains("Lock framerate", Screen);
    }

    [Fact]
    public void DownloadTurnsTheCardToPlayAndAFailedOneShowsTheError()
    {
        Harness.Load(0, 2f);
        Harness.Click("Download");
        Engine.Run(.5f);
        Assert.Contains("[Play]", Screen);
        Assert.True(File.Exists(Path.Combine(data, "basics")));
        Assert.True(File.Exists(Path.Combine(data, "basics.manifest")));
        Assert.Equal(Status.Play, Worlds.Load().List[0].Status);

        // A manifest whose CRC differs from the server's makes the card offer Update; once that is
        // done, the expected CRC line is back in the file.
        File.WriteAllText(Path.Combine(data, "basics.manifest"), "CRC: 1");
        Harness.Load(0, 2f);
        Harness.Click("Update");
        Engine.Run(.5f);
        Assert.Contains("[Play]", Screen);
        Assert.Contains("CRC: 3141592653", File.ReadAllText(Path.Combine(data, "basics.manifest")));

        // Fresh starts the server again, and it is stopped only after the list is shown, so only
        // the download fails.
        Harness.Fresh();
        Harness.Load(0, 2f);
        Harness.StopServer();
        Harness.Click("Download");
        Engine.Run(.5f);
        Assert.Contains("World download error.", Screen);
        Assert.Contains("[Download]", Screen);
    }

    [Fact]
    public void TheStoreAnswersUnpaidAndOnlyAnApprovedPurchaseOpensTheDownload()
    {
        Harness.Load(0, 2f);
        Harness.Click("Paid");
        Harness.Click("Purchase");
        Assert.Contains("Purchase failed.", Screen);
        Assert.Contains("[Purchase]", Screen);

        // approvedByTest is static and shared, so it is cleared in finally to keep this approval
        // out of later tests.
        UnityPurchasing.approvedByTest.Add("expert");
        try
        {
            Harness.Click("Close");
            Harness.Click("Purchase");
        }
        finally
        {
            UnityPurchasing.approvedByTest.Clear();
        }
        Assert.Contains("[Download]", Screen);
        Assert.True(Worlds.Load().List.Single(w => w.Name == "Expert").HasReceipt);
    }

    [Fact]
    public void PlayOpensTheLevelListWithTheBundlesScenesInOrderOrSaysTheFileIsMissing()
    {
        Harness.Load(0, 2f);
        Harness.Click("Download");
        Engine.Run(.5f);
        File.Delete(Path.Combine(data, "basics"));
        Harness.Click("Play");
        Assert.Contains("World file not found.", Screen);

        // Scene paths written out of order are expected to come back sorted and cut down to their
        // file names.
        File.WriteAllLines(Path.Combine(data, "basics"), new[] { "Assets/W/Level3.unity", "Assets/W/Level1.unity", "Assets/W/Level2.unity" });
        Harness.Click("Play");
        Engine.Run(.5f);
        Assert.NotNull(Harness.Find<SelectLevel>());
        Assert.Equal(new[] { "Level1", "Level2", "Level3" }, GameData.CurrentWorld.Scenes);
    }

    [Fact]
    public void SettingsRowsCycleAndAreKept()
    {
        Harness.Load(0, 2f);
        Harness.Click("Settings");
        Harness.Click("Row", 1);
        Assert.True(Settings.Mute);
        Harness.Click("Row", 2);
        Assert.True(Settings.LockFramerate);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Contains("[Value: 3.0]", Screen);
        Harness.Click("Value");
        Assert.Equal(4f, Settings.AutoFocusDistance);
        Harness.Click("Row", 3);
        Assert.Equal(CameraController.FocusType.Manual, Settings.FocusType);
        // The value row follows the focus type: it shows at Auto and goes away once row 3 switches
        // to Manual.
        Assert.DoesNotContain("[Value", Screen);

        // Leaving through Mine and reopening Settings rebuilds the rows, so reading the three
        // states back in order shows that they were kept.
        Harness.Click("Mine");
        Harness.Click("Settings");
        Assert.Equal(new[] { "On", "On", "Manual" }, Screen.Split('\n').Select(l => l.Trim()).Where(l => l == "On" || l == "Off" || l == "Manual"));
    }

    [Fact]
    public void EscapeQuits()
    {
        Harness.Load(0, 2f);
        Device.Key(KeyCode.Escape);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void LevelListShowsPagesOfOpenLockedAndEmptySlots()
    {
        // 17 levels, with ratings 3 and 1 on the first two: page one holds 15 slots, 2 rated and
        // 13 locked, and page two holds the remaining 2, both locked.
        Harness.World(17, 3, 1);
        Harness.Load(1, .5f);
        Assert.Contains("[Level] 01 ***", Screen);
        Assert.Contains("[Level] 02 *..", Screen);
        Assert.Equal(13, Screen.Split('\n').Count(l => l.Contains("[Level] locked")));
        Assert.Contains("[Prev] (Disabled)", Screen);
        Assert.Contains("Pages: *.", Screen);

        Harness.Click("Next");
        Assert.Equal(2, Screen.Split('\n').Count(l => l.Contains("[Level] locked")));
        Assert.Contains("[Next] (Disabled)", Screen);
        Assert.Contains("Pages: .*", Screen);

        Harness.Click("Prev");
        // The second slot selects index 1, because SelectedLevel counts from zero.
        Harness.Click("Level", 2);
        Engine.Run(1f);
        Assert.Equal(1, GameData.SelectedLevel);
        Assert.NotNull(Harness.Find<MainController>());

        Harness.Load(1, .5f);
        Harness.Click("Back");
        Engine.Run(.1f);
        Assert.NotNull(Harness.Find<WorldManager>());
    }
}

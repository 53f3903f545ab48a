/*
 * Drives the launch scene the way a player would, with button presses, typed text, Escape and
 * waits, then checks which panels show, the name field, stored prefs, the music state and the
 * level the game scene loads. Tests that depend on stored prefs write them and then relaunch, so
 * the scene starts from those prefs.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The menu scene's jobs, worked through the launch scene as a player would.
/// </summary>
public class MenuTests : GameTest {
    /// <summary>
    /// Two players in the topscore group, Ada with 1500 over four games and Bo with 900 over two,
    /// so Ada ranks first when this is the classic local list.
    /// </summary>
    const string PlayerRowXml = "<lists><topscore><player name=\"Ada\" score=\"1500\" gamesplayed=\"4\"/>"
                              + "<player name=\"Bo\" score=\"900\" gamesplayed=\"2\"/></topscore></lists>";

    /// <summary>
    /// Looked up on every call, so after a relaunch it reaches the new scene's field and not one
    /// held from an earlier run.
    /// </summary>
    static UITextField NameField { get { return Object.FindObjectOfType<LaunchController>().playerTextField; } }

    /// <summary>
    /// Starts the launch scene again and runs it for 0.5 seconds, so prefs written before the call
    /// are the ones the scene starts with.
    /// </summary>
    static void Relaunch() {
        Host.Start(Scenes.Launch);
        Host.Run(0.5f);
    }

    [Fact]
    public void LaunchShowsMainMenuWithStoredNameAndMusic() {
        PlayerPrefs.SetString("Name", "Ada");
        Relaunch();
        Assert.True(Shown("MainMenuPanel"));
        Assert.False(Shown("HighScorePanel"));
        Assert.Equal("Ada", NameField.Text);
        Assert.Equal("MenuMusic", EternalFlame.musicTrack.name);
        Assert.True(EternalFlame.audio.isPlaying);
    }

    /// <summary>
    /// Typed text is trimmed, so "  Bob  " becomes "Bob". An all-blank entry falls back to the name
    /// held before it, here Ada, and with no fallback at all FixPlayerName gives DefaultName.
    /// </summary>
    [Fact]
    public void PlayerNameIsFocusedAndCommittedCleaned() {
        PlayerPrefs.SetString("Name", "Ada");
        Relaunch();
        var field = NameField;
        Do("press EditNameButton");
        Assert.Same(field, UIManager.instance.FocusObject);
        Do("type   Bob  ");
        Assert.Equal("Bob", field.Text);
        Do("press EditNameButton", "type    ");
        Assert.Equal("Ada", field.Text);
        Assert.Equal(GameScore.DefaultName, GameScore.FixPlayerName(" ", null));
    }

    /// <summary>
    /// StateNum 1 is the off state. After the music is stopped, a relaunch still shows 1 and stays
    /// silent, and switching it back on is kept as 0 in the same way.
    /// </summary>
    [Fact]
    public void MusicToggleIsRememberedAcrossRuns() {
        Do("press MusicButton");
        Assert.False(EternalFlame.audio.isPlaying);
        Relaunch();
        Assert.Equal(1, Find<UIStateToggleBtn>("MusicButton").StateNum);
        Assert.False(EternalFlame.audio.isPlaying);
        Do("press MusicButton");
        Assert.True(EternalFlame.audio.isPlaying);
        Relaunch();
        Assert.Equal(0, Find<UIStateToggleBtn>("MusicButton").StateNum);
        Assert.True(EternalFlame.audio.isPlaying);
    }

    /// <summary>
    /// Classic is level 0 with no level file, and the other modes load Level001 to Level003 by
    /// index. The loading panel appears and the music stops at once, and 0.5 seconds later the game
    /// scene holds the chosen level and plays GameMusic.
    /// </summary>
    [Theory]
    [InlineData("ClassicButton", 0, null, "CLASSIC")]
    [InlineData("ExtendedButton", 1, "Level001", "EXTENDED")]
    [InlineData("Bonus1Button", 2, "Level002", "BONUS 1")]
    [InlineData("Bonus2Button", 3, "Level003", "BONUS 2")]
    public void LevelStartLoadsTheGameWithThatLevel(string button, int level, string levelFile, string levelName) {
        Do("press PlayButton");
        Find<UIButton>(button).Press();
        Assert.True(Shown("guiLoadingScreenPanel"));
        Assert.False(EternalFlame.audio.isPlaying);
        Host.Run(0.5f);
        Assert.Equal(Scenes.Game, Application.loadedLevelName);
        Assert.Equal(level, EternalFlame.gameLevelIndex);
        Assert.Equal(levelFile, EternalFlame.extendedLevelDescription ? EternalFlame.extendedLevelDescription.name : null);
        Assert.Equal(levelName, Text("LevelNameDisplay"));
        Assert.Equal("GameMusic", EternalFlame.musicTrack.name);
    }

    /// <summary>
    /// Each row opens a panel that hides the main menu, then closes it once with its quit button
    /// and once with Escape, and both ways end back on the main menu.
    /// </summary>
    [Theory]
    [InlineData("PlayButton", "guiLevelSelectPanel", "LevelSelectBackButton")]
    [InlineData("HelpButton", "HelpPanel", "HelpQuitButton")]
    [InlineData("AboutButton", "AboutPanel", "AboutQuitButton")]
    public void PanelQuitAndEscapeReturnToMenu(string open, string panel, string quit) {
        Do("press " + open);
        Assert.True(Shown(panel));
        Assert.False(Shown("MainMenuPanel"));
        Do("press " + quit);
        Assert.True(Shown("MainMenuPanel"));
        Do("press " + open, "key escape");
        Assert.True(Shown("MainMenuPanel"));
        Assert.False(Shown(panel));
    }

    /// <summary>
    /// A name that matches the stored one except for case is refused on the first start: the scene
    /// stays, the field goes back to Ada, and only the second press starts the game, still as Ada.
    /// </summary>
    [Fact]
    public void NameDifferingOnlyInCaseIsRefusedOnce() {
        PlayerPrefs.SetString("Name", "Ada");
        Relaunch();
        Do("press EditNameButton", "type ADA", "press PlayButton", "press ClassicButton");
        Assert.Equal(Scenes.Launch, Application.loadedLevelName);
        Assert.Equal("Ada", NameField.Text);
        Do("press ClassicButton");
        Assert.Equal(Scenes.Game, Application.loadedLevelName);
        Assert.Equal("Ada", Text("PlayerNameDisplay"));
    }

    /// <summary>
    /// Starting with DeleterName as the name stays in the launch scene, resets the field to
    /// DefaultName and rewrites the stored classic list without Ada's row, with *Mika* entries in
    /// its place.
    /// </summary>
    [Fact]
    public void DeleterNameErasesLocalScores() {
        PlayerPrefs.SetString("Name", "Ada");
        PlayerPrefs.SetString("LocalScoresClassic", PlayerRowXml);
        Relaunch();
        Do("press EditNameButton", "type " + GameScore.DeleterName, "press PlayButton", "press ClassicButton");
        Assert.Equal(Scenes.Launch, Application.loadedLevelName);
        Assert.Equal(GameScore.DefaultName, NameField.Text);
        Assert.DoesNotContain("Ada", PlayerPrefs.GetString("LocalScoresClassic"));
        Assert.Contains("*Mika*", PlayerPrefs.GetString("LocalScoresClassic"));
    }

    /// <summary>
    /// Bo is the current player, so his second-place row is the one whose background is not white.
    /// Quitting the scores stops the music, which returns only after 1.5 seconds.
    /// </summary>
    [Fact]
    public void LocalHighScoresSwitchLevelsAndQuitAroundAnInterstitial() {
        PlayerPrefs.SetString("Name", "Bo");
        PlayerPrefs.SetString("LocalScoresClassic", PlayerRowXml);
        Relaunch();
        Do("press HighScoresButton");
        Assert.Equal("LOCAL HIGHSCORE - CLASSIC", Text("ScoreHeader"));
        var rows = Find<UIScrollList>("ScoreList").GetComponentsInChildren<ScoreListEntryHandler>();
        Assert.Equal(2, rows.Length);
        Assert.Equal("Bo", rows[1].playerName);
        Assert.Equal(2, rows[1].rank);
        Assert.NotEqual(Color.white, rows[1].backgroundDummy.Color);
        Assert.Equal(Color.white, rows[0].backgroundDummy.Color);

        Do("press EXTENDEDTab");
        Assert.Equal("LOCAL HIGHSCORE - EXTENDED", Text("ScoreHeader"));
        Assert.Equal("*Mika X*", Find<UIScrollList>("ScoreList").GetComponentInChildren<ScoreListEntryHandler>().playerName);
        Do("press ScoreForwardButton");
        Assert.Equal("ONLINE NOTIFICATION", Text("MessageHeader"));
        Do("press MessageCancelButton", "press ScoreBackButton");
        Assert.Equal("LOCAL HIGHSCORE - EXTENDED", Text("ScoreHeader"));

        Do("press ScoreQuitButton");
        Assert.True(Shown("MainMenuPanel"));
        Assert.False(EternalFlame.audio.isPlaying);
        Do("wait 1.5");
        Assert.True(EternalFlame.audio.isPlaying);
        Do("press HighScoresButton");
        Assert.Equal("LOCAL HIGHSCORE - CLASSIC", Text("ScoreHeader"));
        Do("key escape");
        Assert.True(Shown("MainMenuPanel"));

        // The ads handler is cycled with automatic requests turned off, and quitting the scores
        // must still return to the main menu.
        EternalFlame.adsHandler.autoRequestAds = false;
        EternalFlame.adsHandler.OnDisable();
        EternalFlame.adsHandler.OnEnable();
        Do("press HighScoresButton", "press ScoreQuitButton");
        Assert.True(Shown("MainMenuPanel"));
    }

    [Fact]
    public void HelpHasTwoPages() {
        Do("press HelpButton");
        Assert.Equal("HOW TO PLAY", Text("HelpHeader"));
        Assert.False(Shown("HelpPage2"));
        Do("press HelpForwardButton");
        Assert.Equal("HOW TO PLAY: EXTENDED", Text("HelpHeaderExtended"));
        Assert.False(Shown("HelpPage1"));
        Do("press HelpBackButton");
        Assert.True(Shown("HelpPage1"));
    }

    /// <summary>
    /// Escape opens the closed exit prompt and closes the open one without quitting;
    /// MessageOkButton is what sets Host.quit, through Application.Quit.
    /// </summary>
    [Fact]
    public void ExitPromptCancelsAndQuits() {
        Do("press ExitButton");
        Assert.Equal("Leaving Game...", Text("MessageHeader"));
        Do("press MessageCancelButton");
        Assert.False(Shown("MessageHeader"));
        Do("key escape");
        Assert.True(Shown("MessageHeader"));
        Do("key escape");
        Assert.False(Shown("MessageHeader"));
        Assert.False(Host.quit);
        Do("press ExitButton", "press MessageOkButton");
        Assert.True(Host.quit);
    }

    /// <summary>
    /// Splitting on "OpenURL:" gives 2 parts when exactly one line was printed, so the press made
    /// without network opened nothing.
    /// </summary>
    [Fact]
    public void WebsiteLinkOpensOnlyWithNetwork() {
        Do("press WebsiteButton");
        Assert.Contains("OpenURL: http://apps.gamestudio.example/", output.ToString());
        Application.internetReachability = NetworkReachability.NotReachable;
        Do("press WebsiteButton");
        Assert.Equal(2, output.ToString().Split("OpenURL:").Length);
    }

    /// <summary>
    /// Right after the start the banner is not ready, and 0.1 seconds of running is enough for it
    /// to load.
    /// </summary>
    [Fact]
    public void BannerShowsOnceLoaded() {
        Host.Start(Scenes.Launch);
        Assert.False(EternalFlame.adsHandler.ShowBanner());
        Host.Run(0.1f);
        Assert.True(EternalFlame.adsHandler.ShowBanner());
    }
}

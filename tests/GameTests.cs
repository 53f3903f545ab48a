/*
 * Drives the game scene the way a player would, through menu presses and typed commands, then
 * checks HUD text, physics, audio, time scale and stored prefs. StartLevel loads a level from the
 * menu, and PlayRound builds on it to reach the results panel. Game and Pingu read the
 * controller's static instance on every use, so after a restart they point at the new round's
 * objects. Dispose puts the screen back to 480x320 before the base check that no errors were
 * logged.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The game scene's jobs, reached from the menu as a player would.
/// </summary>
public class GameTests : GameTest {
    /// <summary>
    /// Read afresh each time because a restart replaces the controller, as
    /// RestartFromPauseStartsANewRound checks.
    /// </summary>
    static GameController Game { get { return GameController.instance; } }
    static PinguHandler Pingu { get { return Game.pingu; } }

    static void StartLevel(string button) {
        Do("press PlayButton", "press " + button);
        // Fails here if the button did not load the game scene, so later lookups do not fail in a
        // confusing way.
        Assert.Equal(Scenes.Game, Application.loadedLevelName);
    }

    static void PlayRound() {
        StartLevel("ClassicButton");
        // Twelve seconds is taken to be enough for a classic launch to fly, land, slide to a stop
        // and show results.
        Do("tap", "wait 12");
        Assert.True(Shown("ResultsPanel"));
    }

    [Fact]
    public void RoundFromTapToResultsEntersTheLocalList() {
        StartLevel("ClassicButton");
        Assert.Equal(GameScore.DefaultName, Text("PlayerNameDisplay"));
        Assert.Equal(Game.guiCtrl.guiHUDColorClassic, Game.guiCtrl.guiHUDBackground.Color);
        Assert.Equal(20, UnityEngine.Object.FindObjectsOfType(typeof(ItemHandler)).Length);
        Vector3 start = Pingu.transform.position;
        Do("wait 1");
        // Pingu stays put until the first tap.
        Assert.Equal(start, Pingu.transform.position);

        Do("tap");
        Assert.Equal("Launch", Pingu.audio.lastOneShot.name);
        Do("wait 2");
        Assert.True(Pingu.transform.position.y > start.y);
        // The 00000 format pads to five digits, so 42 shows as "00042".
        Assert.Equal(string.Format("DISTANCE: {0,4:00000}", Pingu.distanceTravelled), Text("DistanceText"));
        Assert.Equal(Pingu.transform.position.x, Game.gameCam.transform.position.x, 1);

        // Steps frames until the last sound is "Land" and speed has dropped below slideStopSpeed.
        // The 500-frame cap means a round that never settles fails on the asserts below instead of
        // hanging.
        for(int i = 0; i < 500 && !(Pingu.audio.lastOneShot.name == "Land" && Pingu.rigidbody.velocity.magnitude < Game.slideStopSpeed); i++)
            Host.Frame();
        // One more frame lets the controller react to the stop.
        Host.Frame();
        Assert.Equal(0, Pingu.transform.position.y);
        Assert.Equal(200, GameObject.Find("BackgroundTile1").transform.position.x);
        // Results stay hidden 1 second after the stop and appear by 1.5 seconds.
        Do("wait 1");
        Assert.False(Shown("ResultsPanel"));
        Do("wait 0.5");
        int score = int.Parse(Text("ResultsScore"));
        Assert.True(score > 100);
        Assert.Equal(string.Format("TOTAL: {0,4:00000}", score), Text("TotalText"));
        // With no stored prefs this is the first round, so the best equals this score, saved under
        // the default name.
        Assert.Equal(score.ToString(), Text("ResultsBest"));
        Assert.Equal(score, Game.gameScore.FindInScores(Game.gameScore.scoresLocal, GameScore.DefaultName).score);
        Assert.Contains(GameScore.DefaultName, PlayerPrefs.GetString("LocalScoresClassic"));
    }

    [Fact]
    public void RoundEndsAtOnceOnTheBeach() {
        StartLevel("ClassicButton");
        // Moving the beach to x=100 puts it in the flight path, so Pingu hits it long before a
        // normal landing.
        GameObject.Find("Beach").transform.position = new Vector3(100, 0, 0);
        Do("tap", "wait 6");
        Assert.Equal("Crash", Pingu.audio.lastOneShot.name);
        // A removed rigidbody converts to false through Unity's object bool check.
        Assert.False(Pingu.rigidbody);
        Assert.False(Pingu.collider.enabled);
        Assert.True(Pingu.transform.position.y > 0);
        Do("wait 2");
        Assert.Equal(Game.score.ToString(), Text("ResultsScore"));
    }

    [Fact]
    public void NameTypedOnResultsIsKeptByGo() {
        PlayRound();
        Do("press ResultsNameField", "type Zed", "press GoButton");
        Assert.False(Shown("ResultsPanel"));
        Assert.Equal("Zed", Text("PlayerNameDisplay"));
        Assert.Equal("Zed", PlayerPrefs.GetString("Name"));
        // Go also resets the distance for a new round.
        Assert.Equal(0, Pingu.distanceTravelled);
    }

    [Fact]
    public void PauseStopsTimeAndMusicUntilResumed() {
        StartLevel("ClassicButton");
        Do("tap", "press PauseButton");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shown("PausePanel"));
        Assert.False(EternalFlame.audio.isPlaying);
        Vector3 paused = Pingu.transform.position;
        Do("wait 1");
        // With timeScale at 0, a one-second wait leaves Pingu where it was.
        Assert.Equal(paused, Pingu.transform.position);
        Do("press ResumeButton");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("PausePanel"));
        Assert.True(EternalFlame.audio.isPlaying);
        Assert.NotEqual(paused, Pingu.transform.position);
        // Escape toggles the pause panel both on and off.
        Do("key escape");
        Assert.True(Shown("PausePanel"));
        Do("key escape");
        Assert.False(Shown("PausePanel"));
    }

    [Fact]
    public void RestartFromPauseStartsANewRound() {
        StartLevel("ClassicButton");
        GameController first = Game;
        Do("tap", "key escape", "press RestartButton");
        // A different instance shows the scene was reloaded, not just reset in place.
        Assert.NotSame(first, Game);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Pingu.distanceTravelled);
        Assert.True(EternalFlame.audio.isPlaying);
    }

    [Fact]
    public void QuitFromPauseGoesBackToTheMenu() {
        StartLevel("ClassicButton");
        Do("key escape", "press PauseQuitButton");
        Assert.Equal(Scenes.Launch, Application.loadedLevelName);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("MainMenuPanel"));
        Assert.Equal("MenuMusic", EternalFlame.musicTrack.name);
        Assert.True(EternalFlame.audio.isPlaying);
    }

    [Fact]
    public void EscapeOnResultsQuits() {
        PlayRound();
        Do("key escape");
        Assert.Equal(Scenes.Launch, Application.loadedLevelName);
    }

    [Fact]
    public void HighScoresFromTheGameHaveNoLevelButtons() {
        PlayRound();
        Do("press ResultsHighScoresButton");
        Assert.Equal("LOCAL HIGHSCORE - CLASSIC", Text("ScoreHeader"));
        // The EXTENDED tab is hidden, and pressing it leaves the header on CLASSIC.
        Assert.True(Find<UIRadioBtn>("EXTENDEDTab").IsHidden);
        Do("press EXTENDEDTab");
        Assert.Equal("LOCAL HIGHSCORE - CLASSIC", Text("ScoreHeader"));
        Do("press ScoreQuitButton");
        Assert.False(Shown("HighScorePanel(Clone)"));
        Assert.True(Shown("ResultsPanel"));
    }

    [Fact]
    public void ExtendedLevelIsMadeFromItsFile() {
        StartLevel("ExtendedButton");
        Assert.Equal(Game.guiCtrl.guiHUDColorExtended, Game.guiCtrl.guiHUDBackground.Color);
        var items = UnityEngine.Object.FindObjectsOfType(typeof(ItemHandler));
        // The level file yields five items. The test relies on the found order, with the Energizer
        // first at (30,30,0) and the Thrower last at x=200.
        Assert.Equal(5, items.Length);
        Assert.Equal("Energizer(Clone)", items[0].name);
        Assert.Equal(new Vector3(30, 30, 0), ((Component) items[0]).transform.position);
        Assert.Equal("Thrower(Clone)", items[4].name);
        Assert.Equal(200, ((Component) items[4]).transform.position.x);
    }

    [Fact]
    public void RocketBirdPushesPinguUntilItsTurboStops() {
        StartLevel("ClassicButton");
        var turbo = Find<TurboHandler>("RocketBird");
        Do("tap");
        // Allows up to 200 frames for Pingu to reach the bird, seen when its engine smoke starts
        // emitting.
        for(int i = 0; i < 200 && !turbo.engineSmoke.emit; i++) Host.Frame();
        Assert.True(turbo.engineSmoke.emit);
        Assert.True(turbo.engineAudio.isPlaying);
        float caught = Pingu.rigidbody.velocity.x;
        Do("wait 0.5");
        Assert.True(Pingu.rigidbody.velocity.x > caught + 3);

        // After 1.8 more seconds the bird and its engine are gone, and Pingu's x speed then falls.
        Do("wait 1.8");
        Assert.Null(Find<TurboHandler>("RocketBird"));
        Assert.False(Shown("Engine"));
        float stopped = Pingu.rigidbody.velocity.x;
        Do("wait 0.2");
        Assert.True(Pingu.rigidbody.velocity.x < stopped);
    }

    [Fact]
    public void LevelEditObjectShowsOnlyInALevelDesignTest() {
        StartLevel("ClassicButton");
        Assert.False(Shown("LevelEdit"));
        Do("key escape", "press PauseQuitButton", "press PlayButton");
        // ClassicButton is pressed directly so that levelDesignTest can be set between the two
        // frames, before LevelEdit is checked.
        Find<UIButton>("ClassicButton").Press();
        Host.Frame();
        Game.levelDesignTest = true;
        Host.Frame();
        Assert.True(Shown("LevelEdit"));
    }

    [Theory]
    [InlineData(960, 480, 160)]
    [InlineData(480, 480, 240)]
    public void ScreenFittingFollowsTheAspect(int width, int height, float size) {
        // The size is set before loading so the scene fits itself to it. A 2:1 screen gives size
        // 160 and a square one gives 240, and the pause button sits 20 pixels in from the
        // top-right corner.
        Screen.width = width;
        Screen.height = height;
        StartLevel("ClassicButton");
        Do("wait 1");
        Assert.Equal(size, Game.gameCam.orthographicSize);
        Vector3 pause = Find<Camera>("UICamera").WorldToScreenPoint(Find<Transform>("PauseButton").position);
        Assert.Equal(width - 20, pause.x, 3);
        Assert.Equal(height - 20, pause.y, 3);
    }

    public override void Dispose() {
        // Puts back the usual 480x320 so that the next test, run one at a time, starts at that
        // size.
        Screen.width = 480;
        Screen.height = 320;
        base.Dispose();
    }
}

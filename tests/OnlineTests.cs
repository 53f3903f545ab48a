/*
 * Starts either a score server process or a listener that never answers, on a free loopback port,
 * and points HttpClient's default proxy at it so every request the game sends lands there. The
 * tests then run the high-score screen's online path: accepted sends, cancel, no network, a
 * refused connection, a timeout and a tab switch during a fetch. Dispose stops the process and the
 * listener and resets the proxy after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Online high scores, against the score server stand-in started here on a free loopback port
/// and reached through the proxy setting.
/// </summary>
public class OnlineTests : GameTest {
    const string PlayerRowXml = "<lists><topscore><player name=\"Ada\" score=\"1500\" gamesplayed=\"4\"/></topscore></lists>";
    Process server;
    TcpListener silent;

    /// <summary>
    /// Binding port 0 lets the system pick an unused port, which is read back and then released for
    /// the caller to bind.
    /// </summary>
    static int FreePort() {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint) probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static void UseProxy(int port) {
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
    }

    /// <summary>
    /// Waits for the server's first output line, which must contain "listening", so the proxy is
    /// switched only once the server accepts connections.
    /// </summary>
    void StartServer() {
        int port = FreePort();
        server = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ScoreServer.dll") + " " + port) {
            RedirectStandardOutput = true
        });
        Assert.Contains("listening", server.StandardOutput.ReadLine());
        UseProxy(port);
    }

    /// <summary>
    /// Stores a one-row classic list for this player with the given score, relaunches, moves on to
    /// the online scores and accepts the notification.
    /// </summary>
    static void OpenOnlineScores(string player, int score = 1500) {
        PlayerPrefs.SetString("Name", player);
        PlayerPrefs.SetString("LocalScoresClassic", PlayerRowXml.Replace("Ada", player).Replace("1500", score.ToString()));
        Host.Start(Scenes.Launch);
        Host.Run(0.5f);
        Do("press HighScoresButton", "press ScoreForwardButton");
        Assert.Equal("ONLINE NOTIFICATION", Text("MessageHeader"));
        Do("press MessageOkButton");
    }

    /// <summary>
    /// Formats each row as rank, name and score, adding " *" when the row's background is not
    /// white, which marks the current player's row.
    /// </summary>
    static string[] Rows() {
        return Array.ConvertAll(Find<UIScrollList>("ScoreList").GetComponentsInChildren<ScoreListEntryHandler>(),
                                r => r.rank + " " + r.playerName + " " + r.score + (r.backgroundDummy.Color.Equals(Color.white) ? "" : " *"));
    }

    /// <summary>
    /// Bo sends 900 first and Ada 1500 second, so both lists rank Ada above Bo and mark her row,
    /// since she is the last player.
    /// </summary>
    [Fact]
    public void SentScoreIsRankedInBothOnlineLists() {
        StartServer();
        OpenOnlineScores("Bo", 900);
        OpenOnlineScores("Ada");
        Do("wait 1");
        Assert.Equal("ONLINE HIGHSCORE - CLASSIC", Text("ScoreHeader"));
        Assert.Equal(new[] { "1 Ada 1500 *", "2 Bo 900" }, Rows());
        Do("press ScoreForwardButton", "wait 1");
        Assert.Equal("WORLD TOP SCORES - CLASSIC", Text("ScoreHeader"));
        Assert.Equal(new[] { "1 Ada 1500 *", "2 Bo 900" }, Rows());
        Do("press ScoreBackButton");
        Assert.Equal("LOCAL HIGHSCORE - CLASSIC", Text("ScoreHeader"));
    }

    [Fact]
    public void CancelKeepsTheLocalList() {
        Do("press HighScoresButton", "press ScoreForwardButton", "press MessageCancelButton");
        Assert.False(EternalFlame.allowOnline);
        Assert.Equal("LOCAL HIGHSCORE - CLASSIC", Text("ScoreHeader"));
    }

    [Fact]
    public void NoNetworkEndsInItsMessage() {
        Application.internetReachability = NetworkReachability.NotReachable;
        OpenOnlineScores("Ada");
        Assert.Equal("CONNECTION FAILED...", Text("MessageHeader"));
        Assert.StartsWith("Internetconnection is", Text("MessageBody"));
    }

    [Fact]
    public void MissingServerEndsInTheFailureMessageWithItsReason() {
        // Points the proxy at a port that was freed at once, so the connection is refused and the
        // message gives the system's reason after its fixed prefix.
        UseProxy(FreePort());
        OpenOnlineScores("Ada");
        Do("wait 2");
        Assert.Equal("CONNECTION FAILED...", Text("MessageHeader"));
        Assert.StartsWith("System reports the following reason:\n", Text("MessageBody"));
        Assert.True(Text("MessageBody").Length > "System reports the following reason:\n".Length);
        Assert.Equal("LOCAL HIGHSCORE - CLASSIC", Text("ScoreHeader"));
    }

    /// <summary>
    /// Accepts connections but never reads or answers, so requests hang until the game gives up.
    /// </summary>
    void StartSilentServer() {
        silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        UseProxy(((IPEndPoint) silent.LocalEndpoint).Port);
    }

    [Fact]
    public void SilentServerTimesOut() {
        StartSilentServer();
        OpenOnlineScores("Ada");
        // The request is still connecting at 20 seconds, and by 26 seconds the 25-second limit has
        // killed it.
        Do("wait 20");
        Assert.Equal("CONNECTING...", Text("ScoreHeader"));
        Do("wait 6");
        Assert.Contains("online request killed after 25 secs timeout", output.ToString());
        Assert.Equal("CONNECTION FAILED...", Text("MessageHeader"));
    }

    [Fact]
    public void LevelSwitchDuringAFetchDropsItAndUnlocksTheList() {
        StartSilentServer();
        OpenOnlineScores("Ada");
        Do("wait 1", "press EXTENDEDTab", "wait 1");
        Assert.Equal("LOCAL HIGHSCORE - EXTENDED", Text("ScoreHeader"));
        Assert.False(Shown("MessageHeader"));
        Assert.True(Find<UIScrollList>("ScoreList").controlIsEnabled);
    }

    /// <summary>
    /// Kills the server and stops the listener, then sets a proxy with no address so that later
    /// tests send their requests directly.
    /// </summary>
    public override void Dispose() {
        if(server != null) server.Kill();
        if(silent != null) silent.Stop();
        HttpClient.DefaultProxy = new WebProxy();
        base.Dispose();
    }
}

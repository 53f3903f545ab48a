/*
 * Checks, without going through the menus, the rules the screens depend on. These cover how
 * GameScore keeps and stores a player's best, how ScoreList sorts, trims, writes and reads its
 * XML, and how XMLParser reads groups and their attributes. They also cover how ItemArrayHandler
 * reads a level file or builds a random level, and how the message panel limits its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on: scores, the local list's XML, the level items, the message panel.
/// </summary>
public class RuleTests : GameTest {
    [Fact]
    public void AddResultKeepsEachPlayersBestInTheStoredList() {
        var score = new GameScore();
        score.playerName = "Ada";
        // AddResult returns the best so far: 900, then still 900 after 500, then 1500. The list
        // keeps a single row for Ada, holding 1500, and a new GameScore reads back her name and
        // best, so the result is stored.
        Assert.Equal(900, score.AddResult(900));
        Assert.Equal(900, score.AddResult(500));
        Assert.Equal(1500, score.AddResult(1500));
        Assert.Equal(3, score.playedGames);
        Assert.Single(score.scoresLocal, e => e.playerName == "Ada");
        Assert.Equal(1500, score.FindInScores(score.scoresLocal, "Ada").score);
        Assert.Equal(11, score.scoresLocal.Count);

        var again = new GameScore();
        Assert.Equal("Ada", again.playerName);
        Assert.Equal(1500, again.scoreBest);
        again.playerName = "Bo";
        // Bo's 50 is the lowest score, so his row lands at the end of the list.
        Assert.Equal(50, again.AddResult(50));
        Assert.Equal("Bo", again.scoresLocal[again.scoresLocal.Count - 1].playerName);
    }

    [Fact]
    public void LocalListRoundTripsThroughXml() {
        var list = new ScoreList(ScoreList.ScoreListLength);
        // The rows are appended out of order and come back sorted by score, Ada's 30 first and
        // then Bo Bo's 10, with games played and playedWhen kept.
        list.AppendCopy(new ScoreEntry("Bo Bo") { score = 10, gamesPlayed = 2 });
        list.AppendCopy(new ScoreEntry("Ada") { score = 30, gamesPlayed = 5, playedWhen = "261214101500" });
        string xml = list.ToXML("topscore");

        var back = new ScoreList(new XMLParser().ParseString(xml, "topscore", "player"), ScoreList.ScoreListLength);
        Assert.Equal(2, back.Count);
        Assert.Equal("Ada", back[0].playerName);
        Assert.Equal(5, back[0].gamesPlayed);
        Assert.Equal("261214101500", back[0].playedWhen);
        Assert.Equal("Bo Bo", back[1].playerName);
        Assert.Equal(10, back[1].score);
        // A group name that is not in the XML gives null, not an empty list.
        Assert.Null(new XMLParser().ParseString(xml, "scorelist", "player"));
        Assert.Equal(2, XDocument.Parse(xml).Descendants("player").Count());

        // Attributes separated by newlines, tabs and double spaces still parse.
        var spread = new XMLParser().ParseString("<lists><topscore>\n\t<player name=\"Cy\"\n\t\tscore=\"7\"  gamesplayed=\"1\"/>"
                                               + "</topscore></lists>", "topscore", "player");
        Assert.Equal("7", spread[0]["score"]);

        var bad = new[] { new Dictionary<string, string> { { "name", "Cy" }, { "score", "lots" }, { "gamesplayed", "1" } } };
        // A score that is not a number makes the constructor throw ArgumentException.
        Assert.Throws<ArgumentException>(() => new ScoreList(bad, ScoreList.ScoreListLength));
    }

    [Fact]
    public void GroupAttributesAreReadFromTheirGroup() {
        const string xml = "<lists><scorelist baserank=\"41\" playerrank=\"45\"><player name=\"A\" score=\"1\"/></scorelist>"
                         + "<topscore baserank=\"1\" playerrank=\"-1\"></topscore></lists>";
        Assert.Equal("41", XMLParser.GetGroupAttribute(xml, "scorelist", "baserank"));
        Assert.Equal("45", XMLParser.GetGroupAttribute(xml, "scorelist", "playerrank"));
        Assert.Equal("-1", XMLParser.GetGroupAttribute(xml, "topscore", "playerrank"));
        // A group that is not present gives an empty string.
        Assert.Equal(string.Empty, XMLParser.GetGroupAttribute(xml, "statslist", "baserank"));
    }

    [Fact]
    public void LowScoreOnAFullListIsTrimmed() {
        var list = new ScoreList(ScoreList.ScoreListLength);
        // Fills the list with scores from 1000 down to 951, so ScoreListLength is 50. Low's score
        // of 1 is dropped at once, while High's 2000 goes to the front and pushes 951 out, leaving
        // 952 last.
        for(int i = 0; i < ScoreList.ScoreListLength; i++) list.AppendCopy(new ScoreEntry("P" + i) { score = 1000 - i });
        list.AppendCopyAndTrim(new ScoreEntry("Low") { score = 1 });
        Assert.Equal(ScoreList.ScoreListLength, list.Count);
        Assert.Equal(-1, list.IndexOf("Low"));
        Assert.Equal(951, list[list.Count - 1].score);
        list.AppendCopyAndTrim(new ScoreEntry("High") { score = 2000 });
        Assert.Equal(0, list.IndexOf("High"));
        Assert.Equal(952, list[list.Count - 1].score);
    }

    //---------------------------------------------------------------

    static ItemArrayHandler Items() {
        // Gives one empty prefab slot per item type and a height range of 10, which keeps random
        // heights within -10 to 10.
        var items = new GameObject("Items").AddComponent<ItemArrayHandler>();
        items.itemPrefabs = new GameObject[ItemArrayHandler.TYPECOUNT];
        items.maxHeightRange = 10;
        return items;
    }

    [Fact]
    public void LevelFileIsReadAndHandedOutInOrder() {
        ItemArrayHandler items = Items();
        // The first line is the item count, and each row holds distance, height, type, consumable
        // flag and value. So 10,5,1,1,0.5 is a consumable Thrower at height 5 worth 0.5.
        items.Create(new TextAsset("Level", "3\n10,5,1,1,0.5\n20,-5,0,0,0.1\n40.5,0,3,1,0.2\n"));
        Assert.Equal(3, items.itemCount);
        ItemArrayHandler.Item first = items.NextItem();
        Assert.Equal(ItemArrayHandler.itemType.Thrower, first.type);
        Assert.Equal(5, first.positionAtHeight);
        Assert.True(first.isConsumeable);
        Assert.Equal(0.5f, first.value);
        Assert.False(items.NextItem().isConsumeable);
        Assert.Equal(ItemArrayHandler.itemType.DistanceSign, items.NextItem().type);
        Assert.Null(items.NextItem());

        // A file that does not parse leaves the three items from before in place.
        items.Create(new TextAsset("Broken", "none\n"));
        Assert.Equal(3, items.itemCount);
    }

    [Fact]
    public void AutoLoopHandsOutTheItemsInOrderAgain() {
        ItemArrayHandler items = Items();
        items.AutoLoop = true;
        items.Create(new TextAsset("Level", "2\n10,0,0,1,0.1\n30,0,1,1,0.1\n"));
        ItemArrayHandler.Item a = items.NextItem(), b = items.NextItem();
        Assert.Same(a, items.NextItem());
        // Wrapping past the last item, which is at 30, moves distanceOffset by 30 plus 15.
        Assert.Equal(30 + 15, items.distanceOffset);
        Assert.Same(b, items.NextItem());
    }

    [Fact]
    public void RandomLevelAndShuffleSpreadItemsForward() {
        ItemArrayHandler items = Items();
        items.Create();
        Assert.Equal(items.defaultItemCount, items.itemCount);
        float last = 0;
        for(int i = 0; i < items.itemCount; i++) {
            ItemArrayHandler.Item item = items.NextItem();
            // Each random item lies at least 0.2 past the one before and at most maxDistance
            // divided by itemCount past it.
            Assert.InRange(item.positionAtDistance, last + 0.2f, last + items.maxDistance / items.itemCount);
            Assert.InRange((int) item.type, 0, ItemArrayHandler.TYPECOUNT - 1);
            Assert.InRange(item.positionAtHeight, -10, 10);
            last = item.positionAtDistance;
        }
        // After Shuffle(0) and Rewind, neighbouring items are at least 2 apart and the first is at
        // 0 or more.
        items.Shuffle(0);
        items.Rewind();
        last = -2;
        for(int i = 0; i < items.itemCount; i++) {
            ItemArrayHandler.Item item = items.NextItem();
            Assert.True(item.positionAtDistance >= last + 2);
            Assert.InRange((int) item.type, 0, (int) ItemArrayHandler.itemType.ITEMTYPE_COUNT - 1);
            last = item.positionAtDistance;
        }
    }

    [Fact]
    public void MessageBodyIsCutAndHeaderKept() {
        var prefab = UnityEngine.Object.FindObjectOfType<MainScreenPanelHandler>().messagePanelPrefab;
        var message = ((GameObject) UnityEngine.Object.Instantiate(prefab)).GetComponent<MessagePanelHandler>();
        message.panelHeader = new string('H', 250);
        message.panelBody = new string('B', 300);
        // The header keeps all 250 characters, while the body is cut to 200.
        Assert.Equal(250, message.panelHeader.Length);
        Assert.Equal(200, message.panelBody.Length);
    }
}

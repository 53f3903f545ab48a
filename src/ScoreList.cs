/*
 * Keeps score entries sorted by score in descending order. A per-instance limit caps how many rows
 * are loaded and how far IndexOf searches, while the fixed ScoreListLength caps adding. Entries
 * are built from dictionary rows with the keys name, score and gamesplayed and an optional
 * playedwhen. The list can be written out as XML whose baserank attribute gives the rank of the
 * first row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class ScoreList : List<ScoreEntry> {
	public const int ScoreListLength = 50;
	
	private int maxCount;
	
	/// <summary>
	/// Rank of the first entry; ScorePanelHandler numbers the displayed rows from this value.
	/// </summary>
	public int baseRank = 1;

    public ScoreList(int limit) {
		// maxCount is assigned inside the test; a limit of 0 or less throws.
		if((maxCount = limit) < 1)
			throw new ArgumentException("ScoreList cannot be zero sized", "original");
    }

    public ScoreList(Dictionary<string,string>[] src,int limit) {
		if((maxCount = limit) < 1)
			throw new ArgumentException("ScoreList cannot be zero sized", "original");

		Fill(src);
    }
	
	public void Fill(Dictionary<string,string>[] src) {
		if(src != null) {
			// overfill potetial needs to be judged outside
			for(int row = 0; row < src.Length && row < maxCount ; row++) {
				try{
					ScoreEntry se = new ScoreEntry(src[row]["name"]);
					// An absent name, score or gamesplayed key, or a non-numeric score, reaches
					// the outer catch and becomes a format error; rows added before that stay in
					// the list.
					se.score 	= int.Parse(src[row]["score"],CultureInfo.InvariantCulture);
					// An unparsable games count is allowed and becomes 0, unlike an unparsable
					// score.
					if(!int.TryParse(src[row]["gamesplayed"],NumberStyles.Any,CultureInfo.InvariantCulture,out se.gamesPlayed)) {
						se.gamesPlayed = 0;
					}
					try {
						if(src[row].ContainsKey("playedwhen"))
							se.playedWhen = src[row]["playedwhen"];
					} catch {
					}
					Add(se);
				} catch {
					throw new ArgumentException("ScoreList Format Error", "original");
				}
			}
			// Sorted once, after all rows are added.
			this.Sort();
		}
	}

	public void AppendCopyAndTrim(ScoreEntry srcentry) {
		// Inserts ahead of the last entry, re-sorts, then trims to ScoreListLength, so the lowest
		// score is the one that goes.
		int newindex = this.Count - 1;
		// On an empty list Count - 1 is -1, so the insert position is clamped to 0.
		if(newindex < 0)
			newindex = 0;
		// Inserts only while Count - 1 is below maxCount; e.g. with maxCount 10 and 10 entries the
		// position is 9, so the entry is added.
		if(newindex < maxCount) {
			ScoreEntry	tmp = new ScoreEntry(srcentry);
			Insert(newindex,tmp);
			this.Sort();
			// Because the list was just sorted, removing the last entry drops the lowest score,
			// and only one entry is removed.
			if(this.Count > ScoreListLength)
				RemoveAt(this.Count-1);
		}
	}
	
	public void AppendCopy(ScoreEntry srcentry) {
		// Once ScoreListLength entries are held, new entries are ignored and nothing is trimmed.
		if(this.Count < ScoreListLength) {
			ScoreEntry tmp = new ScoreEntry(srcentry);
			Add(tmp);
			this.Sort();
		}
	}

	// unfortunately IndexOf(playerName) is restricted to exact match of whole ScoreEntry, therefore we need those two
	public int IndexOf(string pname) {
		// Stops at the first match within maxCount; since the list is sorted, this is the
		// best-scoring entry for that name.
		for(int i = 0; i < this.Count && i < maxCount; ++i) { 
			if(this[i].playerName == pname)
				return i;
		}
		return -1;
	}
	
	public int LastIndexOf(string pname) {
		// Searches the whole list from the end, so it finds the lowest-ranked entry for that name.
		for(int i = this.Count - 1; i >= 0; --i) { 
			if(this[i].playerName == pname)
				return i;
		}
		return -1;
	}
	
	public string ToXML(string groupname) {
		// Builds the XML by plain string concatenation, writing field values into attributes
		// exactly as they are.
		string strout =	"<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
						"<lists>\n";
		strout +=		"\t<" + groupname + " baserank=\"" + baseRank + "\">\n";
		foreach(ScoreEntry se in this) {
			strout +=	"\t\t<player name=\"" + se.playerName +"\"" +
						" score=\"" + se.score + "\"" +
						" gamesplayed=\"" + se.gamesPlayed +"\"" +
						" playedwhen=\"" + se.playedWhen + "\"/>\n";
		}
		strout +=		"\t</" + groupname + ">\n" +
						"</lists>\n";
		return strout;
	}
}

/*
 * Holds one high-score row (name, games played, date text and score) that can be copied, reset and
 * logged. Its comparison orders entries by score in descending order, so a sorted list puts the
 * best score first.
 */
using System;

[Serializable()]
public class ScoreEntry : IComparable {
		public string	playerName;
		public int 		gamesPlayed;
		public string	playedWhen;
		public int 		score;

		public ScoreEntry(String n) {
			playerName	= n;
			// The date text follows GameScore.DateTimeFormat, the same format used by Reset.
			playedWhen	= System.DateTime.Now.ToString(GameScore.DateTimeFormat);
			score		= 0;
		}

		public ScoreEntry(ScoreEntry src) {
			playerName	= src.playerName;
			gamesPlayed	= src.gamesPlayed;
			playedWhen	= src.playedWhen;
			score		= src.score;
		}

		// IComparable
		int IComparable.CompareTo(object obj) {
			// The comparison is reversed, so a higher score sorts earlier; equal scores return 0,
			// and List.Sort does not keep their previous order.
			ScoreEntry e = obj as ScoreEntry;
			if (score < e.score)
				return 1;
			else if (score > e.score)
				return -1;
			return 0;
		}

		public static void CloneFromTo(ScoreEntry src, ScoreEntry tgt) {
			// If either side is null, nothing is copied.
			if(src!=null && tgt!=null) {
				tgt.playerName	= src.playerName;
				tgt.gamesPlayed	= src.gamesPlayed;
				tgt.playedWhen	= src.playedWhen;
				tgt.score		= src.score;
			}
		}

		public void Reset() {
			// Only the game count and date restart; score and name are left as they are.
			gamesPlayed	= 0;
			playedWhen	= System.DateTime.Now.ToString(GameScore.DateTimeFormat);
		}

		public string DumpString() {
			String	s =	"############ Begin ScoreEntry Dump ################\n" +
						"---------------------------------------------------\n" +
						"PlayernName:  \t" 	+ playerName	+ "\n" +
						"#GamesPlayed: \t" 	+ gamesPlayed	+ "\n" +
						"Score:\t\t \t" 	+ score			+ "\n" +
						"PlayedWhen:   \t" 	+ playedWhen; 
			return s;
		}
		
		public void Dump() {
			UnityEngine.Debug.Log(DumpString());
		}
}

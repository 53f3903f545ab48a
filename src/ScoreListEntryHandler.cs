/*
 * Binds one score-list row to three SpriteText labels and a background button. Rank and score are
 * formatted into the label text when set and parsed back from that text when read. The highlight
 * flag recolours the whole row.
 */
using UnityEngine;
using System.Globalization;

public class ScoreListEntryHandler: MonoBehaviour {
	public SpriteText rankSpriteText,nameSpriteText,scoreSpriteText;
	public UIButton backgroundDummy;
	
	/// <summary>
	/// Right-aligns the rank in 7 characters; e.g. 3 becomes six spaces followed by 3.
	/// </summary>
	const string rankFormatString	= "{0,7}";
	/// <summary>
	/// Right-aligns the score in 6 characters with no decimals; e.g. 42 becomes four spaces
	/// followed by 42.
	/// </summary>
	const string scoreFormatString	= "{0,6:##0}";
	const int	nameLengthMax		= 22;

	static Color	highlightColor		= new Color(1f,0.7f,0f);
	static Color	highlightBackColor	= new Color(0f,0.7f,1f);
	static Color	defaultColor		= Color.white;

	public int	rank {
		get { 
			// The default integer style of int.Parse allows leading white space, so the padded
			// text parses back to the number.
			return int.Parse(rankSpriteText.Text,CultureInfo.InvariantCulture); 
		}
		set { 
			rankSpriteText.Text = string.Format( rankFormatString, value); 
		}
	}

	public string playerName {
		get { 
			return nameSpriteText.Text; 
		}
		set { 
			nameSpriteText.Text = value; 
		}
	}
	
	public int score {
		get { 
			return int.Parse(scoreSpriteText.Text,CultureInfo.InvariantCulture); 
			
		}
		set { 
			scoreSpriteText.Text = string.Format( scoreFormatString, value); 
		}
	}

	public bool highlight {
		set {
			// Passing false puts all four parts back to white, so a highlight can be undone.
			if(value) {
				backgroundDummy.Color = highlightBackColor;
				rankSpriteText.Color = scoreSpriteText.Color = nameSpriteText.Color = highlightColor;
			} else {
				backgroundDummy.Color = defaultColor;
				rankSpriteText.Color = scoreSpriteText.Color = nameSpriteText.Color = defaultColor;
			}
		}
	}
}

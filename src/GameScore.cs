/*
 * Keeps the player's high scores for the classic mode and for each numbered extended level, stored
 * as XML strings in PlayerPrefs and compared against an online score server. The active level
 * index picks both the PlayerPrefs key and the request URL format. Switching the index saves the
 * current local list, invalidates both online lists and reloads the local one. AddResult merges a
 * finished game into the local list. PutAndFetchOnline and FetchOnline return coroutines that send
 * the player's data and parse the reply into a nearby-rank list and a top list. The current entry
 * holds the player's name, games played and best score, and it is refreshed from the local list on
 * every load.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class GameScore
{
  /// <summary>
  /// Assigned by the owner before requests; when it is null, ShowBusy shows nothing while a request
  /// runs.
  /// </summary>
  public GameObject	connectingIconPrefab;

  public enum modeTag
  {
    Classic = 0,
    Extended = 1
  }

  /// <summary>
  /// Timestamp format for playedWhen: twelve digits, two each for year, month, day, hour, minute
  /// and second.
  /// </summary>
  public static string DateTimeFormat = "yyMMddHHmmss";

  // game level setup
  const string ScoreClassicBaseURL = "http://scores.example/highscore.php?id={0}&name={1}&score={2:d}&code={3:d}&gamesplayed={4:d}&device={5}&modus=classic";
  /// <summary>
  /// OnlineRequest fills the placeholders: {0} device id, {1} player name, {2} score, {3} check
  /// code, {4} games played, {5} device type, and in this extended format {6} the level index. The
  /// classic format above takes the same arguments but has no {6}, so the level index passed to it
  /// is ignored.
  /// </summary>
  const string ScoreExtendedBaseURL = "http://scores.example/highscore.php?id={0}&name={1}&score={2:d}&code={3:d}&gamesplayed={4:d}&device={5}&modus=extended&level={6}";
  /// <summary>
  /// Seed list that FetchLocal writes to PlayerPrefs when the classic list is empty. It uses the
  /// same lists/topscore/player layout that ToXML writes and the parser reads.
  /// </summary>
  const string DefaultScoresClassic =
@"<?xml version=""1.0"" encoding=""UTF-8""?>
<lists>
	<topscore>
		<player name=""*Mika*"" score=""2000"" gamesplayed=""35"" />
		<player name=""*Nora*"" score=""1800"" gamesplayed=""20"" />
		<player name=""*Oskar*"" score=""1600"" gamesplayed=""30"" />
		<player name=""*Pia*"" score=""1400"" gamesplayed=""25"" />
		<player name=""*Quint*"" score=""1200"" gamesplayed=""15"" />
		<player name=""*Moonfox*"" score=""1000"" gamesplayed=""12"" />
		<player name=""*Yeti*"" score=""800"" gamesplayed=""10"" />
		<player name=""*Remo*"" score=""500"" gamesplayed=""8"" />
		<player name=""*Sunny*"" score=""300"" gamesplayed=""5"" />
		<player name=""*WereWolf*"" score=""100"" gamesplayed=""3"" />
	</topscore>
</lists>";
  /// <summary>
  /// Seed for any extended level whose list is empty; every level starts from this same list.
  /// </summary>
  const string DefaultScoresExtended =
@"<?xml version=""1.0"" encoding=""UTF-8""?>
<lists>
	<topscore>
		<player name=""*Mika X*"" score=""5000"" gamesplayed=""35"" />
		<player name=""*Nora X*"" score=""4500"" gamesplayed=""20"" />
		<player name=""*Oskar X*"" score=""4000"" gamesplayed=""30"" />
		<player name=""*Pia X*"" score=""3500"" gamesplayed=""25"" />
		<player name=""*Quint X*"" score=""3000"" gamesplayed=""15"" />
		<player name=""*Moonfox X*"" score=""2500"" gamesplayed=""12"" />
		<player name=""*Yeti X*"" score=""2000"" gamesplayed=""10"" />
		<player name=""*Remo X*"" score=""1500"" gamesplayed=""8"" />
		<player name=""*Sunny X*"" score=""1000"" gamesplayed=""5"" />
		<player name=""*WereWolf X*"" score=""500"" gamesplayed=""3"" />
	</topscore>
</lists>";

  /// <summary>
  /// Entering this exact name through playerName wipes the current mode's local scores and the
  /// stored name instead of renaming the player.
  /// </summary>
  public const string DeleterName = "DeleteLocalScores";
  public const int NameLengthMax = 20;
  const string PrefsKeyName = "Name";
  const string PrefsKeyLocalScoresClassic = "LocalScoresClassic";
  /// <summary>
  /// Older key, read only by the constructor, which moves its contents to the level 1 key.
  /// </summary>
  const string PrefsKeyLocalScoresExtendedOBSOLETE = "LocalScoresExtexnded";
  /// <summary>
  /// Prefix for extended levels. The setter appends the index as three digits, so level 2 reads
  /// from LocalScoresLevel002 and level 12 reads from LocalScoresLevel012.
  /// </summary>
  const string PrefsKeyLocalScoresLevel = "LocalScoresLevel";
  const string PrefsKeyLocalScoresLevel001 = "LocalScoresLevel001";
  const string PrefsKeyLocalScoresLevel002 = "LocalScoresLevel002";
  const string PrefsKeyLocalScoresLevel003 = "LocalScoresLevel003";

  private GameObject connectingIcon;

  public ScoreEntry current;
  /// <summary>
  /// Both fields start in classic mode to match _gameLevelIndex 0, because the setter ignores an
  /// assignment of the unchanged index.
  /// </summary>
  private string prefsKeyLocalScores = PrefsKeyLocalScoresClassic;
  private string scoreURLFormat = ScoreClassicBaseURL;

  private int lastScore = 0;

  private ScoreList _scoresLocal;
  private ScoreList _scoresOnline;
  private ScoreList _scoresOnlineTop;
  private int _gameLevelIndex = 0;
  private bool _scoresOnlineValid = false;
  private bool _scoresOnlineTopValid = false;
  private XMLParser scoreParser = new XMLParser();
  /// <summary>
  /// -1 means the server sent no player rank or the list is invalid.
  /// </summary>
  private int _scoresOnlinePlayerRank = -1;
  private int _scoresOnlineTopPlayerRank = -1;
  /// <summary>
  /// Held in a field so HardKillWWWRequest can dispose a request in flight; OnlineRequest clears it
  /// when it finishes.
  /// </summary>
  private WWW webRequest = null;
  private bool _isConnecting = false;
  private bool _lastConnectFailed = false;
  private string _lastConnectResult;

  //---------------------------------------------------------------

  public GameScore()
  {
    // 5.0.21 get rid of old scores
    string t = PlayerPrefs.GetString(PrefsKeyLocalScoresExtendedOBSOLETE);
    // Copies any list under the older key to the level 1 key and then deletes the older key, so
    // the move happens only once.
    if(t!=string.Empty)
    {
      Debug.Log("Gamescores: Obsolete Scores converted...");
      PlayerPrefs.SetString(PrefsKeyLocalScoresLevel001,t);
      PlayerPrefs.DeleteKey(PrefsKeyLocalScoresExtendedOBSOLETE);
    }
    // get player name
    current = new ScoreEntry(PlayerPrefs.GetString(PrefsKeyName,DefaultName));
    // Stored names longer than NameLengthMax are cut to that many characters.
    if(current.playerName.Length > NameLengthMax)
      current.playerName = current.playerName.Substring(0,NameLengthMax);
    // setup score list
    _scoresLocal = new ScoreList(ScoreList.ScoreListLength);
    _scoresOnline = new ScoreList(ScoreList.ScoreListLength);
    _scoresOnlineTop = new ScoreList(ScoreList.ScoreListLength);
    // select game mode, classic thru setter.
    gameLevelIndex = 0;
    // ensure local score availibilty
    FetchLocal();
  }

  //---------------------------------------------------------------

  private static bool localAutoSave = true;

  //---------------------------------------------------------------

  public int gameLevelIndex
  {
    set
    {
      // Assigning the current index does nothing. For that reason the constructor's assignment of
      // 0 changes nothing, and the constructor calls FetchLocal itself.
      if(value!=_gameLevelIndex)
      {
        // Saves the list under the old key before prefsKeyLocalScores is switched. Done
        // afterwards, it would overwrite the new level's list with the old one.
        if(localAutoSave)
          PutLocal();
        // switch local list key
        if(value==0)
        {
          // classic mode
          prefsKeyLocalScores = PrefsKeyLocalScoresClassic;
          scoreURLFormat = ScoreClassicBaseURL;
        }
        else
        {
          // extended mode
          prefsKeyLocalScores = PrefsKeyLocalScoresLevel + value.ToString("D3");
          scoreURLFormat = ScoreExtendedBaseURL;
        }
        // online
        scoresOnlineValid = scoresOnlineTopValid = false;
        // local
        _gameLevelIndex = value;
        // _gameLevelIndex must be set first, because FetchLocal chooses the classic or extended
        // seed list from it.
        FetchLocal();
      }
    }
    get { return _gameLevelIndex; }
  }
  //---------------------------------------------------------------

  public static string DefaultName
  {
    get { return "Flying Penguin"; }
  }

  //---------------------------------------------------------------

  public string deviceID
  {
    // Sent escaped as {0} of every score request.
    get { return SystemInfo.deviceUniqueIdentifier; }
  }

  //---------------------------------------------------------------

  public string deviceType
  {
    get
    {
      // The returned label goes into the request as {5}; platforms not listed here get
      // UnknownDevice.
      switch(Application.platform)
      {
        // Windows variants are server connectable
        case RuntimePlatform.WP8Player:
          return "WindowsPhone8";
        case RuntimePlatform.BlackBerryPlayer:
          return "BlackBerry";
        case RuntimePlatform.MetroPlayerARM:
          return "WindowsStoreRT";
        case RuntimePlatform.MetroPlayerX86:
        case RuntimePlatform.MetroPlayerX64:
          return "WindowsStoreDesktop";
        case RuntimePlatform.WindowsPlayer:
          return "WindowsDesktop";
        // Extended platforms
        case RuntimePlatform.Android:
          return "Android";
        case RuntimePlatform.FlashPlayer:
          return "Flash";
        case RuntimePlatform.IPhonePlayer:
          return iPhoneGeneration.Unknown.ToString();
        case RuntimePlatform.OSXPlayer:
          return "OSXDesktop";
        case RuntimePlatform.WindowsWebPlayer:
          return "WindowsPlugin";
        case RuntimePlatform.OSXWebPlayer:
          return "OSXPlugin";
        case RuntimePlatform.NaCl:
          return "GoogleNativeClient";
        default:
          return "UnknownDevice";
      }
    }
  }

  //---------------------------------------------------------------

  public int AddResult(int newScore)
  {
    // update gamesplayed
    current.gamesPlayed++;
    // update timestamp
    current.playedWhen = DateTime.Now.ToString(DateTimeFormat);
    // update best score
    bool newBest = true;
    // index marks the player's old entry for removal, and only when the new score beats it.
    // newBest stays true when the player has no entry yet.
    int index = -1;
    // find local list and merge player score if higher
    foreach(ScoreEntry item in _scoresLocal)
    {
      // Exact, case-sensitive name match; current.score starts from the stored best. Example: with
      // a stored 500, a new 700 removes the 500 entry and appends 700, while a new 300 or 500
      // keeps the entry and leaves the best at 500.
      if(item.playerName == current.playerName)
      {
        current.score = item.score;
        if(item.score<newScore)
        {
          // set new highscore and remove this old entry
          current.score = newScore;
          index = _scoresLocal.IndexOf(item);
        }
        else
          newBest=false;
      }
    }
    // remove lower player's score item if exists
    if(index >= 0)
      _scoresLocal.RemoveAt(index);
    // check for highscore
    if(newBest)
    {
      current.score = newScore;
      // Runs for a first score as well as for a new best, so the player keeps a single entry when
      // the list held one before.
      _scoresLocal.AppendCopyAndTrim(current);
      _scoresLocal.Sort();
    }
    // store
    if(localAutoSave) PutLocal();
    // return best score - for caller to check if goes affected
    return scoreBest;
  }

  //---------------------------------------------------------------

  public ScoreEntry FindInScores(ScoreList list, string pname)
  {
    // Returns the first entry whose name matches exactly, or null when none does.
    ScoreEntry res = null;
    foreach(ScoreEntry item in list)
    {
      if(pname == item.playerName)
      {
        res = item;
        break;
      }
    }
    return res;
  }

  //---------------------------------------------------------------

  public void RemoveFromScores(ScoreList list, string pname)
  {
    ScoreEntry found = null;
    foreach(ScoreEntry item in list)
    {
      if(pname == item.playerName)
      {
        found = item;
        break;
      }
    }
    // Only the first match is removed. The local list is then saved, whichever list was passed in.
    if(found != null) list.Remove(found);
    // store
    if(localAutoSave) PutLocal();
  }
  
  //---------------------------------------------------------------

  public static void ErasePlayerName()
  {
    // Removes the saved name, so the next construction starts with DefaultName.
    PlayerPrefs.DeleteKey(PrefsKeyName);
  }
  /// <summary>
  /// Example: "  Ace  " becomes "Ace". A blank or all-space name takes fallbackname, or DefaultName
  /// when that is also empty. null gives DefaultName without looking at the fallback.
  /// </summary>
  public static string FixPlayerName(string name, string fallbackname)
  {
    string newname = DefaultName;
    if(name!=null)
    {
      newname = name.Trim();
      if(string.IsNullOrEmpty(newname))
      {
        newname = fallbackname;
        if(string.IsNullOrEmpty(newname))
          newname = DefaultName;
      }
    }
    return newname;
  }

  //---------------------------------------------------------------

  public string playerName
  {
    set
    {
      // The deleter name is swapped for DefaultName before the rename check below, so the player
      // ends up renamed to the default.
      if(value==DeleterName)
      {
        EraseLocal();
        ErasePlayerName();
        value = DefaultName;
        FetchLocal();
        Debug.Log("GameScore: Local scores deleted...");
      }
      // The comparison ignores case, so changing only the capitalisation keeps the old name and
      // its entry.
      if(value.ToUpper()!=current.playerName.ToUpper())
      {
        if(value.Length > NameLengthMax)
          current.playerName = value.Substring(0,NameLengthMax);
        else
          current.playerName = value;
        // Save writes the name to disk at once instead of waiting for PlayerPrefs to save on its
        // own.
        PlayerPrefs.SetString(PrefsKeyName,current.playerName);
        PlayerPrefs.Save();
        current.Reset();
      }
    }

    get { return current.playerName; }
  }

  //---------------------------------------------------------------

  public int playedGames  { get { return current.gamesPlayed; } }
  public int scoreBest    { get { return current.score; } }

  //---------------------------------------------------------------

  public ScoreList scoresLocal    { get { return _scoresLocal; } }
  /// <summary>
  /// Returns null while the online list is invalid, so callers can tell that no reply has been
  /// parsed yet.
  /// </summary>
  public ScoreList scoresOnline   { get { return scoresOnlineValid ? _scoresOnline : null; } }
  public int scoresOnlinePlayerRank { get { return _scoresOnlinePlayerRank; } }
  public ScoreList scoresOnlineTop { get { return _scoresOnlineTopValid ? _scoresOnlineTop : null; } }
  public int scoresOnlineTopPlayerRank { get { return _scoresOnlineTopPlayerRank; } }

  //---------------------------------------------------------------

  public bool scoresOnlineValid {
    get
    {
      return _scoresOnlineValid;
    }
    set
    {
      // Only false has an effect: it empties the list and drops the rank. True is set only through
      // the field, by OnlineRequest after a successful parse.
      if(!value)
      {
        if(scoresOnline!=null)
          scoresOnline.Clear();
        _scoresOnlineValid = false;
        _scoresOnlinePlayerRank = -1;
      }
    }
  }

  //---------------------------------------------------------------

  public bool scoresOnlineTopValid {
    get
    {
      return _scoresOnlineTopValid;
    }
    set
    {
      if(!value)
      {
        if(scoresOnlineTop!=null)
          scoresOnlineTop.Clear();
        _scoresOnlineTopValid = false;
        _scoresOnlineTopPlayerRank = -1;
      }
    }
  }

  //---------------------------------------------------------------

  public IEnumerator PutAndFetchOnline()
  {
    // Both methods return coroutines, and those must be run, for example with StartCoroutine,
    // before any request is sent.
    return OnlineRequest(current.score);
  }
  public IEnumerator FetchOnline()
  {
    return OnlineRequest(0);
  }

  //---------------------------------------------------------------

  public string DumpOnlineString()
  {
    return _scoresOnline.ToXML("topscore");
  }
  public void DumpOnline()
  {
    Debug.Log(DumpOnlineString());
  }

  //---------------------------------------------------------------
  // online request thingies
  //---------------------------------------------------------------

  public void ShowBusy()
  {
    if(connectingIconPrefab!=null)
      connectingIcon = ((GameObject) MonoBehaviour.Instantiate(connectingIconPrefab));
  }
  public void HideBusy()
  {
    MonoBehaviour.Destroy(connectingIcon);
    connectingIcon = null;
  }

  //---------------------------------------------------------------

  public void HardKillWWWRequest()
  {
    // dont shoot us for this, but this is the only way to
    // get rid of WWW which hangs for 20s on android with no connectivity
    // see {connectTimeOut} in com/android/server/NetworkConnectivityListener.java
    if(webRequest != null)
    {
      // Marks the failure before disposing, so lastConnectFailed reports it to callers.
      _lastConnectFailed = true;
      webRequest.Dispose();
    }
    HideBusy();
  }

  //---------------------------------------------------------------

  public bool lastConnectFailed
  {
    get { return _lastConnectFailed; }
  }
  public string lastConnectResult
  {
    get { return _lastConnectResult; }
   }

  //---------------------------------------------------------------

  public bool isConnecting
  {
    get { return _isConnecting; }
  }

  //---------------------------------------------------------------

  private IEnumerator OnlineRequest(int score)
  {
    if(Application.internetReachability!=NetworkReachability.NotReachable)
    {
  	  // Check value from the name's character at index score modulo name length, multiplied by
  	  // score. Example: name "Ace" and score 10 give 10 % 3 = 1, 'c' is 99, code 990.
  	  // FetchOnline's score of 0 always gives 0.
  	  int scorecode = current.playerName[score%(current.playerName.Length)] * score;
      string req = string.Format(scoreURLFormat,
        WWW.EscapeURL(deviceID),
        WWW.EscapeURL(current.playerName),
        score,
        scorecode,
        current.gamesPlayed,
        WWW.EscapeURL(deviceType),
        _gameLevelIndex
        );
      // Stored in the field so HardKillWWWRequest can dispose it while the coroutine waits.
      webRequest = new WWW(req);

      ShowBusy();

      _lastConnectFailed = false;
      _isConnecting = true;

      // The coroutine pauses here until the request completes; isConnecting is true only during
      // this wait.
      yield return webRequest;

      _isConnecting = false;

      HideBusy();

      // show new scores and allow detection of errors / old list
      scoresOnlineTopValid = scoresOnlineValid = false;
      // Both lists were invalidated just above, so a failed or partial reply leaves them null to
      // callers instead of showing the previous lists.
      try
      {
        if(webRequest != null)
        {
          if(webRequest.error == null)
          {
            // parse scores
            // we expect a replay like:
            // <groups>
            //  <scorelist>
            //   <player .../> x times
            //  </scorelist>
            //  <topscore>
            //   <player .../> x times
            //  <topscore>
            //    <player .../> ... 
            // </groups>
            string onlineXml = webRequest.text;
            try
            {
              // Each group is parsed on its own. When one parse returns null, that list stays
              // invalid while the other may still be filled.
              Dictionary<string, string>[] sonline = scoreParser.ParseString(onlineXml, "scorelist", "player");
              if(sonline!= null)
              {
                _scoresOnline.Clear();
                _scoresOnline.Fill(sonline);
                // baserank defaults to 1 and playerrank to -1 when the attribute is missing. A
                // non-numeric value throws into the catch below.
                string tmp = XMLParser.GetGroupAttribute(onlineXml, "scorelist", "baserank");
                if(!string.IsNullOrEmpty(tmp)) _scoresOnline.baseRank = int.Parse(tmp);
                else _scoresOnline.baseRank = 1;
                tmp = XMLParser.GetGroupAttribute(onlineXml, "scorelist", "playerrank");
                if(!string.IsNullOrEmpty(tmp)) _scoresOnlinePlayerRank = int.Parse(tmp);
                else _scoresOnlinePlayerRank = -1;
                _scoresOnlineValid = true;
              }
              sonline = scoreParser.ParseString(onlineXml, "topscore", "player");
              if(sonline!= null)
              {
                _scoresOnlineTop.Clear();
                _scoresOnlineTop.Fill(sonline);
                string tmp = XMLParser.GetGroupAttribute(onlineXml, "topscore", "baserank");
                if(!string.IsNullOrEmpty(tmp)) _scoresOnlineTop.baseRank = int.Parse(tmp);
                else _scoresOnlineTop.baseRank = 1;
                tmp = XMLParser.GetGroupAttribute(onlineXml, "topscore", "playerrank");
                if(!string.IsNullOrEmpty(tmp)) _scoresOnlineTopPlayerRank = int.Parse(tmp);
                else _scoresOnlineTopPlayerRank = -1;
                _scoresOnlineTopValid = true;
              }
            }
            catch(Exception e)
            {
              // dont forget this, but we wont show the last time error
              // as list is now set as invalid, avoiding confusion
              _lastConnectFailed = true;
              // A failure here also forces both lists invalid, including one that was filled
              // before the exception.
              _lastConnectResult = e.ToString();
              Debug.Log("GameScore/OnlineRequest: " + _lastConnectResult);
              _scoresOnlineTopValid = _scoresOnlineValid = false;
            }
          }
          else
          {
            // we got a terror :)
            _lastConnectFailed = true;
            _lastConnectResult = webRequest.error;
            Debug.Log("GameScore/OnlineRequest: WebRequest completed with Error: " + _lastConnectResult);
          }
        }
        else
        {
          // No message is stored in this case, so lastConnectResult keeps whatever an earlier
          // request set.
          _lastConnectFailed = true;
          // for some, to me, unknown reasons webRequest might return null here:
          // on win10desktop after 10-20 minutes (webRequest = null)
          // MISTERY: no separate case for webRequest==null here
          Debug.Log("GameScore/OnlineRequest: WebRequest returned NULL");
        }
      }
      catch(Exception e)
      {
        _lastConnectFailed = true;
        _lastConnectResult = e.ToString();
        Debug.Log("GameScore/WebRequest: " + _lastConnectResult);
      }
    }
    // Runs on every path, including when the network is unreachable and no request was made. In
    // that case lastConnectFailed keeps its previous value.
    webRequest = null;
    yield return null;
  }

  //---------------------------------------------------------------
  // local score access
  //---------------------------------------------------------------

  public void EraseLocal()
  {
    // Deletes only the list of the current mode or level; other levels keep theirs.
    PlayerPrefs.DeleteKey(prefsKeyLocalScores);
  }

  //---------------------------------------------------------------

  private void FetchLocal()
  {
    // get score list
    string tmp = PlayerPrefs.GetString(prefsKeyLocalScores, null);
    // An empty stored list is replaced by the seed list for the mode and written back, so later
    // loads find it.
    if(tmp==string.Empty)
    {
      // empty local highscores, fill with sample
      // implying this is simulated after new game source install
      if(_gameLevelIndex==0)
        tmp = DefaultScoresClassic;
      else
        tmp = DefaultScoresExtended;
      PlayerPrefs.SetString(prefsKeyLocalScores,tmp);
    }
    // parse score list
    Dictionary<string, string>[] slocal = scoreParser.ParseString(tmp, "topscore", "player");
    // convert to scorelist
    _scoresLocal.Clear();
    // FetchLocal and PutLocal both use the topscore group, so lists round-trip between them.
    _scoresLocal.Fill(slocal);
    // then match current one
    ScoreEntry found = FindInScores(_scoresLocal, current.playerName);
    // With a stored entry for this name, its values are copied into current. Otherwise only the
    // best score is reset to 0 and games played are kept.
    if(found != null)
      ScoreEntry.CloneFromTo(found, current);
    else current.score = 0;
  }

  //---------------------------------------------------------------

  private void PutLocal()
  {
    // Writes under the key of the mode active right now, which is why the level setter calls this
    // before switching keys.
    PlayerPrefs.SetString(prefsKeyLocalScores, _scoresLocal.ToXML("topscore"));
  }

  //---------------------------------------------------------------

  public string DumpLocalString()
  {
    return _scoresLocal.ToXML("topscore");
  }
  public void DumpLocal()
  {
    Debug.Log(DumpLocalString());
  }

  //---------------------------------------------------------------
}

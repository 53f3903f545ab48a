/*
 * Drives the high-score panel, which shows the local, online or world-top list for a chosen game
 * level in a scroll list, switched through the mode property. Setting mode reloads the list from
 * GameScore. For an online mode without valid data it locks the list and starts a fetch coroutine,
 * which sets mode again when done so the new data is shown. A timeout coroutine runs beside the
 * fetch and kills the request if it is still connecting. Online access needs consent, asked for
 * through a message panel whose OK and Cancel buttons call back into this class.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScorePanelHandler: MonoBehaviour {
	/// <summary>
	/// The order matters, because OnForwardPressed steps through Local, Online and OnlineTop by
	/// adding one.
	/// </summary>
	public enum modeTag {Local, Online, OnlineTop}
	
	const string LocalScoreHeader               = "LOCAL HIGHSCORE";
	const string OnlineScoreHeader              = "ONLINE HIGHSCORE";
	const string OnlineTopScoreHeader           = "WORLD TOP SCORES";
	const string OnlineConnectPromptHeader      = "ONLINE NOTIFICATION";
	const string OnlineConnectPromptBody        = "This will transmit your current\nScore and Game Statistics only.\nThis Message will reappear after\nyou restarted the Application\n";
	const string NetworkConnectHeader           = "CONNECTING...";
	const string NetworkErrorMessageHeader      = "CONNECTION FAILED...";
	const string NetworkServerErrorMessage      = "System reports the following reason:\n";
	const string NetworkNotAvailableMessage     = "Internetconnection is\ncurrently unavailable.\nPlease check your\nDevice's internet settings.";

	public MonoBehaviour            masterCtrl;
	public SpriteText               headerText;
	public UIRadioBtn[]	            gameLevelButtons;
	public UIListItemContainer	    scrollListItemPrefab;
	public GameObject               messagePanelPrefab;
	public GameObject               connectingIconPrefab;
	public bool                     showScoreModeButtons	= true;
	/// <summary>
	/// When false, valid online data is shown once and then marked stale, so the next visit fetches
	/// it again.
	/// </summary>
	public bool						useCachedOnlineScores   = false;

	private bool                    _gameLevelButtonsEnabled;
	private GameObject              gameLevelButtonsGroup;
	private UIPanel                 _panel;
	private UIManager               ezGuiCtrl;
	private UIScrollList            scoreScrollList;
	private MessagePanelHandler     messagePanelCtrl;
	private modeTag                 _mode;
	private GameScore               _gameScore;
	private int						initialGameLevelIndex;
	private int                     scrollListBaseRank	= 1;
	/// <summary>
	/// Set true and not changed in this class, so OnlineFetcher always uploads the score before
	/// fetching.
	/// </summary>
	private bool                    autoPushScore		= true;
	private bool                    networkAccessFailed;
	/// <summary>
	/// Seconds after which KillOnlineFetcher aborts a request that is still connecting.
	/// </summary>
	private float					onlineTimeOut		= 25.0f;
	
    static Color enabledLabelColorTint = Color.white;
    static Color disabledLabelColorTint = new Color(0.5f,0.5f,0.5f,0.6f);

	void Awake() {
		
		_panel = gameObject.GetComponent<UIPanel>();
		
		ezGuiCtrl = (UIManager)FindObjectOfType(typeof(UIManager));
        if(ezGuiCtrl == null) {
            throw new Exception("LaunchController: ezGui-UIManager not found !!!");
        }

		scoreScrollList = gameObject.GetComponentInChildren<UIScrollList>();
		var buttonList 	= gameObject.GetComponentsInChildren<UIButton>();
		foreach(var b in buttonList) {
			// Every child button sends its named method calls to this panel.
			b.scriptWithMethodToInvoke = this;
		}

		if(	scoreScrollList == null 
		|| 	scrollListItemPrefab == null 
		||	_panel == null 
		||	headerText == null 
		||	messagePanelPrefab == null 
		||  gameLevelButtons.Length <= 0 ) {
			throw new Exception("PanelHandler: " + name + " setup contains errors");
		}

		foreach(var glb in gameLevelButtons) {
			var btnLabel = glb.GetComponentInChildren<SpriteText>();
			if(btnLabel)
				glb.Data = btnLabel.Text;
			glb.scriptWithMethodToInvoke = this;
		}
		gameLevelButtonsGroup = gameLevelButtons[0].transform.parent.gameObject;

		if(masterCtrl == null) {
			Debug.Log("PanelHandler: " + name + "master controller not set, attaching to self");
			masterCtrl = this;
		}
		
		// _gameScore is still null here, so the setter changes nothing and the list stays empty
		// until gameScore is assigned.
		mode = modeTag.Local;
	    FadeLevelButtonsLabelsExcept(0);
	}

	void Start() {
		// Lite builds hide the choice of level.
		if(PersistenceHandler.productLevel == ProductLevel.Lite) {
			gameLevelButtonsVisible = false;
		}
	}
	
	public bool gameLevelButtonsVisible {
        get {
            return _gameLevelButtonsEnabled;
		}
		set {
			_gameLevelButtonsEnabled = value;
			foreach(var glb in gameLevelButtons) {
				glb.controlIsEnabled = value;
				// Hiding and disabling go together, so hidden buttons cannot be pressed.
				glb.Hide(!value);
			}
        }
	}
	
	public UIPanel panel {
		get {
			return _panel;
		}
	}
	
	public string panelHeader {
		get {
			return headerText.Text;
		}
		set {
			headerText.Text = value;
		}
	}
	
    public GameScore gameScore {
        get {
            return _gameScore;
		}
		set {
			// Null clears the list but leaves the header and mode as they are.
			if(value != null) {
				_gameScore 					= value;
				_gameScore.connectingIconPrefab = connectingIconPrefab;
				// Remembered so that OnQuitPressed can restore the level that was selected before
				// browsing.
				initialGameLevelIndex	= _gameScore.gameLevelIndex;
				displayedGameLevel			= _gameScore.gameLevelIndex;
				// Setting mode reloads the list for the new score data even if the mode was
				// already Local.
				mode 						= modeTag.Local;
			} else {
				ClearScrollList();
				_gameScore                  = null;	
			}
        }
    }
	
	public int displayedGameLevel {
		get {
			return _gameScore.gameLevelIndex;
		}
		set {
			// Only a real change of level reloads the list; the label tint and radio selection are
			// applied even for the same level, and value must be a valid index into
			// gameLevelButtons.
			if(value != _gameScore.gameLevelIndex) {
				_gameScore.gameLevelIndex	= value;
				mode						= modeTag.Local;
			}
			FadeLevelButtonsLabelsExcept(value);
			gameLevelButtons[value].Value	= true;           
		}
	}
	
	public bool onlineScoresEnabled {
        get {
			// With no PersistenceHandler present, online scores count as disabled and setting the
			// flag does nothing.
			if(PersistenceHandler.instance) {
            	return PersistenceHandler.instance.allowOnline;
			} else {
				return false;
			}
        }
        set {
			if(PersistenceHandler.instance) {
            	PersistenceHandler.instance.allowOnline = value;
			}
        }
    }
			
	public void Lock() {
		// we actually disable all items found in the score list
		var scrollListItems 	= scoreScrollList.GetComponentsInChildren<UIListItemContainer>();
		foreach(var item in scrollListItems) {
			(item as ControlBase).controlIsEnabled = false;
		}
		scoreScrollList.controlIsEnabled = false;
	}
	
	public void Unlock() {
		// we actually enable all items found in the score list
		var scrollListItems 	= scoreScrollList.GetComponentsInChildren<UIListItemContainer>();
		foreach(var item in scrollListItems) {
			(item as ControlBase).controlIsEnabled = true;
		}
		scoreScrollList.controlIsEnabled = true;
	}

	public void HighLightRank(int rank) {
		// rank is a zero-based offset into the displayed list; e.g. 0 gives visualRank 1 and
		// selects the first row.
		int visualRank = rank + 1;
        if(visualRank > 0 && scoreScrollList.Count > 0) {
			// A rank past the end is clamped to highlight the last row.
			int scorePos = Mathf.Min(scoreScrollList.Count - 1,visualRank - 1);
			// The scroll position assumes about 6 rows visible: row 10 of 26 gives 10/20 = 0.5; the
			// first row is always at the top.
			scoreScrollList.ScrollPosition = (scorePos == 0)?(0f):(Mathf.Clamp(scorePos / (scoreScrollList.Count - 6.0f),0f,1f));
			scoreScrollList.SetSelectedItem(scorePos);
			if(scoreScrollList.SelectedItem!=null)
		    	(scoreScrollList.SelectedItem as IUIObject).gameObject.GetComponent<ScoreListEntryHandler>().highlight = true;
		} else if(rank < 0) {
			scoreScrollList.ScrollPosition = 0;
			scoreScrollList.SetSelectedItem(0);
		}
	}

	public void ClearScrollList() {
		scoreScrollList.ClearList(true);
	}

	public void FillScrollList(ScoreList slist,int rank) {
		scoreScrollList.ClearList(true);
		if(slist != null) {
			// Rows are numbered from the list's baseRank; e.g. a list starting at 41 shows 41, 42
			// and so on.
			int s = scrollListBaseRank = slist.baseRank;
			foreach(ScoreEntry se in slist) {
				var item = scoreScrollList.CreateItem(scrollListItemPrefab.gameObject,s) as UIListItemContainer;
				item.data = se;
				var handler = item.gameObject.GetComponent<ScoreListEntryHandler>();
				
				handler.rank	= s;
				handler.playerName  	= se.playerName;
				handler.score   	= se.score;
				++s;
			}
			scoreScrollList.gameObject.SetActiveRecursively(true);
			// Turns the absolute rank into an offset in this list; e.g. rank 43 with baseRank 41
			// highlights the third row.
			HighLightRank(rank - slist.baseRank);
		}
	}
	
    public modeTag mode {
        get {
            return _mode;
        }
        set {
            if(_gameScore != null) {
                var	prevHeader = panelHeader;
                // Data holds the button's label text, stored in Awake.
                var gameLevelName = " - " + gameLevelButtons[displayedGameLevel].Data;
				// Every mode change first stops any fetch and timeout coroutines that are running.
				CancelOnlineRoutines();
				
                switch(value) {
                    default:
                        break;
                    case modeTag.Local:
						panelHeader = LocalScoreHeader + gameLevelName;
						// The local rank is the last index of the player's name plus one, so a
						// name that is not in the list gives 0.
						FillScrollList(_gameScore.scoresLocal,_gameScore.scoresLocal.LastIndexOf(_gameScore.playerName) + 1);
                        break;
                    case modeTag.Online:
                        if(onlineScoresEnabled) {
						    panelHeader = OnlineScoreHeader + gameLevelName;
							// The connecting header stays visible while a fetch runs and is
							// replaced below when cached data can be shown.
							panelHeader = NetworkConnectHeader;
					        
							if(_gameScore.scoresOnlineValid) {
								_mode = value;
								FillScrollList(_gameScore.scoresOnline,_gameScore.scoresOnlinePlayerRank);
								panelHeader = OnlineScoreHeader + gameLevelName;
						        // Unless caching is on, the online data is used once and marked
						        // stale.
						        if(!useCachedOnlineScores)
						            _gameScore.scoresOnlineValid = false;
						    } else {
						        Lock();
								KillOnlineFetcher(0);
						        // Started by name so CancelOnlineRoutines can stop it by name;
						        // true fetches the top-score list.
						        StartCoroutine("StartOnlineFetcherCoroutine",false);
						        // StartCoroutine runs the routine up to its first yield at once,
						        // so an unreachable network has already set networkAccessFailed
						        // before this check.
						        if(networkAccessFailed || _gameScore.lastConnectFailed) {
                            		Debug.Log("OnlineScores Failed");
						            panelHeader			= prevHeader;
						        }
						    }
						} else {
							// Without consent the prompt is shown; its OK button then sets mode to
							// Online again.
							ShowOnlineAcceptMessage();
						}
                        break;
                    case modeTag.OnlineTop:
                        if(onlineScoresEnabled) {
						    panelHeader = OnlineTopScoreHeader + gameLevelName;
							panelHeader = NetworkConnectHeader;
				            
						    if(_gameScore.scoresOnlineTopValid) {
								_mode = value;
						        FillScrollList(_gameScore.scoresOnlineTop,_gameScore.scoresOnlineTopPlayerRank);
						        panelHeader = OnlineTopScoreHeader + gameLevelName;
						        if(!useCachedOnlineScores)
						            _gameScore.scoresOnlineTopValid = false;
						    } else {
						        Lock();
						        KillOnlineFetcher(0);
						        StartCoroutine("StartOnlineFetcherCoroutine",true);
						        if(networkAccessFailed || _gameScore.lastConnectFailed) {
						            panelHeader			= prevHeader;
						        }
						    }
						} else {
							ShowOnlineAcceptMessage();
						}
                        break;
                }
				// _mode is stored even when an online branch has only started a fetch or shown the
				// prompt.
				_mode = value;
            }
        }
    }
	
	public void ShowOnlineAcceptMessage() {
		if(messagePanelCtrl == null) {
			// The consent panel is created once and reused on later prompts.
			messagePanelCtrl = (Instantiate(messagePanelPrefab) as GameObject).GetComponent<MessagePanelHandler>();
		}
		messagePanelCtrl.transform.position = transform.position;
		messagePanelCtrl.transform.Translate(0,0,-50f);
		messagePanelCtrl.transform.parent = transform;
		messagePanelCtrl.masterCtrl	= this;
		
		messagePanelCtrl.panelHeader = OnlineConnectPromptHeader;
		messagePanelCtrl.panelBody = OnlineConnectPromptBody;
		
		messagePanelCtrl.panel.BringIn();
	}

    public void ShowMessage(string header, string body) {
        var m = (Instantiate(messagePanelPrefab) as GameObject).GetComponent<MessagePanelHandler>();
        m.transform.position = transform.position;
        m.transform.Translate(0,0,-50f);
        m.transform.parent = transform;
        m.mode = MessagePanelHandler.modeTag.Message;
        m.panelHeader = header;
        m.panelBody = body;
        // Each message is a new panel that is destroyed on dismissal, unlike the reused consent
        // panel.
        m.destroyOnDismiss = true;
        m.panel.BringIn();
    }
	
	void CancelOnlineRoutines() {
		if(_gameScore != null) {
			// kill the Fetcher, its subroutine and any pending downloads
			StopCoroutine("OnlineFetcher");
			StopCoroutine("KillOnlineFetcher");
			// A fetch still connecting is dropped with the coroutine that waits on it, and the list
			// it locked is unlocked.
			if(_gameScore.isConnecting) {
				StopCoroutine("StartOnlineFetcherCoroutine");
				_gameScore.HardKillWWWRequest();
				Unlock();
			}
		}
	}
    
    IEnumerator StartOnlineFetcherCoroutine(bool fetchTopScores) {
        if(PersistenceHandler.instance.allowOnline) {
            if(Application.internetReachability!=NetworkReachability.NotReachable) {
                // The timeout watchdog runs in parallel and is stopped once the fetch finishes.
                StartCoroutine("KillOnlineFetcher",onlineTimeOut);
                yield return StartCoroutine("OnlineFetcher",fetchTopScores);
                if(_gameScore.lastConnectFailed) {
                    // The server's reason is appended to the error text shown to the player.
                    ShowMessage(NetworkErrorMessageHeader,NetworkServerErrorMessage+_gameScore.lastConnectResult);
                }
                StopCoroutine("KillOnlineFetcher");
            } else {
                networkAccessFailed = true;
                ShowMessage(NetworkErrorMessageHeader,NetworkNotAvailableMessage);
                Debug.Log("Connection Error: Network not available - " + Application.internetReachability);
            }
            
            // Unlocks the list whether the fetch succeeded or failed.
            Unlock();
        }
    }
		
	IEnumerator OnlineFetcher(bool showTop) {
		if(autoPushScore) {
			// Uploads and then fetches; the fetch-only path is skipped when caching is on and both
			// online lists are valid.
			yield return StartCoroutine( _gameScore.PutAndFetchOnline() );
		} else if(!useCachedOnlineScores || !_gameScore.scoresOnlineValid || !_gameScore.scoresOnlineTopValid) {
			yield return StartCoroutine( _gameScore.FetchOnline() );
		}

		// The assignment inside the test records the failure for the mode setter's later check.
		if(networkAccessFailed = _gameScore.lastConnectFailed) {
			// A failure falls back to the local list; a success sets the online mode again, which
			// now finds valid data and shows it.
			mode = modeTag.Local;
			Unlock();
		} else if(!showTop && _gameScore.scoresOnlineValid) {
			mode = modeTag.Online;
			Unlock();
		} else if(_gameScore.scoresOnlineTopValid) {
			mode = modeTag.OnlineTop;
			Unlock();
		}
	}

	IEnumerator KillOnlineFetcher(float killdelay) {
		yield return new WaitForSeconds(killdelay);

		if(_gameScore.isConnecting) {
			Debug.Log("Fetch timed out...");
			Debug.Log("ScorePanel: online request killed after " + killdelay + " secs timeout");
			StopCoroutine("OnlineFetcher");
			_gameScore.HardKillWWWRequest();
			// Both online lists are marked invalid so the next visit fetches them again.
			_gameScore.scoresOnlineValid = _gameScore.scoresOnlineTopValid = false;
			panelHeader = NetworkErrorMessageHeader;
	        Unlock();

		}
	}

    public void OnQuitPressed() {
		CancelOnlineRoutines();
		// Shows the first level, then restores the game's level index to the value saved when
		// gameScore was assigned.
		displayedGameLevel	= 0;
		_gameScore.gameLevelIndex	= initialGameLevelIndex;
		// When masterCtrl is this panel, the message arrives at the empty OnScorePanelQuitPressed
		// below.
		masterCtrl.gameObject.SendMessage("OnScorePanelQuitPressed");
    }
    
    public void OnEscapePressed() {
        OnQuitPressed();
    }

    public void OnScorePanelQuitPressed() {}

    public void OnMessagePanelOkPressed() {
		Debug.Log("ScorePanel: accepted online request prompt");
		onlineScoresEnabled = true;
        messagePanelCtrl.panel.Dismiss();
		// try again
		mode = modeTag.Online;
    }

    public void OnMessagePanelCancelPressed() {
		Debug.Log("ScorePanel: denied online request prompt");
        onlineScoresEnabled = false;
        messagePanelCtrl.panel.Dismiss();
    }

	public void OnForwardPressed() {
		if(_mode < modeTag.OnlineTop){
			// Cycles Local, Online, OnlineTop and back to Local.
			mode = mode + 1;
		} else {
			mode = modeTag.Local;
		}
	}

	public void OnBackwardPressed() {
		mode = modeTag.Local;
	}

	public void OnClassicButtonPressed() {
		// The level indices 0 to 3 used by these button handlers follow the order of
		// gameLevelButtons.
		displayedGameLevel = 0;
	}

	public void OnExtendedButtonPressed() {
		displayedGameLevel = 1;
	}

	public void OnBonus1ButtonPressed() {
		displayedGameLevel = 2;
	}

	public void OnBonus2ButtonPressed() {
		displayedGameLevel = 3;
	}
    
/*====== PRIVATE METHODS ========*/

    private void FadeLevelButtonsLabelsExcept(int index) {
        SpriteText label;
        // Only the selected level's label stays white; every other label gets the grey tint.
        for(int x=0;x<gameLevelButtons.Length;x++) {
            label = gameLevelButtons[x].GetComponentInChildren<SpriteText>();
            if(label!=null) {
                label.Color = x==index?enabledLabelColorTint:disabledLabelColorTint;
            }
        }

    }
}

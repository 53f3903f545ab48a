/*
 * Runs the launch menu. Awake checks every required reference and throws on any missing one,
 * creates the persistent handler from its prefab if none exists, and gives buttons a shared click
 * sound. Start creates a GameScore that the score panel shares, shows the music state and brings
 * in the main menu. Button handlers switch panels through the panel manager, and starting a game
 * stores the normalized player name, shows the loading panel, fades the music and loads the game
 * scene. Escape goes to whichever panel is current via SendMessage.
 */
using UnityEngine;
using System;

/*
 * Serves the intro-panel, executes game-launch procedures
 * and handles exit button and escape key.
 * */

public class LaunchController : MonoBehaviour {
    private const string GameWebsiteURL = "http://apps.gamestudio.example/";
    private const string FullVersionURL = "http://play.google.com/store/apps/details?id=org.example.YetiSports4";

	public string gameSceneName = "scene_Game";
    public GameObject eternalFlamePrefab;
    public UITextField playerTextField;
    public UIPanelManager panelManager;
    public UIPanel mainMenuPanel;

    public UIStateToggleBtn musicOnOffButton;

    UIManager ezGuiCtrl;
    ScorePanelHandler scorePanelCtrl;
    AboutPanelHandler aboutPanelCtrl;
    HelpPanelHandler helpPanelCtrl;
    
    PersistenceHandler eternalFlame;
    GameScore launchScore;

    AudioSource defaultButtonAudio;
	
	void Awake () {
        Input.multiTouchEnabled = false;
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        
        ezGuiCtrl = FindObjectOfType(typeof(UIManager)) as UIManager; 
        if(ezGuiCtrl == null) {
            throw new Exception("LaunchController: ezGui-UIManager not found !!!");
        }

        if(panelManager == null) {
            throw new Exception("LaunchController: ezGui-PanelManager(s) not found !!!");
        }

        scorePanelCtrl = ezGuiCtrl.GetComponentInChildren<ScorePanelHandler>();
        aboutPanelCtrl = ezGuiCtrl.GetComponentInChildren<AboutPanelHandler>();
        helpPanelCtrl = ezGuiCtrl.GetComponentInChildren<HelpPanelHandler>();
        if(scorePanelCtrl == null || aboutPanelCtrl == null || helpPanelCtrl == null) {
            throw new Exception("LaunchController: some panelCtrls where not found !!!");
        }

        // The prefab is created only when no instance is registered, and the check below throws if
        // reading the instance still yields null.
        if(PersistenceHandler.instance == null) {
            Instantiate(eternalFlamePrefab);
        }

        eternalFlame = PersistenceHandler.instance;
        if(eternalFlame == null) {
            throw new Exception("LaunchController: Persistent DataHandler not found !!!");
        }
		
        if(mainMenuPanel == null) {
            throw new Exception("LaunchController: mainMenupanel not set !!!");
        }

        if(musicOnOffButton == null) {
            throw new Exception("LaunchController: buttons not set up correctly...");
        }

        // The audio source on the first UI camera becomes the click sound of every UIButton and
        // UIRadioBtn under the UI manager; without a camera or an audio source the buttons keep
        // their own settings.
        if(ezGuiCtrl.uiCameras.Length > 0) {
            defaultButtonAudio = ezGuiCtrl.uiCameras[0].camera.audio;
            if(defaultButtonAudio) {
                foreach(UIButton uiButton in ezGuiCtrl.GetComponentsInChildren<UIButton>()) {
                    uiButton.soundOnClick = defaultButtonAudio;
                }

                foreach(UIRadioBtn uiRadioButton in ezGuiCtrl.GetComponentsInChildren<UIRadioBtn>()) {
                    uiRadioButton.soundToPlay = defaultButtonAudio;
                }
            }
        }

        playerTextField.type = TouchScreenKeyboardType.ASCIICapable;
        playerTextField.hideInput = false;
        playerTextField.autoCorrect = false;
        playerTextField.commitOnLostFocus = true;
        playerTextField.showCaretOnMobile = true;

	}

	public void Start()
	{
        launchScore = new GameScore();
        scorePanelCtrl.gameScore = launchScore;
        // Goes through the playerName setter, so the text field starts out showing the score's
        // stored name.
        playerName = launchScore.playerName;
        
        // Toggle state 0 means music on and 1 means off; OnMusicOnOffButtonPressed reads the same
        // mapping back.
        musicOnOffButton.SetToggleState(eternalFlame.musicEnabled?(0):(1));
        if(eternalFlame.musicEnabled) {
            eternalFlame.musicTrack = eternalFlame.musicInMenuTrackToPlay;
            eternalFlame.MusicFadeIn();
        }

        panelManager.BringIn(mainMenuPanel);

	}

    public void Update() {
        // Escape is ignored while any panel is still transitioning.
        if(Input.GetKeyDown(KeyCode.Escape) && panelManager.TransitioningPanelCount == 0) {
            panelManager.CurrentPanel.SendMessage("OnEscapePressed");
        }
    }

    /// <summary>
    /// Reading has a side effect: the field text is normalized by GameScore.FixPlayerName, with the
    /// score's stored name as fallback, and written back before it is returned.
    /// </summary>
    public string playerName {
        get {
            playerTextField.Text = GameScore.FixPlayerName(playerTextField.Text, launchScore.playerName);
            return playerTextField.Text;
        }
        set {
            playerTextField.Text = value;
        }
    }
	
    /// <summary>
    /// The URL is opened only when the device reports some network reachability.
    /// </summary>
    public void OpenAppStoreURL() {
        if(Application.internetReachability != NetworkReachability.NotReachable) {
            Application.OpenURL(FullVersionURL);
        }
    }

	public void OnPlayerNameCommit()
	{
		playerTextField.Text = GameScore.FixPlayerName(playerTextField.Text, launchScore.playerName);
	}
	
    public void OnLevelSelectPressed() {
        // The Lite level skips the level select panel and starts with a null level description and
        // index 0.
        if(PersistenceHandler.productLevel == ProductLevel.Lite) {
            eternalFlame.extendedLevelDescription = null;
            eternalFlame.gameLevelIndex = 0;

            OnStartGamePressed();
        }
        else {
            panelManager.BringIn("guiLevelSelectPanel");
        }
    }

    public void OnLevelSelectPanelQuitPressed() {
        panelManager.BringIn(mainMenuPanel);
    }

	public void OnStartGamePressed () {
		// The getter is read twice, so both sides of the comparison use the same normalized name;
		// on a mismatch the field shows the stored name and no scene is loaded.
		launchScore.playerName = playerName;
		if(launchScore.playerName != playerName) { // discarded by score with a name that would boost to top 1...
			playerName = launchScore.playerName;
		} 
		else {
			// The loading panel is shown at once, without a transition, before the scene load
			// starts.
			panelManager.BringInImmediate("guiLoadingScreenPanel");
			eternalFlame.MusicFadeOut();
			
			Application.LoadLevel(gameSceneName);
		}
	}

    public void OnPlayerEditPressed() {
        if(defaultButtonAudio) {
            defaultButtonAudio.PlayOneShot(defaultButtonAudio.clip);
        }
        // The click clip is played by hand before keyboard focus moves to the name field.
        UIManager.instance.FocusObject = playerTextField;
    }

    public void OnHighScoresPressed() {
        scorePanelCtrl.gameScore = launchScore;
        scorePanelCtrl.mode = ScorePanelHandler.modeTag.Local;
        panelManager.BringIn(scorePanelCtrl.panel);
    }

	public void OnScorePanelQuitPressed()
	{
        if(eternalFlame.adsHandler != null) {
            // Passing this as owner makes the ads handler send OnInterstitialOpened and
            // OnInterstitialClosed here, which fade the music out and back in.
            eternalFlame.adsHandler.ShowInterstitial(this);
        }
        panelManager.BringIn(mainMenuPanel);
	}

    public void OnInterstitialOpened() {
        if(Debug.isDebugBuild) {
            Debug.Log("Interstitial Opened...");
        }
        eternalFlame.MusicFadeOut();
    }

    public void OnInterstitialClosed() {
        if(Debug.isDebugBuild) {
            Debug.Log("Interstitial Closed...");
        }
        eternalFlame.MusicFadeIn();
    }

    public void OnAboutPressed() {
        panelManager.BringIn(aboutPanelCtrl.panel);
    }

	public void OnAboutPanelQuitPressed()
	{
        panelManager.BringIn(mainMenuPanel);		
	}

    public void OnHelpPressed() {
        panelManager.BringIn(helpPanelCtrl.panel);
    }

    public void OnHelpPanelQuitPressed() {
        panelManager.BringIn(mainMenuPanel);
    }

	public void OnExit () {
        Debug.Log("User pressed exit/escape and accepted prompt on main panel, exiting...");
        // The main camera is turned off before Application.Quit is called.
        Camera.main.enabled = false;
        Application.Quit();
	}

    /* +++ Music Toggle Button +++ */
    public void OnMusicOnOffButtonPressed() {
        if(musicOnOffButton.StateNum == 0) {
            eternalFlame.musicEnabled = true;
            eternalFlame.musicTrack = eternalFlame.musicInMenuTrackToPlay;
            eternalFlame.MusicFadeIn();
        }
        else {
            eternalFlame.musicEnabled = false;
            eternalFlame.MusicFadeOut();
        }
        // Stored as 1 or 0 under the shared music key.
        PlayerPrefs.SetInt(PersistenceHandler.prefsKeyMusicEnabled, (eternalFlame.musicEnabled)?(1):(0));
    }
    
    public void OnTitlePanelPressed() {
        panelManager.BringIn(mainMenuPanel);
    }

	public void OnOpenGameWebsitePressed()
	{
        if(Application.internetReachability != NetworkReachability.NotReachable) {
			Application.OpenURL(GameWebsiteURL);
		}		
	}

}

/*
 * Drives the in-game HUD and the pause, results and high-score panels, and passes button presses
 * on to the shared GameController. Awake checks that all the text, panel and prefab references are
 * assigned and finds the UIManager, then hides the pause and results panels. The controller pushes
 * values into setter-only properties, which format them into sprite texts and the energy bar.
 * Update maps Escape to the score panel, quit or pause, depending on which panel is showing. The
 * score panel is created on first use and destroyed on quit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameGUIHandler : MonoBehaviour
{
  /// <summary>
  /// The custom format pads to five digits and rounds, so a distance of 42.7 shows as "DISTANCE:
  /// 00043".
  /// </summary>
  private const string guiDistanceFormat = "DISTANCE: {0,4:00000}";
  private const string guiScoreFormat = "TOTAL: {0,4:00000}";

	public UIProgressBar	guiEnergyBar;
	public SimpleSprite		guiHUDBackground;
	public SpriteText		guiScoreText;
	public SpriteText		guiDistanceText;
	public SpriteText		guiLifeCount;
	public SpriteText		guiPlayerNameDisplay;
	public SpriteText		guiLevelNameDisplay;
	public SpriteText		guiResultsScoreText;
	public SpriteText		guiResultsBestScoreText;
	public UIStateToggleBtn	guiPauseButton;
	public UITextField		guiPlayerNameInput;
	public UIPanel			guiPausePanel;
	public UIPanel			guiResultsPanel;
	public GameObject		scorePanelPrefab;

  public   Color guiHUDColorClassic = new Color(1,1,1);
  public   Color guiHUDColorExtended = new Color(0.5f,0.5f,0.5f);

  private UIManager ezGuiCtrl;
  private exSprite guiLife;
  private GameController gameCtrl;
  private ScorePanelHandler scorePanelCtrl;

  //---------------------------------------------------------------

  void Awake()
  {
    // acquire game controller
    gameCtrl = GameController.instance;

    // get our components
    if(  guiEnergyBar == null
      || guiHUDBackground == null
      || guiPauseButton == null
      || guiScoreText == null
      || guiDistanceText == null
      || guiPlayerNameDisplay == null
      || guiPlayerNameInput == null
      || guiLevelNameDisplay == null
      || guiLifeCount == null
      || guiPausePanel == null
      || guiResultsPanel == null
      || guiResultsScoreText == null
      || guiResultsBestScoreText == null
      || scorePanelPrefab == null
      )
      throw new Exception("Game GUI setup: GameGui components not completely set...");

    // This transform later becomes the parent of the score panel instance.
    ezGuiCtrl = (UIManager) FindObjectOfType(typeof(UIManager));
    if(ezGuiCtrl == null)
      throw new Exception("Game GUI Init: ezGui-UIManager not found !!!");

    // HACK: activate panel game objects
    guiPausePanel.gameObject.SetActive(true);
    // The panels are activated and then dismissed at once, so they start hidden while their game
    // objects stay active, which OnResultsGoPressed tests through activeSelf.
    guiResultsPanel.gameObject.SetActive(true);

    // hide pause and results panel
    guiPausePanel.Dismiss();
    guiResultsPanel.Dismiss();

	guiPlayerNameInput.customKeyboard = true;
  }

  //---------------------------------------------------------------

  void Start()
  {
    // The tint is chosen once, in Start, because it needs gameCtrl, which Awake has already
    // fetched.
    guiHUDBackground.Color = gameCtrl.extendedGameMode ? guiHUDColorExtended : guiHUDColorClassic;
  }

  //---------------------------------------------------------------

  private void Update()
  {
    // poll universally available buttons
    if(Input.GetKeyDown(KeyCode.Escape))
    {
      // hack: dont check escape key here, will set in panel itself
      if(scorePanelCtrl!=null && scorePanelCtrl.panel.active && scorePanelCtrl.panel.IsTransitioning==false)
      {
        // The score panel gets Escape first, but only when it is shown and not moving; the return
        // keeps the results and pause handling from also firing.
        scorePanelCtrl.SendMessage("OnEscapePressed");
        return;
      }

      // A settled results panel turns Escape into quit; otherwise, including while that panel is
      // still moving, Escape asks for pause.
      if(guiResultsPanel.active && guiResultsPanel.IsTransitioning==false)
        OnQuitPressed();
      else

        OnPausePressed();
    }
  }

  //---------------------------------------------------------------

  public string playerName
  {
    set
    {
      guiPlayerNameInput.Text = value;
      guiPlayerNameDisplay.Text = value;
    }
    get
    {
      // An empty input falls back first to the stored score name and then to
      // GameScore.DefaultName, and the fallback is written into the field so later reads return
      // it.
      if(string.IsNullOrEmpty(guiPlayerNameInput.Text))
      {
        guiPlayerNameInput.Text = gameCtrl.gameScore.playerName;
        if(string.IsNullOrEmpty(guiPlayerNameInput.Text))
          guiPlayerNameInput.Text = GameScore.DefaultName;
      }
      return guiPlayerNameInput.Text;
    }
  }

  //---------------------------------------------------------------

  public string levelName  { set { guiLevelNameDisplay.Text = value; } }
  /// <summary>
  /// A value of 3 shows as "x3".
  /// </summary>
  public int lifeCount     { set { guiLifeCount.Text = "x"+value; } }
  /// <summary>
  /// Energy arrives on a 0–100 scale and the bar takes a fraction, so 75 becomes 0.75.
  /// </summary>
  public float energyValue { set { guiEnergyBar.Value = value / 100.0f; } }
  public float distance    { set { guiDistanceText.Text = string.Format(guiDistanceFormat, value); } }
  public int score         { set { guiScoreText.Text = string.Format(guiScoreFormat, value); } }
  public int resultsScore       { set { guiResultsScoreText.Text = string.Format("{0}", value); } }
  public int resultsBestScore   { set { guiResultsBestScoreText.Text = string.Format("{0}", value); } }

  //---------------------------------------------------------------

  private IEnumerator ShowResultsDelayed(int score, int bestscore, float delay)
  {
    yield return new WaitForSeconds(delay);
    OnResultsShow(score,bestscore);
  }
  /// <summary>
  /// The name display and pause button hide at once, and the results panel appears only after delay
  /// seconds.
  /// </summary>
  public void OnResultsShow(int score, int bestscore, float delay)
  {
    guiPlayerNameDisplay.gameObject.SetActive(false);
    guiPauseButton.gameObject.SetActive(false);
    StartCoroutine(ShowResultsDelayed(score, bestscore, delay));
  }
  /// <summary>
  /// This immediate variant is also the one the coroutine ends in.
  /// </summary>
  public void OnResultsShow(int score, int bestscore)
  {
    guiPlayerNameDisplay.gameObject.SetActive(false);
    guiPauseButton.gameObject.SetActive(false);
    resultsScore = score;
    resultsBestScore = bestscore;
    guiResultsPanel.BringIn();
  }
  public void OnResultsHide()
  {
    guiPlayerNameDisplay.gameObject.SetActive(true);
    guiPauseButton.gameObject.SetActive(true);
    guiResultsPanel.Dismiss();
  }
  public void OnPaused()
  {
    guiPausePanel.BringIn();
  }
  public void OnUnpaused()
  {
    guiPausePanel.Dismiss();
  }
  public void OnPausePressed()
  {
    gameCtrl.OnGuiPausePressed();
  }
  public void OnResumePressed()
  {
    // Resume sends the same pause call to the controller as the pause button does.
    gameCtrl.OnGuiPausePressed();
  }
  public void OnRestartPressed()
  {
    gameCtrl.OnGuiRestartPressed();
  }
  public void OnResultsGoPressed()
  {
    // update player name in score
    // maintain uppercase to be compatible with local score list
    gameCtrl.gameScore.playerName = playerName;
    // If the score object holds a different form of the name after the assignment, that form is
    // copied back into both name texts.
    if(gameCtrl.gameScore.playerName!=playerName)
      playerName = gameCtrl.gameScore.playerName;
    if(guiResultsPanel.gameObject.activeSelf)
    {
      guiResultsPanel.Dismiss();
    }
    gameCtrl.OnGuiRestartPressed();
  }
  public void OnHighScoresPressed()
  {
    // The panel is created on first use and then reused on later presses.
    if(scorePanelCtrl==null)
    {
      // create our sub
      scorePanelCtrl = ((GameObject) Instantiate(scorePanelPrefab)).GetComponent<ScorePanelHandler>();
      scorePanelCtrl.masterCtrl = this;
      scorePanelCtrl.gameScore = gameCtrl.gameScore;
      // hide it before reparent to avoid visible movement
      Vector3 p = scorePanelCtrl.transform.position;
      scorePanelCtrl.transform.parent = ezGuiCtrl.transform;
      scorePanelCtrl.panel.Dismiss();
      scorePanelCtrl.transform.localPosition = p;
    }
    // Level buttons are kept hidden when the panel is opened from inside a game.
    scorePanelCtrl.gameLevelButtonsVisible = false;
    scorePanelCtrl.panel.BringIn();
  }
  public void OnScorePanelQuitPressed()
  {
    // This only dismisses the panel, so the instance stays around for the next high-scores press.
    scorePanelCtrl.panel.Dismiss();
  }
  public void OnQuitPressed()
  {
    gameCtrl.OnGuiQuitPressed();
    // On quit the instance is destroyed and the field cleared, so a later press builds a fresh
    // panel.
    if(scorePanelCtrl)
      Destroy(scorePanelCtrl.gameObject);
    scorePanelCtrl = null;
  }

  //---------------------------------------------------------------
}

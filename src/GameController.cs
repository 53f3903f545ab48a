using UnityEngine;
using System;

/*
 * Runs one round of the game scene: places the level's items,
 * throws Pingu on a tap, follows its flight and slide, and hands
 * the result to the score and the GUI. Pause, restart and quit
 * come in from the GUI.
 * */

public class GameController : MonoBehaviour
{
  public string launchSceneName = "scene_Launch";
  public string[] levelNames = new string[] { "CLASSIC", "EXTENDED", "BONUS 1", "BONUS 2" };

  public Camera           gameCam;
  public GameGUIHandler   guiCtrl;
  public PinguHandler     pingu;
  public ItemArrayHandler itemArray;
  public bool   levelDesignTest;
  public int    beachLayer;
  public float  distanceScale = 1.0f;
  public float  launchSpeed = 30.0f;
  public float  groundHeight = 0.0f;
  public float  itemFlightHeight = 20.0f;
  public float  slideStopSpeed = 0.5f;
  public float  resultsDelay = 1.5f;

  private static GameController _instance;
  private GameScore _gameScore;
  private bool waitingForLaunch = true;
  private bool flying;
  private bool sliding;
  private bool roundOver;

  //---------------------------------------------------------------

  /// <summary>
  /// Looks up the scene object lazily and caches it, so it does not depend on the order of Awake
  /// calls.
  /// </summary>
  public static GameController instance
  {
    get
    {
      if(_instance == null)
        _instance = (GameController) FindObjectOfType(typeof(GameController));
      return _instance;
    }
  }

  //---------------------------------------------------------------

  public GameScore gameScore        { get { return _gameScore; } }
  public bool      extendedGameMode { get { return PersistenceHandler.instance.gameLevelIndex != 0; } }
  public int       score            { get { return (int) pingu.distanceTravelled; } }

  //---------------------------------------------------------------

  void Awake()
  {
    // the score works on the level chosen in the menu
    _gameScore = new GameScore();
    _gameScore.gameLevelIndex = PersistenceHandler.instance.gameLevelIndex;
  }

  //---------------------------------------------------------------

  void Start()
  {
    PersistenceHandler eternalFlame = PersistenceHandler.instance;
    guiCtrl.playerName = _gameScore.playerName;
    guiCtrl.levelName = levelNames[eternalFlame.gameLevelIndex];

    // the level comes from its file, the classic one at random
    if(eternalFlame.extendedLevelDescription != null)
      itemArray.Create(eternalFlame.extendedLevelDescription);
    else
      itemArray.Create();

    // place the items along the flight path; types without a prefab are left out
    for(int i = 0; i < itemArray.itemCount; i++)
    {
      ItemArrayHandler.Item item = itemArray.NextItem();
      if(item != null && (int) item.type < itemArray.itemPrefabs.Length)
      {
        GameObject go = (GameObject) Instantiate(itemArray.itemPrefabs[(int) item.type]);
        go.transform.position = new Vector3(
          pingu.transform.position.x + (item.positionAtDistance + itemArray.distanceOffset) / distanceScale,
          groundHeight + itemFlightHeight + item.positionAtHeight, 0);
      }
    }

    if(eternalFlame.musicEnabled)
    {
      eternalFlame.musicTrack = eternalFlame.musicInGameTrackToPlay;
      eternalFlame.MusicFadeIn();
    }
  }

  //---------------------------------------------------------------

  void Update()
  {
    if(waitingForLaunch)
    {
      if(Input.GetMouseButtonDown(0))
      {
        waitingForLaunch = false;
        pingu.Launch(launchSpeed);
      }
      return;
    }
    if(roundOver)
      return;

    Rigidbody body = pingu.rigidbody;
    if(flying && body.velocity.y < 0 && pingu.transform.position.y <= groundHeight)
    {
      // down on the ground: the flight body goes and Pingu slides on with its horizontal speed
      flying = false;
      float speed = body.velocity.x;
      DestroyImmediate(body);
      Vector3 p = pingu.transform.position;
      pingu.transform.position = new Vector3(p.x, groundHeight, p.z);
      pingu.OnLanded(speed);
    }
    else if(sliding && body.velocity.magnitude < slideStopSpeed)
    {
      OnRoundOver();
    }

    guiCtrl.distance = pingu.distanceTravelled;
    guiCtrl.score = score;

    // the camera follows along x, the background tiles follow the camera
    Vector3 camPos = gameCam.transform.position;
    camPos.x = pingu.transform.position.x;
    gameCam.transform.position = camPos;
  }

  //---------------------------------------------------------------

  private void OnRoundOver()
  {
    roundOver = true;
    int best = _gameScore.AddResult(score);
    guiCtrl.OnResultsShow(score, best, resultsDelay);
  }

  //---------------------------------------------------------------

  private void ResumeTimeAndMusic()
  {
    Time.timeScale = 1;
    PersistenceHandler.instance.MusicUnpause();
  }

  //---------------------------------------------------------------
  // pingu handlers
  //---------------------------------------------------------------

  public void OnCatapultLaunched(GameObject launched)
  {
    launched.SendMessage("OnLaunched");
    // Pingu rests on the catapult until now
    launched.GetComponent<Rigidbody>().useGravity = true;
    flying = true;
  }
  public void OnPinguLanded()
  {
    sliding = true;
  }
  public void OnPinguCrashed()
  {
    OnRoundOver();
  }

  //---------------------------------------------------------------
  // gui handlers
  //---------------------------------------------------------------

  public void OnGuiPausePressed()
  {
    if(Time.timeScale > 0)
    {
      Time.timeScale = 0;
      guiCtrl.OnPaused();
      PersistenceHandler.instance.MusicPause();
    }
    else
    {
      ResumeTimeAndMusic();
      guiCtrl.OnUnpaused();
    }
  }
  public void OnGuiRestartPressed()
  {
    ResumeTimeAndMusic();
    Application.LoadLevel(Application.loadedLevelName);
  }
  public void OnGuiQuitPressed()
  {
    ResumeTimeAndMusic();
    PersistenceHandler.instance.MusicFadeOut();
    Application.LoadLevel(launchSceneName);
  }

  //---------------------------------------------------------------
}

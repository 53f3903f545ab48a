/*
 * Keeps one object alive across scenes that holds shared settings (the music flag, the selected
 * game level, online permission and a genuine flag) and drives background music through the
 * AudioSource on the same GameObject. Fades are not timed here. Fading in starts playback and
 * reveals the attached UIInteractivePanel. Fading out hides that panel and stops the audio only in
 * the transition callback, so the panel's transition sets the fade length. Other code reaches the
 * object through the static instance property, which looks it up on first use.
 */
using UnityEngine;

public class PersistenceHandler : MonoBehaviour {
  
    /// <summary>
    /// PlayerPrefs key whose int value is 0 for music off and any other value for on.
    /// </summary>
    public const string prefsKeyMusicEnabled = "MusicEnabled";
	
    public const string prefsKeyExtendedGameMode = "ExtendedGameMode";
	
	/// <summary>
	/// Fixed at Free here; ScorePanelHandler compares it with ProductLevel.Lite to decide whether
	/// to hide the level buttons.
	/// </summary>
	public static readonly ProductLevel productLevel = ProductLevel.Free;
	
    // globals, scoped by class methods
    private static PersistenceHandler _instance;
	
    public UIInteractivePanel musicPlayer;

    public bool musicEnabled;
    public bool titleScreenShown;
    public bool allowOnline;

    public int gameLevelIndex;
    public TextAsset extendedLevelDescription;

    // we'll provide here 2 hardlinked AudioClip references listed in the Inspector
    public AudioClip musicInMenuTrackToPlay;
    public AudioClip musicInGameTrackToPlay;
    private AudioClip nextTrack;
    private float nextVolume;
    private bool _musicPaused;
    private MobileAdsHandler _adsHandler;
	private bool _genuine = true;

    public static PersistenceHandler instance {
        get {
            // The scene search runs only while _instance is null, so it repeats on every call
            // while no PersistenceHandler exists, and then returns null.
            if(_instance == null) 
                _instance = (PersistenceHandler) FindObjectOfType(typeof(PersistenceHandler));

            return _instance;
        }
    }

    void Awake() { 
        // Keeps this object, and with it the settings and the playing music, across scene loads.
        DontDestroyOnLoad(this);

        musicPlayer = gameObject.GetComponent<UIInteractivePanel>();
        if( musicPlayer == null ) {
            // The fade logic depends on this panel, so setup fails at once instead of at the first
            // fade.
            throw new System.Exception("PersistenceHandler: Musicplayer pseudopanel not found !!!");
        }
        // Defaults to 1, so on a first launch with no saved key music is on.
        musicEnabled = PlayerPrefs.GetInt( prefsKeyMusicEnabled, 1 )==0 ? false : true;
        
        LiteVersionHandler lvc = (LiteVersionHandler) FindObjectOfType(typeof(LiteVersionHandler));
        
        _adsHandler = GetComponent<MobileAdsHandler>();

		genuine = true;
    }

    public MobileAdsHandler adsHandler {
        get {
            return _adsHandler;
        }
    }
	
	public bool genuine {
        get {
            return _genuine;
        }
        set {
            _genuine = value;
        }
    }

    #region public AudioClip musicTrack
    public AudioClip musicTrack {
        get {
            // Reads and writes the clip of this GameObject's AudioSource; setting a clip does not
            // start playback.
            return audio.clip;
        }
        set {
            audio.clip = value;
        }
    }
    #endregion

    #region public void MusicPause()
    public void MusicPause() {
        // Marks the music paused only when something was playing, so MusicUnpause will not start a
        // track that was stopped.
        if(audio.isPlaying) {
            _musicPaused=true;
            audio.Pause();
        }
    }
    #endregion
	
    #region public void MusicUnpause()
    public void MusicUnpause() {
        if(musicPaused) {
            _musicPaused=false;
            audio.Play();
        }
    }
    #endregion

    #region public bool musicpaused
    public bool musicPaused {
        get { return _musicPaused; }
    }
    #endregion

    #region public void MusicFadeIn()
    public void MusicFadeIn() {
        // Skipped while paused, so a paused track resumes only through MusicUnpause; also skipped
        // when there is no clip or it is already playing.
        if(!_musicPaused && audio.clip != null && !audio.isPlaying) {
            // Clears nextTrack so an earlier pending track is not chained in by a later fade-out.
            nextTrack = null;
            MusicFade(true);
        }
    }
    #endregion

    #region public void MusicFadeOut()
    public void MusicFadeOut() {
        if(audio.clip != null && audio.isPlaying) {
            MusicFade(false);
        }
    }
    #endregion
	
    #region private void MusicFade(bool fadeIn)
    private void MusicFade(bool fadeIn) {
        if(fadeIn) {
            audio.Play();
            musicPlayer.Reveal();
        } else {
            // Registered before Hide so the callback fires when this hide transition ends.
            musicPlayer.AddTempTransitionDelegate(OnMusicFadeOutDone);
            musicPlayer.Hide();
        }
    }
    #endregion

    #region private void OnMusicFadeInDone(UIPanelBase panel, EZTransition trans)
    private void OnMusicFadeInDone(UIPanelBase panel, EZTransition trans) {}
    #endregion

    #region private void OnMusicFadeOutDone(UIPanelBase panel, EZTransition trans)
    private void OnMusicFadeOutDone(UIPanelBase panel, EZTransition trans) {
        // Playback stops only after the hide transition finishes; if nextTrack is set, it becomes
        // the clip and fades in at once.
        audio.Stop();
        if(nextTrack != null) {
            audio.clip = nextTrack;
            MusicFade(true);
        }
    }
    #endregion 
}

/*
 * Level select panel that routes all its child button clicks to itself. Each start button stores a
 * level asset and index on the persistent handler and then calls the launch controller's start:
 * classic uses null and 0, and the others use Level001 to Level003 with indices 1 to 3. Quit and
 * escape send OnLevelSelectPanelQuitPressed to the master controller, and locked buttons open the
 * store page.
 */
using UnityEngine;

public class LevelSelectPanelHandler : MonoBehaviour {
    public MonoBehaviour masterCtrl;
    public TextAsset Level001;
    public TextAsset Level002;
    public TextAsset Level003;


	UIPanel _panel;

    void Awake() {
		_panel = gameObject.GetComponent<UIPanel>();
        if(masterCtrl == null) {
            Debug.Log("PanelHandler: "+name+"launch controller not set, attaching to self");
            masterCtrl = this;
        }

        // Every child UIButton calls its handler on this component.
        foreach(UIButton uiButton in gameObject.GetComponentsInChildren<UIButton>()) {
            uiButton.scriptWithMethodToInvoke = this;
        }
    }

	public UIPanel panel { get { return _panel; }}

    public void OnQuitPressed() {
        masterCtrl.gameObject.SendMessage("OnLevelSelectPanelQuitPressed");
    }

    public void OnEscapePressed() {
        OnQuitPressed();
    }



    /* +++ Lite Version Button stuff +++ */
    public void OnLockedLevelButtonPressed() {
        (masterCtrl as LaunchController).OpenAppStoreURL();
    }


    /// <summary>
    /// Both fields are set before OnStartGamePressed, since that call can load the game scene at
    /// once.
    /// </summary>
    public void OnStartClassicPressed() {
        PersistenceHandler.instance.extendedLevelDescription = null;
        PersistenceHandler.instance.gameLevelIndex = 0;
        (masterCtrl as LaunchController).OnStartGamePressed();
    }

    public void OnStartExtendedPressed() {
        PersistenceHandler.instance.extendedLevelDescription = Level001;
        PersistenceHandler.instance.gameLevelIndex = 1;
        (masterCtrl as LaunchController).OnStartGamePressed();
    }
    public void OnStartBonus01Pressed() {
        PersistenceHandler.instance.extendedLevelDescription = Level002;
        PersistenceHandler.instance.gameLevelIndex = 2;
        (masterCtrl as LaunchController).OnStartGamePressed();
    }
    public void OnStartBonus02Pressed() {
        PersistenceHandler.instance.extendedLevelDescription = Level003;
        PersistenceHandler.instance.gameLevelIndex = 3;
        (masterCtrl as LaunchController).OnStartGamePressed();
    }
}

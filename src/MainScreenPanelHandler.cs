/*
 * Asks before leaving the game. Quit or escape creates a message panel from the prefab, reusing
 * one that still exists, and places it under this panel. It then fills in the exit texts and
 * brings it in. OK sends OnExit to the master controller and Cancel dismisses the prompt.
 */
using UnityEngine;

public class MainScreenPanelHandler : MonoBehaviour {
    const string GameExitPromptHeader = "Leaving Game...";
    const string GameExitPromptBody = "Really leave the Game\n and quit ?";

    public MonoBehaviour masterCtrl;
    public GameObject messagePanelPrefab;
    public UIButton exitButton;

    MessagePanelHandler messagePanelCtrl;

    /* +++ MessageBox stuff +++ */
    void Awake() {
        if(messagePanelPrefab == null) {
            throw new System.Exception("LaunchController: MessagePanel Prefab not set !!!");
        }

        if(masterCtrl == null) {
            Debug.Log("PanelHandler: "+name+"master controller not set, attaching to self");
            masterCtrl = this;
        }
		
        if(exitButton == null) {
            Debug.Log("MainPanel setup: exit button not defined");
        }
        else {
            exitButton.scriptWithMethodToInvoke = this;
        }
        
    }

    public void OnEscapePressed() {
        // While the prompt is showing, escape cancels it instead of opening it again.
        if(messagePanelCtrl != null && messagePanelCtrl.panel.active) {
            messagePanelCtrl.OnCancelPressed();
        }
        else {
            OnQuitPressed();
        }
    }


    public void OnQuitPressed() {
        // The message panel destroys itself after OK or Cancel by default, and Unity's null check
        // then reports the destroyed reference as null, so a fresh one is created.
        if(messagePanelCtrl == null) {
            messagePanelCtrl = (Instantiate(messagePanelPrefab) as GameObject).GetComponent<MessagePanelHandler>();
        }

        messagePanelCtrl.transform.position = transform.position;
        // Moved 50 units along its own negative z after matching this panel's position.
        messagePanelCtrl.transform.Translate(0,0,-50);
        messagePanelCtrl.transform.parent = transform;
        // Makes OK and Cancel call back into OnMessagePanelOkPressed and
        // OnMessagePanelCancelPressed here.
        messagePanelCtrl.masterCtrl = this;
        messagePanelCtrl.panelHeader = GameExitPromptHeader;
        messagePanelCtrl.panelBody = GameExitPromptBody;
        messagePanelCtrl.panel.BringIn();
    }

    public void OnMessagePanelOkPressed() {
        masterCtrl.SendMessage("OnExit");
    }

    public void OnMessagePanelCancelPressed() {
        messagePanelCtrl.panel.Dismiss();
    }
}

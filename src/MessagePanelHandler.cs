/*
 * Generic dialog with OK and Cancel buttons or with OK alone. Awake checks its text and button
 * references, wires every child button to this component and records the OK button's home
 * position. Pressing a button records which one was pressed, sends a matching message to
 * masterCtrl and then destroys the panel object if destroyOnDismiss is set. Without a master it is
 * its own master, so its handlers just dismiss the panel.
 */
using UnityEngine;

/*
 * Set callbacks (happens automatically in MessagePanelHandler.Awake())
 * Ok/Cancel player must set in parent instance
 * Set header and body text.
 * */
public class MessagePanelHandler : MonoBehaviour {
    const int maxBodyTextLength = 200;

    public enum buttonId {
        None,Cancel,Ok
    };

    public enum modeTag {
        OkCancel,Message
    };

    public MonoBehaviour masterCtrl;
	public SpriteText headerText;
	public SpriteText bodyText;
	public UIButton okButton;
	public UIButton cancelButton;
    public bool destroyOnDismiss = true;

	UIPanel _panel;
    /// <summary>
    /// Holds the last button pressed until Reset sets it back to None.
    /// </summary>
    buttonId _lastButtonPressed;

    private Vector3 okButtonHome;

	void Awake() {
        _panel = gameObject.GetComponent<UIPanel>();
        _lastButtonPressed = buttonId.None;

        if(headerText == null || bodyText == null || okButton == null || cancelButton == null) {
            throw new System.Exception("PanelHandler: "+name+" setup contains errors");
        }

        if(masterCtrl == null) {
            masterCtrl = this;
        }
		
        foreach(UIButton uiButton in gameObject.GetComponentsInChildren<UIButton>()) {
            uiButton.scriptWithMethodToInvoke = this;
        }

		// World position taken in Awake; OkCancel mode puts the button back at exactly this
		// position.
		okButtonHome = okButton.transform.position;
		// Darkening starts off.
		screenDarken = false;
    }

	public UIPanel panel { get { return _panel; }}

	public modeTag mode {
		set {
			switch(value) {
				case modeTag.Message:
					cancelButton.Hide(true);
					// Moves OK by the x difference from the panel, for example a panel at x 0 and
					// a button at 40 gives a move of -40.
					okButton.transform.Translate(transform.position.x - okButton.transform.position.x, 0, 0);
					break;
				case modeTag.OkCancel:
					cancelButton.Hide(false);
					okButton.transform.position = okButtonHome;
					cancelButton.gameObject.SetActive(true);
					break;	
			}
		}
	}

	public bool screenDarken {
		set {
			MeshRenderer darkener;
			// Darkening only works when a MeshRenderer sits on the same object; otherwise the
			// value is ignored.
			if((darkener = GetComponent<MeshRenderer>()) != null) {
				darkener.enabled = value;
			}
		}
	}

	public string panelHeader {
		get { return headerText.Text; }
		set { headerText.Text = value; }
	}
	
	public string panelBody {
		get { return bodyText.Text; }
		// The body is cut to maxBodyTextLength characters, while the header is set in full.
		set { bodyText.Text = value.Substring(0, Mathf.Min(value.Length, maxBodyTextLength)); }
	}

    public buttonId lastButtonPressed { get { return _lastButtonPressed; }}

    public void Reset() {
        _lastButtonPressed = buttonId.None;        
    }

    public void OnCancelPressed() {
        _lastButtonPressed = buttonId.Cancel;
        // SendMessage runs the master's handler before the Destroy below.
        masterCtrl.SendMessage("OnMessagePanelCancelPressed");
        if(destroyOnDismiss) {
            Destroy(gameObject);
        }
    }

    public void OnOkPressed() {
        _lastButtonPressed = buttonId.Ok;
        masterCtrl.SendMessage("OnMessagePanelOkPressed");        
        if(destroyOnDismiss) {
            Destroy(gameObject);
        }
    }

    public void OnEscapePressed() {
        OnCancelPressed();
    }
    
    public void OnMessagePanelOkPressed() {
        // Used only when this panel is its own master.
        panel.Dismiss();
    }

    public void OnMessagePanelCancelPressed() {
        panel.Dismiss();
    }
}

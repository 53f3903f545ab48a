// Stand-in for the UI kit (global namespace): texts, sprites and controls as state, panels that
// show and hide at once, panel managers, and scroll lists. Press and Type are the host's way of
// working a control as a player would.
using System.Collections.Generic;
using UnityEngine;

public interface IUIObject {
    GameObject gameObject { get; }
}

public class EZTransition {}

public class SpriteText : MonoBehaviour {
    public string Text = "";
    public Color Color = Color.white;
}

public class SimpleSprite : MonoBehaviour {
    public Color Color = Color.white;
}

public class UIProgressBar : MonoBehaviour {
    public float Value;
}

//---------------------------------------------------------------

public class ControlBase : MonoBehaviour, IUIObject {
    public bool controlIsEnabled = true;
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke;
    public object Data;
    public Color Color = Color.white;
    public bool IsHidden { get; private set; }

    public virtual void Hide(bool hide) { IsHidden = hide; }

    /// <summary>
    /// A player's press: ignored by a disabled, hidden or inactive control; else the control
    /// takes it and calls its method.
    /// </summary>
    public void Press() {
        if(controlIsEnabled && !IsHidden && gameObject.activeInHierarchy && OnPress()) CallMethod();
    }

    protected virtual bool OnPress() { return true; }

    protected void CallMethod() {
        if(scriptWithMethodToInvoke && !string.IsNullOrEmpty(methodToInvoke)) scriptWithMethodToInvoke.SendMessage(methodToInvoke);
    }
}

public class AutoSpriteControlBase : ControlBase {}

public class UIButton : AutoSpriteControlBase {
    public AudioSource soundOnClick;

    protected override bool OnPress() {
        if(soundOnClick) soundOnClick.PlayOneShot(soundOnClick.clip);
        return true;
    }
}

public class UIRadioBtn : AutoSpriteControlBase {
    public AudioSource soundToPlay;
    bool value;

    /// <summary>
    /// The radio buttons under one parent form a group; setting one clears the others.
    /// </summary>
    public bool Value {
        get { return value; }
        set {
            if(value && transform.parent)
                foreach(UIRadioBtn other in transform.parent.GetComponentsInChildren<UIRadioBtn>(true)) other.value = false;
            this.value = value;
        }
    }

    protected override bool OnPress() {
        if(soundToPlay) soundToPlay.PlayOneShot(soundToPlay.clip);
        Value = true;
        return true;
    }
}

public class UIStateToggleBtn : AutoSpriteControlBase {
    public string[] states = { "On", "Off" };
    public int StateNum { get; private set; }

    public void SetToggleState(int s) { StateNum = s; }

    protected override bool OnPress() {
        StateNum = (StateNum + 1) % states.Length;
        return true;
    }
}

/// <summary>
/// Pressing focuses the field; typing replaces its text and commits it through its method.
/// </summary>
public class UITextField : AutoSpriteControlBase {
    public string Text = "";
    public TouchScreenKeyboardType type;
    public bool hideInput, autoCorrect, commitOnLostFocus, showCaretOnMobile, customKeyboard;

    protected override bool OnPress() {
        UIManager.instance.FocusObject = this;
        return false;
    }

    public void Type(string text) {
        Text = text;
        CallMethod();
    }
}

public class UIListItemContainer : ControlBase {
    public object data;
}

//---------------------------------------------------------------

public class UIManager : MonoBehaviour {
    static UIManager _instance;
    public Camera[] uiCameras = new Camera[0];
    public IUIObject FocusObject;

    public static UIManager instance {
        get {
            if(!_instance) _instance = (UIManager) FindObjectOfType(typeof(UIManager));
            return _instance;
        }
    }
}

public class UIPanelBase : MonoBehaviour {
    public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

    /// <summary>
    /// Fixed at false in this stub, because its panels show and hide at once; the library's panels
    /// run their transitions over several frames and report true while one is running.
    /// </summary>
    public bool IsTransitioning { get { return false; } }
    public virtual void BringIn() { gameObject.SetActive(true); }
    public virtual void Dismiss() { gameObject.SetActive(false); }
}

public class UIPanel : UIPanelBase {}

/// <summary>
/// Reveal and Hide run their transition at once and then call the delegates added for it.
/// </summary>
public class UIInteractivePanel : UIPanelBase {
    List<TransitionCompleteDelegate> tempDelegates = new List<TransitionCompleteDelegate>();

    public void AddTempTransitionDelegate(TransitionCompleteDelegate d) { tempDelegates.Add(d); }
    public void Reveal() { TransitionDone(); }
    public void Hide() { TransitionDone(); }

    void TransitionDone() {
        var done = tempDelegates;
        tempDelegates = new List<TransitionCompleteDelegate>();
        foreach(TransitionCompleteDelegate d in done) d(this, new EZTransition());
    }
}

/// <summary>
/// Its panels are its child panels; at Start all but the current one are dismissed.
/// </summary>
public class UIPanelManager : MonoBehaviour {
    UIPanelBase current;

    public UIPanelBase CurrentPanel { get { return current; } }
    /// <summary>
    /// Always zero in this stub, for the same reason; the library counts the panels whose
    /// transitions are still running.
    /// </summary>
    public int TransitioningPanelCount { get { return 0; } }

    List<UIPanelBase> panels {
        get {
            var list = new List<UIPanelBase>();
            foreach(UIPanelBase p in GetComponentsInChildren<UIPanelBase>(true))
                if(p.transform.parent == transform) list.Add(p);
            return list;
        }
    }

    void Start() {
        foreach(UIPanelBase p in panels) if(p != current) p.Dismiss();
    }

    public void BringIn(UIPanelBase panel) {
        if(current && current != panel) current.Dismiss();
        current = panel;
        panel.BringIn();
    }

    public void BringIn(string panelName) { BringIn(panels.Find(p => p.name == panelName)); }
    public void BringIn(int index) { BringIn(panels[index]); }
    public void BringInImmediate(string panelName) { BringIn(panelName); }

    public void MoveForward() {
        int i = panels.IndexOf(current);
        if(i + 1 < panels.Count) BringIn(panels[i + 1]);
    }

    public void MoveBack() {
        int i = panels.IndexOf(current);
        if(i > 0) BringIn(panels[i - 1]);
    }
}

//---------------------------------------------------------------

public class UIScrollList : MonoBehaviour {
    public bool controlIsEnabled = true;
    public float ScrollPosition;
    public IUIObject SelectedItem { get; private set; }
    List<UIListItemContainer> items = new List<UIListItemContainer>();

    public int Count { get { return items.Count; } }

    public IUIObject CreateItem(GameObject prefab, int position) {
        var item = ((GameObject) Instantiate(prefab)).GetComponent<UIListItemContainer>();
        item.transform.parent = transform;
        items.Insert(Mathf.Min(position, items.Count), item);
        return item;
    }

    public void ClearList(bool destroy) {
        if(destroy) foreach(UIListItemContainer item in items) Destroy(item.gameObject);
        items.Clear();
        SelectedItem = null;
    }

    public void SetSelectedItem(int index) { SelectedItem = index < items.Count ? items[index] : null; }
}

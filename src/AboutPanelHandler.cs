/*
 * Routes every button under this object to this script when it wakes, and sends
 * OnAboutPanelQuitPressed to the master controller's game object when quit or Escape is pressed.
 * If no master is set, the master is this script, so the message goes to its own object.
 */
using UnityEngine;
using System;

public class AboutPanelHandler : MonoBehaviour
{
  public MonoBehaviour masterCtrl;
  private UIPanel _panel;

  //---------------------------------------------------------------

  private void Awake()
  {
    // get our components
    _panel = gameObject.GetComponent<UIPanel>();
    // check master controller
    if(masterCtrl == null)
    {
      Debug.Log("PanelHandler: " + this.name + "master controller not set, attaching to self");
      masterCtrl = this;
    }

    // assign event handlers to our buttons
    UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>();
    // GetComponentsInChildren includes buttons on this object itself as well as those nested at
    // any depth.
    foreach(UIButton b in buttons)
      b.scriptWithMethodToInvoke = this;
  }

  //---------------------------------------------------------------

  public UIPanel panel
  {
    get { return _panel; }
  }

  //---------------------------------------------------------------
  // button panel handlers
  //---------------------------------------------------------------

  public void OnQuitPressed()
  {
    masterCtrl.gameObject.SendMessage("OnAboutPanelQuitPressed");
  }
  public void OnEscapePressed()
  {
    OnQuitPressed();
  }

  //---------------------------------------------------------------
}

/*
 * Drives the help panel. On Awake it checks its four text fields, routes every child button's
 * events to itself and fills the classic and extended help texts from built-in strings. The page
 * buttons step an inner panel manager forward and back, starting on its first page. Quit and
 * escape are passed to a master controller as the message OnAboutPanelQuitPressed.
 */
using UnityEngine;
using System;

public class HelpPanelHandler : MonoBehaviour
{
  public MonoBehaviour masterCtrl;
  public SpriteText headerText;
  public SpriteText bodyText;
  public SpriteText headerTextExtended;
  public SpriteText bodyTextExtended;
  private UIPanel _panel;
  private UIPanelManager subPanelCtrl;

  private const string textHeader = "HOW TO PLAY";
  private const string textBody =
@"Tap on screen to throw Pingu.
Tap again to flap Albatross's wings.
Flapping spends energy.
Energy slowly recharges when gliding


Transport Pingu as far as possible.


Flapping near ground is more efficient
than flapping wings up in the sky.
Avoid flying too high.
There are strong winds up there.
";

  private const string textHeaderExtended = "HOW TO PLAY: EXTENDED";
  private const string textBodyExtended =
@"Try to catch rocket birds.
You will gain an extra speed boost.
Beware: controlling them is difficult.

Use the slippery jumping fishes to get
free wingflaps without costing energy.

Make use of the snapping seashells.
They give you another chance to catch
a bird.

And finally:
beware of obstacles blocking your path.
";

  //---------------------------------------------------------------

  private void Awake()
  {
    // get our components
    _panel = gameObject.GetComponent<UIPanel>();
    subPanelCtrl = gameObject.GetComponentInChildren<UIPanelManager>();
    // Missing text references stop setup with an exception, because the text setters below would
    // fail on them.
    if(headerText == null || bodyText == null || headerTextExtended == null || bodyTextExtended == null)
      throw new Exception("PanelHandler: " + this.name + " setup contains errors");
    // check master controller
    if(masterCtrl == null)
    {
      Debug.Log("PanelHandler: " + this.name + "master controller not set, attaching to self");
      // With the fallback to self, the quit message is sent to this panel's own GameObject.
      masterCtrl = this;
    }

    // assign event handlers to our buttons
    UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>();
    // Every UIButton among the children calls its methods on this handler, such as
    // OnForwardPressed and OnQuitPressed.
    foreach(UIButton b in buttons)
      b.scriptWithMethodToInvoke = this;

    // setup the text by default source
    panelHeader = 		HelpPanelHandler.textHeader;
    panelBody = 		HelpPanelHandler.textBody;
    panelHeaderExtended = 	HelpPanelHandler.textHeaderExtended;
    panelBodyExtended = 	HelpPanelHandler.textBodyExtended;
  }

  //---------------------------------------------------------------

  private void Start()
  {
    // Start runs after Awake, so subPanelCtrl has already been found and opens here on its first
    // sub-panel.
    subPanelCtrl.BringIn(0);
  }

  //---------------------------------------------------------------

  public UIPanel panel
  {
    get { return _panel; }
  }

  //---------------------------------------------------------------

  public string panelHeader
  {
    get { return headerText.Text; }
    set { headerText.Text = value; }
  }

  //---------------------------------------------------------------

  public string panelBody
  {
    get { return bodyText.Text; }
    set { bodyText.Text = value; }
  }

  //---------------------------------------------------------------

  public string panelHeaderExtended
  {
    get { return headerTextExtended.Text; }
    set { headerTextExtended.Text = value; }
  }

  //---------------------------------------------------------------

  public string panelBodyExtended
  {
    get { return bodyTextExtended.Text; }
    set { bodyTextExtended.Text = value; }
  }

  //---------------------------------------------------------------
  // button panel handlers
  //---------------------------------------------------------------

  public void OnForwardPressed()
  {
    subPanelCtrl.MoveForward();
  }
  public void OnBackwardPressed()
  {
    subPanelCtrl.MoveBack();
  }

  //---------------------------------------------------------------

  public void OnQuitPressed()
  {
    // SendMessage calls the method on every script of that GameObject. With no receiver, Unity
    // logs an error by default.
    masterCtrl.gameObject.SendMessage("OnAboutPanelQuitPressed");
  }
  public void OnEscapePressed()
  {
    // Escape behaves exactly like the quit button.
    OnQuitPressed();
  }

  //---------------------------------------------------------------
}

// The start: loads the launch scene and runs the game loop, one typed command a line.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Program {
    /// <summary>
    /// Printed once at start-up and again for any first word that matches no case in Execute.
    /// </summary>
    public const string Usage = "commands: press NAME | type TEXT | key escape | tap | wait SECONDS | show | quit";

    public static void Main() {
        // The builders are registered under the scene names before Host.Start is handed the launch
        // scene's name; Host.Run(0.5f) then lets the game run for half a second before the first
        // prompt.
        Scenes.Register();
        Host.Start(Scenes.Launch);
        Host.Run(0.5f);
        Console.WriteLine(Usage);
        string line;
        // The loop ends on any of three conditions: the game sets Host.quit, input runs out
        // (ReadLine gives null), or Execute returns false. Each line is echoed so the transcript
        // shows the command next to its output.
        while(!Host.quit && (line = Console.ReadLine()) != null) {
            Console.WriteLine("> " + line);
            if(!Execute(line)) break;
        }
    }

    /// <summary>
    /// Carries out one command and lets the game run on briefly; false on quit.
    /// </summary>
    public static bool Execute(string line) {
        // Only leading spaces are trimmed, and the split stops at the first space. So "type JOHN
        // DOE" gives arg "JOHN DOE", and "show " gives "show" with arg "". An empty or all-space
        // line gives words[0] == "", which the "" case ignores.
        string[] words = line.TrimStart().Split(new[] { ' ' }, 2);
        string arg = words.Length > 1 ? words[1] : "";
        switch(words[0]) {
            case "press":
                GameObject target = GameObject.Find(arg);
                ControlBase control = target ? target.GetComponent<ControlBase>() : null;
                if(control) control.Press();
                else Console.WriteLine("no control " + arg + " on screen");
                break;
            case "type":
                // Text goes to whatever control UIManager reports as focused; the "as" cast gives
                // null when that control is not a UITextField, so a focused button is reported as
                // no field.
                var field = UIManager.instance ? UIManager.instance.FocusObject as UITextField : null;
                if(field) field.Type(arg);
                else Console.WriteLine("no text field has the focus");
                break;
            case "key":
                if(arg == "escape") Host.Key(KeyCode.Escape);
                else Console.WriteLine("unknown key " + arg);
                break;
            case "tap":
                Host.Tap();
                break;
            case "wait":
                // The invariant culture makes "0.5" parse the same under any locale. A non-numeric
                // or empty argument makes float.Parse throw, and nothing here catches it.
                Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                return false;
            case "":
                break;
            default:
                Console.WriteLine(Usage);
                break;
        }
        // Every command except quit runs the game another 0.2 seconds, even an empty or unknown
        // one, so the effect of a press or key shows before the next prompt.
        Host.Run(0.2f);
        // Returns false when the command itself ended the game, for example a quit button, so Main
        // stops as well.
        return !Host.quit;
    }

    //---------------------------------------------------------------

    /// <summary>
    /// What a player would see: the panels shown with their texts and controls, the list rows,
    /// the music, and the game world's objects with their positions.
    /// </summary>
    public static string Show() {
        var sb = new StringBuilder();
        sb.AppendLine("== " + Application.loadedLevelName + (Time.timeScale == 0 ? " (paused)" : ""));
        var ui = UIManager.instance;
        if(ui) ShowUI(ui.transform, sb, "");
        var eternalFlame = PersistenceHandler.instance;
        // The music line is written only when the persistent object exists and a track has been
        // set on it.
        if(eternalFlame && eternalFlame.musicTrack != null)
            sb.AppendLine("music: " + eternalFlame.musicTrack.name + (eternalFlame.audio.isPlaying ? " playing" : " stopped"));
        // Only root objects are listed, and only those carrying a camera, collider, tile, item or
        // level-edit component; children such as the Engine under RocketBird never appear.
        foreach(Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform))) {
            GameObject g = t.gameObject;
            if(!t.parent && (g.GetComponent<Camera>() || g.GetComponent<Collider>() || g.GetComponent<TileHandler>()
                             || g.GetComponent<ItemHandler>() || g.GetComponent<LevelEditHandler>()))
                sb.AppendLine(g.name + " " + t.position);
        }
        return sb.ToString();
    }

    static void ShowUI(Transform t, StringBuilder sb, string indent) {
        // An inactive object cuts off its whole subtree, so hidden panels and everything in them
        // are skipped.
        if(!t.gameObject.activeInHierarchy) return;
        GameObject g = t.gameObject;
        var row = g.GetComponent<ScoreListEntryHandler>();
        var control = g.GetComponent<ControlBase>();
        // A score row is printed as one line, and its children are not visited, so its texts are
        // not listed again. A background whose red component is not exactly 1 adds the "<" mark.
        if(row) {
            sb.AppendLine(indent + row.rankSpriteText.Text + " " + row.nameSpriteText.Text.PadRight(22) + row.scoreSpriteText.Text
                          + (row.backgroundDummy.Color.r != 1 ? "  <" : ""));
            return;
        }
        if(g.GetComponent<UIPanelBase>()) {
            sb.AppendLine(indent + "[" + g.name + "]");
            // The deeper indent only reaches this panel's subtree, because the string is passed by
            // value into the recursive calls.
            indent += "  ";
        }
        SpriteText text = g.GetComponent<SpriteText>();
        // A text whose parent is a control is skipped here because it is printed as that control's
        // label. Newlines become " / " so one text stays on one line.
        if(text && !(t.parent && t.parent.GetComponent<ControlBase>()))
            sb.AppendLine(indent + g.name + ": " + text.Text.Replace("\n", " / ").Trim());
        if(control && !control.IsHidden) {
            // The suffix depends on the control type: a text field shows its contents in brackets,
            // a toggle shows its current state's name, a radio button shows (x) or ( ), and any
            // other control shows nothing.
            string state = control is UITextField ? " [" + ((UITextField) control).Text + "]"
                         : control is UIStateToggleBtn ? " " + ((UIStateToggleBtn) control).states[((UIStateToggleBtn) control).StateNum]
                         : control is UIRadioBtn ? (((UIRadioBtn) control).Value ? " (x)" : " ( )") : "";
            SpriteText label = g.GetComponentInChildren<SpriteText>();
            // A text field's own text is already in its state, so it gets no label; other controls
            // take the first SpriteText found on them or their children.
            sb.AppendLine(indent + "<" + g.name + (label && !(control is UITextField) ? " " + label.Text : "") + ">" + state
                          + (control.controlIsEnabled ? "" : " disabled"));
        }
        for(int i = 0; i < t.childCount; i++) ShowUI(t.GetChild(i), sb, indent);
    }
}

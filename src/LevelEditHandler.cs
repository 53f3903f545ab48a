using UnityEngine;


public class LevelEditHandler : MonoBehaviour {
    /// <summary>
    /// The object only stays active when the game runs a level design test.
    /// </summary>
    void Start() { // prepare our level edit/design test ...
        if(!GameController.instance.levelDesignTest) {
            gameObject.SetActive(false);
        }
    }
}

/*
 * Only acts in the Lite product level. In any other level it destroys its own GameObject in Awake.
 * In Lite it sets the banner text and then, in Start, disables each listed full-version control.
 */
using UnityEngine;


public class LiteVersionHandler : MonoBehaviour {
    const string LiteVersionBannerText = "\nTAB FOR FULL\nVERSION!";

    public SpriteText bannerSpriteText;
    public AutoSpriteControlBase[] fullVersionControls;        
	
    void Awake() {
        if(PersistenceHandler.productLevel != ProductLevel.Lite) {
            Destroy(gameObject);
        }
        else if(bannerSpriteText != null) {
            bannerSpriteText.Text = LiteVersionBannerText;
        }
    }

    void Start() {
        if(PersistenceHandler.productLevel == ProductLevel.Lite && gameObject != null) {
            foreach(AutoSpriteControlBase sCtrl in fullVersionControls) {
                sCtrl.controlIsEnabled = false;
            }            
        }
    }
}

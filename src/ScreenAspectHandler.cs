/*
 * Makes the attached camera orthographic and then, at once or after delay seconds, sets its
 * orthographic size from the aspect ratio: 160 for aspects wider than 1.5, otherwise 240 divided
 * by the aspect.
 */
using UnityEngine;
using System.Collections;

public class ScreenAspectHandler : MonoBehaviour {
	
	public const float BaseScreenAspect = 1.5f;
	private const float baseOrthoGraphicSize = 160;
	
	public float delay = 1.0f;
	
	void Start () {
		camera.orthographic = true;
        if(delay > 0){
            StartCoroutine(DelayedCameraAdjust(delay));
        }else{
            AdjustOrthoSize();      
        }
	}
	
    IEnumerator DelayedCameraAdjust(float delay){
        yield return new WaitForSeconds(delay);
        AdjustOrthoSize();
    }
    
    void AdjustOrthoSize()
    {
		if (camera.aspect > BaseScreenAspect){
			camera.orthographicSize = baseOrthoGraphicSize;
		}else{
			// Both branches meet at aspect 1.5 (240 / 1.5 = 160); aspect 1.25 gives 192.
			camera.orthographicSize = (240.0f / camera.aspect);
		}
    }
}

/*
 * Moves the object so that its screen position sits at a chosen horizontal edge, vertical edge or
 * both, set in by relativeOffset pixels, using the given camera or else the main camera. The snap
 * runs at Start, or after snapDelay seconds when that is non-zero. Resnap can also be called again
 * from outside. With autoRemove set, the component destroys itself right after the first snap,
 * while the object stays where it was placed.
 */
using UnityEngine;
using System.Collections;

public class SnapToScreenEdge : MonoBehaviour {

	public enum snapHTag {None, Left, Right};
	public enum snapVTag {None, Top, Bottom};

    public snapHTag snapHorizontal;
    public snapVTag snapVertical;

    public Vector2 relativeOffset = Vector2.zero;
	
    public bool autoRemove;
    public Camera cameraToUse;
	public float snapDelay;

	private Vector3 tmpVec3;

	// Use this for initialization
	public void Start () {
        if (cameraToUse == null){
            cameraToUse = Camera.main;   
        }
		
        if(snapDelay != 0){
            StartCoroutine(DelayedResnap(snapDelay));    
        }else{
            Resnap();
        }
	}
    
    public IEnumerator DelayedResnap(float delay){
        yield return new WaitForSeconds(delay);
        Resnap();
    }
    
    public void Resnap(){
        // The z from WorldToScreenPoint is kept, so ScreenToWorldPoint returns a point at the same
        // camera distance and only x and y change.
        tmpVec3 = cameraToUse.WorldToScreenPoint(transform.position);

        switch (snapHorizontal){
            case snapHTag.Left:
                tmpVec3.x = relativeOffset.x;
                break;

            case snapHTag.Right:
                tmpVec3.x = Screen.width - relativeOffset.x;
                break;
        }

        switch (snapVertical){
            case snapVTag.Top:
                tmpVec3.y = Screen.height - relativeOffset.y;
                break;

            case snapVTag.Bottom:
                tmpVec3.y = relativeOffset.y;
                break;
        }
        transform.position = cameraToUse.ScreenToWorldPoint(tmpVec3);
        if (autoRemove){
            DestroyImmediate(this);
        }
    }




}

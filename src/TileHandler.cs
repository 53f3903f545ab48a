/*
 * Keeps a repeating background tile near the game camera's x position. Start takes the tile width
 * from the mesh bounds times the x scale, using a child mesh when none is assigned. It saves the
 * home position and starts a checker that runs every tileCheckIntervall seconds. A single tile
 * simply follows the camera's x. Otherwise a tile that drifts more than one width behind or ahead
 * of the camera jumps two widths minus overlap.
 */
using UnityEngine;
using System.Collections;

public class TileHandler : MonoBehaviour {
	
	public Mesh tileMesh;	
	public bool singleTile;
    public float overlap;
	public bool staticBatching;
	
	public float tileCheckIntervall = 0.1f;
	
	private float tileWidth;
	private GameController gameCtrl;
	private Transform gameCamTransform;
	private Vector3 homePos;
	private Vector3 tmpVec3;
	private float dir;
	private bool _tileCheckActive = false;
	
	void Start () {
		gameCtrl = GameController.instance;
		gameCamTransform = gameCtrl.gameCam.transform;
		
		float scale = transform.localScale.x;
		if (tileMesh == null){
			MeshFilter mf = GetComponentInChildren<MeshFilter>();
            scale = mf.gameObject.transform.localScale.x;
            tileMesh = mf.mesh; 
		}
		tileWidth = tileMesh.bounds.size.x * scale;
		
		homePos = transform.position;
		
		if (staticBatching){
			StaticBatchingUtility.Combine(gameObject);
		}
		
		tileCheckActive = true;
	}
	
	public bool tileCheckActive{
		get{return _tileCheckActive;}
		set{
            // Starting the checker only on a false-to-true change keeps just one running; setting
            // false ends it at its next pass.
            if(value && !_tileCheckActive){
                _tileCheckActive = true;
                StartCoroutine(TilePositionChecker());
            }
			_tileCheckActive = value;
		}
	}
	
	public void Reset(){
		transform.position = homePos;
	}
	
	IEnumerator TilePositionChecker() {
		while(_tileCheckActive){
			if (singleTile){
				tmpVec3 = transform.position;
				tmpVec3.x = gameCamTransform.position.x;
				transform.position = tmpVec3;
			}else if(gameCamTransform.position.x - transform.position.x > tileWidth){
				// For example, with width 10 and overlap 0.5, a camera at 25 and a tile at 14
				// moves the tile to 33.5.
				transform.Translate(tileWidth*2 - overlap,0,0);
	     
			}else if (transform.position.x - gameCamTransform.position.x > tileWidth){
				transform.Translate(-tileWidth*2 + overlap,0,0);
				
			}
			yield return new WaitForSeconds (tileCheckIntervall);
		}
	}	
}

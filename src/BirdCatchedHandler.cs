using UnityEngine;
using System.Collections;

/// <summary>
/// A rocket bird: the flying Pingu that enters its trigger starts its turbo, which pushes Pingu
/// forward until the engine stops.
/// </summary>
public class BirdCatchedHandler : MonoBehaviour {

	public TurboHandler turbo;

	private Rigidbody pushedBody;
	private bool catched;

	public void OnTriggerEnter(Collider otherCol) {
		if(!catched && otherCol.rigidbody && otherCol.GetComponent<PinguHandler>() != null) {
			catched = true;
			pushedBody = otherCol.rigidbody;
			turbo.StartEngine(this);
		}
	}

	void Update() {
		// The push ends with the turbo, or when Pingu's flight body is gone.
		if(pushedBody) {
			pushedBody.AddForce(Vector3.right*turbo.turboSpeedPush, ForceMode.Force);
		}
	}

	public void OnTurboStopped() {
		pushedBody = null;
	}
}

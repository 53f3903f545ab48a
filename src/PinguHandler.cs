/*
 * Controls the launched character. It records its start position, rotation and rigidbody settings
 * in Awake, launches it with an impulse, and reports launch, landing and crash to GameController.
 * A crash destroys the rigidbody, and launch or landing adds one again, with launch restoring the
 * mass and drag stored in Awake. Animations and sounds are chosen by enum values used as array
 * indices.
 */
using UnityEngine;
using System;

public class PinguHandler : MonoBehaviour {
	/// <summary>
	/// Fly equals Default, so both use animation index 0; Land is 1 and Crash is 2.
	/// </summary>
	public enum animTag {Default, Fly = Default,Land,Crash}
	/// <summary>
	/// These values index into sounds, so the clips must be assigned in this order in the
	/// Inspector.
	/// </summary>
	public enum soundTags {Ready,Launch,Land,Crash}
	
	public AudioClip[] sounds;
	public Quaternion startRotation;
	
	private GameController gameCtrl;
	private float startPosX;
	private float rigidbodyMass;
	private float rigidbodyDrag;
	private exSpriteAnimation spriteAnim;

	private void Awake() {
		
		gameCtrl = GameController.instance;
		spriteAnim = GetComponent<exSpriteAnimation>();
		startPosX = transform.position.x;
		startRotation = transform.rotation;
		rigidbodyMass = rigidbody.mass;
		rigidbodyDrag = rigidbody.drag;
		
		PlayAnimationClip(animTag.Default);
	}
		
	void LateUpdate() {
		// While a rigidbody exists, the sprite is turned each frame to face along its velocity.
		if(rigidbody)
			transform.right = rigidbody.velocity;
	}

	public float distanceTravelled {
		get {
			// Absolute horizontal offset from the Awake position, scaled; e.g. 12 units with
			// distanceScale 0.5 gives 6.
			return Mathf.Abs((transform.position.x - startPosX)*gameCtrl.distanceScale);
		}
	}
	
	public void PlayAnimationClip(int idx) {
		spriteAnim.Play(spriteAnim.animations[idx].name);
	}
	
	public void PlayAnimationClip(animTag tag) {
		spriteAnim.Play(spriteAnim.animations[(int)tag].name);
	}
	
	public void Launch(float startSpeed) {

		// After a crash has destroyed the rigidbody, a relaunch rebuilds it from the stored values
		// and re-enables the collider.
		if(rigidbody == null) {
			gameObject.AddComponent<Rigidbody>();
			rigidbody.mass = rigidbodyMass;
			rigidbody.drag = rigidbodyDrag;
			collider.enabled = true;
		}
		
		transform.parent = null;
		transform.rotation = startRotation;
		// The integer Range overload returns 15 to 34, so the character is tilted that many
		// degrees clockwise around z before launch.
		transform.Rotate(Vector3.forward,-UnityEngine.Random.Range(15,35));
		transform.Translate(0,0.1f,0);
		// Impulse along the tilted right axis; e.g. startSpeed 3 gives a push of magnitude 5.
		rigidbody.AddForce(transform.right*(2f + startSpeed), ForceMode.Impulse);
		
		gameCtrl.OnCatapultLaunched(gameObject);
	}
	
	public void OnLaunched() {
		audio.PlayOneShot(sounds[(int)soundTags.Launch]);
	}
	
	public void OnLanded(float speed) {
		audio.PlayOneShot(sounds[(int)soundTags.Land]);
		PlayAnimationClip(animTag.Land);
		// The new rigidbody has no gravity and drag 3, so the character slides to the right and
		// slows to a stop.
		gameObject.AddComponent<Rigidbody>();
		rigidbody.useGravity = false;
		rigidbody.drag = 3;
		rigidbody.AddForce(Vector3.right*speed, ForceMode.Impulse);
		gameCtrl.OnPinguLanded();	
	}
	
	public void OnTriggerEnter(Collider otherCol) {
		// Disabling the collider makes this run once per crash; Launch enables it again.
		if(collider.enabled && otherCol.gameObject.layer==gameCtrl.beachLayer) {
			collider.enabled = false;
			Destroy(rigidbody);
			audio.PlayOneShot(sounds[(int)soundTags.Crash]);
			gameCtrl.OnPinguCrashed();
		}
	}
}

/*
 * Runs a timed engine boost. StartEngine stores the bird-catch handler, turns on smoke, plays the
 * engine audio and starts a timer of activeDuration seconds. Either the timer or an earlier
 * StopEngine tells the handler that the turbo stopped and plays the drop-off clip. It then
 * destroys the engine object and this component once the clip has ended.
 */
using UnityEngine;
using System.Collections;

public class TurboHandler : MonoBehaviour {

    public AudioSource engineAudio;
	public ParticleEmitter engineSmoke;
	public Animation engineAnimation;
	public AnimationClip engineDropOff;
	public float turboSpeedPush = 1.0f;
	public float activeDuration = 5;
	
	private BirdCatchedHandler birdCatchedCtrl;
    
	public void StartEngine(BirdCatchedHandler bc){
		birdCatchedCtrl = bc;
		engineSmoke.emit = true;
		
		engineAudio.Play();
		
		StartCoroutine("AutoStop");
	}
	
    public void StopEngine(){
		// Stopping the coroutine by name cancels the pending timer, so an early stop does not
		// notify the handler a second time.
		StopCoroutine("AutoStop");
		
		birdCatchedCtrl.OnTurboStopped();
		
		// set drop off animation
		engineAnimation.clip = engineDropOff;
		engineAnimation.Play();
		
		Destroy(engineAnimation.gameObject,engineDropOff.length);
            
        Destroy(this,engineDropOff.length);
	}
	
    IEnumerator AutoStop(){
		yield return new WaitForSeconds(activeDuration);
		
		birdCatchedCtrl.OnTurboStopped();
		
		// set drop off animation
		engineAnimation.clip = engineDropOff;
		engineAnimation.Play();
		
		Destroy(engineAnimation.gameObject,engineDropOff.length);
            
		Destroy(this,engineDropOff.length);
               
    }   
}

/*
 * Moves a gliding player sprite sideways with a constant force on each physics step and keeps the
 * glide loop playing. It eats any object it touches: the object is attached beside the player,
 * shrunk during the last steps of a 12-step countdown and then destroyed. The player object
 * destroys itself once its x passes maxX.
 */
using UnityEngine;

public class PlayerParachuteAndCatchFly : MonoBehaviour {

	private const int FRAMES_TILL_DESTROY_FLY = 12;
	private const float FLY_SCALE_DOWN_FOR_EATING = 0.6f;
	private const float FLY_TO_PLAYER_DISTANCE = 0.3f;
	private const float FLY_PARACHUTE_EXTRA_DISTANCE = 0.1f;

	private int destroyInFrames = -1;

	private tk2dAnimatedSprite bodySprite;
	private Transform fly;
	public float maxX = 3.0f;
	// Use this for initialization
	void Start () {
		bodySprite = GetComponent<tk2dAnimatedSprite>();
		startPosition = transform.position;
	}

	private Vector3 startPosition;

	private void FixedUpdate () {
		if(fly != null && destroyInFrames > 0){
			// 12 / 1.33 ≈ 9.02, so shrinking runs while 9 or fewer steps remain. Each step the fly
			// loses 0.05 scale and moves 0.025 right, about 0.45 scale in total before it is
			// destroyed.
			if(destroyInFrames < FRAMES_TILL_DESTROY_FLY / 1.33){
				fly.localScale = new Vector3(fly.localScale.x - 0.05f, fly.localScale.y - 0.05f, fly.localScale.z);
				fly.localPosition = new Vector3(fly.localPosition.x + 0.025f, fly.localPosition.y, fly.localPosition.z);
			}
			destroyInFrames --;
			if(destroyInFrames == 0){
				Destroy(fly.gameObject);
			}
		}
		
		UpdateParachute();
		
		if(transform.position.x > maxX){
			Destroy(this.gameObject);
		}
	}
	
	private void UpdateParachute(){
		if(!bodySprite.isPlaying()){
			bodySprite.Play("PlayerGlideAnimationLoop");
		}
		// The sign of the x scale sets the push: positive pushes left, negative pushes right, and
		// zero adds no force.
		if(transform.localScale.x > 0.0f){
			rigidbody.AddForce(Vector3.left* 50.0f);
		}
		else if(transform.localScale.x < 0.0f){
			rigidbody.AddForce(Vector3.right* 50.0f);
		}
	}

	void OnCollisionEnter(Collision collision) {
		// Every collision is treated as a fly and re-parented onto the player; a fly still being
		// eaten goes at once.
		if(fly != null && destroyInFrames > 0){
			Destroy(fly.gameObject);
		}
		fly = collision.transform;
		fly.position = transform.position;
		fly.parent = transform;
		// After parenting, the fly is placed 0.3 left and 0.1 up of the player's origin in the
		// player's local space.
		fly.localPosition = new Vector3(fly.localPosition.x - FLY_TO_PLAYER_DISTANCE, fly.localPosition.y + FLY_PARACHUTE_EXTRA_DISTANCE, fly.localPosition.z);
		
		bodySprite.Play("PlayerEatGlidingAnimation");

		destroyInFrames = FRAMES_TILL_DESTROY_FLY;
	}
}

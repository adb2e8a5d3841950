/*
 * Controls a spider enemy that hangs from a chain of transforms. In FixedUpdate it lowers and
 * raises the last chain element between its saved height and moveDownY below it, and waits a
 * random idle time at each end. It also redraws a line from the spider to spiderNet. A frame
 * countdown now and then plays a boxing animation once the spider has landed, or pushes the
 * hanging spider toward x = 0. Touching a platform or the floor drops the chain for good. Touching
 * the player kills the player. DeathSpider changes the tag and throws the spider upward under
 * gravity.
 */
using UnityEngine;

class SpiderScript : MonoBehaviour {
	public float moveDownY = 0.5f;
	public float moveDownPerFrame = 0.01f;
	public float idleTimeMaxInSeconds = 4.0f;
	public float idleTimeMinInSeconds = 2.0f;
	private bool movingDown = true;
	public float boxingPushForce = 60.0f;
	public int randomBoxingFramesMax = 120;
	/// <summary>
	/// With min and max both at 120, each countdown is 120 fixed steps.
	/// </summary>
	public int randomBoxingFramesMin = 120;
	
	public Transform spiderNet;
	public Transform[] chain = null;
	public LineRenderer lineRenderer = null;
	public DeathTypes deathType;
	public bool canKillStretchingPlayer = false;
	
	private int currentBoxingFrames;
	private float idleTime;
	private bool hasLanded = false;
	
	// sprite and sounds
	private tk2dAnimatedSprite spiderSprite;
	private Transform playerBody;
	
	private Transform lastChain = null;
	private AudioSource lastChainSound = null;
	private AudioSource spiderBoxingSound;
	private Vector3 savedPosition;
	
	private readonly Color moveDownColor = new Color(1, 0, 1, 1);
	public AudioClip[] killingSounds;
	
	private AchievementSystem achievementSystem = null;
	
	// Use this for initialization
	void Start () {
		GameObject playerBodyObject = GameObject.Find("Body");
		if (playerBodyObject != null && playerBodyObject.tag == "Player") {
			playerBody = playerBodyObject.transform;
		}
		
		if (chain != null && chain.Length > 0) {
			lastChain = chain[chain.Length - 1];
			// The last chain element is the one that moves, and its starting position is the top
			// of its travel.
			savedPosition = chain[chain.Length - 1].position;
			lastChainSound = lastChain.GetComponent<AudioSource>();
		}
		
		spiderBoxingSound = GetComponent<AudioSource>();
		
		spiderSprite = GetComponent<tk2dAnimatedSprite>();
		currentBoxingFrames = Random.Range(randomBoxingFramesMin, randomBoxingFramesMax);
		// With the defaults, the first move waits a random 2 to 4 seconds.
		idleTime = Time.time + (Random.Range(idleTimeMinInSeconds, idleTimeMaxInSeconds));
		
		var achievementObject = GameObject.FindGameObjectWithTag("GameCenterManager");
		if (achievementObject != null) {
			achievementSystem = achievementObject.GetComponent<AchievementBehavior>().achievementSystem;
		}
	}
	
	public void OnDrawGizmos() {
		Gizmos.color = moveDownColor;
		Gizmos.DrawLine(transform.position, new Vector3(transform.position.x, transform.position.y - moveDownY, transform.position.z));
	}
	
	void FixedUpdate() {
		// Chain motion stops for good after landing, because LooseChain destroys the chain and
		// sets the array to null.
		if (!hasLanded && chain != null && chain.Length > 0) {	
			if (moveDownY > 0 && idleTime <= Time.time) {
				if (movingDown) {
					// Goes down by moveDownPerFrame each step until it is moveDownY below the
					// saved height; with the defaults 0.5 / 0.01 this takes about 50 fixed steps.
					// It then snaps to the exact low point and waits.
					if ((lastChain.position.y + moveDownY) >= savedPosition.y) {
						lastChain.position = new Vector3(lastChain.position.x, lastChain.position.y - moveDownPerFrame, lastChain.position.z);	
					} else {
						movingDown = false;
						lastChain.position = new Vector3(lastChain.position.x, savedPosition.y - moveDownY, lastChain.position.z);
						idleTime = Time.time + (Random.Range(idleTimeMinInSeconds, idleTimeMaxInSeconds));
					}
				} else {
					// Rising works the same way in reverse: once past the saved height it snaps
					// back, changes direction and waits again.
					if (lastChain.position.y > savedPosition.y) {
						movingDown = true;
						lastChain.position = new Vector3(lastChain.position.x, savedPosition.y, lastChain.position.z);
						idleTime = Time.time + (Random.Range(idleTimeMinInSeconds, idleTimeMaxInSeconds));
					} else {
						lastChain.position = new Vector3(lastChain.position.x, lastChain.position.y + moveDownPerFrame, lastChain.position.z);	
					}
				}
				
				// The chain sound starts again whenever it has stopped while the chain is moving.
				if (lastChainSound != null && !lastChainSound.isPlaying) {
					lastChainSound.Play();
				}
			}
			if (lineRenderer != null) {
				lineRenderer.SetVertexCount(2);
				lineRenderer.SetPosition(0, new Vector3(transform.position.x, transform.position.y, -0.1f));
				// The line is drawn at z -0.1, with a small y offset at the net end. spiderNet is
				// read whenever lineRenderer is set.
				lineRenderer.SetPosition(1, new Vector3(spiderNet.position.x, spiderNet.position.y + 0.115f, -0.1f));
			}
		}
		if (currentBoxingFrames > 0) {
			--currentBoxingFrames;
			if (currentBoxingFrames == 0) {
				if (hasLanded) {
					spiderSprite.Play("SpiderBoxing");
					
					if (spiderBoxingSound != null) {
						spiderBoxingSound.Play();
					}
				} else {
					// Pushes the hanging spider toward x = 0 so it swings. At exactly x = 0 no
					// force is applied.
					if (transform.rigidbody != null && transform.position.x < 0.0f) {
						transform.rigidbody.AddForce(Vector3.right * boxingPushForce);
					} else if (transform.rigidbody != null && transform.position.x > 0.0f) {
						transform.rigidbody.AddForce(Vector3.left * boxingPushForce);
					}
					
					spiderSprite.Play("SpiderHanging");
					
					if (spiderBoxingSound != null) {
						spiderBoxingSound.Play();
					}
				}
				currentBoxingFrames = Random.Range(randomBoxingFramesMin, randomBoxingFramesMax);
			}
		}
		if (playerBody != null) {
			// The spider only turns when the player is more than 0.5 away in x, so it does not
			// flip back and forth when they are lined up. Scale x becomes +1 when the player is to
			// the right and -1 when to the left.
			if (Mathf.Abs(playerBody.position.x - transform.position.x) > 0.5f) {
				if (playerBody.position.x > transform.position.x && transform.localScale.x < 0.0f) {
					transform.localScale = new Vector3(1, 1, 1);
				} else if (playerBody.position.x < transform.position.x && transform.localScale.x > 0.0f) {
					transform.localScale = new Vector3(-1, 1, 1);
				}
			}
		}
	}
	
	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "Player") {
			// A trigger collider on the player is spared unless canKillStretchingPlayer is set.
			if (canKillStretchingPlayer || !collision.collider.isTrigger) {
				if (achievementSystem != null) {
					achievementSystem.AddAchievementProgressElement(Achievement.DELIGHT);
				}
				collision.transform.GetComponent<PlayerControlScript>().Death(deathType);
			}
		}
	}
	
	/// <summary>
	/// The same kill check runs on every frame of contact, so the achievement element can be added
	/// more than once.
	/// </summary>
	void OnCollisionStay(Collision collision) {
		if (collision.gameObject.tag == "Player") {
			if (canKillStretchingPlayer || !collision.collider.isTrigger) {
				if (achievementSystem != null) {
					achievementSystem.AddAchievementProgressElement(Achievement.DELIGHT);
				}
				collision.transform.GetComponent<PlayerControlScript>().Death(deathType);
			}
		}

		// The first contact with a platform or the floor ends hanging: the chain is destroyed and
		// the boxing animation starts.
		if (!hasLanded && (collision.gameObject.tag == "Platform" || collision.gameObject.tag == "Floor")) {
			LooseChain();
			spiderSprite.Play("SpiderBoxing");
			if (spiderBoxingSound != null) {
				spiderBoxingSound.Play();
			}
		}
		
		if (collision.gameObject.tag == "Enemy" && collision.gameObject.name == "Enemy_Rat") {
			collision.transform.GetComponent<RatScript>().DeathRat();
		}
	}
	
	public int GetFacingDirection() {
		// Returns the scale x set by the facing logic, cut to an int.
		return (int) transform.localScale.x;
	}
	
	public void LooseChain() {
		hasLanded = true;
		if (lineRenderer != null) {
			lineRenderer.SetVertexCount(0);
		}
		if (chain != null && chain.Length > 0) {
			foreach (var chainElement in chain) {
				Destroy(chainElement.gameObject);
			}
		}
		chain = null;
	}
	
	public bool IsSpiderDead() {
		// Death is stored only in the tag, so this returns true only after DeathSpider has run or
		// the tag was set in some other way.
		return gameObject.tag == "DeathEnemy";
	}
	
	
	public void DeathSpider() {
		gameObject.tag = "DeathEnemy";
		spiderSprite.Stop();
		// The collider becomes a trigger and gravity is turned on, so after an upward push of 200
		// the body falls through the level.
		collider.isTrigger = true;
		transform.rigidbody.isKinematic = false;
		transform.rigidbody.useGravity = true;
		transform.rigidbody.velocity = Vector3.zero;
		transform.rigidbody.AddForce(Vector3.up * 200.0f);

		if (spiderBoxingSound != null) {
			spiderBoxingSound.Stop();
		}
		
		if (spiderBoxingSound != null && killingSounds != null && killingSounds.Length > 0) {
			// Random.Range with int arguments leaves out the max, so the index stays inside the
			// array.
			int randomSoundIndex = Random.Range(0, killingSounds.Length);
			spiderBoxingSound.PlayOneShot(killingSounds[randomSoundIndex]);
		}
		
		if (achievementSystem != null) {
			achievementSystem.AddAchievementProgressElement(Achievement.SPIDERKILLER);
		}
	}
}

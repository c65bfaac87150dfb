/*
 * Drives a floating jet ski. FixedUpdate pushes it up toward a water level that floatTween raises
 * and lowers. Update turns keyboard keys and two TouchController sticks into thrust, reverse,
 * turning, banking and airborne pitching, and pitching far enough in some scenes starts
 * StuntDoing, which raises the GameManager_CS stuntCount. Trigger and collision handlers play
 * effects and sounds and change speed, rotation constraints and drag. On a crash they set crash,
 * which stops all input handling in Update, and start LevelFailed on GameManager_CS; a LevelFinish
 * trigger starts LevelComplete instead. Awake caches transforms and the UIController, and Start
 * then finds the remaining scene objects by name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class JetSki_Controller : MonoBehaviour {

	/// <summary>
	/// The surface height used by FixedUpdate's buoyancy. floatTween switches it between 1 and 1.5.
	/// </summary>
	public float waterLevel = 0f;
	/// <summary>
	/// Divisor in the buoyancy factor, so it must not be zero.
	/// </summary>
	public float floatHeight;
	public Vector3 buoyancyCentreOffset = Vector3.zero;
	public bool cruise = false;
	public float bounceDamp;
	public float rotationFactor;
	public float jetSkiSpeed;
	public float jetSkiReverseSpeed;
	public float stuntPower;
	public GameObject jetskiMesh;
	public GameObject engineParticle;
	public TouchController leftController;
	public TouchController rightController;
	public ParticleEmitter waterHitSplash;
	public ParticleEmitter speedSplash;
	public ParticleEmitter waterTrail;
	public UIController uihandler;
	public AudioClip[] JetSkiSounds;
	public GameObject[] textUI;
	public GameObject waterSplashSound; 
	public GameObject collisionSound;
	public GameObject engineSound;
	public GameObject flagCick;
	public GameObject toySound;

	/// <summary>
	/// particleAllow and soundAllow are cooldown locks. The coroutines that play the effects set
	/// them and clear them after a delay.
	/// </summary>
	public bool rotationAllow;
	public bool particleAllow;
	public bool soundAllow;
	public bool crash;
	/// <summary>
	/// True while the engine sound is stopped, so that the next frame with throttle starts the
	/// sound only once.
	/// </summary>
	public bool soundplaying;

	public Transform _transformCache;
	public Transform _meshTransformCache;

	public GameObject uiController;
	public GameObject mainCamera;
	public GameObject gameManager;
	public Transform hitParticle;
	public Transform ringParticle;
	public Transform splashParticle;
	public Transform explosionParticle;
	public bool allowstunt;
 
	void OnTriggerEnter(Collider collide) {

		if (collide.gameObject.tag == "Water") {



			if (particleAllow == false) {
				StartCoroutine ("particleEmit");
				Instantiate (splashParticle, jetskiMesh.transform.position, Quaternion.identity);
			}
			uihandler.waterDrops.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0.5f,0,false);
			Debug.Log ("waterHit");
			
			// localEulerAngles gives 0 to 360, so values above 180 are mapped to negative ones.
			// For example, 350 becomes -10, and the landing crashes only beyond plus or minus 40
			// degrees of pitch.
			float angleX = _meshTransformCache.localEulerAngles.x;
			angleX = (angleX > 180) ? angleX - 360 : angleX;

			if (angleX > 40 || angleX < -40) {
				Debug.Log ("Crash");
				textUI[0].SetActive(true);
			
				Time.timeScale = 1;
				// Turns the mesh upside down and sinks it to show the wreck.
				_meshTransformCache.localEulerAngles = new Vector3 (_transformCache.localEulerAngles.x, _transformCache.localEulerAngles.y, 180);
				_meshTransformCache.localPosition = new Vector3 (0,-0.95f,0);
				crash = true;
				engineParticle.GetComponent<ParticleEmitter>().emit = false;
				speedSplash.emit = false;
				waterTrail.emit = false;
				gameManager.GetComponent<GameManager_CS>().StartCoroutine("LevelFailed");
			}

			// A water landing while the rigidbody's freezeRotation is false also counts as a
			// crash.
			if (gameObject.rigidbody.freezeRotation == false) {
				Debug.Log ("Crash");
				crash = true;
				gameObject.rigidbody.drag = 1f;
				gameObject.rigidbody.angularDrag = 1f;
				GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().enabled = false;
				engineParticle.GetComponent<ParticleEmitter>().emit = false;
				speedSplash.emit = false;
				waterTrail.emit = false;
				// Stops the bobbing, so waterLevel keeps its last value.
				StopCoroutine("floatTween");
				gameManager.GetComponent<GameManager_CS>().StartCoroutine("LevelFailed");
			}
		}

		if (collide.gameObject.tag == "LevelFinish") {
			gameManager.GetComponent<GameManager_CS>().StartCoroutine("LevelComplete");
		}

		if (collide.gameObject.tag == "Flag") {
			flagCick.GetComponent<AudioSource>().Play ();
			Instantiate (ringParticle, jetskiMesh.transform.position, Quaternion.identity);
		}

		// Entering a Boost trigger adds 500 and leaving it removes 500. The 360off and 360On
		// triggers set absolute speeds instead.
		if (collide.gameObject.tag == "Boost") {
			jetSkiSpeed = jetSkiSpeed + 500f;
		}

		if(collide.gameObject.tag == "360off" ) {
			// Re-freezes rotation and keeps only the yaw, so the craft lands level after a loop
			// section.
			gameObject.rigidbody.freezeRotation = true;
			gameObject.transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
			GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().followDamping = 2.75f;
			GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().lookAtDamping = 2f;
			jetSkiSpeed = 1500f; 

		}


		// Unlocks some rotation axes per scene for loop sections, loosens camera damping and
		// raises speed to 2500.
		if(collide.gameObject.tag == "360On" ) {
			if (Application.loadedLevel == 5) {
				gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
				gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ;
			}
			else if(Application.loadedLevel==4 || Application.loadedLevel == 6 ||Application.loadedLevel == 8||   Application.loadedLevel == 3) {
				gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotationX;
			}

			GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().followDamping = 1f;
			GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().lookAtDamping =10f;
			jetSkiSpeed = 2500f; 
			
			
		}
	}

	void OnCollisionEnter (Collision col) {
		if (col.gameObject.tag == "Toy" || col.gameObject.tag =="Ball") {
			toySound.GetComponent<AudioSource>().Play();
		
			// In scene 13, hitting a toy or ball fails the level.
			if (Application.loadedLevel==13) {
				toySound.GetComponent<AudioSource>().Play();
				gameManager.GetComponent<GameManager_CS>().StartCoroutine("LevelFailed");
				
			}
		}

		// Untagged hits spawn sparks oriented along the first contact normal. The soundPlayCollide
		// lock limits them to one per second.
		if (col.gameObject.tag == "Untagged" && soundAllow ==false) {
			StartCoroutine ("soundPlayCollide");
			ContactPoint contact = col.contacts[0];
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);
			Vector3 position = contact.point;
			Instantiate (hitParticle,position,rotation);
		}

		// Dead and WoodLog hits free the rotation so physics can tumble the craft. They also
		// detach the camera, hide all flags and fail the level.
		if (col.gameObject.tag == "Dead" || col.gameObject.tag == "WoodLog") {
			crash = true;
			gameObject.rigidbody.drag = 1f;
			gameObject.rigidbody.angularDrag = 1f;
			gameObject.rigidbody.freezeRotation = false;
			GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().enabled = false;
			engineParticle.GetComponent<ParticleEmitter>().emit = false;
			speedSplash.emit = false;
			waterTrail.emit = false;

			// Shares the soundAllow lock with collision sparks, so a blast within a second of a
			// spark hit plays no sound or particles.
			if (soundAllow ==false) {
			StartCoroutine ("soundPlayBlast");
			ContactPoint contact = col.contacts[0];
			Quaternion rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);
			Vector3 position = contact.point;
			Instantiate (hitParticle,position,rotation);
				Instantiate (explosionParticle,position,rotation);
			}

			StopCoroutine("floatTween");
				foreach (GameObject flag in GameObject.FindGameObjectsWithTag("Flag")) {
					flag.SetActive (false);
				}
			gameManager.GetComponent<GameManager_CS>().StartCoroutine("LevelFailed");
		}
		if (col.gameObject.tag == "Terrain") {
			// Heavy drag on land. Update checks for exactly 15 to add extra reverse force for
			// pushing back off the shore, and OnCollisionExit restores 0.8.
			gameObject.rigidbody.drag = 15f;
		}
	}

	IEnumerator particleEmit () {
		particleAllow = true;
		waterHitSplash.Emit();
		waterSplashSound.GetComponent<AudioSource>().Play ();
		yield return new WaitForSeconds (1);
		particleAllow = false;
	}

	IEnumerator soundPlayCollide () {
		soundAllow = true;

		collisionSound.GetComponent<AudioSource>().Play ();
		yield return new WaitForSeconds (1f);
		soundAllow = false;
	}

	IEnumerator soundPlayBlast () {
		soundAllow = true;
		// Looks up the "ToySound" object by name on each call and holds the lock for 2 seconds.
		GameObject.Find ("ToySound").GetComponent<AudioSource>().Play ();
		yield return new WaitForSeconds (2f);
				soundAllow = false;
	}


	void OnTriggerExit(Collider collide) {
		if (collide.gameObject.tag == "Water") {
			Debug.Log ("Back to water level");
	}
		if (collide.gameObject.tag == "Boost") {
			jetSkiSpeed  = jetSkiSpeed - 500f;
		}	
	}

	void OnCollisionExit (Collision col) {
		if (col.gameObject.tag == "Terrain") {
			gameObject.rigidbody.drag = 0.8f;
		}
	}

	void Awake () {
		_transformCache = transform;

		// jetskiMesh must be assigned before Awake, since the mesh transform is cached here for
		// tilting and crash checks.
		_meshTransformCache = jetskiMesh.transform;

		// Found in Awake because OnTriggerEnter and Update use it, and CrossFadeAlpha with
		// duration 0 sets the overlay alpha at once.
		uihandler = FindObjectOfType(typeof(UIController)) as UIController;
		uihandler.waterDrops.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0.1f,0,false);
	}
	void Start () {
		
		
		cruise = true;
		StartCoroutine ("floatTween");
		leftController = GameObject.Find("CONTROL-FREAK").GetComponent<TouchController>();
		rightController = GameObject.Find("CONTROL-FREAK1").GetComponent<TouchController>();
		engineParticle = GameObject.Find ("WaterFall");

		// textUI must hold at least three entries, which are filled by name and then hidden.
		textUI[0] =GameObject.Find ("Crash");
		textUI[1] =GameObject.Find ("Backflip");
		textUI[2] =GameObject.Find ("FrontFlip");

		gameManager = GameObject.Find ("GameManager");
		uiController = GameObject.Find ("UIController"); 

		waterSplashSound = GameObject.Find ("WaterSplash");
		collisionSound = GameObject.Find ("Collision");
		engineSound =GameObject.Find ("Engine");
		flagCick = GameObject.Find ("FlagSound");
		toySound = GameObject.Find ("ToySound");
			
		for (int i = 0; i < 3; i++) {
			textUI[i].SetActive(false);
		}
	}

	
	void FixedUpdate () {
		
		Vector3 actionPoint = _transformCache.position 
			+ _transformCache.TransformDirection (buoyancyCentreOffset);
		// Ranges from 1 at waterLevel down to 0 at floatHeight above it. For example, with
		// waterLevel 1, floatHeight 2 and a point at y 1.5, the factor is 0.75. Above y 3 it is
		// zero or less, so no force is applied.
		float forcefactor = 1.0f - ((actionPoint.y - waterLevel) / floatHeight);
		
		if (forcefactor > 0.0f) {
			
			// Opposes gravity in proportion to depth, minus vertical velocity times bounceDamp so
			// that bouncing dies down.
			Vector3 uplift = -Physics.gravity 
				* (forcefactor - rigidbody.velocity.y * bounceDamp);
			rigidbody.AddForceAtPosition (uplift, actionPoint);
		}
	}

	public IEnumerator floatTween () {
			// Lerp with t of 1 returns its end value, so waterLevel switches to 1.5 and then to 1
			// every 1.4 seconds. The coroutine then restarts itself.
			waterLevel = Mathf.Lerp(1f,1.5f,1f);
			yield return new WaitForSeconds (1.4f);
			waterLevel = Mathf.Lerp(1.5f,1f,1f);
			yield return new WaitForSeconds (1.4f);
		StartCoroutine ("floatTween");
	}

	void Update () {
		
		if (crash == false) { 

			float angleX = _meshTransformCache.localEulerAngles.x;
			angleX = (angleX > 180) ? angleX - 360 : angleX;
		
			// Airborne above y 3. Pitch input only works there while moving faster than 1.
			if (_transformCache.position.y > 3f) {
			
				if (_transformCache.rigidbody.velocity.magnitude > 1f) { 
					engineParticle.GetComponent<ParticleEmitter>().emit = false; 
					 
					// angleX was read before this frame's rotation. With q or the left stick down,
					// a pitch of 30 or more counts a stunt in scenes 9 and 10. With e, a pitch of
					// -30 or less counts one in scene 9 only.
					if (Input.GetKey ("q") || leftController.GetAxis("Vertical") < -0.3f) {
						if (Application.loadedLevel == 9) {
							_meshTransformCache.Rotate(-stuntPower * Time.deltaTime, 0, 0);
						}else {
							_meshTransformCache.Rotate(-stuntPower * Time.deltaTime, 0, 0);
						}
						if (angleX >= 30) {
							if (Application.loadedLevel == 9 || Application.loadedLevel == 10) {
							if (allowstunt == false){
								StartCoroutine("StuntDoing"); 
								}
							}
						}
					}

					if (Input.GetKey ("e") || leftController.GetAxis("Vertical") > 0.3f) {
						if (Application.loadedLevel == 9 || Application.loadedLevel == 10 ) {
							_meshTransformCache.Rotate(stuntPower * Time.deltaTime, 0, 0);
						}else {
							_meshTransformCache.Rotate((stuntPower-50) * Time.deltaTime, 0, 0);
						}
						if (angleX <= -30 && Application.loadedLevel == 9 && allowstunt == false) {
							StartCoroutine("StuntDoing");
						}

					}

				}
			} else {
				// Between y 1 and 3 the engine particle keeps whatever state it had.
				if (_transformCache.position.y <= 1f){
					engineParticle.GetComponent<ParticleEmitter>().emit = true;
				}
			}
		
			// Eases the mesh toward its current pitch with zero yaw and roll.
			_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation, Quaternion.Euler(_meshTransformCache.localEulerAngles.x, 0, 0), Time.deltaTime);
		
			// Splashes are switched off every frame and turned back on only while throttle is
			// held.
			speedSplash.emit = false;
			waterTrail.emit = false;
		
			
			// Throttle needs allowControl, which both end coroutines clear. The forward push is
			// scaled by deltaTime in Update, and a small downward force is added.
			if ((rightController.GetAxis("Vertical") > 0.3f || Input.GetKey("w")) && uiController.GetComponent<UIController>().allowControl == true) {
					GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().followMode = SU_CameraFollow.FollowMode.SPECTATOR;
					GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().chaseHeight = 7f;
					Quaternion meshTilt = Quaternion.Euler(-5,0,0);
					_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation,meshTilt, Time.fixedDeltaTime);
					gameObject.rigidbody.AddForce(_transformCache.forward * jetSkiSpeed * Time.deltaTime );
					gameObject.rigidbody.AddForce (_transformCache.up * -1f);

					speedSplash.emit = true;
					waterTrail.emit = true;
					uihandler.waterDrops.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0.3f,2.5f,false);
				if(soundplaying) {
					engineSound.GetComponent<AudioSource>().Play ();
					soundplaying = false;
					}
			} else {
				soundplaying = true;
				engineSound.GetComponent<AudioSource>().Stop ();
				uihandler.waterDrops.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0.1f,2,false);
			}

			// Reverse does not check allowControl. In scene 10 the camera mode is left unchanged.
			if (rightController.GetAxis("Vertical") < -0.3f || Input.GetKey("s")) {
				if(Application.loadedLevel!=10){
				GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().followMode = SU_CameraFollow.FollowMode.CHASE;
				GameObject.Find("Main Camera").GetComponent<SU_CameraFollow>().chaseHeight = 5f;
				}
				Quaternion meshTilt = Quaternion.Euler(0,0,0);
				_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation,meshTilt, Time.fixedDeltaTime);
				gameObject.rigidbody.AddForce(_transformCache.forward * -jetSkiReverseSpeed * Time.deltaTime );
				if (gameObject.rigidbody.drag == 15f) {
					gameObject.rigidbody.AddForce(_transformCache.forward * -jetSkiReverseSpeed*10 * Time.deltaTime );
				}
					
			}

			// Turning needs a speed above 1.5. While reversing, the turn direction flips and the
			// craft turns at 20 degrees per second with 25 degrees of roll, instead of
			// rotationFactor with 65.
			if(leftController.GetAxis("Horizontal") < -0.3f || Input.GetKey("a")) {
				if (_transformCache.rigidbody.velocity.magnitude > 1.5f) {
					if (rightController.GetAxis("Vertical") < -0.3f || Input.GetKey("s")){
						_transformCache.Rotate(0, 20f * Time.deltaTime, 0);
						Quaternion meshTilt = Quaternion.Euler(0,0,25);
						_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation,meshTilt, Time.fixedDeltaTime);
					} else {
						_transformCache.Rotate(0, -rotationFactor * Time.deltaTime, 0);
						Quaternion meshTilt = Quaternion.Euler(0,0,65);
						_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation,meshTilt, Time.fixedDeltaTime);
					}
				}
			}
			if(leftController.GetAxis("Horizontal") > 0.3f || Input.GetKey("d")) {
				if (_transformCache.rigidbody.velocity.magnitude > 1.5f) {
					if (rightController.GetAxis("Vertical") < -0.3f || Input.GetKey("s")){
						_transformCache.Rotate(0, -20f * Time.deltaTime, 0);
						Quaternion meshTilt = Quaternion.Euler(0,0,-25);
						_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation,meshTilt, Time.fixedDeltaTime);
					} else {
						_transformCache.Rotate(0, rotationFactor * Time.deltaTime, 0);
						Quaternion meshTilt = Quaternion.Euler(0,0,-65);
						_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation,meshTilt, Time.fixedDeltaTime);
					}
				}
			}
			
			// Eases all tilt back toward level each frame, so banking lasts only while a turn is
			// held.
			_meshTransformCache.localRotation = Quaternion.Lerp(_meshTransformCache.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime);
		}
	}

	/// <summary>
	/// The half-second lock means that holding a stunt pitch adds one count about every 0.5
	/// seconds. GameManager_CS compares the total with the scene's target.
	/// </summary>
	IEnumerator StuntDoing () {
		gameManager.GetComponent<GameManager_CS>().stuntCount++;
		Debug.Log ("Stunt Success");	
						allowstunt = true;
						yield return new WaitForSeconds (0.5f);
						allowstunt = false;

	}
}

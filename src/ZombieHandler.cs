using UnityEngine;

[System.Serializable]
public class ZombieHandler : MonoBehaviour 
{ 	
	/// <summary>
	/// BORN, like STAY below, defaults to 0. The state and subState values are compared only within
	/// their own field.
	/// </summary>
	public static int BORN;
	public static int NONE = -1;
	public static int LIVE = 1;
	public static int DEAD = 2;
	
	public static int STAY;
	
	public static int WALK = 1;
	public static int RUN = 2;	
	public static int FLOAT = 3;
	public static int JUMP_RISE = 4;
	public static int JUMP_FALL = 5;	
	public static int ATTACK = 6;
	public static int HIT = 7;		
	public static int GO_DOWN = 17;
	
	// cause of death
	public static int ESCAPE = 18;
	public static int PLAYER_SCYTHE = 1;
	public static int PIT = 2;
	
	// zombie types
	public static int ZOMBIE_01_BIOHAZARD = 0;
	public static int ZOMBIE_02_DOCTOR = 1;
	public static int ZOMBIE_03_MAID = 2;
	public static int ZOMBIE_04_MUMMY = 3;
	public static int ZOMBIE_05_NURSE = 4;
	public static int ZOMBIE_06_PIRATE = 5;
	public static int ZOMBIE_07_QUEEN = 6;
	public static int ZOMBIE_08_REPAIRMAN = 7;
	public static int ZOMBIE_09_ROCKMAN = 8;
	public static int ZOMBIE_10_WHITECOLLAR = 9;
	public static int ZOMBIE_11_ZOMBIEBOY = 10;
	public static int ZOMBIE_12_ZOMBIEROBOT = 11;
	
	/// <summary>
	/// Shrink rate in scale units per second, shared with PumpkinHandler.
	/// </summary>
	public static float SCALE_SPEED = 6.0f;
	
	// speed that zombies rush to +x dir
	public static float X_SPEED = 2.0f;

	public bool isFree;
	public int state;	
	public int subState;		
	public bool isVisible;
		
	public int enemyType;

	public bool autoStart;	
		
	private int hp;
	private int causeOfDeath;

	private float stayTimer;
	private float stayTTL;	
		
	// handle enemies size
	private Vector3 baseScale;

	private Vector3 basePos;
	private Vector3 baseRot;
	
	private float currentSpeed;
	private float basicAnimationSpeed;

	private float rot1;
	
	// zombie jump
	private float jumpTimer;
	private float jumpTTL;
	private float jumpAcc;
	
	// change dir
	private float changeDirTTL;
	private float changeDirTimer;
	
	private int currentDir;
	
	// death
	private float deathTimeCounter;
	private float deathAcc;	
	
	// cache vector for multipurposes
	private Vector3 tmpVec;
	
	// cached transforms & shortcuts
	private Transform objectTransform;
	private Transform objectParent;
	
	private Transform ragdollTransform;
	
	public Transform shadowTransform;
	
	public Animator enemyAnimator;
	public EnemyInput enemyInput;

	public BoxCollider bc;
	public RaycastCharacterController rcc;
	
   	public Transform ragdollPrefab;   	   	
   	public Transform killZombieFXPrefab;
   	public Transform sliceFXPrefab;
   	
   	private int speedId;

	public ZombieHandler()
	{
		isFree = true;
		state = NONE;
		subState = NONE;
		enemyType = NONE;
		causeOfDeath = NONE;
		
		baseScale = new Vector3(1.0f, 1.0f, 1.0f);
		basePos = Vector3.zero;
		baseRot = Vector3.zero;
		
		jumpAcc = 1.0f;
		currentDir = NONE;
		
		deathAcc = 1.0f;
		
		tmpVec = Vector3.zero;
	}

	// reset zombie pool (called from Awake())! 
	public void LoadInGameAssets() {}
	public void UnloadInGameAssets() {}
	
	public void FreeElement()
	{		
		isFree = true;
		isVisible = false;
		
		// audio
		if(audio != null)
			audio.Stop();
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A standing spawn is stunned far longer than its stay time; Update releases it with Stun(0)
	/// when stayTTL runs out. Big zombies take 3 hits, stand 2.5 s instead of 1.5 s, and spawn at
	/// 1.75 times baseScale.
	/// </summary>
	public void InitElement(bool bigZombie, bool stayAnim)
	{
		// handle NullReference problem
  		if(objectTransform == null)
  			Start();
		
		isFree = false;
		state = NONE;
		
		if(stayAnim) 
		{
			rcc.Stun(1000.0f);

			subState = STAY;

			enemyAnimator.Play("idle");
			enemyAnimator.SetFloat(speedId, 0);
			
			if(!bigZombie)
				stayTTL = 1.5f;
			else
				stayTTL = 2.5f;
		}
		else 
		{
			rcc.Stun(0);

			subState = WALK;

			enemyAnimator.Play("Locomotion");
			enemyAnimator.SetFloat(speedId, 1.0f);

			stayTTL = 1.5f;
		}
		
		if(!bigZombie)
			hp = 1;
		else
			hp = 3;

		causeOfDeath = NONE;		

		stayTimer = 0;
		
		currentSpeed = 0;
		basicAnimationSpeed = 0;
		
		rot1 = 0;
		
		jumpTimer = 0;
		jumpTTL = 0;
		jumpAcc = 1.0f;

		changeDirTTL = 0;
		changeDirTimer = 0;
		
		currentDir = NONE;
		
		deathTimeCounter = 0;
		deathAcc = 1.0f;
		
		tmpVec = Vector3.zero;

		// init position & rotation...
		basePos = objectTransform.localPosition;
		
		objectTransform.localPosition = basePos;			
		objectTransform.localEulerAngles = baseRot;

		// preset scale
		if(!bigZombie)
			objectTransform.localScale = baseScale;
		else
			objectTransform.localScale = baseScale * 1.75f;
		
		bc.enabled = true;
		
		gameObject.SetActive(true);

		// audio
		if(audio != null && audio.clip != null)
			audio.Play();
	}

	/// <summary>
	/// Guarded like the pumpkin's Start so that an early InitElement call can run it once. speedId
	/// caches the hash of "Speed" so later Animator calls avoid string lookups.
	/// </summary>
	public void Start()
	{
		// I had some null reference error when trying to spawn... I solved this way
		if (objectTransform != null) 
			return;
		
		// initialize cached transforms and other shortcuts
		objectTransform = transform;
		objectParent = objectTransform.parent;
		
		basePos = objectTransform.localPosition;
		baseRot = objectTransform.localEulerAngles;
		
		// this is actually preset scale (from inspector) 
		// and not the actual zombie (transform) scale!
		baseScale = objectTransform.localScale;
		
		speedId = Animator.StringToHash ("Speed");
		
		LoadInGameAssets();
		FreeElement();
		
		if(autoStart)
			InitElement(false, true);
	}

	public void Update()
	{
		float delta = Time.deltaTime;
		
		if(delta>0.0625f)
			delta = 0.0625f;

		// While paused, the animator and the controller are frozen. The mute flag marks audio
		// paused here, so on resume only that audio is restarted.
		if(LoopHandler.gameInPause) 
		{
			// audio
			if(audio != null && audio.clip != null && audio.isPlaying) 
			{
					audio.Pause();
				audio.mute = true;
			}
			
			enemyAnimator.speed = 0;

			rcc.controllerActive = false;
		}
		else
		{
			// audio
			if(audio != null && audio.clip != null && !audio.isPlaying && audio.mute) 
			{
				audio.Play();
				audio.mute = false;
			}
			
			if(enemyAnimator.speed < 1.0f)
				enemyAnimator.speed = 1.0f;
			
			if(!rcc.controllerActive)
				rcc.controllerActive = true;

			enemyInput.state = state;
			enemyInput.isVisible = isVisible;
			
			if(state == BORN) 
			{
				state = LIVE;				
			}
			
			else if(state == LIVE) 
			{
				if(subState == STAY)
				{
					stayTimer += delta;
					
					if(stayTimer >= stayTTL)
					{
						enemyAnimator.SetFloat(speedId, 1.0f);
						
						subState = WALK;
						
						// de-stun
						rcc.Stun(0);
					}
					else
						enemyAnimator.SetFloat(speedId, 0);
				}
				else if(subState == WALK)
				{
					enemyAnimator.SetFloat(speedId, 1.0f);
				}
				
				// I made this comparisons in a separated local variable (tmpVec) instead of "enemyTransform.localPosition"
				// due to a strange caching behavior in Unity I faced... 
				// using this temporary variable seemed to solve it. By default Unity sends a warning for any usage of                         
				// transform.localPosition (cached vs !cached) but probably in this special case this is just a
				// workaround to force Unity not caching it automatically...
				tmpVec = objectTransform.position;
				
				// enemy fall in any pit or it's too left, it will die...
				if(tmpVec.y <= -5.0f || 
					(PlayerHandler.objectTransform != null && tmpVec.x > PlayerHandler.objectTransform.position.x + 7.0f) || PlayerHandler.objectTransform == null) 
				{
					causeOfDeath = PIT;
					state = DEAD;
				}
			}
			
			else if(state == DEAD) 
			{
				// Scythe deaths keep the body for 1 s (the Dying animation), then shrink at 6/s. A
				// big zombie at 1.75 takes about 0.29 s.
				if(causeOfDeath == PLAYER_SCYTHE)
				{				
					deathTimeCounter += delta;
					
					if(deathTimeCounter >= 1.0f)
					{
						tmpVec.x = objectTransform.localScale.x - delta * SCALE_SPEED;
						tmpVec.y = tmpVec.z = tmpVec.x;
						
						if(tmpVec.x <= 0)
						{
							// Clamps to zero before freeing, so a negative scale is never applied.
							tmpVec.x = tmpVec.y = tmpVec.z = 0;
							objectTransform.localScale = tmpVec;
							
							FreeElement();
						}
						else
							objectTransform.localScale = tmpVec;
					}
				}
				else if(causeOfDeath == PIT)
				{
					FreeElement();
				}
			}
		}
	}
	
	public void OnDestroy()
	{
		if(ragdollTransform != null)
			Destroy(ragdollTransform.gameObject);

		UnloadInGameAssets();
	}
	
	public void OnTriggerEnter(Collider other)
	{ 
		if(state == LIVE)
		{
			int otherLayer = other.gameObject.layer;

			// comparison wont allocate memory (wont box"8") because of implicit typecasting via operator overload
			if(otherLayer == StageHandler.PLAYER_SCYTHE || (otherLayer == StageHandler.PLAYER && PlayerHandler.invincibilityGO.activeSelf)) 
			{
				// Every hit costs 1 hp. The magenta scythe or invincible contact kills regardless
				// of the hp left. Non-lethal hits still spawn effects and sound.
				hp--;
				
				if(hp <= 0 || PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_MAGENTA || 
					(otherLayer == StageHandler.PLAYER && PlayerHandler.invincibilityGO.activeSelf)) 
				{
					state = DEAD;
					// Stuns the controller so the corpse stops moving during the death delay.
					rcc.Stun(2.0f);
					
					causeOfDeath = PLAYER_SCYTHE;
			
					// play dying animation
					enemyAnimator.Play("Dying");

					bc.enabled = false;
				
					// add kill score
					ScoreHandler.enemiesKilledCount++;
					ScoreHandler.ComputeScore(200, false, Vector3.zero);
					ScoreHandler.ShowScore(200, objectTransform.position); // score shown while alive
				}
				
				Transform fxTransform;
				
				if(killZombieFXPrefab != null) 
				{
					fxTransform = (Transform)Transform.Instantiate(killZombieFXPrefab, objectTransform.position + new Vector3(0, 0.5f, 0), killZombieFXPrefab.rotation);
					fxTransform.parent = objectTransform.parent;
					
					Destroy(fxTransform.gameObject, 3.0f);
				}
				
				if(otherLayer == StageHandler.PLAYER_SCYTHE) 
				{
					fxTransform = (Transform)Transform.Instantiate(sliceFXPrefab, objectTransform.position + new Vector3(0, 0.5f, 0.5f), sliceFXPrefab.rotation);					
					fxTransform.parent = objectTransform.parent;
				}
				
				// audio
				AudioManager.PlaySoundFX(AudioManager.KILL_ZOMBIE);
			}
		}
	}
	
	public void OnTriggerStay(Collider other)
	{
		if(state == LIVE)
		{
			int otherLayer = other.gameObject.layer;
			
			// The zombie halts on obstacles, or on another zombie further along +x, so a line of
			// zombies queues behind the leader. Each stay re-arms the stun and restarts the stay
			// timer.
			if(otherLayer == StageHandler.OBSTACLE || 
				(otherLayer == StageHandler.ENEMY_ZOMBIE && other.gameObject.transform.position.x > objectTransform.position.x))
			{
				rcc.Stun(stayTTL);

				enemyAnimator.SetFloat(speedId, 0);
				
				stayTimer = 0;
				subState = STAY;
			}
		}
	}
}

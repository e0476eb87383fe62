/*
 * Animates one pooled pumpkin enemy and handles its death when the player hits it. Start caches
 * the transform and the inspector scale and position, then parks the object as free. InitElement
 * reactivates it in state NONE, and it only starts moving once OnBecameVisible switches it to
 * BORN, which Update turns into LIVE on the next frame. While LIVE, type 01 loops squash, jump,
 * rise and fall around basePos, and type 02 pulses its height in place. A hit sets DEAD, after
 * which Update shrinks the pumpkin and frees it.
 */
using UnityEngine;

[System.Serializable]
public class PumpkinHandler : MonoBehaviour
{ 	
	public static int BORN;
	public static int NONE = -1;
	public static int LIVE = 1;
	public static int DEAD = 2;
	
	public static int READY_TO_JUMP = 1;
	public static int JUMPING = 2;	
	public static int END_JUMP = 3;

	public static int FALLING;
	public static int SCALE_UP = 4;	
	public static int SCALE_DW = 5;

	[HideInInspector]
	public bool isFree;
	
	[HideInInspector]
	public bool isVisible;

	[HideInInspector]
	public int state;
	private int subState;
		
	public int elementType;

	public bool autoStart;	
		
	// inner
	private Vector3 baseScale;
	private Vector3 basePos;
	
	private Vector3 dirVec; 

	private float angleRot;
	private float currentAcc;
	
	private float currentSpeed;

	// cached transforms & shortcuts
   	private Transform objectTransform;
   	private Renderer objectRenderer;
  
   	public Transform shadowTransform;   	

   	public Transform pumpkinSmashHitFXPrefab; 
   	public Transform sliceFXPrefab;   
   	
	public static int PUMPKIN_TYPE_01 = 0;
	public static int PUMPKIN_TYPE_02 = 1;	
		
	public PumpkinHandler()
	{
		isFree = true;
		state = NONE;
		subState = NONE;
		elementType = NONE;
		
		baseScale = new Vector3(1.0f, 1.0f, 1.0f);
		basePos = Vector3.zero;

		dirVec = Vector3.zero;
	}

	// reset pumpkins' pool
	public void LoadInGameAssets() {}
	public void UnloadInGameAssets() {}
	
	public void FreeElement()
	{		
		isFree = true;
		isVisible = false;
		
		objectTransform.gameObject.SetActive(false);
	}
	
	public void InitElement(Vector3 pos, Vector3 rot)
	{
  		// Runs the one-time caching in Start when the pool initializes this pumpkin before Unity
  		// has called Start; Start's own guard keeps that caching from running twice.
  		if(objectTransform == null)
  			Start();
		
		isFree = false;
		state = NONE;
		
		if(elementType == PUMPKIN_TYPE_01)
			subState = READY_TO_JUMP;
		else if(elementType == PUMPKIN_TYPE_02)
			subState = SCALE_UP;

		dirVec = Vector3.zero;

		angleRot = 0;
		currentAcc = 0;
		
		currentSpeed = 0;
						
		basePos = pos;
		
		objectTransform.localPosition = basePos;
		objectTransform.localEulerAngles = rot;
		
		objectTransform.localScale = baseScale;
		
		collider.enabled = true;
		objectTransform.gameObject.SetActive(true);
	}

	public void InitElement()
	{
  		if(objectTransform == null)
  			Start();
		
		isFree = false;
		state = NONE;

		if(elementType == PUMPKIN_TYPE_01)
			subState = READY_TO_JUMP;
		else if(elementType == PUMPKIN_TYPE_02)
			subState = SCALE_UP;
		
		dirVec = Vector3.zero;

		angleRot = 0;
		currentAcc = 0;
		
		currentSpeed = 0;
		
		// init pumpkin state and position...
		basePos = objectTransform.localPosition;
		
		objectTransform.localPosition = basePos;		
		objectTransform.localEulerAngles = new Vector3(0,0,0);

		objectTransform.localScale = baseScale;

		collider.enabled = true;
		objectTransform.gameObject.SetActive(true);
	}

	public void Start()
	{
		// I had some null reference error when trying to spawn... I solved this way
		if (objectTransform != null) 
			return;	

		// initialize cached transforms and other shortcuts
		objectTransform = transform;
		objectRenderer = renderer;		
		
		baseScale = objectTransform.localScale;
		basePos = objectTransform.localPosition;
		
		LoadInGameAssets();
		// Starts the pumpkin inactive and free, so only autoStart or a later InitElement brings it
		// into play.
		FreeElement();

		if(autoStart)
			InitElement();

	}

	public void Update()
	{
		if(LoopHandler.gameInPause)
			return;
				
		float delta = Time.deltaTime;
		
		if(delta>0.0625f)
			delta = 0.0625f;
		
		if(state == BORN) 
		{
			state = LIVE;
		}
		
		else if(state == LIVE) 
		{
			if(elementType == PUMPKIN_TYPE_01)
			{
				if(subState == FALLING)
				{
					// Falls by 5·delta times the distance below basePos.y+3, so it starts slowly
					// near the top and speeds up: at delta 0.02 the step is 0.01 at basePos.y+2.9
					// and 0.3 at basePos.y.
					objectTransform.localPosition = new Vector3(objectTransform.localPosition.x, objectTransform.localPosition.y - 5 * delta * ((basePos.y + 3) - objectTransform.localPosition.y), objectTransform.localPosition.z);
					
					if(objectTransform.localPosition.y < basePos.y)
					{
						objectTransform.localPosition = new Vector3(objectTransform.localPosition.x, basePos.y, objectTransform.localPosition.z);

						subState = READY_TO_JUMP; // waiting for jump...
					}
				}
				
				else if(subState == READY_TO_JUMP)
				{
					// Squashes height by 4 per second down to half the base height, then picks a
					// random yaw of 15 to 50 degrees for the jump.
					if(objectTransform.localScale.y > baseScale.y * 0.5f)
					{
						objectTransform.localScale = new Vector3(objectTransform.localScale.x, objectTransform.localScale.y - 4 * delta, objectTransform.localScale.z);
					}
					else
					{
						subState = JUMPING; // jumping
						
						objectTransform.localEulerAngles = new Vector3(0, Random.Range(15f, 50f), 0); 
					}
				}
				
				else if(subState == JUMPING)
				{
					objectTransform.localPosition = new Vector3(objectTransform.localPosition.x, objectTransform.localPosition.y + delta * 3, objectTransform.localPosition.z);
					
					// Rises 3 units per second while stretching 8 per second; with base height 1,
					// the stretch from 0.5 to 1.4 takes about 0.11 s and lifts the pumpkin roughly
					// 0.34 units.
					if(objectTransform.localScale.y < baseScale.y * 1.4f)
					{
						objectTransform.localScale = new Vector3(objectTransform.localScale.x, objectTransform.localScale.y + delta * 8, objectTransform.localScale.z);
					}
					else
						subState = END_JUMP;
				}

				else if(subState == END_JUMP)
				{
					// Eases toward basePos.y+3 by covering 5·delta of the remaining gap each
					// frame, which approaches that height but never reaches it; the 2.9 threshold
					// below is what ends the rise.
					objectTransform.localPosition = new Vector3(objectTransform.localPosition.x, objectTransform.localPosition.y + 5 * delta * ((basePos.y + 3) - objectTransform.localPosition.y), objectTransform.localPosition.z);
					
					if(objectTransform.localPosition.y > basePos.y + 2.9f)
						subState = FALLING; // falling...

					if(objectTransform.localScale.y > baseScale.y)
					{
						objectTransform.localScale = new Vector3(objectTransform.localScale.x, objectTransform.localScale.y - delta * 4, objectTransform.localScale.z);
					}
				}
			}
			
			else if(elementType == PUMPKIN_TYPE_02)
			{
				if(subState == SCALE_UP)
				{
					// Pulses height between 0.65 and 1.3 times the base, growing at 8 and
					// shrinking at 6 per second and clamping at each end.
					if(objectTransform.localScale.y < baseScale.y * 1.3f)
					{
						objectTransform.localScale = new Vector3(objectTransform.localScale.x, objectTransform.localScale.y + delta * 8, objectTransform.localScale.z);
					}
					else 
					{
						objectTransform.localScale = new Vector3(objectTransform.localScale.x, baseScale.y * 1.3f, objectTransform.localScale.z);					
						subState = SCALE_DW;
					}
				}
				
				else if(subState == SCALE_DW)
				{
					if(objectTransform.localScale.y > baseScale.y * 0.65f)
					{
						objectTransform.localScale = new Vector3(objectTransform.localScale.x, objectTransform.localScale.y - delta * 6, objectTransform.localScale.z);
					}
					else 
					{
						objectTransform.localScale = new Vector3(objectTransform.localScale.x, baseScale.y * 0.65f, objectTransform.localScale.z);					

						// Random.Range with int arguments excludes the top value, so it yields 0,
						// 1 or 2.
						if(Random.Range(0,3) < 2) // 66% of prob to change dir...
							objectTransform.localEulerAngles = new Vector3(0, Random.Range(15f, 50f), 0); 

						subState = SCALE_UP;
					}
				}
			}
		}
		
		else if(state == DEAD) 
		{
			// Shrinks at ZombieHandler.SCALE_SPEED (6 per second), so a pumpkin at scale 1
			// vanishes in about 1/6 s before returning to the pool.
			objectTransform.localScale = objectTransform.localScale - new Vector3(delta * ZombieHandler.SCALE_SPEED, delta * ZombieHandler.SCALE_SPEED, delta * ZombieHandler.SCALE_SPEED);

			if(objectTransform.localScale.x <= 0)
				FreeElement();
		}
	}
	
	public void OnBecameVisible()
	{
		// Only the first sighting after InitElement starts the pumpkin; FreeElement clears
		// isVisible so a reused pumpkin can start again.
		if(!isVisible) 
		{
			isVisible = true;
			state = BORN;
		}
	}
	
	public void OnBecameInvisible()
	{
		// Frees only a pumpkin that has been seen, so one initialized off-screen waits until it
		// appears.
		if(isVisible) 
			FreeElement();
	}
	
	public void OnDestroy()
	{ 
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
				// add kill score
				ScoreHandler.enemiesKilledCount++;
				ScoreHandler.ComputeScore(200, false, Vector3.zero);
				ScoreHandler.ShowScore(200, objectTransform.position); // score shown while alive
				
				collider.enabled = false;
				
				Transform fxTransform;
				
				if(pumpkinSmashHitFXPrefab != null) 
				{
					fxTransform = (Transform)Transform.Instantiate(pumpkinSmashHitFXPrefab, objectTransform.position + new Vector3(0, 0.5f, 0), pumpkinSmashHitFXPrefab.rotation);					
					// Parenting the effect to the pumpkin's parent rather than to the pumpkin
					// keeps it active when the pumpkin is deactivated.
					fxTransform.parent = objectTransform.parent;
				}
				
				// The slice effect appears only for scythe hits, not for contact with an
				// invincible player.
				if(otherLayer == StageHandler.PLAYER_SCYTHE) 
				{
					fxTransform = (Transform)Transform.Instantiate(sliceFXPrefab, objectTransform.position + new Vector3(0, 0.5f, 0.5f), sliceFXPrefab.rotation);					
					fxTransform.parent = objectTransform.parent;
				}
				
				// audio
				AudioManager.PlaySoundFX(AudioManager.KILL_PUMPKIN);

				state = DEAD;
			}
		}
	}
}

/*
 * Runs one pooled pickup through a state machine driven by visibility, triggers and Update. Start
 * caches the transform, base scale and position, then hides the object. InitElement claims it,
 * resets all motion fields and shrinks it to a tenth of base scale. Becoming visible sets BORN,
 * and Update grows it into LIVE. In LIVE, coins spin and may home in on the player after a
 * magnet-field trigger, and a question cube plays a stretch-and-squash once its linked brick
 * reports a hit. DEAD makes the next Update score a coin and free the element.
 */
using UnityEngine;
using System;

[Serializable]
public class BonusHandler : MonoBehaviour
{
	[NonSerialized]
	public static int NONE = -1;

	[NonSerialized]
	public static int BORN = 0;

	[NonSerialized]
	public static int LIVE = 1;

	[NonSerialized]
	public static int DEAD = 2;

	/// <summary>
	/// Sub-state values: 0 to 4 step the question cube animation and 5 to 7 mark movement. They
	/// overlap the state numbers, and in this class they are compared only against subState.
	/// </summary>
	[NonSerialized]
	public static int SCALE_UP = 0;

	[NonSerialized]
	public static int SCALE_UP_FINISH = 1;

	[NonSerialized]
	public static int SCALE_DW = 2;

	[NonSerialized]
	public static int SCALE_DW_FINISH = 3;

	[NonSerialized]
	public static int FINISH = 4;

	[NonSerialized]
	public static int MOVE_TOWARD_CAM = 5;

	[NonSerialized]
	public static int WAITING = 6;

	[NonSerialized]
	public static int MOVE_TOWARD_PLAYER = 7;

	/// <summary>
	/// Bonus kind codes matched against bonusType; COIN is 0, so the default NONE matches none of
	/// them.
	/// </summary>
	[NonSerialized]
	public static int BONUS_STAR = 1;

	[NonSerialized]
	public static int BONUS_MAGNET = 2;

	[NonSerialized]
	public static int BONUS_COIN = 0;

	[NonSerialized]
	public static int BONUS_QCUBE = 3;

	[NonSerialized]
	public static int BONUS_CROW = 4;

	[NonSerialized]
	public static int BONUS_RED_SCYTHE = 5;

	[NonSerialized]
	public static int BONUS_BLUE_SCYTHE = 6;

	[NonSerialized]
	public static int BONUS_MAGENTA_SCYTHE = 7;

	/// <summary>
	/// Pool flag, true while hidden and available; FreeElement sets it and InitElement clears it.
	/// </summary>
	[HideInInspector]
	public bool isFree = true;

	[HideInInspector]
	public bool isVisible;

	[HideInInspector]
	public int state = NONE;

	private int subState = NONE;

	[HideInInspector]
	public bool bonusObtained;

	public int bonusType = NONE;

	public bool autoStart;

	private Vector3 baseScale = new Vector3(1f,1f,1f);

	private Vector3 basePos = Vector3.zero;

	private Vector3 dirVec = Vector3.zero;

	private float angleRot;

	private float acc;

	private float currentSpeed;

	private Vector3 tmpVec;

	private Transform objectTransform;

	private Renderer objectRenderer;

	private Transform parentTransform;

	/// <summary>
	/// Homing target, taken from PlayerHandler.objectTransform when a magnet field is touched.
	/// </summary>
	private Transform transformToReach;

	public Transform fxGlowTransform;

	public Transform shadowTransform;

	public UnBreakableBrick ubb;

	public Transform fxKitPrefab;

	public virtual void LoadInGameAssets()
	{
	}

	public virtual void UnloadInGameAssets()
	{
	}

	public virtual void FreeElement()
	{
		isFree = true;
		isVisible = false;
		objectTransform.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Claims the element at a world position with a local rotation. Start runs first if Unity has
	/// not yet called it, so the cached transform exists; Start's own FreeElement then runs before
	/// this reset reactivates the object.
	/// </summary>
	public virtual void InitElement(Vector3 pos, Vector3 rot)
	{
		if (objectTransform == null)
		{
			Start();
		}
		isFree = false;
		state = NONE;
		subState = NONE;
		bonusObtained = false;
		dirVec = Vector3.zero;
		angleRot = 0f;
		acc = 0f;
		currentSpeed = 0f;
		objectTransform.position = pos;
		objectTransform.localEulerAngles = rot;
		objectTransform.localScale = baseScale * 0.1f;
		objectTransform.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Same reset as the positioned overload, but restores the local position captured in Start and
	/// a zero rotation.
	/// </summary>
	public virtual void InitElement()
	{
		if (objectTransform == null)
		{
			Start();
		}
		isFree = false;
		state = NONE;
		subState = NONE;
		bonusObtained = false;
		dirVec = Vector3.zero;
		angleRot = 0f;
		acc = 0f;
		currentSpeed = 0f;
		objectTransform.localScale = baseScale * 0.1f;
		objectTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
		objectTransform.localPosition = basePos;
		objectTransform.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// The null check makes the lazy call from InitElement and Unity's own call do this setup only
	/// once. Any first child replaces the inspector-assigned glow. The element is freed at once and
	/// shows only when InitElement runs, immediately if autoStart is set.
	/// </summary>
	public virtual void Start()
	{
		if (objectTransform == null)
		{
			objectRenderer = GetComponent<Renderer>();
			objectTransform = GetComponent<Transform>();
			parentTransform = objectTransform.parent;
			if (objectTransform.childCount > 0)
			{
				fxGlowTransform = objectTransform.GetChild(0);
			}
			baseScale = objectTransform.localScale;
			basePos = objectTransform.localPosition;
			LoadInGameAssets();
			FreeElement();
			if (autoStart)
			{
				InitElement();
			}
		}
	}

	public virtual void Update()
	{
		if (LoopHandler.gameInPause)
		{
			return;
		}
		// Frame time is capped at 0.0625 s, so a 0.2 s hitch advances the animation as if only
		// 0.0625 s had passed.
		float dt = Time.deltaTime;
		if (dt > 0.0625f)
		{
			dt = 0.0625f;
		}
		if (state == BORN)
		{
			// Scale grows 2.5 per second on each axis. From 0.1 this takes about 0.36 s, roughly
			// 22 frames at 60 fps, then snaps to unit scale, not baseScale, and goes LIVE.
			objectTransform.localScale = objectTransform.localScale + new Vector3(dt, dt, dt) * 2.5f;
			if (objectTransform.localScale.x <= 1f)
			{
				return;
			}
			objectTransform.localScale = new Vector3(1f, 1f, 1f);
			state = LIVE;
			return;
		}
		if (state == LIVE)
		{
			if (bonusType == BONUS_COIN)
			{
				// Spins 250 degrees per second about Y, wrapped below 360.
				angleRot += dt * 250f;
				if (angleRot >= 360f)
				{
					angleRot -= 360f;
				}
				objectTransform.localEulerAngles = new Vector3(0f, angleRot, 0f);
				if (fxGlowTransform != null)
				{
					fxGlowTransform.Rotate(0f, 0f, dt * 50f);
				}
				if (subState == MOVE_TOWARD_PLAYER)
				{
					// Homing continues only while the target exists and is active and the player
					// has no cause of death. Otherwise subState drops to NONE and the coin stays
					// put until another magnet trigger.
					if (transformToReach != null && transformToReach.gameObject.activeSelf && PlayerHandler.causeOfDeath == PlayerHandler.NONE)
					{
						tmpVec = transformToReach.position;
						tmpVec.y += 2f;
						dirVec = tmpVec - objectTransform.position;
						dirVec.Normalize();
						// acc grows 2 per second up to 7, and speed is acc times
						// PlayerHandler.X_SPEED; one second into homing the coin moves at twice
						// X_SPEED, 2 units above the target's pivot.
						acc = Mathf.Clamp(acc + dt * 2f, 0f, 7f);
						objectTransform.position = objectTransform.position + dirVec * dt * acc * PlayerHandler.X_SPEED;
					}
					else
					{
						subState = NONE;
					}
				}
				return;
			}
			if (bonusType == BONUS_STAR)
			{
				if (subState == MOVE_TOWARD_CAM)
				{
					return;
				}
			}
			else if (bonusType != BONUS_MAGNET && bonusType == BONUS_QCUBE && ubb.bonusObtained)
			{
				Vector3 scale;
				// The first frame of the hit requests the special bonus and plays the sound; this
				// happens once, since subState then leaves NONE.
				if (subState == NONE)
				{
					subState = SCALE_UP;
					LoopHandler.needSpecialBonus = true;
					AudioManager.PlaySoundFX(AudioManager.QCUBE_HIT);
				}
				// Y stretches to 1.25 at 3 per second, then X and Y grow at 1 per second until Y
				// reaches 1.35. Next Y falls back to 1 while X widens, X returns to 1, and all
				// axes shrink at 3 per second to zero.
				if (subState == SCALE_UP)
				{
					scale = objectTransform.localScale;
					scale.y += dt * 3f;
					objectTransform.localScale = scale;
					if (objectTransform.localScale.y >= 1.25f)
					{
						subState = SCALE_UP_FINISH;
					}
				}
				else if (subState == SCALE_UP_FINISH)
				{
					scale = objectTransform.localScale;
					scale.x += dt;
					scale.y += dt;
					objectTransform.localScale = scale;
					if (objectTransform.localScale.y >= 1.35f)
					{
						subState = SCALE_DW;
					}
				}
				else if (subState == SCALE_DW)
				{
					scale = objectTransform.localScale;
					scale.x += dt * 3f;
					scale.y -= dt * 3f;
					objectTransform.localScale = scale;
					if (objectTransform.localScale.y <= 1f)
					{
						subState = SCALE_DW_FINISH;
					}
				}
				else if (subState == SCALE_DW_FINISH)
				{
					scale = objectTransform.localScale;
					scale.x -= dt * 3f;
					objectTransform.localScale = scale;
					if (objectTransform.localScale.x <= 1f)
					{
						subState = FINISH;
					}
				}
				else if (subState == FINISH)
				{
					objectTransform.localScale = objectTransform.localScale - new Vector3(dt * 3f, dt * 3f, dt * 3f);
					if (objectTransform.localScale.x <= 0f)
					{
						// DEAD frees the cube on the next Update, and clearing the brick's flag
						// stops the check above from seeing a hit.
						state = DEAD;
						ubb.bonusObtained = false;
					}
				}
				return;
			}
		}
		else if (state == DEAD)
		{
			// Coins score here rather than in the trigger: one coin counted, and 10 points added
			// and shown at the coin's position. Any bonus reaching DEAD is then freed.
			if (bonusType == BONUS_COIN)
			{
				ScoreHandler.coinsCollectedCount++;
				ScoreHandler.ShowCoins();
				ScoreHandler.ComputeScore(10, false, Vector3.zero);
				ScoreHandler.ShowScore(10, objectTransform.position);
			}
			FreeElement();
		}
	}

	/// <summary>
	/// Starts the BORN growth only on the first call since the last free.
	/// </summary>
	public virtual void OnBecameVisible()
	{
		if (!isVisible)
		{
			isVisible = true;
			state = BORN;
		}
	}

	/// <summary>
	/// Leaving view after being seen returns the element to the pool, collected or not.
	/// </summary>
	public virtual void OnBecameInvisible()
	{
		if (isVisible)
		{
			FreeElement();
		}
	}

	public virtual void OnDestroy()
	{
		UnloadInGameAssets();
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		// Ignored once DEAD, so a second trigger before the next Update cannot score a coin twice.
		if (state != DEAD)
		{
			int layer = other.gameObject.layer;
			if (layer == StageHandler.PLAYER)
			{
				if (bonusType == BONUS_COIN)
				{
					bonusObtained = true;
					AudioManager.PlaySoundFX(AudioManager.BONUS_COIN);
					state = DEAD;
				}
			}
			else if (layer == StageHandler.MAGNET_FIELD)
			{
				// Any bonus type records the magnet target, but only the coin branch of Update
				// moves toward it.
				subState = MOVE_TOWARD_PLAYER;
				transformToReach = PlayerHandler.objectTransform;
			}
		}
	}
}

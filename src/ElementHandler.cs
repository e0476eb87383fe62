/*
 * Runs one pooled obstacle, a rock or a fork, through a BORN, LIVE, DEAD cycle. InitElement claims
 * it at full base scale and re-enables its collider, and becoming visible sets BORN. In LIVE a
 * rock shakes its way up to its base position, and a fork shoots up once the player touches it. An
 * invincible player's touch switches it to DEAD, where it sinks 2 units below base and is freed.
 */
using System;
using UnityEngine;

[Serializable]
public class ElementHandler : MonoBehaviour
{
	[NonSerialized]
	public static int NONE = -1;

	[NonSerialized]
	public static int BORN = 0;

	[NonSerialized]
	public static int LIVE = 1;

	[NonSerialized]
	public static int DEAD = 2;

	[NonSerialized]
	public static int ROCK = 0;

	[NonSerialized]
	public static int FORK = 1;

	[HideInInspector]
	public bool isFree = true;

	[HideInInspector]
	public bool isVisible;

	[HideInInspector]
	public int state = NONE;

	private int subState = NONE;

	public int elementType = NONE;

	private bool activated;

	private Vector3 baseScale = new Vector3(1f,1f,1f);

	private Vector3 basePos = Vector3.zero;

	private Vector3 dirVec = Vector3.zero;

	private float angleRot;

	private float currentAcc;

	private float currentSpeed;

	public float timer;

	/// <summary>
	/// Sign of the sideways shake, flipped between 1 and -1 each time timer reaches 0.05 s.
	/// </summary>
	private int step = 1;

	private Transform objectTransform;

	private Renderer objectRenderer;

	public Transform shadowTransform;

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
	/// Unlike the bonus pickup, the position given here is local to the parent.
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
		activated = false;
		dirVec = Vector3.zero;
		angleRot = 0f;
		currentAcc = 0f;
		currentSpeed = 0f;
		timer = 0f;
		step = 1;
		objectTransform.localPosition = pos;
		objectTransform.localEulerAngles = rot;
		objectTransform.localScale = baseScale;
		objectTransform.gameObject.SetActive(value: true);
		GetComponent<Collider>().enabled = true;
	}

	public virtual void InitElement()
	{
		if (objectTransform == null)
		{
			Start();
		}
		isFree = false;
		state = NONE;
		subState = NONE;
		activated = false;
		dirVec = Vector3.zero;
		angleRot = 0f;
		currentAcc = 0f;
		currentSpeed = 0f;
		timer = 0f;
		step = 1;
		objectTransform.localPosition = basePos;
		objectTransform.localEulerAngles = Vector3.zero;
		objectTransform.localScale = baseScale;
		objectTransform.gameObject.SetActive(value: true);
		GetComponent<Collider>().enabled = true;
	}

	public virtual void Start()
	{
		if (objectTransform == null)
		{
			objectTransform = GetComponent<Transform>();
			objectRenderer = GetComponent<Renderer>();
			baseScale = objectTransform.localScale;
			basePos = objectTransform.localPosition;
			LoadInGameAssets();
			FreeElement();
		}
	}

	public virtual void Update()
	{
		if (LoopHandler.gameInPause)
		{
			return;
		}
		float dt = Time.deltaTime;
		if (dt > 0.0625f)
		{
			dt = 0.0625f;
		}
		// BORN lasts one frame: a rock is lowered 0.85 and plays the rise sound, then LIVE raises
		// it back.
		if (state == BORN)
		{
			if (elementType == ROCK)
			{
				Vector3 position = objectTransform.localPosition;
				position.y -= 0.85f;
				objectTransform.localPosition = position;
				AudioManager.PlaySoundFX(AudioManager.ROCK_RISE);
			}
			state = LIVE;
		}
		else if (state == LIVE)
		{
			if (elementType == ROCK)
			{
				if (objectTransform.localPosition.y < basePos.y)
				{
					timer += dt;
					if (timer >= 0.05f)
					{
						timer = 0f;
						step *= -1;
					}
					if (objectTransform.localPosition.y < basePos.y)
					{
						// Rises 1.6 per second, so 0.85 takes about 0.53 s. X moves 0.075 per
						// frame in the direction of step, which at 60 fps flips every three or
						// four frames, so the rock shakes side to side.
						objectTransform.localPosition = objectTransform.localPosition + new Vector3(0.075f * step, dt * 1.6f, 0f);
					}
					else if (objectTransform.localPosition.y > basePos.y)
					{
						objectTransform.localPosition = basePos;
					}
				}
				else if (objectTransform.localPosition.y > basePos.y)
				{
					// Snapping to basePos also removes any sideways offset left by the shake.
					objectTransform.localPosition = basePos;
				}
			}
			else if (elementType == FORK)
			{
				if (activated)
				{
					// Each frame adds currentAcc squared to Y, not scaled by dt, and currentAcc
					// grows 5 per second. At a steady 1/60 s frame the n-th step is (n/12)
					// squared, so the fork passes 1.55 above base on the ninth frame and is then
					// pinned at 1.7.
					if (objectTransform.localPosition.y < basePos.y + 1.55f)
					{
						currentAcc += dt * 5f;
						Vector3 position = objectTransform.localPosition;
						position.y += currentAcc * currentAcc;
						objectTransform.localPosition = position;
					}
					else if (objectTransform.localPosition.y > basePos.y + 1.55f)
					{
						float topY = basePos.y + 1.7f;
						Vector3 position = objectTransform.localPosition;
						position.y = topY;
						objectTransform.localPosition = position;
					}
				}
			}
		}
		else if (state == DEAD)
		{
			if (elementType == ROCK)
			{
				// Sinks 3 per second with the same shake until 2 below base, about two thirds of a
				// second from base, then returns to the pool.
				if (objectTransform.localPosition.y <= basePos.y - 2f)
				{
					FreeElement();
					return;
				}
				timer += dt;
				if (timer >= 0.05f)
				{
					timer = 0f;
					step *= -1;
				}
				objectTransform.localPosition = objectTransform.localPosition + new Vector3(0.075f * step, -dt * 3f, 0f);
			}
			else if (elementType == FORK)
			{
				if (objectTransform.localPosition.y > basePos.y - 2f)
				{
					// Tips over at 10 degrees per second about Z while sinking at 3 per second.
					objectTransform.Rotate(0f, 0f, dt * 10f);
					objectTransform.localPosition = objectTransform.localPosition + new Vector3(0f, -dt * 3f, 0f);
				}
				else
				{
					FreeElement();
				}
			}
		}
	}

	public virtual void OnBecameVisible()
	{
		if (!isVisible)
		{
			isVisible = true;
			state = BORN;
		}
	}

	public virtual void OnBecameInvisible()
	{
		// Freed only when leaving view at or above base height, so a rock still rising or an
		// element sinking away is not freed here.
		if (isVisible && objectTransform.localPosition.y >= basePos.y)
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
		// Triggers count only in LIVE, so the BORN frame and a sinking element ignore the player.
		if (state == LIVE)
		{
			int layer = other.gameObject.layer;
			if (layer == StageHandler.PLAYER)
			{
				// While the player is invincible either obstacle goes DEAD; otherwise only a fork
				// reacts, activating once.
				if (PlayerHandler.enableInvincibility || PlayerHandler.invincibilityGO.activeSelf)
				{
					state = DEAD;
				}
				else if (elementType == FORK && !activated)
				{
					activated = true;
					AudioManager.PlaySoundFX(AudioManager.FORK_RISE);
				}
			}
		}
	}
}

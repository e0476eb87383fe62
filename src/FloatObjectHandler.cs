/*
 * Drives a pooled floating pickup through a three-phase life. InitElement activates it and sets
 * BORN. Each unpaused Update then grows it to 1.5 scale, spins it while LIVE until its lifetime
 * runs out, and finally shrinks it to zero and deactivates the GameObject. The state field is the
 * only link between InitElement and Update, so InitElement must run before the pickup will
 * animate.
 */
using UnityEngine;

[System.Serializable]
public class FloatObjectHandler : MonoBehaviour 
{ 	
	/// <summary>
	/// Left unassigned, so BORN is 0 and differs from NONE (-1), the value Update ignores.
	/// </summary>
	public static int BORN;
	public static int NONE = -1;
	public static int LIVE = 1;
	public static int DEAD = 2;
	
	public static int TYPE_MAGNET = 3;
	public static int TYPE_STAR = 4;

	public static float SPEED = 5.0f;

	public int state;
	private int subState;
	
	private float fxBonusParticlesTimer;

	private Vector3 moveDirection;

	private bool zoomIn;
	private float zoomInTimer;
	
	public int type;
	public float objectTTL;

	private float objectTimer;

	// cache vector for multipurposes
	private Vector3 tmpVec;
		
	// cached transforms & shortcuts
	public Transform objectTransform;

	public FloatObjectHandler()
	{
		state = NONE;
		subState = NONE;
		
		moveDirection = Vector3.zero;
		
		objectTTL = 10.0f;

		tmpVec = Vector3.zero;
	}

	public void LoadInGameAssets() {}
	public void UnloadInGameAssets() {}

	public void Start()
	{
		LoadInGameAssets();
	}
	
	public void InitElement(float ttl)
	{	
		gameObject.SetActive(true);
		
		if(objectTransform == null)
			objectTransform = transform;
		
		state = BORN;
		subState = NONE;

		zoomIn = false;
		zoomInTimer = 0;
		
		objectTimer = 0;
		objectTTL = ttl;
	}

	public void Update()
	{
		if(LoopHandler.gameInPause)
			return;
				
		float delta = Time.deltaTime;
		
		// Caps a frame step at 1/16 s so one long hitch cannot push the scale or the timer far
		// past its limit.
		if(delta>0.0625f)
			delta = 0.0625f;

		if(state == BORN)
		{
			// Grows 2 units per second on every axis; starting from zero scale, LIVE is reached
			// after about 0.75 s.
			objectTransform.localScale = objectTransform.localScale + new Vector3(delta, delta, delta) * 2.0f;
		
			if(objectTransform.localScale.x > 1.5f)
			{
				objectTransform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				state = LIVE;
			}
		}
		
		else if(state == LIVE)
		{
			if(type == TYPE_MAGNET)
				objectTransform.Rotate(0, 0, delta * 300.0f);
			else if(type == TYPE_STAR)
				objectTransform.Rotate(0, delta * 300.0f, 0);
			
			objectTimer += delta;
				
			// objectTTL counts only LIVE time, not the grow or shrink phases.
			if(objectTimer >= objectTTL)
				state = DEAD;
		}
		
		else if(state == DEAD)
		{			
			objectTransform.localScale = objectTransform.localScale - new Vector3(delta, delta, delta) * 2.0f;
	
			if(objectTransform.localScale.x <= 0)
			{
				objectTransform.localScale = Vector3.zero;
				gameObject.SetActive(false);
			}
		}
	}
	
	public void OnDestroy()
	{ 
		UnloadInGameAssets();
	}
}
